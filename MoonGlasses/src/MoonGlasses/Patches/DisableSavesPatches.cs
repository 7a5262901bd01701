/*
 * Stops BrowserPluginHelper.SetupSaveGames from doing anything unless the addon config enables
 * loading saves. It is applied with the "FrameworkClassInit_0" category.
 */
using System.Collections.Generic;
using System.Reflection.Emit;

namespace MoonGlasses.Patches;

using EoCPlugin;
using HarmonyLib;
using LSFrameworkUI.AssetBrowserPanel.MVVM.ViewModels;
using AddonFramework;
using Snag;

[HarmonyPatch(typeof(BrowserPluginHelper), "SetupSaveGames")]
[HarmonyPatchCategory("FrameworkClassInit_0")]
public static class DisableSavesPatches
{
    /// <summary>
    /// Harmony skips this patch when Prepare returns false. So when EnableLoadingSaves is true, the
    /// method runs unchanged.
    /// </summary>
    [HarmonyPrepare]
    static bool Prepare()
    {
        return !Addon.AddonConfig.EnableLoadingSaves;
    }

    /// <summary>
    /// Discards every original instruction and leaves a lone ret as the whole body.
    /// </summary>
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        return new[]
        {
            new CodeInstruction(OpCodes.Ret),
        };
    }
}
