/*
 * Cancel returns the shared shell to its previous screen, and Quit sends it to login.
 */
using Stylet;

namespace LanleNex.ViewModel.Login
{
    public class ConfirmExitViewModel : Screen
    {
        public void Cancel()
        {
            ShellViewModel.Shell.GoBack();
        }
        public void Quit()
        {
            ShellViewModel.Shell.GoLogin();
        }
    }
}
