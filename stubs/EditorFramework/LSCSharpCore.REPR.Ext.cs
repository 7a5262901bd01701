// Stand-in for the toolkit: the namespace LSCSharpCore.REPR.Ext. MoonGlasses imports it and uses none of its types.
namespace LSCSharpCore.REPR.Ext
{
    internal static class NamespaceMarker
    {
    }
}
