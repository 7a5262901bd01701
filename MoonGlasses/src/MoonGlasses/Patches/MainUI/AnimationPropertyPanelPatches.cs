/*
 * Once AnimationPropertyPanel has run InitializeComponent, passes its property grid to the shared
 * dark-mode color setup in WinformsDarkMode.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using MoonGlasses.Patches.DarkMode;
using MoonGlasses.Snag;

namespace MoonGlasses.Patches.MainUI
{
    [HarmonyPatch(typeof(AnimationPropertyPanel))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class AnimationPropertyPanelPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        private static void InitializeComponentPostfix(AnimationPropertyPanel __instance)
        {
            WinformsDarkMode.InitializeSmartPropertyGridColors(__instance.propertyGrid1());
        }
    }
}
