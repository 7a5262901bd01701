/*
 * Harmony patches for timeline generation configuration. A prefix blocks GenerationConfig.Save
 * when its path does not exist. A transpiler makes ParametersPageVM.ValidateScene check scene
 * existence through LSFileSystem.Exists instead of LSCSharpCore File.Exists.
 */
using AddonFramework;
using HarmonyLib;
using LSCSharpCore.IO;
using MoonGlasses.Utils;
using TimelineEditor.Dialogs.Wizard.GenerationWizard.Pages;
using TimelineEditor.Generation;
using File = LSCSharpCore.IO.File;
using Path = LSCSharpCore.Path;

namespace MoonGlasses.Patches.Dialog.TimeLineGeneration;

[HarmonyPatch]
[HarmonyPatchCategory("PreInitPlugins_2")]
public static class GenerationConfigPatches
{
    [HarmonyPatch(typeof(GenerationConfig), nameof(GenerationConfig.Save))]
    [HarmonyPrefix]
    public static bool Save_Prefix()
    {
        // A missing config file makes Save do nothing except log a warning. Returning false skips
        // the original.
        if (!File.Exists((Path)GenerationConfig.s_Path))
        {
            Addon.Log.Warn($"Save_Prefix called with path {GenerationConfig.s_Path} that does not exist");
            return false;
        }

        return true;
    }

    private static bool File_Exists_Including_Pak(Path path)
    {
        return LSFrameworkPlugin.LSFileSystem.Exists(path, true);
    }

    [HarmonyTranspiler]
    [HarmonyPatch(typeof(ParametersPageVM), "ValidateScene", [typeof(Path)])]
    public static IEnumerable<CodeInstruction> ValidateScene_Transpiler(IEnumerable<CodeInstruction> instructions)
    {
        // Each File.Exists call inside ValidateScene is swapped for File_Exists_Including_Pak,
        // which takes the same Path argument.
        return instructions.ReplaceCalls(
            AccessTools.Method(typeof(File), nameof(File.Exists)),
            AccessTools.Method(typeof(GenerationConfigPatches), nameof(File_Exists_Including_Pak)),
            true
        );
    }
}
