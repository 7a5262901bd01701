// Stand-in for the toolkit: the namespace UiLibrary.WinForms.Controls. MoonGlasses imports it and uses none of its types.
namespace UiLibrary.WinForms.Controls
{
    internal static class NamespaceMarker
    {
    }
}
