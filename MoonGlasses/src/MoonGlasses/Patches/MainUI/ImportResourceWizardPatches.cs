/*
 * Fits the import wizard to dark mode. Its options grid gets dark colours once it is built. After
 * each input check, the name and package labels and the package box get the dark-mode text colour
 * unless they are red.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using MoonGlasses.Snag;
using System.Drawing;
using MoonGlasses.Patches.DarkMode;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(ImportResourceWizard))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    class ImportResourceWizardPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ImportResourceWizard.InitializeComponent))]
        static void InitializeComponent_Postfix(ImportResourceWizard __instance) => WinformsDarkMode.InitializeSmartPropertyGridColors(Snag_ImportResourceWizard.pgOptions(__instance));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(ImportResourceWizard.ValidateInput))]
        static void ValidateInput_Postfix(ImportResourceWizard __instance) {
            Snag_ImportResourceWizard.lblName(__instance).ForeColor = FixupLabelColor(Snag_ImportResourceWizard.lblName(__instance).ForeColor);
            Snag_ImportResourceWizard.lblPackage(__instance).ForeColor = FixupLabelColor(Snag_ImportResourceWizard.lblPackage(__instance).ForeColor);
            Snag_ImportResourceWizard.cbPackage(__instance).ForeColor = FixupLabelColor(Snag_ImportResourceWizard.cbPackage(__instance).ForeColor);
        }

        /// <summary>
        /// Only the named Color.Red is kept. A FromArgb value with the same channels does not
        /// compare equal, because System.Drawing.Color equality also compares the known-colour
        /// state.
        /// </summary>
        static Color FixupLabelColor(Color color) => color == Color.Red ? color : WinformsDarkMode.DarkModeOSColors.TextActive;
    }
}
