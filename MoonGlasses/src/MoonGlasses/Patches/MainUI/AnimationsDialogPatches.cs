/*
 * Swaps the animations dialog's old main menu for a MenuStrip and keeps the new items in step with
 * the old ones. The setup postfix builds the strip and wires each item to the dialog's own private
 * handler. Each later postfix runs after a handler or visibility event and copies Checked or
 * Enabled from the old menu field onto the matching strip item. Those items are found by position,
 * so the layout built here must stay in step with the indices used below.
 */
using HarmonyLib;
using LSFrameworkPlugin;
using System;
using System.Windows.Forms;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(AnimationsDialog))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class AnimationsDialogPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.InitializeComponent))]
        private static void InitializeComponentPostfix(AnimationsDialog __instance) {
            // Strip positions used by the postfixes: 0 View (sub-items 0-2), 1 Options (sub-items
            // 0-1), 2 Undo, 3 Redo. Inserting or reordering items here shifts those indices.
            var menu = new MenuStrip();

            menu.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("View", null, new ToolStripItem[] {
                    new ToolStripMenuItem("Animation Properties", null, EventHandler(__instance, nameof(AnimationsDialog.OnAnimationPropertyPanelMenuItemClick))) { Checked = true },
                    new ToolStripMenuItem("Animation List", null, EventHandler(__instance, nameof(AnimationsDialog.OnAnimationsListPanelMenuItemClick))) { Checked = true },
                    new ToolStripMenuItem("Animation Preview Tool", null, EventHandler(__instance, nameof(AnimationsDialog.OnAnimationPreviewToolPanelMenuItemClick))) { Checked = true }
                }),
                new ToolStripMenuItem("Options", null, new ToolStripItem[] {
                    new ToolStripMenuItem("Use Animation Frames", null, EventHandler(__instance, nameof(AnimationsDialog.OnUseAnimFramesClick))),
                    new ToolStripMenuItem("Snap to Animation Frames", null, EventHandler(__instance, nameof(AnimationsDialog.OnSnapToAnimFramesClick)))
                }),
                new ToolStripMenuItem("Undo", null, EventHandler(__instance, nameof(AnimationsDialog.OnUndoClick))) { Enabled = false },
                new ToolStripMenuItem("Redo", null,EventHandler(__instance, nameof(AnimationsDialog.OnRedoClick))) { Enabled = false },
            });

            // Clearing the legacy menu keeps two menu bars from showing. The strip must also be
            // added to Controls, because setting MainMenuStrip alone does not display it.
            __instance.Menu = null;
            __instance.MainMenuStrip = menu;
            __instance.Controls.Add(menu);
        }

        /// <summary>
        /// Looks up a method declared on AnimationsDialog by name and binds it to this dialog
        /// instance. The method must have the EventHandler signature, or delegate creation fails.
        /// </summary>
        private static EventHandler EventHandler(AnimationsDialog dialog, string name) => AccessTools.MethodDelegate<EventHandler>(AccessTools.DeclaredMethod(typeof(AnimationsDialog), name), dialog);
        /// <summary>
        /// Reads the old menu item field by name on every call. The field is never cached.
        /// </summary>
        private static MenuItem originalMenu(AnimationsDialog dialog, string name) => AccessTools.FieldRefAccess<AnimationsDialog, MenuItem>(dialog, name);
        /// <summary>
        /// A subindex of -1 selects the top-level item itself. Any other value selects that entry
        /// in the item's drop-down. For example, (0, 2) is View → Animation Preview Tool.
        /// </summary>
        private static ToolStripMenuItem newMenuView(AnimationsDialog dialog, int index, int subindex) {
            var menu = (ToolStripMenuItem) dialog.MainMenuStrip.Items[index];
            return subindex == -1 ? menu : (ToolStripMenuItem) menu.DropDownItems[subindex];
        }
        private static void AssignChecked(AnimationsDialog dialog, int index, int subindex, string originalFieldName) => newMenuView(dialog, index, subindex).Checked = originalMenu(dialog, originalFieldName).Checked;
        private static void AssignEnabled(AnimationsDialog dialog, int index, int subindex, string originalFieldName) => newMenuView(dialog, index, subindex).Enabled = originalMenu(dialog, originalFieldName).Enabled;

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnAnimationPropertyPanelVisibleChanged))]
        private static void OnAnimationPropertyPanelVisibleChanged(AnimationsDialog __instance) => AssignChecked(__instance, 0, 0, nameof(__instance.m_AnimationPropertyPanelMenuItem));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnAnimationsListPanelVisibleChanged))]
        private static void OnAnimationsListPanelVisibleChanged(AnimationsDialog __instance) => AssignChecked(__instance, 0, 1, nameof(__instance.m_AnimationsListPanelMenuItem));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnAnimationPreviewToolPanelVisibleChanged))]
        private static void OnAnimationPreviewToolPanelVisibleChanged(AnimationsDialog __instance) => AssignChecked(__instance, 0, 2, nameof(__instance.m_AnimationPreviewToolPanelMenuItem));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnUseAnimFramesClick))]
        private static void OnUseAnimFramesClick(AnimationsDialog __instance) => AssignChecked(__instance, 1, 0, nameof(__instance.m_UseAnimFramesItem));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnSnapToAnimFramesClick))]
        private static void OnSnapToAnimFramesClick(AnimationsDialog __instance) => AssignChecked(__instance, 1, 1, nameof(__instance.m_SnapToAnimFramesItem));

        [HarmonyPostfix]
        [HarmonyPatch(nameof(AnimationsDialog.OnModifiedStatus))]
        private static void OnModifiedStatus(AnimationsDialog __instance) {
            // Undo and Redo are top-level items, so they use subindex -1.
            AssignEnabled(__instance, 2, -1, nameof(__instance.m_UndoMenuItem));
            AssignEnabled(__instance, 3, -1, nameof(__instance.m_RedoMenuItem));
        }
    }
}
