// Stand-in for the Prism library, written from this project's callers.
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Prism.Unity
{
    /// <summary>
    /// The start: registers the Prism services and the app's types, builds the modules (all RegisterTypes
    /// in catalog order, then all OnInitialized), creates the shell (its XAML regions register as they are
    /// named) and shows it.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = new UnityContainerExtension();
            Container = container;
            ViewModelLocator.Resolver = container.Resolve;
            var regionManager = new RegionManager(container);
            RegionManager.Current = regionManager;
            container.RegisterInstance<IContainerProvider>(container)
                .RegisterInstance<IContainerRegistry>(container)
                .RegisterInstance<IEventAggregator>(new EventAggregator())
                .RegisterInstance<IRegionManager>(regionManager)
                .RegisterInstance<IDialogService>(new DialogService(container));
            RegisterTypes(container);
            var catalog = new ModuleCatalog();
            ConfigureModuleCatalog(catalog);
            List<IModule> modules = catalog.Modules.Select(t => (IModule)container.Resolve(t)).ToList();
            modules.ForEach(m => m.RegisterTypes(container));
            modules.ForEach(m => m.OnInitialized(container));
            MainWindow = CreateShell();
            MainWindow?.Show();
        }

        protected abstract Window CreateShell();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }
    }
}
