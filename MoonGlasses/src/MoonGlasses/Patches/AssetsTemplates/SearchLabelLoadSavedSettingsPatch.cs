/*
 * Runs before LoadSettings: it adds each category from LabelDefinitions as a subcategory of
 * newShared, creating newShared when it is null, and hides the existing shared subcategories. It
 * then returns true so the original method still runs. Touching LabelDefinitions.Instance here
 * also registers all label generators.
 */
using HarmonyLib;
using EditorFramework.SearchLabels;

namespace MoonGlasses.Patches.AssetsTemplates
{
    [HarmonyLib.HarmonyPatch(typeof(SearchLabelSavedSettings), "LoadSettings")]
    [HarmonyLib.HarmonyPatchCategory("FrameworkClassInit_0")]
    public static class SearchLabelLoadSavedSettingsPatch
    {
        [HarmonyPrefix] public static bool Prefix(SearchLabelSavedSettings __instance, ref SearchLabelCategory shared, ref SearchLabelCategory? newShared, ref SearchLabelCategory local) {
            if (newShared == null)
            {
                newShared = new SearchLabelCategory();
            }
            foreach (LabelCategory category in LabelDefinitions.Instance.Categories)
            {
                newShared.AddSubCategory((SearchLabelSubCategory)category);
            }
            foreach (SearchLabelSubCategory category in shared.SubCategories)
            {
                category.Visible = false;
            }
            return true;
        }
    }
}
