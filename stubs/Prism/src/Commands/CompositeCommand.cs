// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Executes every registered command. With monitorCommandActivity, a registered IActiveAware command
    /// takes part only while it is active. It can execute when at least one command takes part and all
    /// of those can execute.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();
        private readonly bool _monitorCommandActivity;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public CompositeCommand(bool monitorCommandActivity = false)
        {
            _monitorCommandActivity = monitorCommandActivity;
        }

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            _commands.Add(command);
            command.CanExecuteChanged += OnCommandChanged;
            if (_monitorCommandActivity && command is IActiveAware activeAware)
                activeAware.IsActiveChanged += OnCommandChanged;
            RaiseCanExecuteChanged();
        }

        public bool CanExecute(object parameter)
        {
            List<ICommand> taking = TakingPart();
            return taking.Count > 0 && taking.All(c => c.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (ICommand command in TakingPart())
                command.Execute(parameter);
        }

        private List<ICommand> TakingPart() =>
            _commands.Where(c => !_monitorCommandActivity || !(c is IActiveAware a) || a.IsActive).ToList();

        private void OnCommandChanged(object sender, EventArgs e) => RaiseCanExecuteChanged();

        private void RaiseCanExecuteChanged() => DelegateCommandBase.Raise(_context, CanExecuteChanged, this);
    }
}
