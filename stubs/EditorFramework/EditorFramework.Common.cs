// Stand-in for the toolkit: EditorFramework's assertion manager.
namespace EditorFramework.Common
{
    public static class AssertionManager
    {
        public static void Assert(bool condition, string message)
        {
        }
    }
}
