/*
 * Implements WPF commands that wrap callbacks with shared logging and error handling.
 * RelayCommandBase.Execute logs, runs the subclass's ExecuteCommand, reports any exception to the
 * error tracker and the log instead of rethrowing, and then asks WPF to re-query CanExecute.
 * RelayCommand runs a synchronous action; AsyncRelayCommand starts a task-returning function whose
 * failures are caught inside its own async method.
 */
using Brivodex.AddIn.Core.Logging;
using Brivodex.AddIn.Core.Services;
using Brivodex.AddIn.Core.Util;
using SolidWorksAddIn.Properties;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolidWorksAddIn.UI
{
    /// <summary>
    /// Asynchronous command allowing to call return awaitable <see cref="Task"/>
    /// </summary>
    public class AsyncRelayCommand : RelayCommandBase
    {
        private readonly System.Func<object, Task> _execute;
        private readonly ILog _log;

        public AsyncRelayCommand(System.Func<object, Task> execute, IErrorTracker errorTracker, ILog log,
            System.Predicate<object> canExecute, string commandName = "")
            : base(errorTracker, log, canExecute, commandName)
        {
            _execute = execute;
            _log = log;
        }


        /// <summary>
        /// The task is not awaited, so the base Execute's catch sees only what throws before the
        /// first await. ExecuteAsync therefore repeats the catch, tracking and requery itself, and
        /// the debug line is logged twice per Execute.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
            ExecuteAsync(parameter);
        }
        /// <summary>
        /// Callers can await this directly; it never rethrows, and the requery runs after the
        /// function completes or fails.
        /// </summary>
        public async Task ExecuteAsync(object parameter)
        {
            _log.Debug($"Executing command '{CommandName}'");
            try
            {
                await this._execute(parameter);
                
            }
            catch (System.Exception ex)
            {
                this.ErrorTracker.Track(ex);
                _log.Error(string.Format(ConstantResources.LogMessage_ExecuteCommandError, "\r\n" + ex.GetAllExceptionMessages()), MessageId.LON33000);
            }
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Commands which exectes callback which returns nothing
    /// </summary>
    public class RelayCommand : RelayCommandBase
    {
        protected readonly System.Action<object> _execute;


        public RelayCommand(System.Action<object> execute, IErrorTracker errorTracker, ILog log,
            System.Predicate<object> canExecute, string commandName = "")
            : base(errorTracker, log, canExecute, commandName)
        {
            _execute = execute;
        }
        protected override void ExecuteCommand(object parameter)
        {
            this._execute(parameter);
        }
    }

    /// <summary>
    /// Base class for ICommand over custom service layer <see cref="IErrorTracker"/>
    /// </summary>
    public abstract class RelayCommandBase : ICommand
    {
        private readonly System.Predicate<object> _canExecute;

        protected readonly IErrorTracker ErrorTracker;

        private readonly ILog _log;

        protected readonly string CommandName;

        /// <summary>
        /// Subclasses supply the actual work; Execute wraps it with logging, error tracking and
        /// requery.
        /// </summary>
        protected abstract void ExecuteCommand(object parameter);

        protected RelayCommandBase(IErrorTracker errorTracker, ILog log, System.Predicate<object> canExecute, string commandName = "")
        {
            _canExecute = canExecute;
            ErrorTracker = errorTracker;
            _log = log;
            CommandName = commandName;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _log.Debug($"Executing command '{CommandName}'");
            try
            {
                ExecuteCommand(parameter);
            }
            catch (System.Exception ex)
            {
                this.ErrorTracker.Track(ex);
                _log.Error(string.Format(ConstantResources.LogMessage_ExecuteCommandError, "\r\n" + ex.GetAllExceptionMessages()), MessageId.LON33000);
            }
            // Runs even after an exception, so bound controls refresh their enabled state either
            // way.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Handlers attach to the global CommandManager.RequerySuggested event rather than to one
        /// kept per command, so any requery, including the one after each Execute, reaches all
        /// subscribers.
        /// </summary>
        public event System.EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
