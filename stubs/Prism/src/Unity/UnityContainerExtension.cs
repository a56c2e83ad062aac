// Stand-in for the Prism library, written from this project's callers.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using Unity;

namespace Prism.Unity
{
    /// <summary>
    /// Both container interfaces over one Unity container; it also keeps the names of navigation
    /// targets and dialogs.
    /// </summary>
    internal sealed class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        private readonly IUnityContainer _container = new UnityContainer();

        internal Dictionary<string, Type> NavigationTargets { get; } = new Dictionary<string, Type>();

        internal Dictionary<string, Type> Dialogs { get; } = new Dictionary<string, Type>();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>();
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterSingleton<TFrom, TTo>();
            return this;
        }

        public UnityContainerExtension RegisterInstance<T>(T instance)
        {
            _container.RegisterInstance(instance);
            return this;
        }

        /// <summary>
        /// Prism also takes an optional name here and registers the view with the container; this
        /// stub only records the type under its class name.
        /// </summary>
        public IContainerRegistry RegisterForNavigation<TView>()
        {
            NavigationTargets[typeof(TView).Name] = typeof(TView);
            return this;
        }

        public IContainerRegistry RegisterDialog<TView, TViewModel>(string name = null) where TViewModel : IDialogAware
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
            Dialogs[name ?? typeof(TView).Name] = typeof(TView);
            return this;
        }

        public object Resolve(Type type) => _container.Resolve(type);

        public T Resolve<T>() => _container.Resolve<T>();
    }
}
