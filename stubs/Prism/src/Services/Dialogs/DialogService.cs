// Stand-in for the Prism library, written from this project's callers.
using Prism.Mvvm;
using Prism.Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Shows the view registered under the name in a modal window owned by the active (else main) window,
    /// titled by its view model. RequestClose closes it with that result, any other close gives None.
    /// Then OnDialogClosed and the callback.
    /// </summary>
    internal sealed class DialogService : IDialogService
    {
        private readonly UnityContainerExtension _container;

        public DialogService(UnityContainerExtension container)
        {
            _container = container;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)_container.Resolve(_container.Dialogs[name]);
            if (view.DataContext == null)
                ViewModelLocator.Wire(view);
            var dialogAware = (IDialogAware)view.DataContext;
            Window owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Application.Current.MainWindow;
            var window = new Window
            {
                Content = view,
                DataContext = dialogAware,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (owner != null && owner.IsLoaded)
                window.Owner = owner;
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IDialogAware.Title)));

            IDialogResult result = null;
            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            window.Closed += (s, e) =>
            {
                dialogAware.RequestClose -= requestClose;
                dialogAware.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };
            dialogAware.RequestClose += requestClose;
            dialogAware.OnDialogOpened(parameters);
            window.ShowDialog();
        }
    }
}
