/*
 * Harmony patches restyle the dialog editor's main form for a dark theme and rebuild its top
 * content area. After CheckDefaultValue, a postfix remaps property rows coloured pure white or
 * yellow to dark-theme colours. A transpiler rewrites InitializeComponent so the tab control it
 * builds is a FlatTabControl. The InitializeComponent postfix then relies on that swap to cast the
 * property tabs. It also rebuilds the top area from the form's existing controls as nested
 * TableLayoutPanels. In those panels, each (Control, SizeType) pair's SizeType becomes the style
 * of its slot in the enclosing Row or Column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoonGlasses.Patches.DarkMode;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;
using MoonGlasses.Snag;
using MoonGlasses.Utils;
using UiLibrary.Styles;
using HarmonyLib;
using LSDialogPlugin;
using VisualHint.SmartPropertyGrid;
using Color = System.Drawing.Color;
using FlatStyle = System.Windows.Forms.FlatStyle;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
using System.Windows.Forms;

namespace MoonGlasses.Patches.Dialog.DialogEditor
{
    [HarmonyPatch(typeof(MMainDialogForm))]
    [HarmonyPatchCategory("PreInitPlugins_2")]
    public class MMainDialogFormPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("CheckDefaultValue")]
        private static void CheckDefaultValue_Postfix(MMainDialogForm __instance, PropertyEnumerator propEnum)
        {
            var prop = propEnum.Property;
            if (prop != null)
            {
                // Only exact White and Yellow are remapped; any other colour the original method
                // chose is left unchanged.
                if (prop.BackColor == Color.White)
                {
                    prop.BackColor = DarkModeOSColors.Control;
                }
                else if (prop.BackColor == Color.Yellow)
                {
                    prop.BackColor = DarkStyle.Instance.RequiredModuleBookmarkColor;
                }
            }
        }

        [HarmonyTranspiler]
        [HarmonyPatch("InitializeComponent")]
        private static IEnumerable<CodeInstruction> InitializeComponentTranspiler(IEnumerable<CodeInstruction> instructions)
        {
            // This swaps the constructor that InitializeComponent calls, so the form builds a
            // FlatTabControl where it built a TabControl; the cast in the postfix below depends on
            // this swap.
            return instructions.ReplaceConstructors(
                AccessTools.Constructor(typeof(TabControl)),
                AccessTools.Constructor(typeof(FlatTabControl))
            );
        }

        [HarmonyPostfix]
        [HarmonyPatch("InitializeComponent")]
        private static void InitializeComponent_Postfix(MMainDialogForm __instance)
        {
            ((FlatTabControl) __instance.m_PropertyTabs()).ShowTabCloseButton = false;
            WinformsDarkMode.InitializeSmartPropertyGridColors(__instance.m_NodeProperties());

            // The top area becomes one row of seven cells. The synopsis and trigger columns are
            // passed Percent, so they get 100 each and split the leftover width equally; every
            // other cell sizes to its content. Item1 drops the outer panel's size type, which
            // nothing here uses.
            var newForm = Row(new (Control, SizeType)[]
            {
                Column(new[]
                {
                    Auto(__instance.m_lblCinematicArtistTitle()),
                    Auto(__instance.m_lblScripterTitle()),
                    Auto(__instance.m_lblWriterTitle()),
                    Auto(__instance.m_PlayButton())
                }),
                Column(new[]
                {
                    Auto(__instance.m_lblCinematicArtist()),
                    Auto(__instance.m_lblScripter()),
                    Auto(__instance.m_lblWriter())
                }),
                Column(new (Control, SizeType)[]
                {
                    Row(new[]
                    {
                        LeftFill(MiddleLeft(__instance.m_DialogCategoryLabel()), SizeType.AutoSize),
                        Fill(AutoComboBox(__instance.m_DialogCategoryBox()))
                    }),
                    Row(new[]
                    {
                        LeftFill(MiddleLeft(__instance.m_SpeakersLabel()), SizeType.AutoSize),
                        Fill(AutoComboBox(__instance.m_SpeakerList())),
                        EditButton(__instance.m_EditSpeakers())
                    }),
                    Row(new[]
                    {
                        Auto(__instance.m_lblNbrNodesText()),
                        Auto(__instance.m_lblNbrNodes())
                    })
                }),
                Column(new[]
                {
                    Auto(__instance.m_lblSynopsis()),
                    Fill(__instance.m_Synopsis())
                }, SizeType.Percent),
                Column(new[]
                {
                    Auto(__instance.m_lblHowToTrigger()),
                    Fill(__instance.m_HowToTrigger())
                }, SizeType.Percent),
                AutoList(__instance.m_DialogProperties()),
                AutoList(__instance.m_DialogProperties2())
            }).Item1;

            var topPanel = (Control)__instance.m_TopDialogDockPanel().Inner;
            var oldForm = __instance.m_TopDialogContent();
            // The old container is emptied and detached so that only the new layout sits in the
            // dock panel; the controls it held were already added to the new panels above.
            oldForm.Controls.Clear();
            topPanel.Controls.Remove(oldForm);

            // Filling the dock panel lets the Percent columns stretch with the panel's width.
            newForm.Dock = DockStyle.Fill;
            // The form's content reference is pointed at the new panel, so the form's own code
            // reaches the new layout and not the detached one.
            __instance.m_TopDialogContent(newForm);
            topPanel.Controls.Add(newForm);
        }

        /// <summary>
        /// Builds a one-row panel with one column per pair, placing pair i in column i. A Percent
        /// pair gets weight 100, so several Percent columns share the remaining width equally; for
        /// a label pair (AutoSize) and a combo pair (Percent), the label gets its own width and the
        /// combo takes the rest. The returned parentSize tells the caller how to size this panel's
        /// own slot.
        /// </summary>
        private static (TableLayoutPanel, SizeType) Row((Control, SizeType)[] controls, SizeType parentSize = SizeType.AutoSize)
        {
            var layout = new TableLayoutPanel();
            // Layout is suspended until every column is added, so the panel is not re-laid-out
            // after each add.
            layout.SuspendLayout();
            layout.DoubleBuffered(true);
            layout.AutoSize = true;
            layout.RowCount = 1;
            // ColumnCount must equal controls.Length so every index i used below has a column.
            layout.ColumnCount = controls.Length;
            layout.Dock = DockStyle.Fill;

            var i = 0;
            foreach (var (control, size) in controls)
            {
                var ch = size == SizeType.Percent
                    ? new ColumnStyle(size, 100)
                    : new ColumnStyle(size);
                layout.ColumnStyles.Add(ch);
                layout.Controls.Add(control, i++, 0);
            }

            layout.ResumeLayout();
            return (layout, parentSize);
        }

        /// <summary>
        /// This mirrors Row vertically, with one row per pair, and gives the panel a transparent
        /// background.
        /// </summary>
        private static (TableLayoutPanel, SizeType) Column((Control, SizeType)[] controls, SizeType parentSize = SizeType.AutoSize)
        {
            var layout = new TableLayoutPanel();
            layout.SuspendLayout();
            layout.DoubleBuffered(true);
            layout.BackColor = Color.Transparent;
            layout.AutoSize = true;
            layout.RowCount = controls.Length;
            layout.ColumnCount = 1;
            layout.Dock = DockStyle.Fill;

            var i = 0;
            foreach (var (control, size) in controls)
            {
                var ch = size == SizeType.Percent
                    ? new RowStyle(size, 100)
                    : new RowStyle(size);
                layout.RowStyles.Add(ch);
                layout.Controls.Add(control, 0, i++);
            }

            layout.ResumeLayout();
            return (layout, parentSize);
        }

        private static Label MiddleLeft(Label ctrl)
        {
            ctrl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            return ctrl;
        }

        /// <summary>
        /// The control sizes to its content and stays anchored at its cell's top-left instead of
        /// stretching.
        /// </summary>
        private static (Control, SizeType) Auto(Control ctrl)
        {
            ctrl.AutoSize = true;
            ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            return (ctrl, SizeType.AutoSize);
        }

        /// <summary>
        /// The control fills its cell; by default its slot is Percent, so it takes the leftover
        /// space.
        /// </summary>
        private static (Control, SizeType) Fill(Control ctrl, SizeType size = SizeType.Percent)
        {
            ctrl.AutoSize = true;
            ctrl.Dock = DockStyle.Fill;
            return (ctrl, size);
        }

        /// <summary>
        /// This applies Fill's settings, then docks left so the control sits at its cell's left
        /// edge; callers here pass AutoSize for the slot.
        /// </summary>
        private static (Control, SizeType) LeftFill(Control ctrl, SizeType size = SizeType.Percent)
        {
            var (c, s) = Fill(ctrl, size);
            c.Dock = DockStyle.Left;
            return (c, s);
        }

        private static (CheckedListBox, SizeType) AutoList(CheckedListBox ctrl)
        {
            ctrl.AutoSize = true;
            ctrl.MultiColumn = false;
            ctrl.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            return (ctrl, SizeType.AutoSize);
        }

        #region ComboBox Auto-Size

        /// <summary>
        /// This sets a minimum width of 100 and recomputes the drop-down width each time the list
        /// opens. The immediate call with null arguments sizes it once at setup; the handler never
        /// reads e.
        /// </summary>
        private static ComboBox AutoComboBox(ComboBox ctrl)
        {
            var minSize = ctrl.MinimumSize;
            minSize.Width = 100;
            ctrl.MinimumSize = minSize;
            ctrl.DropDown += AdjustWidthComboBox_DropDown;
            AdjustWidthComboBox_DropDown(ctrl, null);
            return ctrl;
        }

        private static (Button, SizeType) EditButton(Button btn)
        {
            // The returned object is not kept; only the constructor's effect on the button is
            // used.
            new WinformsDarkMode(btn);

            btn.TextAlign =
                System.Drawing.ContentAlignment.MiddleCenter;
            btn.FlatStyle = FlatStyle.Standard;
            btn.FlatAppearance.BorderColor = DarkModeOSColors.ControlLight;
            btn.FlatAppearance.BorderSize = 1;
            // The button's size is fixed at 50 by 22 and docked right within its AutoSize column.
            btn.Width = 50;
            btn.Height = 22;
            btn.Dock = DockStyle.Right;

            return (btn, SizeType.AutoSize);
        }

        /// <summary>
        /// This only ever widens, because it starts from the current DropDownWidth and keeps the
        /// largest measured item. With DpiX 144 the factor is 1.5, so an 80 px item plus a 17 px
        /// scroll bar gives (97 × 1.5) = 145.5, truncated to 145.
        /// </summary>
        static void AdjustWidthComboBox_DropDown(object sender, EventArgs e)
        {
            var senderComboBox = (ComboBox) sender;
            var width = senderComboBox.DropDownWidth;
            using var g = senderComboBox.CreateGraphics();
            var font = senderComboBox.Font;

            // Room for a scroll bar is added only when there are more items than MaxDropDownItems,
            // since only then is a scroll bar shown.
            var vertScrollBarWidth = (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth
                : 0;
            var itemList = senderComboBox.Items.Cast<object>().Select(item => item.ToString());

            var dpiAdjust = g.DpiX / 96; // most users are 96 dpi, but some 4K+ monitors are different

            foreach (var itemText in itemList)
            {
                var newWidth = (int) ((g.MeasureString(itemText, font).Width + vertScrollBarWidth) * dpiAdjust);
                if (width < newWidth)
                {
                    width = newWidth;
                }
            }

            senderComboBox.DropDownWidth = width;
        }

        #endregion
    }
}
