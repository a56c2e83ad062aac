/*
 * Shortcuts that pack a title, a body and options into DialogParameters and open the dialog
 * registered as "NotificationDialog" through the modal ShowDialog. String bodies go under
 * "message" and Paragraph bodies under "content". Only the longer overloads add the icon, buttons
 * and normalButton keys or pass a callback.
 */
using Prism.Services.Dialogs;
using System.Windows.Documents;

namespace OfficeToolPlus.Core.Notification
{
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// No icon key is added and no callback is passed, so the dialog's result is discarded.
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string title, string message)
        {
            var dialogParameters = new DialogParameters
            {
                { "title", title },
                { "message", message }
            };

            dialogService.ShowDialog("NotificationDialog", dialogParameters, null);
        }

        /// <summary>
        /// When the icon is left out, a call with three strings binds to the overload above,
        /// because C# prefers the candidate that needs no default arguments.
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string title, string message, NMessageIcon messageIcon = NMessageIcon.None)
        {
            var dialogParameters = new DialogParameters
            {
                { "title", title },
                { "message", message },
                { "icon", messageIcon }
            };

            dialogService.ShowDialog("NotificationDialog", dialogParameters, null);
        }

        public static void ShowNotification(this IDialogService dialogService, string title, Paragraph message)
        {
            var dialogParameters = new DialogParameters
            {
                { "title", title },
                { "content", message }
            };

            dialogService.ShowDialog("NotificationDialog", dialogParameters, null);
        }

        /// <summary>
        /// callBack receives the dialog result once the modal dialog closes; when it is null, the
        /// result is discarded.
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string title, string message, NMessageIcon messageIcon = NMessageIcon.None, NButtons buttons = NButtons.OK, NNormalButton normalButton = NNormalButton.None, System.Action<IDialogResult> callBack = null)
        {
            var dialogParameters = new DialogParameters
            {
                { "title", title },
                { "message", message },
                { "icon", messageIcon },
                { "buttons", buttons },
                { "normalButton", normalButton }
            };

            dialogService.ShowDialog("NotificationDialog", dialogParameters, callBack);
        }

        /// <summary>
        /// Same as the string overload, except the body is a rich-text Paragraph sent under
        /// "content".
        /// </summary>
        public static void ShowNotification(this IDialogService dialogService, string title, Paragraph message, NMessageIcon messageIcon = NMessageIcon.None, NButtons buttons = NButtons.OK, NNormalButton normalButton = NNormalButton.None, System.Action<IDialogResult> callBack = null)
        {
            var dialogParameters = new DialogParameters
            {
                { "title", title },
                { "content", message },
                { "icon", messageIcon },
                { "buttons", buttons },
                { "normalButton", normalButton }
            };

            dialogService.ShowDialog("NotificationDialog", dialogParameters, callBack);
        }
    }
}
