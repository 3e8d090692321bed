/*
 * ICommand variant with a Task-returning execute, so callers can await completion.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace GardeVia.Core.UI
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter);
    }
}
