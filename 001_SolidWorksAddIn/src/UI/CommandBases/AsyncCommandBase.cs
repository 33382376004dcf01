using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolidWorksAddIn.UI.CommandBases
{
    /// <summary>
    /// Async twin of CommandBase: the command body is awaited, any exception from it is tracked
    /// and logged instead of reaching WPF, and command states are re-queried once it has finished.
    /// </summary>
    public abstract class AsyncCommandBase : ICommand
    {
        private readonly IErrorTracker _errorTracker;
        private readonly ILogger _logger;
        private readonly string _name;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected AsyncCommandBase(IErrorTracker errorTracker, ILogger logger, string name)
        {
            _errorTracker = errorTracker;
            _logger = logger;
            _name = name;
        }

        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// async void because ICommand cannot await; nothing thrown by the body escapes it.
        /// </summary>
        public async void Execute(object parameter)
        {
            _logger.LogDebug($"Executing command '{_name}'");

            try
            {
                await ExecuteCommand();
            }
            catch (Exception ex)
            {
                _errorTracker.Track(ex);
                _logger.LogError(ex, ConstantResources.LogMessage_ExecuteCommandError);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        protected abstract Task ExecuteCommand();
    }
}
