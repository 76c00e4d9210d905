// Stands in for the Stylet framework: view manager, window manager and event aggregator, written from LanleNex's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Stylet
{
    public interface IViewManager
    {
        UIElement CreateAndBindViewForModelIfNecessary(object model);
    }

    /// <summary>X.ViewModel.Y.FooViewModel is shown by X.View.Y.FooView from the same assembly.</summary>
    public class ViewManager : IViewManager
    {
        internal static readonly ViewManager Default = new ViewManager();

        public UIElement CreateAndBindViewForModelIfNecessary(object model)
        {
            if (model is Screen { View: not null } screen) return screen.View;
            Type type = model.GetType();
            string[] parts = type.FullName.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i] == "ViewModel") parts[i] = "View";
            }
            string last = parts[parts.Length - 1];
            if (last.EndsWith("ViewModel")) parts[parts.Length - 1] = last.Substring(0, last.Length - "Model".Length);
            string name = string.Join(".", parts);
            // Stylet searches its configured view assemblies and throws
            // StyletViewLocationException. This stub looks only in the model's own assembly and
            // throws InvalidOperationException.
            Type viewType = type.Assembly.GetType(name) ?? throw new InvalidOperationException($"No view {name} for {type.FullName}");
            var view = (UIElement)Activator.CreateInstance(viewType);
            view.SetValue(Stylet.View.ActionTargetProperty, model);
            if (view is FrameworkElement fe) fe.DataContext = model;
            (model as Screen)?.AttachView(view);
            return view;
        }
    }

    public interface IWindowManager
    {
        bool? ShowDialog(object viewModel);
    }

    public class WindowManager : IWindowManager
    {
        public bool? ShowDialog(object viewModel) => CreateWindow(viewModel, true).ShowDialog();

        /// <summary>A view that is a Window is used as it is; another view is put in a new Window. The screen is active while the window is shown and not minimized, and closes with it.</summary>
        internal Window CreateWindow(object viewModel, bool dialog)
        {
            UIElement view = ViewManager.Default.CreateAndBindViewForModelIfNecessary(viewModel);
            // Stylet's window manager throws when the view is not a Window. Wrapping any other
            // view in a new Window is this stub's own behavior.
            Window window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            if (dialog && Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window) is Window owner) window.Owner = owner;
            if (viewModel is Screen screen)
            {
                screen.Dialog = dialog;
                window.StateChanged += (s, e) =>
                {
                    if (window.WindowState == WindowState.Minimized) screen.Deactivate();
                    else screen.Activate();
                };
                window.Closed += (s, e) => screen.Close();
                screen.Activate();
            }
            return window;
        }
    }

    public interface IHandle<in TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object handler, params string[] channels);
        void Publish(object message, params string[] channels);
    }

    /// <summary>Holds subscribers weakly; Publish calls Handle on every subscriber of a shared channel that handles the message's type, on the publishing thread.</summary>
    public class EventAggregator : IEventAggregator
    {
        private static readonly string[] DefaultChannel = { "" };
        private readonly List<(WeakReference<object> Handler, string[] Channels)> subscribers = new List<(WeakReference<object>, string[])>();

        public void Subscribe(object handler, params string[] channels)
        {
            // Subscribing the same handler again adds a second entry, so Publish calls it once per
            // entry. Stylet instead adds the new channels to the handler's one existing
            // subscription.
            lock (subscribers) subscribers.Add((new WeakReference<object>(handler), channels.Length == 0 ? DefaultChannel : channels));
        }

        public void Publish(object message, params string[] channels)
        {
            if (channels.Length == 0) channels = DefaultChannel;
            var handlers = new List<object>();
            lock (subscribers)
            {
                subscribers.RemoveAll(s => !s.Handler.TryGetTarget(out _));
                foreach (var s in subscribers)
                {
                    if (s.Handler.TryGetTarget(out object h) && s.Channels.Intersect(channels).Any()) handlers.Add(h);
                }
            }
            foreach (object h in handlers)
            {
                foreach (Type i in h.GetType().GetInterfaces())
                {
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>) && i.GetGenericArguments()[0].IsInstanceOfType(message))
                        i.GetMethod("Handle").Invoke(h, new[] { message });
                }
            }
        }
    }
}
