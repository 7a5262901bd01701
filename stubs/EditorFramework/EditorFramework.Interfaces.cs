// Stand-in for the toolkit: EditorFramework's path provider of a mod (the module is an LSFrameworkPlugin.MModule, built later: object here).
using LSCSharpCore;

namespace EditorFramework.Interfaces
{
    public interface IPathProvider
    {
        string ModsPath { get; }

        Path IntermediatePath { get; }

        Path ToCoreVirtualTexturesPath(Path intermediatePath, object module, string textureName);
    }
}
