/*
 * Restyles the Story editor's file explorer for dark mode. Its tab controls are created as
 * FlatTabControl, and nodes built by CreateScriptNode and CreateFilterNode get owned-item text
 * colors. Nodes that AddScriptItem would give a background color get a dimmed text color instead.
 */
using HarmonyLib;
using MoonGlasses.Patches.DarkMode;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;
using MoonGlasses.Utils;
using StoryPlugin;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Windows.Forms;
using UiLibrary.Styles;

namespace MoonGlasses.Patches.Story
{
    [HarmonyPatch(typeof(StoryEditorFileExplorer))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryEditorFileExplorerPatches 
    {
        /// <summary>
        /// These are read once, when the class is first used, from the dark style and the OS
        /// dark-mode palette.
        /// </summary>
        private static System.Drawing.Color OwnedScriptColor = DarkStyle.Instance.TimeIndicatorHeaderColor;
        private static System.Drawing.Color OwnedFilterColor = DarkStyle.Instance.WarningTextForeColor;
        private static System.Drawing.Color UnownedColor = DarkModeOSColors.TextInactive;

        [HarmonyTranspiler]
        [HarmonyPatch("InitializeComponent")]
        private static IEnumerable<CodeInstruction> InitializeComponentTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // Every TabControl constructor call in InitializeComponent becomes a FlatTabControl
            // constructor call.
            return TranspilerUtils.ReplaceConstructors(
                instructions,
                AccessTools.Constructor(typeof(TabControl)),
                AccessTools.Constructor(typeof(FlatTabControl))
            );
        }

        //Owned node patches
        [HarmonyPostfix]
        [HarmonyPatch("CreateScriptNode")]
        private static void CreateScriptNodePostfix(ref TreeNode __result)
        {
            __result.ForeColor = OwnedScriptColor;
        }
        [HarmonyPostfix]
        [HarmonyPatch("CreateFilterNode")]
        private static void CreateFilterNodePostfix(ref TreeNode __result)
        {
            __result.ForeColor = OwnedFilterColor;
        }

        //Un-owned node patches
        [HarmonyTranspiler]
        [HarmonyPatch("AddScriptItem")]
        private static IEnumerable<CodeInstruction> AddScriptItemTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // Each TreeNode.BackColor setter call becomes a call to MarkTreeNodeAsNotOwned. The
            // static method takes the same node and color the instance setter would have consumed,
            // so the stack stays balanced.
            return TranspilerUtils.ReplaceCalls(
                instructions,
                AccessTools.PropertySetter(typeof(TreeNode), nameof(TreeNode.BackColor)),
                AccessTools.DeclaredMethod(typeof(StoryEditorFileExplorerPatches), nameof(MarkTreeNodeAsNotOwned))
            );
        }

        /// <summary>
        /// The color argument is discarded; only the node's text color changes.
        /// </summary>
        private static void MarkTreeNodeAsNotOwned(TreeNode node, System.Drawing.Color _)
        {
            node.ForeColor = UnownedColor;
        }
    }
}
