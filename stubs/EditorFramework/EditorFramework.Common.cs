// Stand-in for the toolkit: EditorFramework's assertion manager (failed assertions are recorded).
namespace EditorFramework.Common
{
    public static class AssertionManager
    {
        public static List<string> FailedAssertions { get; } = new List<string>();

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                FailedAssertions.Add(message);
            }
        }
    }
}
