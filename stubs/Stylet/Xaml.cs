// Stands in for the Stylet framework: the s:View.Model host and the s:Action markup extension, written from LanleNex's needs.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Stylet
{
    public static class View
    {
        /// <summary>On a ContentControl/ContentPresenter: shows the view of the bound model, created and bound by the view manager.</summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, (d, e) =>
        {
            UIElement view = e.NewValue == null ? null : ViewManager.Default.CreateAndBindViewForModelIfNecessary(e.NewValue);
            if (d is ContentControl cc) cc.Content = view;
            else if (d is ContentPresenter cp) cp.Content = view;
        }));

        public static object GetModel(DependencyObject obj) => obj.GetValue(ModelProperty);

        public static void SetModel(DependencyObject obj, object value) => obj.SetValue(ModelProperty, value);

        /// <summary>The view model of the enclosing view (set by the view manager, inherited), so actions inside item templates still reach it.</summary>
        internal static readonly DependencyProperty ActionTargetProperty = DependencyProperty.RegisterAttached("ActionTarget", typeof(object), typeof(View), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    }

    /// <summary>{s:Action Method}: on a Command property or on an event, calls the public method Method of the view model (else the DataContext), guarded by its Can{Method} property.
    /// A one-parameter method gets the CommandParameter, or on an event the event args when they fit, else the sender's DataContext.</summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class ActionExtension : MarkupExtension
    {
        public ActionExtension() { }

        public ActionExtension(string method) => Method = method;

        [ConstructorArgument("method")]
        public string Method { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (target?.TargetObject is not DependencyObject element) return this;
            var action = new ActionCommand(element, Method);
            Type handlerType = target.TargetProperty switch
            {
                EventInfo ei => ei.EventHandlerType,
                MethodInfo mi => mi.GetParameters()[1].ParameterType,
                _ => null,
            };
            if (handlerType == null) return action;
            action.IsEvent = true;
            return Delegate.CreateDelegate(handlerType, action, typeof(ActionCommand).GetMethod(nameof(ActionCommand.OnEvent)));
        }
    }

    internal sealed class ActionCommand : ICommand
    {
        private readonly DependencyObject element;
        private readonly string method;
        private INotifyPropertyChanged hooked;
        internal bool IsEvent;

        public event EventHandler CanExecuteChanged;

        public ActionCommand(DependencyObject element, string method)
        {
            this.element = element;
            this.method = method;
            if (element is FrameworkElement fe)
            {
                fe.DataContextChanged += (s, e) => Refresh();
                fe.Loaded += (s, e) => Refresh();
                fe.Unloaded += (s, e) => Hook(null);
            }
            else if (element is FrameworkContentElement fce)
            {
                fce.DataContextChanged += (s, e) => Refresh();
                fce.Loaded += (s, e) => Refresh();
                fce.Unloaded += (s, e) => Hook(null);
            }
        }

        private object Target => element.GetValue(View.ActionTargetProperty) ?? element.GetValue(FrameworkElement.DataContextProperty);

        public bool CanExecute(object parameter)
        {
            object target = Target;
            return target != null && target.GetType().GetProperty("Can" + method)?.GetValue(target) is not false;
        }

        public void Execute(object parameter) => Invoke(p => parameter);

        public void OnEvent(object sender, EventArgs e)
        {
            if (CanExecute(null)) Invoke(p => p.IsInstanceOfType(e) ? e : (sender as FrameworkElement)?.DataContext ?? (sender as FrameworkContentElement)?.DataContext);
        }

        private void Invoke(Func<Type, object> argument)
        {
            object target = Target;
            // Stylet reports a missing method as ActionNotFoundException when the target is set.
            // This stub throws InvalidOperationException, and only when the action runs.
            MethodInfo m = target?.GetType().GetMethods().FirstOrDefault(x => x.Name == method) ?? throw new InvalidOperationException($"No public method {method} on {target}");
            object[] args = m.GetParameters().Select(p =>
            {
                object v = argument(p.ParameterType);
                return v == null || p.ParameterType.IsInstanceOfType(v) ? v : Convert.ChangeType(v, p.ParameterType, CultureInfo.InvariantCulture);
            }).ToArray();
            m.Invoke(target, args);
        }

        private void Refresh()
        {
            Hook(Target as INotifyPropertyChanged);
            RaiseCanExecuteChanged();
        }

        private void Hook(INotifyPropertyChanged target)
        {
            if (ReferenceEquals(target, hooked)) return;
            if (hooked != null) hooked.PropertyChanged -= TargetPropertyChanged;
            hooked = target;
            if (hooked != null) hooked.PropertyChanged += TargetPropertyChanged;
        }

        private void TargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + method) RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            if (!element.Dispatcher.CheckAccess())
            {
                element.Dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
                return;
            }
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            // on an event, a Can{Method} guard enables or disables the element itself
            object target = Target;
            if (IsEvent && element is UIElement ui && target?.GetType().GetProperty("Can" + method) != null) ui.IsEnabled = CanExecute(null);
        }
    }
}
