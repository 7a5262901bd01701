// Stand-in for the toolkit: the editor's splash (WPF in the toolkit, plain classes here).
using System.Runtime.CompilerServices;

namespace Glasses
{
    public class Splash
    {
        // A WPF Label in the toolkit (Mono has no WPF): the version text under the logo.
        private object m_VersionText;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Splash()
        {
        }
    }

    // The splash window's owner: the stand-in keeps its state only (the window itself is WPF in the toolkit).
    public class SplashScreen
    {
        public string InfoText { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Show()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInfoText(string str)
        {
            InfoText = str;
        }
    }
}
