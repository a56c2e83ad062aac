/*
 * Keeps the task panel's list of running tasks, fed by TaskSettedEvent messages: New adds an
 * entry, Exist updates the stored entry's Message, and Completed removes it. After each message,
 * the main window's taskbar progress switches between None and Indeterminate depending on whether
 * tasks remain. While any task remains, closing the main window is held back behind a yes/no
 * warning.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.TaskMessage;
using OfficeToolPlus.Core.Notification;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.Modules.Task.ViewModels
{
    public class TaskPanelViewModel : BindableBase
    {
        private readonly IEventAggregator _ea;
        private readonly IDialogService _dialogService;

        private ObservableCollection<TaskMessage> _taskList;

        public ObservableCollection<TaskMessage> TaskList
        {
            // Created on first read, so TaskList never returns null; assigning null just makes the
            // next read build a fresh empty list.
            get => _taskList ?? (_taskList = new ObservableCollection<TaskMessage>());
            set => SetProperty(ref _taskList, value);
        }

        public TaskPanelViewModel(IEventAggregator ea, IDialogService dialogService)
        {
            _dialogService = dialogService;
            _ea = ea;
            // Subscribed with Prism's default thread option, so ProcessTask runs on the
            // publisher's thread, which is why the dispatcher calls below are needed.
            _ea.GetEvent<TaskSettedEvent>().Subscribe(ProcessTask);
            Application.Current.MainWindow!.Closing += (obj, args) =>
            {
                if (TaskList.Count != 0)
                {
                    // The close is cancelled first because the dialog answers through a callback;
                    // answering No leaves the window open, and Yes ends the process with exit code
                    // 1.
                    args.Cancel = true;
                    _dialogService.ShowNotification(AppHelper.GetString("Warning"), AppHelper.GetString("QuesExit"), NMessageIcon.Warning, NButtons.YesNo, NNormalButton.No,result =>
                    {
                        if (result.Result == Prism.Services.Dialogs.ButtonResult.Yes)
                        {
                            Environment.Exit(1);
                        }
                    });
                }
            };
        }

        /// <summary>
        /// New appends the message itself, so later Exist messages change that stored instance's
        /// Message.
        /// </summary>
        private void ProcessTask(TaskMessage message)
        {
            if (message.MessageKind == TaskMessageKind.New)
            {
                lock (TaskList)
                {
                    // Collection changes go through the UI dispatcher because the bound list
                    // belongs to the UI thread; Invoke blocks until the add is done.
                    Application.Current.Dispatcher!.Invoke(() => { TaskList.Add(message); });
                }
            }
            else if (message.MessageKind == TaskMessageKind.Exist)
            {
                lock (TaskList)
                {
                    foreach (var v in TaskList)
                    {
                        // Only the first entry with a matching TaskID is touched; a message whose
                        // ID matches nothing is ignored.
                        if (v.TaskID.Equals(message.TaskID))
                        {
                            Application.Current.Dispatcher!.Invoke(() => { v.Message = message.Message; });
                            break;
                        }
                    }
                }
            }
            else if (message.MessageKind == TaskMessageKind.Completed)
            {
                lock (TaskList)
                {
                    foreach (var v in TaskList)
                    {
                        if (v.TaskID.Equals(message.TaskID))
                        {
                            Application.Current.Dispatcher!.Invoke(() => { TaskList.Remove(v); });
                            // Invoke is synchronous, so the item is already removed at this point;
                            // leaving the loop at once keeps the enumerator from moving over the
                            // changed list.
                            break;
                        }
                    }
                }
            }

            // Runs after every message. For example, a Completed message that removes the last
            // task leaves Count at 0, so Indeterminate becomes None; the first New turns None into
            // Indeterminate. Other progress states are left as they are.
            if (TaskList.Count == 0)
            {
                Application.Current.Dispatcher!.Invoke(() =>
                {
                    if (Application.Current.MainWindow!.TaskbarItemInfo!.ProgressState ==
                        System.Windows.Shell.TaskbarItemProgressState.Indeterminate)
                        Application.Current.MainWindow!.TaskbarItemInfo!.ProgressState =
                            System.Windows.Shell.TaskbarItemProgressState.None;
                });
            }
            else
            {
                Application.Current.Dispatcher!.Invoke(() =>
                {
                    if (Application.Current.MainWindow!.TaskbarItemInfo!.ProgressState ==
                        System.Windows.Shell.TaskbarItemProgressState.None)
                        Application.Current.MainWindow!.TaskbarItemInfo!.ProgressState =
                            System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                });
            }
        }
    }
}
