/*
 * Replaces DefaultGenerationDataHelper.Load with a prefix that returns a fixed
 * DefaultGenerationData and skips the original loading entirely.
 */
using AddonFramework;
using HarmonyLib;
using TimelineEditor.Generation;

namespace MoonGlasses.Patches.Dialog.TimeLineGeneration;

/// <summary>
///     Patches the <see cref="TimelineEditor.Generation.DefaultGenerationDataHelper" /> class.
/// </summary>
[HarmonyPatch(typeof(DefaultGenerationDataHelper))]
[HarmonyPatchCategory("PreInitPlugins_2")]
public static class DefaultGenerationDataHelperPatches
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(DefaultGenerationDataHelper.Load))]
    public static bool Load_Prefix(ref DefaultGenerationData __result)
    {
        // The three shot probabilities sum to 100 (33 + 33 + 34).
        __result = new DefaultGenerationData
        {
            MediumCloseShotProbability = 33.0,
            ShoulderShotProbability = 33.0,
            CloseShotProbability = 34.0,
            EnableQuestionCameras = true,
            QuestionCameraCyclingTime = -1.0,
            EnableMlEmotionTrack = false,
            VoRightBufferSeconds = 0.5,
            MocapFadeIn = 2.0,
            MocapFadeOut = 3.0,
            PerformanceDrift = LSFrameworkPlugin.TimelineDataModel.EPerformanceDrift.Off
        };
        // Returning false stops the original Load, so __result is always this object.
        return false;
    }
}
