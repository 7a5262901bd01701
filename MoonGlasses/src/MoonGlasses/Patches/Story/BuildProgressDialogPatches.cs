/*
 * After each SetCompilationStatus, the progress label's background becomes transparent if it is
 * AliceBlue, or otherwise the same colour at alpha 80.
 */
using StoryPlugin;
using HarmonyLib;
using System.Drawing;
using MoonGlasses.Snag;

namespace MoonGlasses.Patches.Story
{
    [HarmonyPatch(typeof(BuildProgressDialog))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class BuildProgressDialogPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(BuildProgressDialog.SetCompilationStatus))]
        static void SetCompilationStatus_Postfix(BuildProgressDialog __instance)
        {
            Color originalColor = __instance.lblProgressText().BackColor;
            // Example: a background of (255, 0, 0) becomes ARGB(80, 255, 0, 0). Only the RGB part
            // of the current colour is copied.
            Color finalColor = originalColor == Color.AliceBlue ? Color.Transparent
                : Color.FromArgb(80, originalColor.R, originalColor.G, originalColor.B);
            __instance.lblProgressText().BackColor = finalColor;
        }
    }
}
