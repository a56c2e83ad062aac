// Stand-in for the Prism library, written from this project's callers.
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    /// <summary>
    /// A navigation target or dialog is registered under its type name unless a name is given.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<T>(T instance);

        IContainerRegistry RegisterForNavigation<TView>(string name = null);

        IContainerRegistry RegisterDialog<TView>(string name = null);

        IContainerRegistry RegisterDialog<TView, TViewModel>(string name = null) where TViewModel : IDialogAware;
    }
}
