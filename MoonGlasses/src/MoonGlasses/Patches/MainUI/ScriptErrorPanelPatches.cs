/*
 * After the script error panel refreshes its rows, replaces the grid's light background colours
 * with dark ones.
 */
using EoCPlugin;
using MoonGlasses.Snag;
using HarmonyLib;
using System.Drawing;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(ScriptErrorPanel))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    public class ScriptErrorPanelPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ScriptErrorPanel.RefreshRows))]
        static void RefreshRowsPostfix(ScriptErrorPanel __instance) {
            var dataErrors = Snag_ScriptErrorPanel.m_DataErrors(__instance);
            // The grid's background and the control's own BackColor both get the mapped colour.
            dataErrors.BackgroundColor = dataErrors.BackColor = MapErrorColor(dataErrors.BackgroundColor);
        }

        /// <summary>
        /// Light green maps to dark green and white maps to the dark control colour. Anything else,
        /// including an already mapped colour, passes through unchanged, so repeated refreshes give
        /// the same result.
        /// </summary>
        static Color MapErrorColor(Color color) {
            if(color == Color.LightGreen) {
                return Color.DarkGreen;
            } else if(color == Color.White) {
                return DarkModeOSColors.Control;
            }

            return color;
        }
    }
}
