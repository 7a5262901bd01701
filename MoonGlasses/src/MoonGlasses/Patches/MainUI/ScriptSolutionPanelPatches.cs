/*
 * After the script solution panel builds its controls, refills its private icon list with the
 * add-in's folder and script icons under the same key names.
 */
using EoCPlugin;
using HarmonyLib;
using System.Drawing;
using System.Windows.Forms;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(ScriptSolutionPanel))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class ScriptSolutionPanelPatches {
        /// <summary>
        /// The field accessor is built once, when the class is initialised, and reused for every
        /// panel. It reads the private ImageList field by name.
        /// </summary>
        static AccessTools.FieldRef<ScriptSolutionPanel, ImageList> ScriptSolutionPanel_m_ScriptSolutionIconList = AccessTools.FieldRefAccess<ScriptSolutionPanel, ImageList>("m_ScriptSolutionIconList");
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ScriptSolutionPanel.InitializeComponent))]
        static void InitializeComponentPostfix(ScriptSolutionPanel __instance) {
            var iconsList = ScriptSolutionPanel_m_ScriptSolutionIconList(__instance);
            // Clearing first leaves exactly these four keyed images.
            iconsList.Images.Clear();
            iconsList.Images.Add("Folder.png", ResourcesAdapter.WorldOutlinerIcons.FolderOpen);
            iconsList.Images.Add("Editor_ResourceScriptCharacter.png", ResourcesAdapter.ContentBrowserIcons.ScriptCharacter);
            iconsList.Images.Add("Editor_ResourceScriptGame.png", ResourcesAdapter.ContentBrowserIcons.ScriptGame);
            iconsList.Images.Add("Editor_ResourceScriptItem.png", ResourcesAdapter.ContentBrowserIcons.ScriptItem);
        }
    }
}
