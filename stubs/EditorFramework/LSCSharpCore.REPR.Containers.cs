// Stand-in for the toolkit: the namespace LSCSharpCore.REPR.Containers. MoonGlasses imports it and uses none of its types.
namespace LSCSharpCore.REPR.Containers
{
    internal static class NamespaceMarker
    {
    }
}
