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

    public class SplashScreen
    {
        public Splash Splash { get; private set; }

        public string InfoText { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Show()
        {
            Splash = new Splash();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            Splash = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInfoText(string str)
        {
            InfoText = str;
        }
    }
}
