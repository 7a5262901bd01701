/*
 * When the WIP-text option is off, replaces the TemplateAssetViewModel.Name getter so it returns
 * the stored m_Name field read through the Snag accessor. Prepare returning false makes Harmony
 * skip the patch entirely when the option is on.
 */
using HarmonyLib;
using System.Reflection;
using LSFrameworkUI;
using LSFrameworkUI.AssetBrowserPanel;
using MoonGlasses.Snag;
using AddonFramework;
using LSFrameworkUI.AssetBrowserPanel.MVVM.ViewModels;

namespace MoonGlasses.Patches.AssetsTemplates
{
    [HarmonyLib.HarmonyPatch(typeof(TemplateAssetViewModel))]
    [HarmonyLib.HarmonyPatchCategory("PreInitPlugins_2")]
    public static class OptionalWipTextPatch
    {
        [HarmonyPrepare]
        static bool Prepare() => !Addon.AddonConfig.EnableWipTextInTemplates;

        [HarmonyTargetMethod]
        static MethodBase? TargetMethod() => AccessTools.PropertyGetter(typeof(TemplateAssetViewModel), "Name");
    
        /// <summary>
        /// Returning false skips the original getter.
        /// </summary>
        [HarmonyPrefix] public static bool Prefix(TemplateAssetViewModel __instance, ref string __result) {
            __result = Snag_TemplateAssetViewModel.m_Name(__instance);
            return false;
        }
    }
}
