// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
        IModuleCatalog AddModule<T>() where T : IModule;
    }

    internal sealed class ModuleCatalog : IModuleCatalog
    {
        internal List<Type> Modules { get; } = new List<Type>();

        public IModuleCatalog AddModule<T>() where T : IModule
        {
            Modules.Add(typeof(T));
            return this;
        }
    }
}
