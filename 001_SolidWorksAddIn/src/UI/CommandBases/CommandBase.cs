/*
 * Base for parameterless commands. Execute logs the name, runs ExecuteCommand, and turns any
 * exception into a tracked error and a log entry instead of letting it escape. CanExecuteChanged
 * is routed to the WPF CommandManager, and every run ends by asking WPF to requery all commands.
 */
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;
using System;
using System.Windows.Input;

namespace SolidWorksAddIn.UI.CommandBases
{
    public abstract class CommandBase : ICommand
    {
        private readonly IErrorTracker _errorTracker;
        private readonly ILogger _logger;
        private readonly string _name;


        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        protected CommandBase(IErrorTracker errorTracker, ILogger logger, string name)
        {
            _errorTracker = errorTracker;
            _logger = logger;
            _name = name;
        }

        public abstract bool CanExecute(object parameter);

        public void Execute(object parameter)
        {
            _logger.LogDebug($"Executing command '{_name}'");

            try
            {
                ExecuteCommand();
            }
            catch (Exception ex)
            {
                _errorTracker.Track(ex);
                _logger.LogError(ex, ConstantResources.LogMessage_ExecuteCommandError);
            }

            // Runs after both success and failure, so buttons re-evaluate CanExecute with the
            // state the command left behind.
            CommandManager.InvalidateRequerySuggested();
        }

        protected abstract void ExecuteCommand();
    }
}
