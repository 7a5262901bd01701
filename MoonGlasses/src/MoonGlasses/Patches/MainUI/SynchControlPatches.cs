/*
 * After each sync control is built, gives its track and tick brushes the inactive text colour and
 * its wave background the dark control colour.
 */
using HarmonyLib;
using MoonGlasses.Snag;
using System.Drawing;
using UiLibrary.WinForms.Synchronization.Controls;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(SynchControl))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class SynchControlPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(SynchControl.InitializeComponent))]
        static void InitializeComponentPostfix(SynchControl __instance) {
            // A new brush is created for each control, so controls do not share brush instances.
            __instance.TrackPenBrush = new SolidBrush(MoonGlasses.Patches.DarkMode.WinformsDarkMode.DarkModeOSColors.TextInactive);
            __instance.WaveTickBrush = new SolidBrush(MoonGlasses.Patches.DarkMode.WinformsDarkMode.DarkModeOSColors.TextInactive);
            Snag_SynchControl.waveBackgroundColor(__instance, MoonGlasses.Patches.DarkMode.WinformsDarkMode.DarkModeOSColors.ControlDark);
        }
    }
}
