// Stand-in for the toolkit: the namespace LSFramework.AssetManagement. MoonGlasses imports it and uses none of its types.
namespace LSFramework.AssetManagement
{
    internal static class NamespaceMarker
    {
    }
}
