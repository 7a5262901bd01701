/*
 * Two Harmony patches tie the project settings Publish action to the addon's
 * EnablePublicPublishing setting. After the settings window constructor runs, the Publish button
 * among the root Grid's children is relabelled, set to font size 8, and enabled or disabled to
 * match the setting. The view-model's PublishHandler prefix lets the original handler run only
 * when the setting is on and the user doesn't cancel a warning dialog.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows.Controls;
using EoCUI.ProjectSettings;
using EoCUI.ProjectSettings.ViewModels;
using HarmonyLib;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;
using DialogResult = System.Windows.Forms.DialogResult;

namespace MoonGlasses.Patches
{
    [HarmonyPatch]
    public class ProjectPublishToModIoPatches
    {
        [HarmonyPatch(typeof(ProjectSettingsWindow))]
        public class ProjectSettingsWindowPatch
        {
            [SuppressMessage("ReSharper", "UnusedMember.Local")]
            [SuppressMessage("ReSharper", "UnusedParameter.Local")]
            [HarmonyTargetMethod]
            private static MethodBase? TargetMethod()
            {
                // Selects the constructor taking a ProjectSettingsDescriptor and a bool. If no
                // constructor has that signature, the result is null.
                return AccessTools.Constructor(typeof(ProjectSettingsWindow), [typeof(ProjectSettingsDescriptor), typeof(bool)]);
            }

            [HarmonyPostfix]
            [HarmonyPatch]
            static void ProjectSettingsWindowPostfix(ProjectSettingsWindow __instance)
            {
                bool doEnable = Addon.AddonConfig.EnablePublicPublishing;

                // Only direct children of the root Grid are searched, so a Publish button nested
                // deeper is not changed.
                var content = (Grid)__instance.Content;
                if (content == null)
                    return;

                foreach (var item in content.Children)
                {
                    if (item is not Button button)
                        continue;

                    var text = button.Content as string;
                    // Matches on the exact visible text "Publish". After relabelling the text no
                    // longer matches, so a later pass would skip this button.
                    if (text != null && text == "Publish")
                    {
                        button.Content = doEnable ? "             Publish\n(warning: MoonGlasses)" : "              Publish\n(disabled: MoonGlasses)";
                        button.IsEnabled = doEnable;
                        button.FontSize = 8;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(ProjectSettingsPublishingViewModel))]
        public class ProjectSettingsPublishingViewModelPatch
        {
            [HarmonyPrefix, HarmonyPatch("PublishHandler")]
            static bool PublishHandlerPrefix()
            {
                // The && short-circuits: with the setting off, the dialog is never shown and the
                // original handler is skipped. With it on, the user's choice decides.
                return Addon.AddonConfig.EnablePublicPublishing && ShowPopup();
            }

            static bool ShowPopup()
            {
                DialogResult result = MessageBox.Show("Careful, you are using MoonGlasses, which enables features not allowed on Mod.io.\n" +
                    "Please don't publish any content disallowed by their policies. Consider publishing local and uploading to another platform like Nexus Mods.\n\n" +
                    " By preceeding you agree to take full responsibility and are sure you are not violating any rules for publishing.\n",
                                                         "WARNING: Do not violate Larian/Modio agreements!",
                                                         MessageBoxButtons.OKCancel,
                                                         MessageBoxIcon.Question,
                                                         MessageBoxDefaultButton.Button1,
                                                         (MessageBoxOptions)0x40000);

                // With OKCancel, any result other than Cancel lets the original handler run.
                return result != DialogResult.Cancel;
            }
        }
    }
}
