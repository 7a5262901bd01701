/*
 * Widens MeetLabelCriteria: a template the original rejects is still accepted when every requested
 * label is among those LabelGeneratorIndex produces for its model.
 */
using MoonGlasses.Snag;
using HarmonyLib;
using System;
using System.Linq;
using System.Reflection;
using LSFrameworkUI.AssetBrowserPanel.MVVM.ViewModels;
using System.Collections.ObjectModel;

namespace MoonGlasses.Patches.AssetsTemplates
{
    [HarmonyLib.HarmonyPatch(typeof(TemplateAssetViewModel))]
    [HarmonyLib.HarmonyPatchCategory("FrameworkClassInit_0")]
    public static class TemplateFilterByLabelsPatch
    {
        [HarmonyTargetMethod] static MethodBase? TargetMethod() => AccessTools.Method(typeof(TemplateAssetViewModel), "MeetLabelCriteria");
        
        [HarmonyPostfix] public static void Postfix(TemplateAssetViewModel __instance, ref bool __result, ReadOnlyCollection<string> labels) {
            if (! __result)
            {
                // ApplyLabels is rerun for each requested label, so three labels cost three full
                // passes; an empty collection makes All return true.
                __result = labels.All((label) => {
                    return LabelGeneratorIndex.ApplyLabels(__instance.Model).Contains(label);
                });
            }
        }
    }
}
