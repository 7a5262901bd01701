/*
 * Recolours the sync track control in three ways. A run hook replaces static brushes and a pen
 * that every instance shares. A constructor postfix sets each new instance's track bar colours. A
 * transpiler rewrites RedrawView so that every read of Color.White becomes Color.DimGray.
 */
using AddonFramework;
using AddonFramework.AddonSystem;
using HarmonyLib;
using SynchTrackControlClass = UiLibrary.WinForms.Synchronization.Controls.SynchTrackControl;
using UiLibrary.Styles;
using System;
using System.Drawing;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;
using System.Collections.Generic;
using System.Reflection.Emit;
using MoonGlasses.Utils;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(SynchTrackControlClass))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    [RunHook("FrameworkPluginStart_4")]
    class SynchTrackControlPatches {
        /// <summary>
        /// These fields are static, so each instance's drawing after this hook uses the replacement
        /// brushes and pen.
        /// </summary>
        static void Run() {
            AccessTools.StaticFieldRefAccess<SynchTrackControlClass, SolidBrush>("lightBlackBrush") = new SolidBrush(DarkModeOSColors.TextActive);
            AccessTools.StaticFieldRefAccess<SynchTrackControlClass, SolidBrush>("whiteBrush") = new SolidBrush(DarkModeOSColors.ControlDark);
            AccessTools.StaticFieldRefAccess<SynchTrackControlClass, Pen>("animationSeparator") = new Pen(DarkStyle.Instance.EffectPickerBackColor);
        }

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor, new Type[] { typeof(UiLibrary.WinForms.Synchronization.Controls.SynchControl), typeof(int) })]
        static void InitializeComponentPostfix(SynchTrackControlClass __instance) {
            __instance.DefaultTrackBarColor = DarkStyle.Instance.MenuBorderColor;
            __instance.SelectedTrackBarColor = DarkStyle.Instance.MenuItemSelectedBackColor;
        }

        [HarmonyTranspiler]
        [HarmonyPatch(nameof(SynchTrackControlClass.RedrawView))]
        static IEnumerable<CodeInstruction> DrawTranspiler(IEnumerable<CodeInstruction> instructions) {
            // Swaps calls to the Color.White property getter for the Color.DimGray getter. The
            // rest of RedrawView's instructions are left as they are.
            return TranspilerUtils.ReplaceCalls(instructions, AccessTools.PropertyGetter(typeof(Color), nameof(Color.White)), AccessTools.PropertyGetter(typeof(Color), nameof(Color.DimGray)), true);
        }
    }
}
