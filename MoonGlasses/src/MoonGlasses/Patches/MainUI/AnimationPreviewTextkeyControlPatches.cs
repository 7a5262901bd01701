/*
 * Swaps each Color.Black getter call in AnimationPreviewTextkeyControl.Draw for a Color.White
 * getter call, so the text key control draws in white.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using System.Collections.Generic;
using System.Drawing;
using MoonGlasses.Utils;
using System.Reflection.Emit;

namespace MoonGlasses.Patches.MainUI
{
    [HarmonyPatch(typeof(AnimationPreviewTextkeyControl))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class AnimationPreviewTextkeyControlPatches
    {
        [HarmonyTranspiler]
        [HarmonyPatch("Draw")]
        private static IEnumerable<CodeInstruction> DrawTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // Only the called getter changes; both take no arguments and return a Color, so the IL
            // around each call stays valid as it is.
            return TranspilerUtils.ReplaceCalls(
                instructions,
                AccessTools.PropertyGetter(typeof(Color), nameof(Color.Black)),
                AccessTools.PropertyGetter(typeof(Color), nameof(Color.White))
            );

        }
    }
}
