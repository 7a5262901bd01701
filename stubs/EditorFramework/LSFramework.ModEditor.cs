// Stand-in for the toolkit: the namespace LSFramework.ModEditor. MoonGlasses imports it and uses none of its types.
namespace LSFramework.ModEditor
{
    internal static class NamespaceMarker
    {
    }
}
