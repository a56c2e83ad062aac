// Stand-in for the Prism library, written from this project's callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// CanExecuteChanged is posted to the SynchronizationContext current at construction (the UI's), or
    /// raised directly when there was none.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand, IActiveAware
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private bool _isActive;

        public event EventHandler CanExecuteChanged;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                    return;
                _isActive = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RaiseCanExecuteChanged() => Raise(_context, CanExecuteChanged, this);

        internal static void Raise(SynchronizationContext context, EventHandler handler, object sender)
        {
            if (handler == null)
                return;
            if (context != null)
                context.Post(_ => handler(sender, EventArgs.Empty), null);
            else
                handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged whenever the owner of the property in <c>() =&gt; Owner.Property</c>
        /// reports that property changed.
        /// </summary>
        protected void Observe(LambdaExpression propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            object owner = member.Expression is ConstantExpression constant
                ? constant.Value
                : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            if (owner is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member.Member.Name)
                        RaiseCanExecuteChanged();
                };
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);
    }
}
