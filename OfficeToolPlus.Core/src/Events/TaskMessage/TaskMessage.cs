/*
 * Task status payload. Only Message raises change notification through SetProperty, so bindings
 * see its updates but not later changes to TaskID or MessageKind.
 */
using Prism.Mvvm;

namespace OfficeToolPlus.Core.Events.TaskMessage
{
    public class TaskMessage : BindableBase
    {
        private string _message;

        public string TaskID { get; set; }

        public string Message { get => _message;
            set => SetProperty(ref _message, value);
        }

        public TaskMessageKind MessageKind { get; set; }
    }
}
