/*
 * Wraps a caller-supplied action and an optional predicate as a WPF command. Bound controls run
 * the action and ask the predicate whether they are enabled, but they only ask again after
 * RefreshCanExecute raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Theme
{
    public class DelegateCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private Action<object> ExecuteAction { get; set; }

        private Func<object, bool> CanExecuteFunc { get; set; }

        public DelegateCommand(Action<object> action, Func<object, bool> func = null)
        {

            this.ExecuteAction = action;
            this.CanExecuteFunc = func;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate, the command always counts as executable.
            if (this.CanExecuteFunc == null)
            {
                return true;
            }
            else
            {
                return CanExecuteFunc(parameter);
            }
        }

        /// <summary>
        /// Call this after any state the predicate reads has changed.
        /// </summary>
        public void RefreshCanExecute()
        {
            if (this.CanExecuteChanged != null)
                this.CanExecuteChanged(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            this.ExecuteAction(parameter);
        }
    }
}
