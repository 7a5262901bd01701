// Stand-in for the toolkit: the namespace LS.ToolKit.AssetManagement. MoonGlasses imports it and uses none of its types.
namespace LS.ToolKit.AssetManagement
{
    internal static class NamespaceMarker
    {
    }
}
