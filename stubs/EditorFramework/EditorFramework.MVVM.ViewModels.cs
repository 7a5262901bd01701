// Stand-in for the toolkit: EditorFramework's tool bar button view model (its image is a WPF ImageSource in the toolkit: object here).
using System.Windows.Input;

namespace EditorFramework.MVVM.ViewModels
{
    public class ToolButtonViewModel
    {
        public ICommand Command { get; set; }

        public string ToolTipText { get; set; }

        public object ImageSource { get; set; }
    }
}
