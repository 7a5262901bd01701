// Stand-in for the toolkit: the LSFrameworkPluginCSharp.FrameworkPlugin namespace (the mod interface).
namespace LSFrameworkPluginCSharp.FrameworkPlugin
{
    public interface IModule
    {
        string EditorPath { get; }
    }
}
