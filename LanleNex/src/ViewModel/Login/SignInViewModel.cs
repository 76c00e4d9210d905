/*
 * Drives the sign-in form, which logs in with either a password or a six-character verification
 * code, and keeps a remember-password flag and a status message. The user name and password are
 * restored from the app configuration, decrypted with DESUtility, and saved back encrypted after a
 * successful login. LoginWay picks the mode, and each input setter re-raises the computed CanLogin
 * and CanGetVerification guards so Stylet can enable or disable the matching actions.
 * GetVerification looks up the account, asks the server to send a code for its region, then starts
 * a 60-second countdown that holds ShowGetVerification false.
 */
using LanleNex.Configuration.Language;
using Stylet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WebApiServer;
using WebApiServer.Model;
using CommonUtility;

namespace LanleNex.ViewModel.Login
{
    using AppConfig = LanleNex.Configuration.AppConfiguration.AppConfig;

    public class SignInViewModel : Screen
    {
        private string userName;
        private string password;
        private string verification;
        private bool rememberPassword;
        private string message;
        /// <summary>
        /// True while a Login request is pending, so CanLogin returns false meanwhile.
        /// </summary>
        private bool isLogining;
        /// <summary>
        /// Also raises CanLogin and CanGetVerification, because both are computed from the user
        /// name and have no setters of their own to notify.
        /// </summary>
        public string UserName
        {
            get => userName;
            set
            {
                if (string.Equals(userName, value, StringComparison.Ordinal))
                    return;
                userName = value;
                OnPropertyChanged(nameof(CanLogin));
                OnPropertyChanged(nameof(CanGetVerification));
                OnPropertyChanged();
            }
        }
        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;
                password = value;
                OnPropertyChanged(nameof(CanLogin));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Only the code-mode branch of CanLogin reads this value, but the notification is raised
        /// in both modes.
        /// </summary>
        public string Verification
        {
            get => verification;
            set
            {
                if (string.Equals(verification, value, StringComparison.Ordinal))
                    return;
                verification = value;
                OnPropertyChanged(nameof(CanLogin));
                OnPropertyChanged();
            }
        }
        public bool RememberPassword
        {
            get => rememberPassword;
            set
            {
                if (rememberPassword == value)
                    return;
                rememberPassword = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// True selects password login and false selects verification-code login. It starts true
        /// from its field initializer, and switching it re-evaluates CanLogin because the two modes
        /// check different inputs.
        /// </summary>
        public bool LoginWay
        {
            get => loginWay;
            set
            {
                if (loginWay == value)
                    return;
                loginWay = value;
                OnPropertyChanged(nameof(CanLogin));
                OnPropertyChanged();
            }
        }
        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;
                message = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Receives the LoginSuccess message after a successful login; the null-conditional publish
        /// tolerates a null aggregator.
        /// </summary>
        private IEventAggregator EventAggregator;
        public SignInViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }
        /// <summary>
        /// Runs each time the view loads. It restores the remember flag and the stored user name,
        /// restores the password only when remembering was on, and resets the code, message, busy
        /// flag and request button so a reload starts from a fresh form.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            RememberPassword = AppConfig.Config.RememberPassword;
            // Decrypts with the same key Login encrypts with; an empty stored value leaves
            // UserName as it was.
            if (!string.IsNullOrEmpty(AppConfig.Config.UserName))
                UserName = DESUtility.Decrypt(AppConfig.Config.UserName, "CHANGEME");
            // RememberPassword was assigned just above, so this reads the freshly restored flag.
            if (RememberPassword && !string.IsNullOrEmpty(AppConfig.Config.Password))
                Password = DESUtility.Decrypt(AppConfig.Config.Password, "CHANGEME");
            Verification = string.Empty;
            ShowGetVerification = true;
            Message = string.Empty;
            IsLogining = false;
        }
        public bool IsLogining
        {
            get => isLogining;
            set
            {
                if (isLogining == value)
                    return;
                isLogining = value;
                OnPropertyChanged(nameof(CanLogin));
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// In password mode both fields only need to be non-blank. In code mode, UserName "1380013"
        /// (7 characters) with Verification "123456" gives true, while a 6-character name or a
        /// 5-character code gives false.
        /// </summary>
        public bool CanLogin
        {
            get
            {
                if (IsLogining)
                    return false;
                if (LoginWay)
                    return !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password);
                return !string.IsNullOrWhiteSpace(UserName) && UserName.Length >= 7 && !string.IsNullOrWhiteSpace(Verification) && Verification.Length == 6;
            }
        }
        private bool loginWay = true;
        /// <summary>
        /// IsLogining is set before the server call and cleared after both outcomes, which keeps
        /// CanLogin false while the call is pending.
        /// </summary>
        public async void Login()
        {
            IsLogining = true;
            Message = string.Empty;
            var request = new SessionsRequest();
            request.account = UserName;
            // Only the field for the chosen mode is filled; the other keeps its default.
            if (LoginWay)
                request.password = Password;
            else
                request.captcha = Verification;
            request.organization_code = "RC18";
            var response = await LoginServer.Server.Login(request);
            // Only a non-null response with code 1 counts as success. Anything else sets Message,
            // using response.msg as a string-resource key or the server-error resource when there
            // is no response.
            if (response != null && response.code == 1)
            {
                // The remember flag is stored only for password logins. A code login always clears
                // it, which in turn clears the saved password on the next line.
                AppConfig.Config.RememberPassword = LoginWay ? RememberPassword : false;
                AppConfig.Config.UserName = DESUtility.Encrypt(UserName.Trim(), "CHANGEME");
                // The ternary evaluates Password.Trim() only when remembering, so a code login
                // with an empty or null Password never touches it.
                AppConfig.Config.Password = AppConfig.Config.RememberPassword ? DESUtility.Encrypt(Password.Trim(), "CHANGEME") : string.Empty;
                // Save runs after all three assignments, so the configuration is written with the
                // new flag, name and password together.
                AppConfig.Save();
                // Listeners react to the LoginSuccess message type; the value published is that
                // type's default.
                EventAggregator?.Publish(default(LoginSuccess));
                // Read after the login call. Each field below falls back to an empty string or 0
                // when the session or its organization is null, so building the report
                // dereferences no null.
                var sessions = LoginServer.Sessions;
                NetworkServer.Server.LoginInfo(new SoftwareInformationRequest()
                {
                    area = RegionInfo.CurrentRegion.EnglishName,
                    client = "AiChinese",
                    clientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    device = Environment.OSVersion.VersionString,
                    name = sessions != null && !string.IsNullOrEmpty(sessions.name) ? sessions.name : "",
                    nickName = sessions != null && !string.IsNullOrEmpty(sessions.nickname) ? sessions.nickname : "",
                    organizationId = sessions is null || sessions.organization is null ? 0 : sessions.organization.id,
                    userId = sessions is null ? 0 : sessions.id,
                });
            }
            else
                Message = response == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : LanguageConfiguration.GetStringResource(response.msg);
            // Reached after both branches; without it the busy flag would keep Login disabled.
            IsLogining = false;
        }
        /// <summary>
        /// Requires at least seven characters, all ASCII digits: "13800138000" passes and
        /// "1380013a" fails. The regex alone would accept an empty string, which the blank and
        /// length checks exclude.
        /// </summary>
        public bool CanGetVerification
        {
            get
            {
                return !string.IsNullOrWhiteSpace(UserName) && UserName.Length >= 7 && Regex.IsMatch(UserName, "^[0-9]*$");
            }
        }
        /// <summary>
        /// Makes two sequential calls: SearchUser resolves the account to a region, then
        /// SendCaptchas sends the code. A failure at either step sets Message instead of starting
        /// the countdown.
        /// </summary>
        public async void GetVerification()
        {
            var payload = new Dictionary<string, string>();
            payload.Add("account", UserName);
            var response = await LoginServer.Server.SearchUser(payload);
            // If the lookup fails, its message falls back to the server-error resource when msg is
            // empty. The second call's failure uses msg whenever a response exists.
            if (response != null && response.code == 1 && response.data != null)
            {
                // For area code "86" and user name "13800138000", value becomes "86-13800138000"
                // and language "ZH"; any other code gives "EN". A null region concatenates as
                // empty, giving "-13800138000" with "EN".
                var request = new CaptchasRequest()
                {
                    type = true,
                    value = response.data.region?.area_code + "-" + UserName,
                    language = response.data.region != null && "86".Equals(response.data.region.area_code) ? "ZH" : "EN",
                    organization = "AiChinese"
                };
                var r2 = await LoginServer.Server.SendCaptchas(request);
                if (r2 != null && r2.code == 1)
                {
                    Ticket60Seconds();
                }
                else
                    Message = r2 == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : LanguageConfiguration.GetStringResource(r2.msg);
            }
            else
                Message = response == null || string.IsNullOrEmpty(response.msg) ? LanguageConfiguration.GetStringResource("StrSysServerError") : LanguageConfiguration.GetStringResource(response.msg);
        }
        /// <summary>
        /// Defaults to false, but OnViewLoaded sets it true; Ticket60Seconds holds it false for the
        /// length of the countdown.
        /// </summary>
        private bool showGetVerification;
        public bool ShowGetVerification
        {
            get => showGetVerification;
            set
            {
                if (showGetVerification == value)
                    return;
                showGetVerification = value;
                OnPropertyChanged();
            }
        }
        private int secondsLeft;
        public int SecondsLeft
        {
            get => secondsLeft;
            set
            {
                if (secondsLeft == value)
                    return;
                secondsLeft = value;
                OnPropertyChanged();
            }
        }
        private string strSecondsLeft;
        public string StrSecondsLeft
        {
            get => strSecondsLeft;
            set
            {
                if (string.Equals(strSecondsLeft, value, StringComparison.Ordinal))
                    return;
                strSecondsLeft = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Counts down without being awaited by its caller. Because of the pre-decrement, the text
        /// shows 60 and then 59 down to 0, one step per second, and ShowGetVerification becomes
        /// true again after the 0 step, about 60 seconds later.
        /// </summary>
        private async void Ticket60Seconds()
        {
            // The template is read once, so a language change during the countdown keeps the old
            // text.
            var temp = LanguageConfiguration.GetStringResource("StrVerificationSendAgain");
            SecondsLeft = 60;
            StrSecondsLeft = string.Format(temp, SecondsLeft);
            ShowGetVerification = false;
            while (SecondsLeft > 0)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
                StrSecondsLeft = string.Format(temp, --SecondsLeft);
            }
            ShowGetVerification = true;
        }
        /// <summary>
        /// Navigates through the static LoginViewModel.LoginView instance rather than through the
        /// shell.
        /// </summary>
        public void Register()
        {
            LoginViewModel.LoginView.GoRegister();
        }
    }
}
