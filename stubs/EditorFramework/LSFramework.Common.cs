// Stand-in for the toolkit: the namespace LSFramework.Common. MoonGlasses imports it and uses none of its types.
namespace LSFramework.Common
{
    internal static class NamespaceMarker
    {
    }
}
