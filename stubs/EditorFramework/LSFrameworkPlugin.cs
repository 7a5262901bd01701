// Stand-in for the toolkit: LSFrameworkPlugin types that EditorFramework-level code (LSFrameworkUI's asset browser) needs;
// they sit in this earlier assembly so that the stand-in's references have no cycle.
namespace LSFrameworkPlugin
{
    public class MGameObjectTemplate
    {
    }
}
