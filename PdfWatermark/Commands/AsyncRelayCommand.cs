/*
 * Wraps an async delegate as a WPF ICommand that can always run; Execute ignores its parameter and
 * awaits the delegate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Document_Viewer.Commands
{
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public AsyncRelayCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// This is async void because ICommand.Execute returns void, so callers can't await the
        /// task or see when it ends.
        /// </summary>
        public async void Execute(object parameter)
        {
            await _execute();
        }
    }
}
