/*
 * Runs a two-step sign-up by phone or e-mail. First the user picks a way and, for phone, a region.
 * GetVerification refuses accounts the server already knows, sends a code and opens a 60-second
 * window in which CheckAccountNumber can test the six-character code. A correct code swaps the
 * account panel for the password panel, and Complete creates the account, shows the success panel
 * for five seconds, then hands over to sign-in. The Show flags choose the visible panel. The Can
 * properties act as Stylet guards for the same-named actions, so setters also notify the guards
 * that read them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WebApiServer.Model;
using static WebApiServer.LoginServer;
using LanleNex.Configuration.Language;
using Stylet;

namespace LanleNex.ViewModel.Login
{
    public class RegisterViewModel : Screen
    {
        /// <summary>
        /// True means phone and false means e-mail, with phone as the default. A change
        /// re-evaluates CanGetVerification because its check depends on the way.
        /// </summary>
        private bool _RegisterWay = true;
        public bool RegisterWay
        {
            get => _RegisterWay;
            set
            {
                if (_RegisterWay == value) return;
                _RegisterWay = value;
                OnPropertyChanged(nameof(CanGetVerification));
                OnPropertyChanged(nameof(RegisterWay));
            }
        }

        private string _PhoneNumber;
        public string PhoneNumber
        {
            get => _PhoneNumber;
            set
            {
                if (string.Equals(_PhoneNumber, value, StringComparison.Ordinal)) return;
                _PhoneNumber = value;
                OnPropertyChanged(nameof(CanGetVerification));
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }

        private string _EmailAddress;
        public string EmailAddress
        {
            get => _EmailAddress;
            set
            {
                if (string.Equals(_EmailAddress, value, StringComparison.Ordinal)) return;
                _EmailAddress = value;
                OnPropertyChanged(nameof(CanGetVerification));
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        private string _Verification;
        public string Verification
        {
            get => _Verification;
            set
            {
                if (string.Equals(_Verification, value, StringComparison.Ordinal)) return;
                _Verification = value;
                OnPropertyChanged(nameof(CanCheckAccountNumber));
                OnPropertyChanged(nameof(Verification));
            }
        }

        private string _Password;
        public string Password
        {
            get => _Password;
            set
            {
                if (string.Equals(_Password, value, StringComparison.Ordinal)) return;
                _Password = value;
                OnPropertyChanged(nameof(CanComplete));
                OnPropertyChanged(nameof(Password));
            }
        }

        private string _PasswordCheck;
        public string PasswordCheck
        {
            get => _PasswordCheck;
            set
            {
                if (string.Equals(_PasswordCheck, value, StringComparison.Ordinal)) return;
                _PasswordCheck = value;
                OnPropertyChanged(nameof(CanComplete));
                OnPropertyChanged(nameof(PasswordCheck));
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

        #region 倒计时
        /// <summary>
        /// Shared by both countdowns: the 60-second resend window and the five-second wait after a
        /// successful registration.
        /// </summary>
        private int _Seconds;
        public int Seconds
        {
            get => _Seconds;
            private set
            {
                if (_Seconds == value) return;
                _Seconds = value;
                OnPropertyChanged(nameof(Seconds));
            }
        }
        #endregion

        #region 窗体控制
        private bool _ShowAccountNumber;
        public bool ShowAccountNumber
        {
            get => _ShowAccountNumber;
            private set
            {
                if (_ShowAccountNumber == value) return;
                _ShowAccountNumber = value;
                OnPropertyChanged(nameof(ShowAccountNumber));
            }
        }
        private bool _ShowPassword;
        public bool ShowPassword
        {
            get => _ShowPassword;
            private set
            {
                if (_ShowPassword == value) return;
                _ShowPassword = value;
                OnPropertyChanged(nameof(ShowPassword));
            }
        }
        private bool _ShowSuccess;
        public bool ShowSuccess
        {
            get => _ShowSuccess;
            private set
            {
                if (_ShowSuccess == value) return;
                _ShowSuccess = value;
                OnPropertyChanged(nameof(ShowSuccess));
            }
        }
        #endregion

        #region AllRegions
        private List<LetterRegion> _AllRegions;
        public List<LetterRegion> AllRegions
        {
            get => _AllRegions;
            set
            {
                if (Equals(_AllRegions, value)) return;
                _AllRegions = value;
                OnPropertyChanged(nameof(AllRegions));
            }
        }
        #endregion

        #region ShowRegions
        private bool _ShowRegions;
        public bool ShowRegions
        {
            get => _ShowRegions;
            set
            {
                if (_ShowRegions == value) return;
                _ShowRegions = value;
                OnPropertyChanged(nameof(ShowRegions));
            }
        }
        #endregion

        #region SelectedRegion
        private Region _SelectedRegion;
        public Region SelectedRegion
        {
            get => _SelectedRegion;
            set
            {
                if (Equals(_SelectedRegion, value)) return;
                _SelectedRegion = value;
                OnPropertyChanged(nameof(SelectedRegion));
            }
        }
        #endregion

        /// <summary>
        /// Every load resets panels, guards and inputs to the first step. It then requests region
        /// lists in Chinese when the machine's region is CN and in English otherwise.
        /// </summary>
        protected override async void OnViewLoaded()
        {
            ShowAccountNumber = ShowGetVerification = true;
            ShowPassword = ShowSuccess = CanCheckAccountNumber = IsInserting = false;
            PhoneNumber = EmailAddress = Verification = Password = PasswordCheck = Message = string.Empty;

            var response = await Server.GetRegions("CN".Equals(RegionInfo.CurrentRegion.TwoLetterISORegionName) ? "ZH" : "EN");
            if (response != null && response.code == 1)
            {
                AllRegions = response.data;
                if (response.data != null && response.data.Count > 0)
                {
                    // Preselects the entry whose iso2 matches the machine region: first the group
                    // that contains it, then that entry inside the group. With no match the
                    // selection stays null, and the phone route then asks for a region first.
                    SelectedRegion = response.data.FirstOrDefault(p => p.region_list.Exists(k => RegionInfo.CurrentRegion.TwoLetterISORegionName.Equals(k.iso2)))?.region_list.FirstOrDefault(p => RegionInfo.CurrentRegion.TwoLetterISORegionName.Equals(p.iso2));
                }
            }
        }

        #region SelectType
        public void SelectType(bool type)
        {
            RegisterWay = type;
        }
        #endregion

        #region SelectRegion
        public void SelectRegion(Region region)
        {
            SelectedRegion = region;
            // Picking a region also closes the region list.
            ShowRegions = false;
        }
        #endregion

        #region 验证码
        public bool CanGetVerification
        {
            get
            {
                if (!RegisterWay)
                {
                    return !string.IsNullOrWhiteSpace(EmailAddress) && Regex.IsMatch(EmailAddress, "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9_-]+(\\.[a-zA-Z0-9_-]+)+$");
                }
                else
                {
                    // Needs at least seven characters, all digits. "1234567" passes, "123456" is
                    // too short, and "123-4567" contains a non-digit.
                    return !string.IsNullOrWhiteSpace(PhoneNumber) && PhoneNumber.Length >= 7 && Regex.IsMatch(PhoneNumber, "^[0-9]*$");
                }
            }
        }
        public async void GetVerification()
        {
            Message = string.Empty;
            // The phone route needs the region's area code to build the account value.
            if (RegisterWay && SelectedRegion == null)
            {
                Message = LanguageConfiguration.GetStringResource("StrSelectRegionFirst");
                return;
            }
            var accountNumber = RegisterWay ? PhoneNumber : EmailAddress;
            // Only a successful search that returns data blocks the request; a failed or empty
            // search lets the code be sent.
            var search = await Server.SearchUserByAccountNumberForRegister(accountNumber);
            if (search != null && search.code == 1 && search.data != null)//已经有该身份的账户
            {
                Message = LanguageConfiguration.GetStringResource("StrUserAlreadyExists");
                return;
            }
            // Phone accounts are sent as area code, hyphen and number, so area code 44 with
            // 1234567 gives 44-1234567; e-mail is sent as typed. The code language is Chinese only
            // when the selected region's iso2 is CN.
            CaptchasRequest request = new CaptchasRequest
            {
                type = RegisterWay,
                value = RegisterWay ? SelectedRegion.area_code + "-" + accountNumber : accountNumber,
                language = "CN".Equals(SelectedRegion?.iso2) ? "ZH" : "EN",
                organization = "QuavoDex"
            };
            var response = await Server.SendCaptchas(request);
            if (response != null && response.code == 1)
            {
                Ticket60Seconds();
            }
            else
            {
                // Here the returned msg is treated as a resource key and translated, unlike the
                // server messages shown elsewhere.
                Message = response == null ? LanguageConfiguration.GetStringResource("StrSysServerError") : LanguageConfiguration.GetStringResource(response.msg);
            }
        }
        #endregion

        #region 60秒倒计时
        private bool _ShowGetVerification;
        public bool ShowGetVerification
        {
            get => _ShowGetVerification;
            set
            {
                if (_ShowGetVerification == value) return;
                _ShowGetVerification = value;
                OnPropertyChanged(nameof(ShowGetVerification));
            }
        }

        private string _StrSeconds;
        public string StrSeconds
        {
            get => _StrSeconds;
            set
            {
                if (string.Equals(_StrSeconds, value, StringComparison.Ordinal)) return;
                _StrSeconds = value;
                OnPropertyChanged(nameof(StrSeconds));
            }
        }

        /// <summary>
        /// Opens the window for checking a code. The send button is hidden, and StrSeconds formats
        /// the remaining seconds into the translated template once a second. When the count reaches
        /// zero or the screen stops being active, the send button returns and checking is disabled
        /// again.
        /// </summary>
        private async void Ticket60Seconds()
        {
            CanCheckAccountNumber = true;
            var temp = LanguageConfiguration.GetStringResource("StrVerificationSendAgain");
            Seconds = 60;
            StrSeconds = string.Format(temp, Seconds);
            ShowGetVerification = false;

            while (Seconds > 0 && IsActive)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
                if (ShowSuccess) break;
                Seconds--;
                StrSeconds = string.Format(temp, Seconds);
            }

            ShowGetVerification = true;
            CanCheckAccountNumber = false;
        }
        #endregion

        #region CheckAccountNumber
        private bool canCheckAccountNumber;
        public bool CanCheckAccountNumber
        {
            // Enabled only while the stored flag is set and the code is exactly six characters.
            // With the window open, "12345" keeps the button off and "123456" turns it on.
            get => canCheckAccountNumber && !string.IsNullOrEmpty(Verification) && Verification.Length == 6;
            set
            {
                if (canCheckAccountNumber == value) return;
                canCheckAccountNumber = value;
                OnPropertyChanged(nameof(CanCheckAccountNumber));
            }
        }

        public async void CheckAccountNumber()
        {
            // Disabled while the request runs so the same code is not checked twice at once.
            CanCheckAccountNumber = false;

            // Built the same way as the value the code was sent to.
            var accountNumber = RegisterWay ? SelectedRegion.area_code + "-" + PhoneNumber : EmailAddress;

            var response = await Server.CheckCaptchas(Verification, RegisterWay, accountNumber);
            if (response != null && response.code == 1)
            {
                // A correct code moves the user from the account panel to the password panel.
                ShowAccountNumber = ShowSuccess = false;
                ShowPassword = true;
                Message = string.Empty;
            }
            else
            {
                Message = LanguageConfiguration.GetStringResource("StrCaptchasError");
            }
            // Re-enabled after either outcome so a mistyped code can be corrected and tried again.
            CanCheckAccountNumber = true;
        }
        #endregion

        #region IsInserting
        private bool _IsInserting;
        public bool IsInserting
        {
            get => _IsInserting;
            set
            {
                if (_IsInserting == value) return;
                _IsInserting = value;
                OnPropertyChanged(nameof(CanComplete));
                OnPropertyChanged(nameof(IsInserting));
            }
        }
        #endregion

        #region Complete
        public bool CanComplete
        {
            // The guard checks only presence, a length of at least six and equal lengths;
            // equality, spaces and the password rule are left to Complete. For example, "Abcdef"
            // and "Abcdeg" enable the button but then fail the equality check.
            get => !IsInserting && !string.IsNullOrWhiteSpace(Password) && Password.Length >= 6
                    && !string.IsNullOrWhiteSpace(PasswordCheck) && PasswordCheck.Length >= 6
                    && Password.Length == PasswordCheck.Length;
        }
        public async void Complete()
        {
            Message = string.Empty;
            string tempPassword = Password.Trim();
            string tempPasswordCheck = PasswordCheck.Trim();
            // Trimming reveals leading or trailing whitespace through a change in length, and
            // Contains catches inner spaces. So " Abcdef" (seven characters, six after trimming)
            // is rejected here.
            if (tempPassword.Length != Password.Length || tempPasswordCheck.Length != PasswordCheck.Length || tempPassword.Contains(" ") || tempPasswordCheck.Contains(" "))
            {
                Message = LanguageConfiguration.GetStringResource("StrPasswordCantContainsSpace");
                return;
            }
            if (!tempPassword.Equals(tempPasswordCheck))
            {
                Message = LanguageConfiguration.GetStringResource("StrPasswordConfirmFailed");
                return;
            }
            // Applies the same rule as a password change.
            if (!Regex.IsMatch(tempPassword, ChangePasswordViewModel.PasswordRegex))
            {
                Message = LanguageConfiguration.GetStringResource("StrNewPasswordError");
                return;
            }

            // IsInserting turns the Complete guard off for the duration of the request and is
            // cleared after either outcome.
            IsInserting = true;
            // The account uses the same area-code, hyphen, number form as the code request, and
            // the region id comes from the selected region (0 when an e-mail sign-up has none).
            UsersRequest token = new UsersRequest
            {
                account = RegisterWay ? SelectedRegion.area_code + "-" + PhoneNumber : EmailAddress,
                password = tempPassword,
                organization_id = 1277810927843938305,
                region_id = SelectedRegion?.id ?? 0
            };
            var response = await Server.NewStudent(token);
            if (response != null && response.code == 1)
            {
                // Success shows the success panel and counts Seconds down from five. Sign-in
                // follows only if the screen is still active, so closing it during the wait
                // cancels the handover.
                ShowAccountNumber = ShowPassword = false;
                ShowSuccess = true;
                Message = string.Empty;
                Seconds = 5;
                while (Seconds > 0 && IsActive)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    Seconds--;
                }
                if (IsActive) GoSignIn();
            }
            else
            {
                // Any failure, including one with a server message, is reported as a generic
                // server error.
                Message = LanguageConfiguration.GetStringResource("StrSysServerError");
            }
            IsInserting = false;
        }
        #endregion

        #region GoSignIn
        public void GoSignIn()
        {
            LoginViewModel.LoginView.GoSignIn();
        }
        #endregion
    }
}
