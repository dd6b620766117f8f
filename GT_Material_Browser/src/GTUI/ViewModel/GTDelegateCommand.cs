using System;
using System.Windows.Input;

namespace GTUI.ViewModel
{
    /// <summary>
    /// A command that runs an action and can always execute.
    /// </summary>
    public class GTDelegateCommand : ICommand
    {
        private readonly Action _execute;

        public GTDelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
