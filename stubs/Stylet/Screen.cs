// Stands in for the Stylet framework: PropertyChangedBase, Screen and the conductors, written from LanleNex's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Stylet
{
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyOfPropertyChange<T>(Expression<Func<T>> property) => OnPropertyChanged(((MemberExpression)property.Body).Member.Name);

        protected void NotifyOfPropertyChange([CallerMemberName] string propertyName = "") => OnPropertyChanged(propertyName);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public interface IScreen { }

    internal interface IConductor { void CloseItem(Screen item); }

    public class Screen : PropertyChangedBase, IScreen
    {
        private bool initialActivated;
        internal IConductor Parent;
        internal bool Dialog;

        public UIElement View { get; private set; }

        public bool IsActive { get; private set; }

        internal virtual void Activate()
        {
            if (IsActive) return;
            IsActive = true;
            OnPropertyChanged(nameof(IsActive));
            if (!initialActivated)
            {
                initialActivated = true;
                OnInitialActivate();
            }
            OnActivate();
        }

        internal virtual void Deactivate()
        {
            if (!IsActive) return;
            IsActive = false;
            OnPropertyChanged(nameof(IsActive));
            OnDeactivate();
        }

        internal virtual void Close()
        {
            Deactivate();
            OnClose();
            AttachView(null);
        }

        internal void AttachView(UIElement view)
        {
            if (View is FrameworkElement old) old.Loaded -= ViewLoaded;
            View = view;
            if (view is FrameworkElement fe) fe.Loaded += ViewLoaded;
        }

        private void ViewLoaded(object sender, RoutedEventArgs e) => OnViewLoaded();

        protected virtual void OnInitialActivate() { }
        protected virtual void OnActivate() { }
        protected virtual void OnDeactivate() { }
        protected virtual void OnViewLoaded() { }
        protected virtual void OnClose() { }

        /// <summary>Closes this screen: its conductor removes it, or its window closes with the dialog result.</summary>
        public void RequestClose(bool? dialogResult = null)
        {
            // Stylet's Screen always closes through its parent (windows and dialogs get a window
            // conductor as parent), asks CanCloseAsync first, and throws when there is no parent.
            // This stub closes a found window directly, asks no guard, and does nothing when it
            // has neither a parent nor a window.
            if (Parent != null)
            {
                Parent.CloseItem(this);
            }
            else if (View != null && Window.GetWindow(View) is Window w)
            {
                if (Dialog && dialogResult != null) w.DialogResult = dialogResult;
                else w.Close();
            }
        }
    }

    /// <summary>Owns one active item; activating another closes the previous one.</summary>
    public class Conductor<T> : Screen, IConductor where T : class
    {
        private T activeItem;
        public T ActiveItem => activeItem;

        public virtual void ActivateItem(T item)
        {
            if (ReferenceEquals(item, activeItem))
            {
                if (IsActive) (item as Screen)?.Activate();
                return;
            }
            // Stylet's conductor first awaits CanCloseAsync on the current item and keeps that
            // item when the answer is false. Here the switch always happens.
            ChangeActiveItem(item, true);
        }

        private protected void ChangeActiveItem(T item, bool closePrevious)
        {
            T old = activeItem;
            (old as Screen)?.Deactivate();
            activeItem = item;
            if (item is Screen s)
            {
                s.Parent = this;
                if (IsActive) s.Activate();
            }
            OnPropertyChanged(nameof(ActiveItem));
            if (closePrevious) CloseChild(old);
        }

        private protected static void CloseChild(T item)
        {
            if (item is Screen s)
            {
                s.Close();
                s.Parent = null;
            }
            (item as IDisposable)?.Dispose();
        }

        internal override void Activate()
        {
            base.Activate();
            (activeItem as Screen)?.Activate();
        }

        internal override void Deactivate()
        {
            (activeItem as Screen)?.Deactivate();
            base.Deactivate();
        }

        internal override void Close()
        {
            CloseItems();
            base.Close();
        }

        private protected virtual void CloseItems() => ChangeActiveItem(null, true);

        private protected virtual void CloseItem(T item)
        {
            if (ReferenceEquals(item, activeItem)) ChangeActiveItem(null, true);
        }

        void IConductor.CloseItem(Screen item) => CloseItem(item as T);

        /// <summary>Activating an item keeps the previous one in a history; GoBack closes (and disposes) the active item and returns to the previous one.</summary>
        public class StackNavigation : Conductor<T>
        {
            private readonly List<T> history = new List<T>();

            public override void ActivateItem(T item)
            {
                if (ReferenceEquals(item, ActiveItem))
                {
                    base.ActivateItem(item);
                    return;
                }
                history.Remove(item);
                if (ActiveItem != null) history.Add(ActiveItem);
                ChangeActiveItem(item, false);
            }

            public void GoBack()
            {
                T previous = null;
                if (history.Count > 0)
                {
                    previous = history[history.Count - 1];
                    history.RemoveAt(history.Count - 1);
                }
                ChangeActiveItem(previous, true);
            }

            private protected override void CloseItem(T item)
            {
                if (ReferenceEquals(item, ActiveItem)) GoBack();
                else if (history.Remove(item)) CloseChild(item);
            }

            private protected override void CloseItems()
            {
                foreach (T item in history) CloseChild(item);
                history.Clear();
                base.CloseItems();
            }
        }
    }
}
