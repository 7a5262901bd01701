// Stand-in for the toolkit: the namespace LSCSharpCore.Bindings. MoonGlasses imports it and uses none of its types.
namespace LSCSharpCore.Bindings
{
    internal static class NamespaceMarker
    {
    }
}
