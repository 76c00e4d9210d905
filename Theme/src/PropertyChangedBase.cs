/*
 * Derived view models notify bindings by calling OnPropertyChanged with a property name; nothing
 * is raised automatically.
 */
using System.ComponentModel;

namespace Theme
{
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyname)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }
    }
}
