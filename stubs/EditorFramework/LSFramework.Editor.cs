// Stand-in for the toolkit: the namespace LSFramework.Editor. MoonGlasses imports it and uses none of its types.
namespace LSFramework.Editor
{
    internal static class NamespaceMarker
    {
    }
}
