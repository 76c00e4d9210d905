/*
 * Hosts the login window as a Stylet conductor that shows either the sign-in screen or the
 * register screen, starting with sign-in. It listens on the event aggregator for a LoginSuccess
 * message, then loads the session's avatar into a static image and closes itself.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LanleNex.ViewModel.Login;
using Theme;
using Stylet;

namespace LanleNex.ViewModel
{
    /// <summary>
    /// 登录视图模型
    /// </summary>
    public class LoginViewModel: Conductor<IScreen>, IHandle<LoginSuccess>
    {
        /// <summary>
        /// Holds the most recently constructed instance, assigned as the constructor's last step.
        /// </summary>
        public static LoginViewModel LoginView { get; private set; }
        private SignInViewModel SignInVM
        {
            get { return signInVM; }
            set
            {
                if (Equals(signInVM, value)) return;
                signInVM = value;
                OnPropertyChanged(nameof(SignInVM));
            }
        }
        private RegisterViewModel RegisterVM
        {
            get { return registerVM; }
            set
            {
                if (Equals(registerVM, value)) return;
                registerVM = value;
                OnPropertyChanged(nameof(RegisterVM));
            }
        }

        private SignInViewModel signInVM;
        private RegisterViewModel registerVM;

        public LoginViewModel(IEventAggregator eventAggregator,SignInViewModel signin,RegisterViewModel register)
        {
            SignInVM = signin;
            RegisterVM = register;
            // Runs after both screens are assigned, because before that SignInVM is still null.
            GoSignIn();
            eventAggregator.Subscribe(this);

            LoginView = this;
        }

        public static BitmapImage AvatarImage { get; private set; }

        public void Handle(LoginSuccess message)
        {
            // Builds the image from the session's avatar address and keeps it static, so it stays
            // available after this view closes.
            AvatarImage = new BitmapImage(new Uri(WebApiServer.LoginServer.Sessions.avatar));
            // Closes the view, passing true as the dialog result.
            RequestClose(true);
        }

        /// <summary>
        /// 转到登录界面
        /// </summary>
        public void GoSignIn()
        {
            ActivateItem(SignInVM);
        }

        /// <summary>
        /// 转到注册界面
        /// </summary>
        public void GoRegister()
        {
            ActivateItem(RegisterVM);
        }
    }
}
