// Stand-in for the toolkit: the timeline preview's overlay (WPF in the toolkit, a plain class here).
using System.Runtime.CompilerServices;

namespace TimelineEditor.Plugin.Preview
{
    public class InteractiveDialogOverlay
    {
        public InteractiveDialogOverlay()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
        }
    }
}
