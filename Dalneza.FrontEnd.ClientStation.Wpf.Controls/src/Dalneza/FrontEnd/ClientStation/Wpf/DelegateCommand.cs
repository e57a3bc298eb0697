using System;
using System.Windows.Input;

namespace Dalneza.FrontEnd.ClientStation.Wpf
{
    /// <summary>
    /// A command that runs a delegate, enabled while its optional predicate allows it. Its owner
    /// calls <see cref="RaiseCanExecuteChanged"/> when the predicate's answer may have changed.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Tells the bound controls to ask <see cref="CanExecute"/> again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Commands held as <see cref="ICommand"/>: a delegate command re-checks whether it can run.
    /// </summary>
    public static class CommandExtensions
    {
        public static void RaiseCanExecute(this ICommand command)
        {
            var delegateCommand = command as DelegateCommand;
            if (delegateCommand != null)
            {
                delegateCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
