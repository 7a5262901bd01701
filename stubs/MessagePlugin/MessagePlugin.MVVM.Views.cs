// Stand-in for the toolkit: the message log's panel (WPF in the toolkit, a plain class here).
using System.Runtime.CompilerServices;

namespace MessagePlugin.MVVM.Views
{
    public class MessagePanelView
    {
        // A WPF Button in the toolkit (Mono has no WPF): the log's Clear button.
        private object ClearButton;

        public MessagePanelView()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
        }
    }
}
