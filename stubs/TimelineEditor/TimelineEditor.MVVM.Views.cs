// Stand-in for the toolkit: the timeline editor's views (WPF in the toolkit, plain classes here).
using System.Runtime.CompilerServices;

namespace TimelineEditor.MVVM.Views
{
    public class EmoteSelection
    {
        public EmoteSelection()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
        }
    }
}
