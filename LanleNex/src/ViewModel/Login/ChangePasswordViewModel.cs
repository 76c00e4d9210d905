/*
 * Validates an old, new and confirmed password locally, stopping at the first failed rule with a
 * translated message, and only then asks the server to change the password. On success the shell's
 * login dialog runs again; on failure the reason is shown.
 */
using Stylet;
using System;
using System.Text.RegularExpressions;
using static WebApiServer.LoginServer;
using LanleNex.Configuration.Language;

namespace LanleNex.ViewModel.Login
{
    public class ChangePasswordViewModel : Screen
    {
        private string _OldPassword;
        /// <summary>
        /// Requires at least one lowercase and one uppercase letter, no whitespace, and 6 to 20
        /// characters. "abcDEF" matches, "abcdef" lacks an uppercase letter, and "Abc de" contains
        /// a space. RegisterViewModel reuses this rule.
        /// </summary>
        public const string PasswordRegex = "^(?=.*[a-z])(?=.*[A-Z])[^\\s]{6,20}$";

        public string OldPassword
        {
            get => _OldPassword;
            set
            {
                if (string.Equals(_OldPassword, value, StringComparison.Ordinal)) return;
                _OldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }

        private string _NewPassword;
        public string NewPassword
        {
            get => _NewPassword;
            set
            {
                if (string.Equals(_NewPassword, value, StringComparison.Ordinal)) return;
                _NewPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        private string _NewPasswordConfirm;
        public string NewPasswordConfirm
        {
            get => _NewPasswordConfirm;
            set
            {
                if (string.Equals(_NewPasswordConfirm, value, StringComparison.Ordinal)) return;
                _NewPasswordConfirm = value;
                OnPropertyChanged(nameof(NewPasswordConfirm));
            }
        }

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

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            // Clearing on every load keeps earlier input from reappearing when the screen is shown
            // again.
            OldPassword = NewPassword = NewPasswordConfirm = string.Empty;
            Message = string.Empty;
        }

        public async void Submit()
        {
            // The checks run in this order and the first failure wins, so a new password "abc"
            // reports the format error even while the confirmation is still empty.
            if (string.IsNullOrEmpty(OldPassword))
            {
                Message = LanguageConfiguration.GetStringResource("StrEnterOldPassword");
                return;
            }
            if (string.IsNullOrEmpty(NewPassword))
            {
                Message = LanguageConfiguration.GetStringResource("StrEnterNewPassword");
                return;
            }
            if (!Regex.IsMatch(NewPassword, PasswordRegex))
            {
                Message = LanguageConfiguration.GetStringResource("StrNewPasswordError");
                return;
            }
            if (string.IsNullOrEmpty(NewPasswordConfirm))
            {
                Message = LanguageConfiguration.GetStringResource("StrEnterNewPasswordConfirm");
                return;
            }
            if (!Regex.IsMatch(NewPasswordConfirm, PasswordRegex))
            {
                Message = LanguageConfiguration.GetStringResource("StrNewPasswordConfirmError");
                return;
            }
            // Equals here is ordinal and case-sensitive, so "Abcdef" and "abcdef" count as
            // different.
            if (!NewPassword.Equals(NewPasswordConfirm))
            {
                Message = LanguageConfiguration.GetStringResource("StrPasswordConfirmFailed");
                return;
            }
            if (OldPassword.Equals(NewPassword))
            {
                Message = LanguageConfiguration.GetStringResource("StrNewPasswordCantEqualsOldPassword");
                return;
            }
            var response = await Server.ChangePassword(OldPassword, NewPassword);
            if (response != null && response.code == 1)
            {
                ShellViewModel.Shell.GoLogin();
            }
            else
            {
                // A null response becomes a generic translated server error; otherwise the
                // server's msg is shown as sent, untranslated.
                Message = response == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : response.msg;
            }
        }

        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }
    }
}
