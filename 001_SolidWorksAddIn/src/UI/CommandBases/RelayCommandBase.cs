/*
 * Base for commands whose enabled state comes from a predicate given at construction and whose
 * action receives the command parameter. Execute logs the name and wraps the action, so any
 * exception is tracked and logged with MessageId.UiFatalError. It then asks WPF to requery every
 * command. CanExecuteChanged is routed to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Brivodex.AddIn.Core.Framework.Extensions;
using Brivodex.AddIn.Core.Framework.Logging;
using Brivodex.AddIn.Core.Framework.Util;
using Microsoft.Extensions.Logging;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.UI.CommandBases
{
    public abstract class RelayCommandBase : ICommand
    {
        /// <summary>
        /// Must not be null, as CanExecute invokes it directly.
        /// </summary>
        private readonly Predicate<object> _canExecute;
        private readonly ILogger _logger;
        protected readonly IErrorTracker ErrorTracker;
        protected readonly string CommandName;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        protected RelayCommandBase(IErrorTracker errorTracker, ILogger logger, Predicate<object> canExecute, string commandName = "")
        {
            _canExecute = canExecute;
            ErrorTracker = errorTracker;
            _logger = logger;
            CommandName = commandName;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _logger.LogDebug($"Executing command '{CommandName}'");

            try
            {
                ExecuteCommand(parameter);
            }
            catch (Exception ex)
            {
                ErrorTracker.Track(ex);
                // The text built from GetAllExceptionMessages and WithStackTrace fills the shared
                // execute-error template.
                _logger.LogError(string.Format(ConstantResources.LogMessage_ExecuteCommandError,
                        $"\r\n{ex.GetAllExceptionMessages()}\n".WithStackTrace()),
                    MessageId.UiFatalError);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        protected abstract void ExecuteCommand(object parameter);
    }
}
