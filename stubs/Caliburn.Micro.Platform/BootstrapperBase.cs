// Stand-in for Caliburn.Micro's WPF part (Caliburn.Micro.Platform): the application bootstrapper,
// reduced to what the program's Bootstrapper calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        readonly bool useApplication;
        bool initialized;

        protected BootstrapperBase(bool useApplication)
        {
            this.useApplication = useApplication;
        }

        // Hands the view assemblies to ViewLocator, sets up IoC and the WPF platform provider, and runs
        // OnStartup when the application starts.
        protected void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            // Without a container, services are created on request.
            IoC.GetInstance = (service, key) => Activator.CreateInstance(service);
            IoC.GetAllInstances = service => new[] { Activator.CreateInstance(service) };
            IoC.BuildUp = instance => { };
            PlatformProvider.Current = new XamlPlatformProvider();
            ViewLocator.SetAssemblies(SelectAssemblies());
            if (useApplication && Application.Current != null)
                Application.Current.Startup += (sender, e) => OnStartup(sender, e);
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            var entry = Assembly.GetEntryAssembly();
            return entry == null ? new Assembly[0] : new[] { entry };
        }

        protected void DisplayRootViewFor<T>()
        {
            new WindowManager().ShowWindow(Activator.CreateInstance(typeof(T)));
        }
    }
}
