/*
 * Backs the signed-in user's page, showing the current session and avatar read from static
 * sources. Setting IsChecking true runs a version check, and GoUpdate runs the update dialog with
 * the projects that check found. Change-password and confirm-exit navigation activate the injected
 * screens in the shared shell. Nickname editing is a two-step toggle: EditNickName copies the
 * current nickname into NewNickName, and switching IsNickNameEditing back to false submits it.
 */
using LanleNex.Configuration.Language;
using LanleNex.Controls;
using LanleNex.ViewModel.AppConfig;
using Stylet;
using System;
using System.Collections.Generic;
using System.Windows;
using WebApiServer;
using WebApiServer.Model;

namespace LanleNex.ViewModel.Login
{
    public class UserInfoViewModel : Screen
    {
        /// <summary>
        /// Sessions and AvatarImage expose static state and have no setters, so OnViewLoaded raises
        /// their change notifications to refresh bindings.
        /// </summary>
        public LoginSessions Sessions => LoginServer.Sessions;
        public System.Windows.Media.Imaging.BitmapImage AvatarImage => LoginViewModel.AvatarImage;
        private bool isChecking;
        /// <summary>
        /// Setting it true starts CheckVersion. CheckVersion sets it back to false after its await,
        /// which doesn't restart the check because only true triggers it, and the equality guard
        /// blocks a second start while it is already true.
        /// </summary>
        public bool IsChecking
        {
            get => isChecking;
            set
            {
                if (isChecking == value)
                    return;
                isChecking = value;
                OnPropertyChanged();
                if (value)
                    CheckVersion();
            }
        }
        private bool isLatestVersion = true;
        public bool IsLatestVersion
        {
            get => isLatestVersion;
            set
            {
                if (isLatestVersion == value)
                    return;
                isLatestVersion = value;
                OnPropertyChanged();
            }
        }
        private string versionMessage;
        public string VersionMessage
        {
            get => versionMessage;
            set
            {
                if (string.Equals(versionMessage, value, StringComparison.Ordinal))
                    return;
                versionMessage = value;
                OnPropertyChanged();
            }
        }
        private List<Project> updateProjects;
        /// <summary>
        /// object.Equals compares list references, so assigning any new list raises the
        /// notification even if its items match.
        /// </summary>
        private List<Project> UpdateProjects
        {
            get => updateProjects;
            set
            {
                if (object.Equals(updateProjects, value))
                    return;
                updateProjects = value;
                OnPropertyChanged(nameof(UpdateProjects));
            }
        }
        /// <summary>
        /// Counts as installed when the installer reports it can't install, so false means an
        /// install is both possible and still needed.
        /// </summary>
        public bool IsWebView2RuntimeInstalled => !MicrosoftEdgeWebView2Installer.CanInstall || MicrosoftEdgeWebView2Installer.IsInstalled;
        public bool IsNetFrameworkInstalled => !NetFrameworkInstaller.CanInstall || !MicrosoftEdgeWebView2Installer.CanInstall || NetFrameworkInstaller.IsInstalled;

        private IWindowManager WindowManager;
        private UpdatingViewModel Updating;
        private ConfirmExitViewModel ConfirmExit;
        private ChangePasswordViewModel ChangePassword;
        public UserInfoViewModel(IWindowManager windowManager,UpdatingViewModel updating,ConfirmExitViewModel confirmExit, ChangePasswordViewModel changePassword)
        {
            WindowManager = windowManager;
            Updating = updating;
            ConfirmExit = confirmExit;
            ChangePassword = changePassword;
        }
        /// <summary>
        /// Each load clears the version message and ends nickname editing. If editing was active,
        /// ending it here runs SubmitNewNickName through the setter.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            OnPropertyChanged(nameof(Sessions));
            OnPropertyChanged(nameof(AvatarImage));
            VersionMessage = string.Empty;
            IsNickNameEditing = false;
        }

        /// <summary>
        /// A null result means the comparison failed: the page shows the error text but still
        /// reports the latest version. An empty list means nothing needs updating, while a
        /// non-empty list sets IsLatestVersion false and leaves VersionMessage as it was.
        /// </summary>
        private async void CheckVersion()
        {
            UpdateProjects = await UpdatingViewModel.CompareVersion();
            IsChecking = false;
            if (UpdateProjects == null)
            {
                IsLatestVersion = true;
                VersionMessage = LanguageConfiguration.GetStringResource("StrCheckError");
                return;
            }
            IsLatestVersion = UpdateProjects.Count <= 0;
            if(IsLatestVersion)
                VersionMessage = LanguageConfiguration.GetStringResource("StrLatestVersion");
        }
        /// <summary>
        /// The shell window stays hidden while the modal update dialog runs. A true dialog result
        /// shuts the application down, and any other result (false or null) shows the window again.
        /// </summary>
        public void GoUpdate()
        {
            if (ShellViewModel.Shell?.View is Window window)
                window.Hide();
            // Hands over the list from the last CheckVersion as is; it is null if no check has
            // returned a list yet.
            Updating.UpdateProjects = UpdateProjects;
            Updating.Update();
            var result = WindowManager.ShowDialog(Updating);
            if (result == true)
            {//更新完成，关闭软件
                System.Windows.Application.Current.Shutdown();
            }
            else if (ShellViewModel.Shell?.View is Window hiddenWindow)
                hiddenWindow.Show();
        }
        public void GoChangePassword()
        {
            ShellViewModel.Shell.ActivateItem(ChangePassword);
        }
        public void GoQuit()
        {
            ShellViewModel.Shell.ActivateItem(ConfirmExit);
        }
        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }
        private bool isNickNameEditing;
        /// <summary>
        /// Leaving edit mode is the submit trigger. There is no separate save action, so any code
        /// that sets this false also sends the nickname.
        /// </summary>
        public bool IsNickNameEditing 
        { 
            get => isNickNameEditing;
            set
            {
                if (isNickNameEditing == value)
                    return;
                isNickNameEditing = value;
                OnPropertyChanged();
                if (!value)
                {
                    SubmitNewNickName();
                }
            }
        }
        private string newNickName;
        public string NewNickName
        {
            get => newNickName;
            set
            {
                if(string.Equals(newNickName, value, StringComparison.Ordinal))
                    return;
                newNickName = value;
                OnPropertyChanged();
            }
        }
        public void EditNickName()
        {
            IsNickNameEditing = true;
            NewNickName = Sessions.nickname;
        }
        /// <summary>
        /// Skips blank input, and skips a trimmed name equal to the current one, such as "  Blue  "
        /// when the nickname is "Blue". On success it updates the shared session object and
        /// re-raises Sessions so bound views show the new name. On failure nothing changes and no
        /// message is set.
        /// </summary>
        private async void SubmitNewNickName()
        {
            if (string.IsNullOrWhiteSpace(NewNickName))
                return;
            var newnickname = NewNickName.Trim();
            if (newnickname.Equals(Sessions.nickname))
                return;
            var response = await LoginServer.Server.ChangeNickName(newnickname);
            if (response != null && response.code == 1)
            {
                Sessions.nickname = newnickname;
                OnPropertyChanged(nameof(Sessions));
            }
        }
    }
}
