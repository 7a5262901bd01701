/*
 * After the content browser builds its controls, its tree view image list is refilled with the
 * add-in's folder and package icons under the same key names.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using System.Drawing;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(ContentBrowser))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    public static class ContentBrowserPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ContentBrowser.InitializeComponent))]
        static void InitializeComponentPostfix(ContentBrowser __instance) {
            InitIcons(__instance);
        }

        static void InitIcons(ContentBrowser contentBrowser) {
            var ilTreeview = MoonGlasses.Snag.Snag_ContentBrowser.ilTreeview(contentBrowser);
            // Clearing first leaves exactly these two keyed images, so any other key in the list
            // is dropped.
            ilTreeview.Images.Clear();
            ilTreeview.Images.Add("Folder.png", ResourcesAdapter.WorldOutlinerIcons.FolderOpen);
            ilTreeview.Images.Add("Package.png", ResourcesAdapter.Icons.Package);
        }
    }
}
