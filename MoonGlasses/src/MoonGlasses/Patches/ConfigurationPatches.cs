/*
 * Makes the SourceAssetPath getter of LSToolFramework.Configuration fall back to GameDataPath when
 * it would be blank. The patch is applied with the "FrameworkClassInit_0" category.
 */
using EoCPlugin;
using HarmonyLib;
using System;
using System.Windows;

namespace MoonGlasses.Patches;

[HarmonyPatchCategory("FrameworkClassInit_0")]
[HarmonyPatch(typeof(LSToolFramework.Configuration))]
public class ConfigurationPatches
{
    [HarmonyPatch(nameof(LSToolFramework.Configuration.SourceAssetPath), MethodType.Getter)]
    [HarmonyPostfix]
    private static void SourceAssetPathPostfix(LSToolFramework.Configuration __instance, ref string __result)
    {
        // Null, empty and whitespace-only paths are all replaced. Any other value is passed
        // through unchanged.
        if (String.IsNullOrWhiteSpace(__result))
            __result = __instance.GameDataPath;
    }
}
