/*
 * A relay command built from an action and a predicate; the base class decides when it is enabled
 * and wraps each run in its logging and error handling.
 */
using System;
using SolidWorksAddIn.UI.CommandBases;
using Brivodex.AddIn.Core.Framework.ErrorTracking;
using Microsoft.Extensions.Logging;

namespace SolidWorksAddIn.UI.Commands
{
    public class RelayCommand : CommandBases.RelayCommandBase
    {
        protected readonly Action<object> _execute;

        public RelayCommand(Action<object> execute, IErrorTracker errorTracker, ILogger logger,
            Predicate<object> canExecute, string commandName = "")
            : base(errorTracker, logger, canExecute, commandName)
        {
            _execute = execute;
        }

        protected override void ExecuteCommand(object parameter)
        {
            _execute(parameter);
        }
    }
}
