/*
 * Tracks the splash screen between Show and Close and prefixes its version label with the addon
 * version. It also lets other code replace the info text temporarily and later restore the last
 * text the host set. SetInfoTextOverride raises a flag around its own call, so the SetInfoText
 * postfix doesn't record the override as LastSetText.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using AddonFramework;
using Glasses;
using HarmonyLib;
using SplashScreen = Glasses.SplashScreen;

namespace MoonGlasses.Patches
{
    [HarmonyPatch(typeof(SplashScreen))]
    public static class SplashScreenPatches
    {
        static SplashScreen? activeSplashScreen;
        static string LastSetText = "";
        static bool IsSettingCustomText = false;

        [HarmonyPrefix]
        [HarmonyPatch(nameof(SplashScreen.Show))]
        static void OnSplashShow(SplashScreen __instance)
        {
            Addon.Log.Debug("Show splash");
            activeSplashScreen = __instance;
        }

        [HarmonyPostfix]
        [HarmonyPatch(MethodType.Constructor)]
        [HarmonyPatch(typeof(Splash))]
        static void SplashCtorPostfix(Splash __instance)
        {
            FieldInfo versionTextField = AccessTools.Field(typeof(Splash), "m_VersionText");
            // The version label's content is replaced with a right-aligned TextBlock. Its first
            // line is the addon version and its second line is the original content, in the same
            // font family and size. The label width is set to 200.
            Label versionLabel = (Label)versionTextField.GetValue(__instance);
            var versionLabelText = new TextBlock()
            {
                Text = $"{Addon.GetVersionString()}\n{versionLabel.Content}",
                TextAlignment = TextAlignment.Right,
                FontFamily = versionLabel.FontFamily,
                FontSize = versionLabel.FontSize
            };
            versionLabel.Content = versionLabelText;
            versionLabel.Width = 200;
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(SplashScreen.Close))]
        static void OnSplashClose()
        {
            Addon.Log.Debug("Hide splash");
            activeSplashScreen = null;
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(SplashScreen.SetInfoText))]
        static void OnSetInfoText(ref string str)
        {
            // Records only text set by the host, never text passed through SetInfoTextOverride.
            if (!IsSettingCustomText)
                LastSetText = str;
        }

        /// <summary>
        /// Does nothing before Show or after Close, because activeSplashScreen is null then.
        /// </summary>
        static void SetInfoText(string str) => activeSplashScreen?.SetInfoText(str);

        public static void SetInfoTextOverride(string str)
        {
            IsSettingCustomText = true;
            SetInfoText(str);
            IsSettingCustomText = false;
        }

        public static void ClearInfoTextOverride()
        {
            // Restores the last host text, or "" if the host never set any.
            SetInfoTextOverride(LastSetText);
        }
    }
}
