/*
 * Ties other patches to fixed moments in editor startup. An uncategorised postfix on
 * FrameworkClass.Init starts category "FrameworkClassInit_0". That category also holds the second
 * class, so its hooks apply only once that call is made. Each of its hooks then starts its own
 * category, with names numbered 0 to 4.
 */
using AddonFramework;
using AddonFramework.AddonSystem;
using EditorFramework;
using EoCPlugin;
using Glasses;
using HarmonyLib;
using LSFrameworkPlugin;
using System;
using System.Windows;

namespace MoonGlasses.Patches;

[HarmonyPatch]
public static class CategoryCallbacksEarlyPatch
{
    [HarmonyPatch(typeof(EditorFramework.FrameworkClass), "Init", [typeof(IntPtr)])]
    [HarmonyPostfix]
    private static void RunFrameworkClassInit()
    {
        CategoryCallbacksLatePatch.DoPatchCategory("FrameworkClassInit_0");
    }
}

[HarmonyPatchCategory("FrameworkClassInit_0")]
[HarmonyPatch]
public static class CategoryCallbacksLatePatch
{
    /// <summary>
    /// Shows the category name on the splash screen while every toolkit addon from AddonManager
    /// patches that category. The splash text is cleared once the loop ends.
    /// </summary>
    internal static void DoPatchCategory(string category)
    {
        SplashScreenPatches.SetInfoTextOverride($"Initializing MoonGlasses... ({category})");
        foreach (var toolkitAddon in AddonManager.GetToolkitAddons<IToolkitAddon>())
            toolkitAddon.PatchCategory(category);
        SplashScreenPatches.ClearInfoTextOverride();
    }
    
    [HarmonyPatch("Glasses.GlassesApp", "InitializeServices", MethodType.Normal)]
    [HarmonyPostfix]
    private static void RunPostInitializeServices()
    {
        DoPatchCategory("PostInitializeServices_1");
    }

    [HarmonyPatch(typeof(EditorFramework.FrameworkClass), "SetupMenuBars")]
    [HarmonyPrefix]
    private static void RunPreInitPlugins()
    {
        DoPatchCategory("PreInitPlugins_2");
    }

    [HarmonyPatch("Glasses.GlassesApp", "InitBuildCmd", MethodType.Normal)]
    [HarmonyPrefix]
    private static void RunPostInitPlugins()
    {
        DoPatchCategory("PostInitPlugins_3");
    }

    [HarmonyPatch(typeof(LSFrameworkPlugin.FrameworkPlugin), nameof(LSFrameworkPlugin.FrameworkPlugin.Start))]
    [HarmonyPostfix]
    private static void RunFrameworkPluginStart()
    {
        DoPatchCategory("FrameworkPluginStart_4");
    }
}
