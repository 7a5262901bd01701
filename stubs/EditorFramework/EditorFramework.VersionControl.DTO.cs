// Stand-in for the toolkit: the namespace EditorFramework.VersionControl.DTO. MoonGlasses imports it and uses none of its types.
namespace EditorFramework.VersionControl.DTO
{
    internal static class NamespaceMarker
    {
    }
}
