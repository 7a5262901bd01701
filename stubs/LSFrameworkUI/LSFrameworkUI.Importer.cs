// Stand-in for the toolkit: LSFrameworkUI's version control wrapper of the importers (the module is an LSFrameworkPlugin.MModule: object here).
using LSCSharpCore.Common;

namespace LSFrameworkUI.Importer
{
    public class VersionControlWrapper
    {
        public static VersionControlWrapper Instance { get; } = new VersionControlWrapper();

        // No version control here: the files are writable already.
        public IResult RequestWriteAccess(object module, IEnumerable<Guid> resources)
        {
            return Result.Ok();
        }
    }
}
