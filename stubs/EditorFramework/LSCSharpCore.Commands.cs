// Stand-in for the toolkit: LSCSharpCore's delegate command.
using System.Windows.Input;

namespace LSCSharpCore.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> m_Execute;

        public DelegateCommand(Action<object> execute)
        {
            m_Execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => m_Execute(parameter);
    }
}
