/*
 * Applies dark-mode and usability changes to several Story editor windows. The editor's dock panel
 * gets the shared dark skin, and StoryEditorColorSettings always reports dark mode. The error
 * window gains a Copy menu, opened from the context menu or by a right-button double-click, and
 * Ctrl+C, both of which copy the selected rows as text. The Story panel's button holder is
 * replaced by three build buttons, Scintilla editors get matching fold margins and a faint
 * current-line highlight, and text editor tabs become FlatTabControl.
 */
using HarmonyLib;
using MoonGlasses.Patches.DarkMode;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using StoryPlugin;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace MoonGlasses.Patches.Story
{
    [HarmonyPatch(typeof(StoryEditor))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryEditorPatches 
    {
        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        private static void InitializeComponent_Postfix(StoryEditor __instance)
        {
            // Runs after InitializeComponent, so the dpMain dock panel already exists when its
            // skin is swapped.
            Snag_StoryEditor
                .dpMain(__instance)
                .Skin = DarkModeDockPanelSkinPatch.DarkSkin;
        }
    }

    [HarmonyPatch]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryEditorSettingsPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(StoryEditorColorSettings), nameof(StoryEditorColorSettings.DarkMode), MethodType.Getter)]
        private static void DarkMode_Postfix(ref bool __result)
        {
            // Whatever the stored setting holds, every read of DarkMode returns true.
            __result = true;
        }
    }

    [HarmonyPatch(typeof(StoryErrorWindow), "InitializeComponent")]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryErrorWindowPatches
    {
        /// <summary>
        /// Shared by every StoryErrorWindow: each PostInitialize replaces both, and the
        /// double-click handler shows whichever menu was created last.
        /// </summary>
        private static ContextMenuStrip lvContextMenu;
        private static ToolStripMenuItem copyMenuItem;

        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // Stops at the first call to a method named ResumeLayout, steps back one instruction
            // and inserts PostInitialize(this) there. The hook therefore runs before that layout
            // resume, and the inserted pair leaves the evaluation stack as it found it.
            return new CodeMatcher(instructions)
                .SearchForward(ci =>
                    ci.opcode == OpCodes.Call &&
                    (ci.operand is MethodInfo m &&
                    m.Name == "ResumeLayout"
                )).Advance(
                    -1
                ).Insert(
                    CodeInstruction.LoadArgument(0),
                    CodeInstruction.Call(typeof(StoryErrorWindowPatches), nameof(PostInitialize))
                ).InstructionEnumeration();
        }

        private static void PostInitialize(StoryErrorWindow instance)
        {
            lvContextMenu = new ContextMenuStrip();
            copyMenuItem = new ToolStripMenuItem();

            // Get the ListView instance
            ListView listView = AccessTools.Field(typeof(StoryErrorWindow), "lvErrorList").GetValue(instance) as ListView;

            // If lvErrorList holds null or something other than a ListView, no menu or handler is
            // attached.
            if (listView != null)
            {
                // Add the event handler for double-click
                listView.MouseDoubleClick += OnLvErrorListDoubleClick;

                // Add the "Copy" option to the context menu
                lvContextMenu.Items.AddRange(new[] { copyMenuItem });

                // Assign the context menu to the ListView
                listView.ContextMenuStrip = lvContextMenu;

                // Set up the "Copy" menu item
                copyMenuItem.Text = "Copy";
                // The lambda captures this window, so Copy reads that window's own list.
                copyMenuItem.Click += (_, _) => OnCopyMenuItemClick(instance);

                // Register the Ctrl + C key combination
                listView.KeyDown += OnLvErrorList_KeyDown;
            }
        }

        private static void OnLvErrorListDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a right-button double-click opens the menu. The menu is rebuilt with the single
            // Copy item and shown at the screen cursor position.
            if (e.Button == MouseButtons.Right)
            {
                // Clear and add the "Copy" option to the context menu
                lvContextMenu.Items.Clear();
                lvContextMenu.Items.Add(copyMenuItem);

                // Show the context menu
                lvContextMenu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Looks up lvErrorList on the window's runtime type and copies only when at least one row
        /// is selected.
        /// </summary>
        private static void OnCopyMenuItemClick(object instance)
        {
            // Get the ListView instance
            ListView listView = AccessTools.Field(instance.GetType(), "lvErrorList").GetValue(instance) as ListView;

            if (listView != null)
            {
                // Get the selected rows
                ListView.SelectedListViewItemCollection selectedItems = listView.SelectedItems;

                if (selectedItems.Count > 0)
                {
                    // Generate the string from the selected rows
                    CopySelectedRowsToClipboard(selectedItems);
                }
            }
        }

        private static void OnLvErrorList_KeyDown(object sender, KeyEventArgs e)
        {
            // e.Control is also true while Shift or Alt is held, so Ctrl+Shift+C copies too.
            if (e.KeyCode == Keys.C && e.Control)
            {
                // Get the ListView instance
                ListView listView = sender as ListView;

                if (listView != null)
                {
                    // Get the selected rows
                    ListView.SelectedListViewItemCollection selectedItems = listView.SelectedItems;

                    if (selectedItems.Count > 0)
                    {
                        // Generate the string from the selected rows
                        CopySelectedRowsToClipboard(selectedItems);
                    }
                }
            }
        }

        private static void CopySelectedRowsToClipboard(ListView.SelectedListViewItemCollection selectedItems)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Iterate through each selected row
            foreach (ListViewItem item in selectedItems)
            {
                string file = item.SubItems[3].Text.Trim();
                string line = item.SubItems[1].Text.Trim();
                string msg = item.SubItems[2].Text.Trim();
                sb.AppendLine($"[{file}|{line}]: {msg}");
            }

            // Copy the generated string to the clipboard
            Clipboard.SetText(sb.ToString().Trim());
        }
    }

    [HarmonyPatch(typeof(StoryPanel))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryPanelPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        private static void InitializeComponent_Postfix(StoryPanel __instance)
        {
            // Each of the three buttons calls DoBuild with a different EBuildType.
            FlowLayoutPanel mBuildPanel = WinformsUtils.HorizontalFlow(
                WinformsUtils.Btn("Build", (_, _) => DoBuild(EBuildType.BT_Build)),
                WinformsUtils.Btn("Build and Reload", (_, _) => DoBuild(EBuildType.BT_BuildAndReload)),
                WinformsUtils.Btn("Generate Definitions", (_, _) => DoBuild(EBuildType.BT_DefinitionsOnly))
            );

            // The new row is added to the old holder's parent before the holder is removed, inside
            // Suspend/ResumeLayout, so the parent lays out once at the end.
            Control mBuildPanelParent = Snag_StoryPanel.pnlButtonHolder(__instance).Parent;
            mBuildPanelParent.SuspendLayout();
            mBuildPanelParent.Controls.Add(mBuildPanel);
            mBuildPanelParent.Controls.Remove(Snag_StoryPanel.pnlButtonHolder(__instance));
            mBuildPanelParent.ResumeLayout(performLayout: true);
        }

        private static void DoBuild(EBuildType buildType)
        {
            Snag.Snag_StoryEditorBackend.StoryEditorBackend.Instance.OnBuild(buildType, automated: false);
        }

        [HarmonyPostfix]
        [HarmonyPatch("UpdateBgColorForScintilla")]
        private static void UpdateBgColorForScintilla_Postfix(
            ScintillaNET.Scintilla sci,
            Color bgColor
        )
        {
            // Runs after the original sets the background, so both fold margin colors match
            // bgColor. The current line gets a white tint at alpha 16 on Scintilla's 0–255 scale,
            // about 6 percent.
            sci.BorderStyle = BorderStyle.FixedSingle;
            sci.Margins.FoldMarginColor = bgColor;
            sci.Margins.FoldMarginHighlightColor = bgColor;

            sci.Caret.HighlightCurrentLine = true;
            sci.Caret.CurrentLineBackgroundColor = Color.White;
            sci.Caret.CurrentLineBackgroundAlpha = 16;
        }
    }
    
    [HarmonyPatch(typeof(StoryEditorTextEditor))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public static class StoryEditorTextEditorPatches
    {
        [HarmonyTranspiler]
        [HarmonyPatch("InitializeComponent")]
        private static IEnumerable<CodeInstruction> InitializeComponentTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // As in the file explorer, every TabControl constructor call in InitializeComponent is
            // redirected to FlatTabControl.
            return TranspilerUtils.ReplaceConstructors(
                instructions,
                AccessTools.Constructor(typeof(TabControl)),
                AccessTools.Constructor(typeof(FlatTabControl))
            );
        }
    }
}
