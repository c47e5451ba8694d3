/*
 * Adapts a pair of delegates to WPF's ICommand: Execute runs the action, CanExecute evaluates the
 * predicate, and change notification is handed to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace WinRecsUpdater
{
    public class ActionCommand : ICommand
    {
        private readonly Action action;
        private Func<bool> canExecute;
        /// <summary>
        /// Last result seen from the predicate; it starts false, so the first true result counts as
        /// a change.
        /// </summary>
        private bool _canExecute;

        public ActionCommand(Func<bool> canExecute, Action action)
        {
            this.canExecute = canExecute;
            this.action = action;
        }

        public ActionCommand(Action action)
            : this(() => true, action)
        {
        }

        public void Execute(object parameter)
        {
            action();
        }

        public bool CanExecute(object parameter)
        {
            var newVal = this.canExecute();
            // When the predicate flips, e.g. from false to true, CommandManager is asked to
            // requery every command so bound buttons refresh their enabled state.
            if (_canExecute == newVal)
                return _canExecute;
            _canExecute = newVal;
            CommandManager.InvalidateRequerySuggested();
            return _canExecute;
        	
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
