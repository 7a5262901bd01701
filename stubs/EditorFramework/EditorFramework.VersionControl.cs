// Stand-in for the toolkit: EditorFramework's version control interface and changelists.
namespace EditorFramework.VersionControl
{
    public interface IVersionControl
    {
    }

    public sealed class Changelist
    {
        public static readonly Changelist InvalidChangelist = new Changelist();
    }
}
