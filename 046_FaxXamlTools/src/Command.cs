using System;
using System.Windows.Input;

namespace Fax.XamlTools
{
    /// <summary>
    /// An <see cref="ICommand"/> that runs the given actions. <see cref="CanExecuteChanged"/> is
    /// <see cref="CommandManager.RequerySuggested"/>, so WPF re-asks <see cref="CanExecute"/> on its
    /// own, and <see cref="CommandManager.InvalidateRequerySuggested"/> makes it ask at once.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> executeAction;
        private readonly Func<object, bool> canExecuteFunction;

        /// <param name="executeAction">Runs when the command executes.</param>
        /// <param name="canExecuteFunction">Tells whether the command can execute; null means always.</param>
        public Command(Action<object> executeAction, Func<object, bool> canExecuteFunction = null)
        {
            if (executeAction == null)
                throw new ArgumentNullException("executeAction");
            this.executeAction = executeAction;
            this.canExecuteFunction = canExecuteFunction;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter)
        {
            return canExecuteFunction == null || canExecuteFunction(parameter);
        }

        public virtual void Execute(object parameter)
        {
            executeAction(parameter);
        }

        /// <summary>Makes WPF ask <see cref="CanExecute"/> again.</summary>
        public void UpdateCanExecute()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
