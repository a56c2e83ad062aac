/*
 * Keeps the list of pop-up messages shown by the notification panel, fed by PopMessageSentEvent
 * from the event aggregator. Each received message is added on the UI thread, with a system sound
 * for the error, warning and success kinds. Info and success messages are then removed after seven
 * seconds by a background task. The remove command and the button command also take messages off
 * the list, and the button command then runs the action paired with the message.
 */
using OfficeToolPlus.Core.Events.PopMessage;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeToolPlus.Modules.Notification.ViewModels
{
    public class NotificationPanelViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private ObservableCollection<PopMessage> _messageList;

        private DelegateCommand<PopMessage> _removeMessage;
        private DelegateCommand<List<object>> _executeButtonCommand;

        public ObservableCollection<PopMessage> MessageList
        {
            get => _messageList ?? (_messageList = new ObservableCollection<PopMessage>());
            set => SetProperty(ref _messageList, value);
        }

        public NotificationPanelViewModel(IEventAggregator ea)
        {
            _ea = ea;
            ea.GetEvent<PopMessageSentEvent>().Subscribe(MessageReceived);
        }

        private void MessageReceived(PopMessage message)
        {
            // Invoke runs synchronously on the UI thread, because the handler runs on the
            // publishing thread and the bound collection must change on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessageList.Add(message);
                switch (message.MessageKind)
                {
                    case PopMessageIcon.Error:
                        SystemSounds.Hand.Play();
                        break;

                    case PopMessageIcon.Warning:
                        SystemSounds.Exclamation.Play();
                        break;

                    case PopMessageIcon.Success:
                        SystemSounds.Asterisk.Play();
                        break;
                }
            }));

            // Error and warning messages stay until dismissed; only info and success ones expire.
            if (message.MessageKind == PopMessageIcon.Info || message.MessageKind == PopMessageIcon.Success)
            {
                ScheduleToRemove(message);
            }
        }

        private void ScheduleToRemove(PopMessage message)
        {
            Task.Run(() =>
            {
                // This blocks a pool thread for 7000 ms, and the removal does nothing if the
                // message was already dismissed.
                Thread.Sleep(7 * 1000);
                Application.Current.Dispatcher.Invoke(new Action(() => { MessageList.Remove(message); }));
            });
        }

        public DelegateCommand<PopMessage> RemoveMessage =>
            _removeMessage ?? (_removeMessage = new DelegateCommand<PopMessage>(ExecuteRemoveMessage));

        private void ExecuteRemoveMessage(PopMessage parameter)
        {
            MessageList.Remove(parameter);
        }

        public DelegateCommand<List<object>> ExecuteButtonCommand =>
            _executeButtonCommand ?? (_executeButtonCommand =
                new DelegateCommand<List<object>>(ExecuteExecuteButtonCommand));

        private void ExecuteExecuteButtonCommand(List<object> parameter)
        {
            if (parameter != null)
            {
                // Index 0 holds the message and index 1 the action, in the converter's order, and
                // the message is removed before the action runs.
                var popMessage = parameter[0] as PopMessage;
                if (popMessage != null) RemoveMessage.Execute(popMessage);

                var method = parameter[1] as Action;
                method?.Invoke();
            }
        }
    }
}
