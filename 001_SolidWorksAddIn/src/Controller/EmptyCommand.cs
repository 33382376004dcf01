/*
 * A command that is always enabled, does nothing when run and never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace SolidWorksAddIn.Controller
{
    public class EmptyCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
        }

        public event EventHandler CanExecuteChanged;
    }
}
