// Stand-in for the toolkit: the LSFrameworkPluginCSharp namespace (the editor browser; WPF in the toolkit, a plain class here).
namespace LSFrameworkPluginCSharp
{
    public class EditorBrowser
    {
        // A WPF TabControl in the toolkit (Mono has no WPF).
        private object m_TabControl;
    }
}
