/*
 * Hosts the main window as a Stylet stack-navigation conductor, so GoBack can return to the
 * previously active screen. The constructor stores the injected services and the instance itself
 * in static properties. Other view models use these to reach the shell, for example to call
 * GoLogin after a password change. When the view loads, it activates device setup or the class
 * list depending on the saved configuration. Errors are shown by setting Message and raising
 * HasError for three seconds, with variants that then go back or restart login.
 */
using LanleNex.Configuration.AppConfiguration;
using LanleNex.Configuration.Language;
using LanleNex.ViewModel.AppConfig;
using LanleNex.ViewModel.Class;
using Stylet;
using StyletIoC;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace LanleNex.ViewModel
{
    public class ShellViewModel : Conductor<IScreen>.StackNavigation
    {
        /// <summary>
        /// The injected list screen is kept as a single instance, so every switch to the list
        /// reactivates the same object and GoList can compare it with ActiveItem by reference.
        /// </summary>
        private ListViewModel _ListVM;
        private ListViewModel ListVM
        {
            get => _ListVM;
            set
            {
                if (Equals(_ListVM, value)) return;
                _ListVM = value;
                OnPropertyChanged(nameof(ListVM));
            }
        }

        #region DeviceSetting
        private DeviceSettingViewModel _DeviceSettingVM;
        private DeviceSettingViewModel DeviceSettingVM
        {
            get => _DeviceSettingVM;
            set
            {
                if (Equals(_DeviceSettingVM, value)) return;
                _DeviceSettingVM = value;
                OnPropertyChanged(nameof(DeviceSettingVM));
            }
        }
        #endregion

        #region Static
        /// <summary>
        /// The four static properties are assigned only in the constructor, so they stay null until
        /// a shell is built and refer to the latest instance if several are built.
        /// </summary>
        public static IEventAggregator EventAggregator
        {
            get;
            private set;
        }

        public static IWindowManager WindowManager
        {
            get;
            private set;
        }

        public static IContainer Container
        {
            get;
            private set;
        }

        public static ShellViewModel Shell
        {
            get;
            private set;
        }
        #endregion

        public ShellViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, IContainer container,
            ListViewModel listViewModel, DeviceSettingViewModel deviceSettingViewModel)
        {
            EventAggregator = eventAggregator;
            WindowManager = windowManager;
            Container = container;
            Shell = this;
            ListVM = listViewModel;
            DeviceSettingVM = deviceSettingViewModel;
        }
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Device setup wins when the first-load flag is set or any of the three saved device
            // names is null or empty. For example, with camera and microphone chosen but an empty
            // speaker, setup opens instead of the list.
            if (AppConfig.Config.FirstLoad || string.IsNullOrEmpty(AppConfig.Config.Devices.Camera) || string.IsNullOrEmpty(AppConfig.Config.Devices.Microphone) || string.IsNullOrEmpty(AppConfig.Config.Devices.Speaker))
            {
                ActivateItem(DeviceSettingVM);
            }
            else
            {
                ActivateItem(ListVM);
            }
        }

        #region GoList
        public void GoList()
        {
            // Returns early when the list is already the active screen, so it is not activated a
            // second time.
            if (ActiveItem == ListVM)
            {
                return;
            }
            ActivateItem(ListVM);
        }
        #endregion

        #region Messsage
        private string _Message;
        public string Message
        {
            get => _Message;
            set
            {
                if (string.Equals(_Message, value, StringComparison.Ordinal)) return;
                _Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        private bool _HasError;
        public bool HasError
        {
            get => _HasError;
            set
            {
                if (_HasError == value) return;
                _HasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }

        /// <summary>
        /// The key is translated before display. HasError drops back after three seconds, while
        /// Message keeps its text until the next call replaces it.
        /// </summary>
        public async Task ShowErrorMessage(string message)
        {
            Message = LanguageConfiguration.GetStringResource(message);
            HasError = true;
            await Task.Delay(TimeSpan.FromSeconds(3));
            HasError = false;
        }
        /// <summary>
        /// Fire-and-forget wrapper for callers that cannot await; control returns to the caller at
        /// the first await inside ShowErrorMessage.
        /// </summary>
        public async void ShowErrorMessageNoWait(string message)
        {
            await ShowErrorMessage(message);
        }
        /// <summary>
        /// Goes back only after the three-second display ends, and Invoke runs GoBack on the UI
        /// thread whichever thread the continuation resumes on.
        /// </summary>
        public async void ShowErrorMessageNeedBack(string message)
        {
            await ShowErrorMessage(message);
            Application.Current.Dispatcher.Invoke(delegate
            {
                GoBack();
            });
        }
        public async void ShowErrorMessageNeedRelogin(string message)
        {
            await ShowErrorMessage(message);
            GoLogin();
        }
        #endregion

        #region Login
        public void GoLogin()
        {
            // Dispatcher.Invoke is synchronous and ShowDialog is modal, so the caller stays
            // blocked until the login dialog closes.
            Application.Current.Dispatcher.Invoke(WindowForLoginView);
        }

        private void WindowForLoginView()
        {
            Window w = View as Window;
            w.Hide();

            // Only a true result restores the window; a false or null result from the dialog
            // closes the shell through RequestClose.
            bool? login = WindowManager.ShowDialog(Container.GetTypeOrAll<LoginViewModel>());
            if (login == true)
            {
                // The list is told its sessions changed before the window reappears and the list
                // is activated.
                ListVM.NotifySessionsChanged();

                w.Show();

                GoList();
            }
            else
            {
                RequestClose();
            }
        }

        public void TryActiveWindowView()
        {
            Application.Current.Dispatcher.Invoke(ActiveWindowView);
        }

        /// <summary>
        /// Brings the window forward and restores it if minimized; nothing happens when the view is
        /// not a Window.
        /// </summary>
        private void ActiveWindowView()
        {
            if (View is Window w)
            {
                if (!w.IsActive)
                {
                    w.Activate();
                }
                if (w.WindowState == WindowState.Minimized)
                {
                    w.WindowState = WindowState.Normal;
                }
            }
        }
        #endregion

        #region Loading
        private bool _IsLoading;
        public bool IsLoading
        {
            get => _IsLoading;
            set
            {
                if (_IsLoading == value) return;
                _IsLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        #endregion
    }
}
