// Stands in for the Stylet framework: ApplicationLoader, the bootstrappers and the StyletIoC container, written from LanleNex's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using StyletIoC;

[assembly: XmlnsDefinition("https://github.com/canton7/Stylet", "Stylet")]
[assembly: XmlnsPrefix("https://github.com/canton7/Stylet", "s")]

namespace StyletIoC
{
    public interface IContainer
    {
        T Get<T>(string key = null);
        T GetTypeOrAll<T>(string key = null);
    }
}

namespace Stylet
{
    /// <summary>Builds by constructor injection; the framework services and the container itself are singletons, everything else is transient. Keys are not used.</summary>
    internal sealed class IoCContainer : IContainer
    {
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public IoCContainer()
        {
            singletons[typeof(IContainer)] = this;
            singletons[typeof(IEventAggregator)] = new EventAggregator();
            singletons[typeof(IWindowManager)] = new WindowManager();
            singletons[typeof(IViewManager)] = ViewManager.Default;
        }

        public T Get<T>(string key = null) => (T)Get(typeof(T));

        /// <summary>
        /// Unlike StyletIoC, where GetTypeOrAll resolves an IEnumerable&lt;T&gt; to every
        /// registered implementation, this stub only forwards to Get, so a collection type falls
        /// through to constructor building.
        /// </summary>
        public T GetTypeOrAll<T>(string key = null) => Get<T>(key);

        internal object Get(Type type)
        {
            if (singletons.TryGetValue(type, out object instance)) return instance;
            if (type.IsAbstract || type.IsInterface) throw new InvalidOperationException("No binding for " + type.FullName);
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
        }
    }

    /// <summary>Put in App.xaml's resources; starts the bootstrapper when the application starts and disposes it on exit.</summary>
    public class ApplicationLoader : ResourceDictionary
    {
        private BootstrapperBase bootstrapper;

        public BootstrapperBase Bootstrapper
        {
            get => bootstrapper;
            set
            {
                bootstrapper = value;
                Application app = Application.Current;
                value.Application = app;
                app.Startup += (s, e) => value.Start();
                app.Exit += (s, e) => value.Dispose();
            }
        }
    }

    public abstract class BootstrapperBase : IDisposable
    {
        private readonly IoCContainer container = new IoCContainer();

        public Application Application { get; internal set; }

        protected IContainer Container => container;

        /// <summary>
        /// Stylet's Start also takes the command-line args and runs its configure steps and
        /// OnLaunch around Launch; this stub only runs OnStart and then Launch.
        /// </summary>
        internal void Start()
        {
            OnStart();
            Launch();
        }

        protected virtual void OnStart() { }

        protected abstract void Launch();

        protected object GetInstance(Type type) => container.Get(type);

        public virtual void Dispose() { }
    }

    public abstract class Bootstrapper<TRootViewModel> : BootstrapperBase where TRootViewModel : class
    {
        private TRootViewModel rootViewModel;

        protected TRootViewModel RootViewModel => rootViewModel ??= (TRootViewModel)GetInstance(typeof(TRootViewModel));

        /// <summary>Shows the root view model's window.</summary>
        protected override void Launch() => ((WindowManager)GetInstance(typeof(IWindowManager))).CreateWindow(RootViewModel, false).Show();
    }
}
