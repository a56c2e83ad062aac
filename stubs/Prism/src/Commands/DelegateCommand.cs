// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private Func<bool> _canExecuteMethod = () => true;

        public DelegateCommand(Action executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public void Execute() => _executeMethod();

        /// <summary>
        /// The command can execute while the observed bool property is true; a change of that property
        /// raises CanExecuteChanged.
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            _canExecuteMethod = canExecuteExpression.Compile();
            Observe(canExecuteExpression);
            return this;
        }

        protected override bool CanExecute(object parameter) => _canExecuteMethod();

        protected override void Execute(object parameter) => Execute();
    }
}
