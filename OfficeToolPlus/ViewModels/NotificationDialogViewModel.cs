/*
 * OnDialogOpened copies the dialog parameters into properties and raises one change covering all
 * of them. The view binds the icon, message, optional rich content and buttons to these
 * properties. A button's command closes the dialog with the ButtonResult named by its parameter.
 */
using OfficeToolPlus.Core.Notification;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows.Documents;

namespace OfficeToolPlus.ViewModels
{
    /// <summary>
    /// Shows the parameters that DialogServiceExtensions passes; the pressed button is the result.
    /// </summary>
    public class NotificationDialogViewModel : BindableBase, IDialogAware
    {
        private DelegateCommand<string> _closeDialogCommand;

        public event Action<IDialogResult> RequestClose;

        public string Title { get; private set; }

        public string Message { get; private set; }

        public FlowDocument Content { get; private set; }

        public NMessageIcon Icon { get; private set; }

        public NButtons Buttons { get; private set; }

        public NNormalButton NormalButton { get; private set; }

        /// <summary>
        /// Any value not listed gives empty text, so no symbol shows.
        /// </summary>
        public string IconText => Icon switch
        {
            NMessageIcon.Info => "ℹ",
            NMessageIcon.Question => "?",
            NMessageIcon.Warning => "⚠",
            NMessageIcon.Error => "⛔",
            _ => string.Empty
        };

        public bool ShowContent => Content != null;

        /// <summary>
        /// OK shows for every button set except YesNo, and Cancel only for OKCancel. So OKCancel
        /// shows OK and Cancel, while YesNo shows only Yes and No.
        /// </summary>
        public bool ShowOK => Buttons != NButtons.YesNo;

        public bool ShowCancel => Buttons == NButtons.OKCancel;

        public bool ShowYesNo => Buttons == NButtons.YesNo;

        /// <summary>
        /// Each flag marks one button as the default. At most one is true, since NormalButton holds
        /// a single value.
        /// </summary>
        public bool IsDefaultOK => NormalButton == NNormalButton.OK;

        public bool IsDefaultCancel => NormalButton == NNormalButton.Cancel;

        public bool IsDefaultYes => NormalButton == NNormalButton.Yes;

        public bool IsDefaultNo => NormalButton == NNormalButton.No;

        /// <summary>
        /// The parameter must be a ButtonResult name such as "OK" or "Yes"; any other string makes
        /// Enum.Parse throw.
        /// </summary>
        public DelegateCommand<string> CloseDialogCommand => _closeDialogCommand ??= new DelegateCommand<string>(button =>
            RequestClose?.Invoke(new DialogResult(Enum.Parse<ButtonResult>(button))));

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("title");
            Message = parameters.GetValue<string>("message");
            // When no paragraph was passed, Content stays null and ShowContent is false.
            if (parameters.GetValue<Paragraph>("content") is Paragraph paragraph)
                Content = new FlowDocument(paragraph);
            // An icon, button set or default button that was not passed reads as its enum's
            // default value.
            Icon = parameters.GetValue<NMessageIcon>("icon");
            Buttons = parameters.GetValue<NButtons>("buttons");
            NormalButton = parameters.GetValue<NNormalButton>("normalButton");
            // The setters are private and raise nothing. An empty name tells bindings that every
            // property changed, which also refreshes the derived Show, IsDefault and IconText
            // values.
            RaisePropertyChanged(string.Empty);
        }
    }
}
