// Stand-in for the Prism library, written from this project's callers.
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    /// <summary>
    /// A navigation target is registered under its type name, a dialog under the name given, else its type name.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterForNavigation<TView>();

        IContainerRegistry RegisterDialog<TView, TViewModel>(string name = null) where TViewModel : IDialogAware;
    }
}
