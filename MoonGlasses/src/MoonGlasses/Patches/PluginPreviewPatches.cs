using System.Windows;
using HarmonyLib;
using TimelineEditor.Plugin.Preview;

namespace MoonGlasses.Patches
{
    [HarmonyPatch(typeof(InteractiveDialogOverlay))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class PluginPreviewPatches
    {
        /// <summary>
        /// Returning false skips the original InitializeComponent, so the overlay never loads its
        /// content.
        /// </summary>
        [HarmonyPrefix, HarmonyPatch(nameof(InteractiveDialogOverlay.InitializeComponent))]
        public static bool InitializeComponent_Prefix()
        {
            // Just don't initialize the component: stop the method from continuing
            return false;
        }
    }
}
