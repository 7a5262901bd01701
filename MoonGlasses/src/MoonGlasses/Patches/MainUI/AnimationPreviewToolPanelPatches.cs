/*
 * Sets the animation control's asset pen to the dark style's text foreground color once
 * AnimationPreviewToolPanel has built its controls.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using MoonGlasses.Snag;
using UiLibrary.Styles;
using UiLibrary.WinForms.Synchronization.Controls;

namespace MoonGlasses.Patches.MainUI
{
    [HarmonyPatch(typeof(AnimationPreviewToolPanel))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class AnimationPreviewToolPanelPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        private static void InitializeComponentPostfix(AnimationPreviewToolPanel __instance)
        {
            // The Snag accessor reads the panel's m_AnimationControl field, which
            // InitializeComponent has filled by the time this postfix runs; the cast throws if
            // that control is not a ScaleableAssetSynchControl.
            ScaleableAssetSynchControl control = (ScaleableAssetSynchControl)Snag_AnimationPreviewToolPanel.m_AnimationControl(__instance);
            control.AssetPenColor = DarkStyle.Instance.TextForeColor;
        }
    }
}
