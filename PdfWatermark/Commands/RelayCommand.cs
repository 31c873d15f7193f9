/*
 * Wraps delegates as WPF ICommand objects, so views can bind controls to view-model actions. Both
 * classes answer CanExecute with true for every parameter, so bound controls stay enabled.
 */
using System;
using System.Windows.Input;

namespace Document_Viewer.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        /// <summary>
        /// Adapts a parameterless action by wrapping it in a lambda that ignores the command
        /// parameter.
        /// </summary>
        public RelayCommand(Action execute) : this(_ => execute())
        {
        }

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    public class RelayCommandGeneric<T> : ICommand
    {
        private readonly Action<T> _execute;

        public RelayCommandGeneric(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            // A parameter that is not a T, null included, reaches the action as default(T). For
            // example, RelayCommandGeneric<int> given the string "5" calls the action with 0.
            _execute(parameter is T value ? value : default);
        }
    }
}
