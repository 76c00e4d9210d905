/*
 * Screen holding a web address and title for binding, both compared ordinally so that only a real
 * text change notifies. Back hands navigation to the shell's GoBack.
 */
using System;
using Stylet;

namespace LanleNex.ViewModel.Class
{
    public class WebPlayViewModel : Screen
    {
        private string address;

        public string Address
        {
            get { return address; }
            set
            {
                if (string.Equals(address, value, StringComparison.Ordinal))
                    return;
                address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        #region 切换界面

        public void Back()
        {
            ShellViewModel.Shell.GoBack();
        }

        #endregion
    }
}
