/*
 * Checks the host typed on the tools page on a worker thread and reports the outcome as a pop
 * message through the event aggregator. The three-way result picks a localized message, which is
 * filled with the resolved address and the measured time.
 */
using System;
using System.Threading.Tasks;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Modules.Tools.Tool;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace OfficeToolPlus.Modules.Tools.ViewModels
{
    public class ToolsContentViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private string _host;
        private DelegateCommand _checkKMSHostCommand;

        public ToolsContentViewModel(IEventAggregator ea)
        {
            _ea = ea;
        }

        public string Host
        {
            get => _host;
            set => SetProperty(ref _host, value);
        }

        public DelegateCommand CheckKMSHostCommand => _checkKMSHostCommand ??= new DelegateCommand(ExecuteCheckKMSHostCommand);

        /// <summary>
        /// This is async void because it is a command handler. Every exception is caught here,
        /// since one escaping an async void method is rethrown on the UI context instead of
        /// reaching a caller.
        /// </summary>
        private async void ExecuteCheckKMSHostCommand()
        {
            var host = Host ?? string.Empty;
            // The lambda captures these locals, so the out values written on the worker thread are
            // read here after the await. A value of -1 means no time was measured.
            int checkTime = -1;
            string address = null;
            try
            {
                var result = await Task.Run(() => KMSHostChecker.Check(host, out checkTime, out address));
                // true, null and false select three different messages. Only false is treated as a
                // warning; null shares the info icon with success.
                var key = result == true ? "KMSHostRequestSent" : result == null ? "KMSHostReachable" : "KMSHostCheckFailed";
                // {0} is the address that came back, or the typed host if none did. {1} is, for
                // example, "35 ms", or "-" when checkTime stayed negative.
                var message = string.Format(AppHelper.GetString(key), address ?? host, checkTime < 0 ? "-" : checkTime + " ms");
                SendPopMessage(AppHelper.GetString("Message"), message, result == false ? PopMessageIcon.Warning : PopMessageIcon.Info);
            }
            catch (Exception ex)
            {
                SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
            }
        }

        private void SendPopMessage(string caption, string message, PopMessageIcon messageKind)
        {
            _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage { Caption = caption, Message = message, MessageKind = messageKind });
        }
    }
}
