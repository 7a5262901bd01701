// Stand-in for the toolkit: the namespace UiLibrary.Extensions. MoonGlasses imports it and uses none of its types.
namespace UiLibrary.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
