/*
 * Bridges async work to WPF's ICommand: Execute awaits the abstract ExecuteAsync, and
 * CanExecuteChanged subscribes through CommandManager.RequerySuggested, so requeries are
 * application-wide.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace GardeVia.Core.UI
{
    public abstract class AsyncCommandBase : IAsyncCommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        protected void OnCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Returns to its caller at the first incomplete await, so call ExecuteAsync to observe
        /// completion.
        /// </summary>
        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public abstract Task ExecuteAsync(object parameter);

        public abstract bool CanExecute(object parameter);
    }
}
