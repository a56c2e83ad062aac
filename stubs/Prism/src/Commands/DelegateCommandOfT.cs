// Stand-in for the Prism library, written from this project's callers.
using System;

namespace Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public void Execute(T parameter) => _executeMethod(parameter);

        protected override bool CanExecute(object parameter) => true;

        /// <summary>
        /// A parameter of another type runs with default here; Prism casts and throws.
        /// </summary>
        protected override void Execute(object parameter) => Execute(parameter is T value ? value : default);
    }
}
