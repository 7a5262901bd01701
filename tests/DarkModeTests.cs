/*
 * Tests that MoonGlasses' dark-mode patches change the toolkit's WinForms panels, the story editor
 * and MoonGlasses' own controls as a user would see them. Each test opens a TestSetup.Patch scope
 * for one patch class, builds the patched control, and checks colours, icons, menus or behaviour.
 * The DarkModeView helpers find a single control of a type in a control tree, show it in a form,
 * draw it to a bitmap and compare pixels. Two tests change static state (SynchTrackControl's
 * brushes and Snag_StoryPanel's background colour), so they save it first and put it back in a
 * finally block.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddonFramework.AddonSystem;
using EditorFramework.Documents;
using EoCPlugin;
using HarmonyLib;
using LSFrameworkPlugin;
using MoonGlasses.Patches.DarkMode;
using MoonGlasses.Patches.MainUI;
using MoonGlasses.Patches.Story;
using MoonGlasses.Snag;
using ScintillaNET;
using StoryPlugin;
using UiLibrary.Styles;
using UiLibrary.WinForms.Synchronization.Controls;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace MoonGlasses.Tests
{
    /// <summary>What the dark-mode tests share: finding, showing and drawing controls as a user sees them.</summary>
    internal static class DarkModeView
    {
        // The MainUI patch classes are internal to MoonGlasses.
        public static Type MainUI(string patchClass) => typeof(Addon).Assembly.GetType("MoonGlasses.Patches.MainUI." + patchClass, true);

        /// <summary>
        /// Single throws when the tree holds no control of type T or more than one, so a test also
        /// fails if a patch adds a second such control or removes the only one.
        /// </summary>
        public static T One<T>(Control control) => TestSetup.All(control).OfType<T>().Single();

        /// <summary>
        /// The control is docked to fill a 500x300 client area. Application.DoEvents processes the
        /// queued window messages before the caller inspects anything. The caller owns the returned
        /// form, and the tests dispose it with using.
        /// </summary>
        public static Form Show(Control control)
        {
            var form = new Form { ClientSize = new Size(500, 300) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// DrawToBitmap paints the control at its current size without it being on screen, so pixel
        /// checks work on controls that are never shown.
        /// </summary>
        public static Bitmap Draw(Control control)
        {
            var image = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(image, new Rectangle(Point.Empty, control.Size));
            return image;
        }

        /// <summary>
        /// ARGB values are compared because Color equality also compares names, so Color.White
        /// would not equal the unnamed colour that GetPixel returns.
        /// </summary>
        public static void AssertPixel(Color expected, Bitmap image, int x, int y) =>
            Assert.Equal(expected.ToArgb(), image.GetPixel(x, y).ToArgb());
    }

    /// <summary>M13: the toolkit's WinForms panels in the dark colours.</summary>
    public class DarkModePanelTests
    {
        /// <summary>
        /// Assert.Equal on sequences checks order as well, so the icon keys must appear in the
        /// image list in exactly this order.
        /// </summary>
        [Fact]
        public void ContentBrowserAndScriptSolutionShowMoonGlassesIcons()
        {
            using (TestSetup.Patch(typeof(ContentBrowserPatches)))
                Assert.Equal(new[] { "Folder.png", "Package.png" },
                    DarkModeView.One<TreeView>(new ContentBrowser()).ImageList.Images.Keys.Cast<string>());
            // MainUI looks the patch class up by name and throws if no such type exists, so a
            // renamed patch class fails here rather than patching nothing.
            using (TestSetup.Patch(DarkModeView.MainUI("ScriptSolutionPanelPatches")))
                Assert.Equal(new[] { "Folder.png", "Editor_ResourceScriptCharacter.png", "Editor_ResourceScriptGame.png", "Editor_ResourceScriptItem.png" },
                    DarkModeView.One<TreeView>(new ScriptSolutionPanel()).ImageList.Images.Keys.Cast<string>());
        }

        /// <summary>
        /// The build-status picture box must sit 8 pixels to the right of the label, and the label
        /// must be transparent over the dark panel.
        /// </summary>
        [Fact]
        public void ScriptPanelPlacesBuildStatusDarkensEditorAndRestylesWhenShown()
        {
            using (TestSetup.Patch(DarkModeView.MainUI("ScriptPanelPatches")))
            {
                var panel = new ScriptPanel();
                var label = DarkModeView.One<Label>(panel);
                var status = DarkModeView.One<PictureBox>(panel);
                Assert.Equal(PictureBoxSizeMode.Zoom, status.SizeMode);
                Assert.Equal(label.Right + 8, status.Left);
                Assert.Equal(Color.Transparent, label.BackColor);

                var editor = DarkModeView.One<Scintilla>(panel);
                editor.Text = "IF Dead THEN";
                // Style 5 is set to a neutral grey (128,128,128) before the refresh, so the check
                // below can tell that recolouring keeps R, G and B equal instead of tinting grey
                // text.
                editor.Styles[5].ForeColor = Color.FromArgb(128, 128, 128);
                panel.RefreshInternal();
                Assert.Equal(DarkModeOSColors.Control, editor.Styles[Style.Default].BackColor);
                Assert.True(editor.Styles[Style.Default].ForeColor.GetBrightness() > 0.9, "black text turns light");
                var grey = editor.Styles[5].ForeColor;
                Assert.True(grey.R == grey.G && grey.G == grey.B, $"grey text stays grey, not {grey}");
                Assert.Equal(Color.FromArgb(30, 220, 220), editor.Styles.LineNumber.ForeColor);
                Assert.Equal(BorderStyle.None, editor.BorderStyle);
                Assert.Equal(DarkModeOSColors.Control, editor.Margins.FoldMarginColor);

                // Nothing is styled before the panel is shown again. Hiding and reshowing it must
                // restyle the whole text, so the styled end then equals the text length.
                Assert.Equal(0, editor.GetEndStyled());
                panel.Visible = false;
                panel.Visible = true;
                Assert.Equal(editor.Text.Length, editor.GetEndStyled());
            }
        }

        /// <summary>
        /// With an empty Errors list, RefreshRows gives a dark green background. A single error
        /// switches both BackgroundColor and BackColor to the dark control colour.
        /// </summary>
        [Fact]
        public void ScriptErrorListIsDarkGreenWithoutErrorsAndDarkWithThem()
        {
            using (TestSetup.Patch(typeof(ScriptErrorPanelPatches)))
            {
                var panel = new ScriptErrorPanel();
                var grid = DarkModeView.One<DataGridView>(panel);
                panel.RefreshRows();
                Assert.Equal(Color.DarkGreen, grid.BackgroundColor);
                panel.Errors.Add("Unknown symbol");
                panel.RefreshRows();
                Assert.Equal(DarkModeOSColors.Control, grid.BackgroundColor);
                Assert.Equal(DarkModeOSColors.Control, grid.BackColor);
            }
        }

        /// <summary>
        /// The control is drawn at its 400x120 default size. (5,30) falls between the wave ticks,
        /// which are 1 pixel wide every 10 pixels and rows 0 to 3, and off the track line, so it
        /// shows the background. (0,1) lies in the first tick. (5,60) lies on the track line at
        /// height / 2 = 60.
        /// </summary>
        [Fact]
        public void SynchControlsDrawInDarkColours()
        {
            using (TestSetup.Patch(DarkModeView.MainUI("SynchControlPatches")))
            {
                var wave = DarkModeView.Draw(new SynchControl());
                DarkModeView.AssertPixel(DarkModeOSColors.ControlDark, wave, 5, 30);
                DarkModeView.AssertPixel(DarkModeOSColors.TextInactive, wave, 0, 1);
                DarkModeView.AssertPixel(DarkModeOSColors.TextInactive, wave, 5, 60);
            }
            // The animation preview's asset outline pen must take the dark style's text colour.
            using (TestSetup.Patch(DarkModeView.MainUI("AnimationPreviewToolPanelPatches")))
                Assert.Equal(DarkStyle.Instance.TextForeColor,
                    DarkModeView.One<ScaleableAssetSynchControl>(new AnimationPreviewToolPanel()).AssetPenColor);

            // These static brushes and the pen are shared by every SynchTrackControl, and their
            // values after the hook run below differ from the originals. They are saved here and
            // restored in finally so that later tests see the originals.
            var statics = new[] { "lightBlackBrush", "whiteBrush", "animationSeparator" }
                .Select(name => AccessTools.Field(typeof(SynchTrackControl), name)).ToArray();
            var saved = statics.Select(field => field.GetValue(null)).ToArray();
            try
            {
                using (TestSetup.Patch(DarkModeView.MainUI("SynchTrackControlPatches")))
                {
                    // The track's dark colours are expected only after this hook category has run
                    // inside the patch scope.
                    RunHook.RunCategory(typeof(Addon).Assembly, "FrameworkPluginStart_4");
                    // At 40x20, RedrawView puts a 2-pixel strip at the top and bottom, a bar at x
                    // 10 to 29 and y 5 to 14, and a separator line at x 20. So (2,4) is the
                    // cleared background, (2,0) the top strip and (12,10) the unselected bar.
                    // (2,19) is the bottom strip, and (20,8) is the separator, which is drawn over
                    // the bar.
                    var track = new SynchTrackControl(new SynchControl(), 0) { Size = new Size(40, 20) };
                    track.RedrawView();
                    var view = track.ViewImage;
                    DarkModeView.AssertPixel(Color.DimGray, view, 2, 4);
                    DarkModeView.AssertPixel(DarkModeOSColors.ControlDark, view, 2, 0);
                    DarkModeView.AssertPixel(DarkStyle.Instance.MenuBorderColor, view, 12, 10);
                    DarkModeView.AssertPixel(DarkModeOSColors.TextActive, view, 2, 19);
                    DarkModeView.AssertPixel(DarkStyle.Instance.EffectPickerBackColor, view, 20, 8);
                }
            }
            finally
            {
                for (var i = 0; i < statics.Length; i++)
                    statics[i].SetValue(null, saved[i]);
            }
        }

        /// <summary>
        /// The old Menu must be gone and the strip added to the dialog's controls. Item(index, sub)
        /// returns the sub-th drop-down entry of the index-th top item.
        /// </summary>
        [Fact]
        public void AnimationsDialogMenuStripFollowsTheOldMenu()
        {
            using (TestSetup.Patch(DarkModeView.MainUI("AnimationsDialogPatches")))
            using (var dialog = new AnimationsDialog())
            {
                dialog.Show();
                var strip = dialog.MainMenuStrip;
                Assert.Null(dialog.Menu);
                Assert.Contains(strip, dialog.Controls.Cast<Control>());
                Assert.Equal(new[] { "View", "Options", "Undo", "Redo" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));
                ToolStripMenuItem Item(int index, int sub) => (ToolStripMenuItem)((ToolStripMenuItem)strip.Items[index]).DropDownItems[sub];

                // Clicking View's first entry hides the property panel and unchecks that entry,
                // while the second entry stays checked.
                Item(0, 0).PerformClick();
                Assert.False(DarkModeView.One<AnimationPropertyPanel>(dialog).Visible);
                Assert.False(Item(0, 0).Checked);
                Assert.True(Item(0, 1).Checked);
                // Options entries behave like radio items: checking entry 1 unchecks entry 0.
                Item(1, 1).PerformClick();
                Assert.True(Item(1, 1).Checked);
                Assert.False(Item(1, 0).Checked);

                // Undo is enabled only after a modified status of true arrives, while Redo stays
                // disabled.
                Assert.False(strip.Items[2].Enabled);
                dialog.OnModifiedStatus(dialog, new ModifiedStatusEventArgs(true));
                Assert.True(strip.Items[2].Enabled);
                Assert.False(strip.Items[3].Enabled);
            }
        }

        /// <summary>
        /// The control is drawn black at 120x20, and every pixel is scanned through index i as (i %
        /// Width, i / Width). At least one pixel of the "HIT" key must be brighter than 0.9.
        /// </summary>
        [Fact]
        public void AnimationPreviewTextKeysAreWhite()
        {
            using (TestSetup.Patch(DarkModeView.MainUI("AnimationPreviewTextkeyControlPatches")))
            {
                var control = new AnimationPreviewTextkeyControl { BackColor = Color.Black, Size = new Size(120, 20) };
                control.TextKeys.Add("HIT");
                var image = DarkModeView.Draw(control);
                var brightest = Enumerable.Range(0, image.Width * image.Height)
                    .Select(i => image.GetPixel(i % image.Width, i / image.Width)).Max(c => c.GetBrightness());
                Assert.True(brightest > 0.9, "text keys drawn light on the dark background");
            }
        }

        [Fact]
        public void PropertyGridsAreDark()
        {
            // Both grids need the dark control background and the active text colour.
            void AssertDark(PropertyGrid grid)
            {
                Assert.Equal(DarkModeOSColors.Control, grid.BackColor);
                Assert.Equal(DarkModeOSColors.TextActive, grid.ForeColor);
            }

            using (TestSetup.Patch(DarkModeView.MainUI("AnimationPropertyPanelPatches")))
                AssertDark(DarkModeView.One<PropertyGrid>(new AnimationPropertyPanel()));
            using (TestSetup.Patch(DarkModeView.MainUI("ImportResourceWizardPatches")))
            using (var wizard = new ImportResourceWizard())
                AssertDark(DarkModeView.One<PropertyGrid>(wizard));
        }

        /// <summary>
        /// With only a package chosen, ValidateInput fails and must mark lblName red. The package
        /// label and combo box must keep the light text colour. ToDictionary throws if two labels
        /// share a name.
        /// </summary>
        [Fact]
        public void ImportWizardLabelsAreLightUnlessMarkedMissing()
        {
            using (TestSetup.Patch(DarkModeView.MainUI("ImportResourceWizardPatches")))
            using (var wizard = new ImportResourceWizard())
            {
                var package = DarkModeView.One<ComboBox>(wizard);
                package.Items.Add("Shared");
                package.SelectedIndex = 0;
                Assert.False(wizard.ValidateInput());
                var labels = TestSetup.All(wizard).OfType<Label>().ToDictionary(l => l.Name);
                Assert.Equal(Color.Red, labels["lblName"].ForeColor);
                Assert.Equal(DarkModeOSColors.TextActive, labels["lblPackage"].ForeColor);
                Assert.Equal(DarkModeOSColors.TextActive, package.ForeColor);
            }
        }

        /// <summary>
        /// Success leaves the label transparent, and failure tints it light coral at alpha 80.
        /// </summary>
        [Fact]
        public void BuildProgressLabelIsClearOnSuccessAndTintedOnFailure()
        {
            using (TestSetup.Patch(typeof(BuildProgressDialogPatches)))
            using (var dialog = new BuildProgressDialog())
            {
                var label = DarkModeView.One<Label>(dialog);
                dialog.SetCompilationStatus("Story built", true);
                Assert.Equal(Color.Transparent, label.BackColor);
                dialog.SetCompilationStatus("Story failed", false);
                Assert.Equal(Color.FromArgb(80, Color.LightCoral), label.BackColor);
            }
        }

        [Fact]
        public void StoryPanelBackgroundIsDark()
        {
            // s_BgColor() reads the static colour and s_BgColor(value) writes it. The value is
            // saved because the hook run below changes it for every later StoryPanel.
            var saved = Snag_StoryPanel.s_BgColor();
            try
            {
                // Reading TestSetup.Addon and discarding the result runs its getter before the
                // hook category; only that side effect is wanted.
                _ = TestSetup.Addon;
                RunHook.RunCategory(typeof(Addon).Assembly, "PreInitPlugins_2");
                Assert.Equal(Color.FromArgb(40, 40, 40), new StoryPanel().BackColor);
            }
            finally
            {
                Snag_StoryPanel.s_BgColor(saved);
            }
        }
    }

    /// <summary>M14: the story editor.</summary>
    public class DarkModeStoryTests
    {
        /// <summary>
        /// The document tab strip must use the darker colour, the active tab the control colour
        /// with active text, and inactive tabs the inactive text colour.
        /// </summary>
        [Fact]
        public void StoryEditorDocksInTheDarkSkin()
        {
            using (TestSetup.Patch(typeof(StoryEditorPatches)))
            using (var editor = new StoryEditor())
            {
                var document = DarkModeView.One<DockPanel>(editor).Skin.DockPaneStripSkin.DocumentGradient;
                Assert.Equal(DarkModeOSColors.ControlDark, document.DockStripGradient.StartColor);
                Assert.Equal(DarkModeOSColors.Control, document.ActiveTabGradient.StartColor);
                Assert.Equal(DarkModeOSColors.TextActive, document.ActiveTabGradient.TextColor);
                Assert.Equal(DarkModeOSColors.TextInactive, document.InactiveTabGradient.TextColor);
            }
        }

        /// <summary>
        /// The patch must keep DarkMode true even when it is set to false.
        /// </summary>
        [Fact]
        public void StoryEditorColoursAreInDarkMode()
        {
            using (TestSetup.Patch(typeof(StoryEditorSettingsPatches)))
                Assert.True(new StoryEditorColorSettings { DarkMode = false }.DarkMode);
        }

        [Fact]
        public void StoryEditorTabsAreFlat()
        {
            using (TestSetup.Patch(typeof(StoryEditorFileExplorerPatches)))
                Assert.IsType<FlatTabControl>(DarkModeView.One<TabControl>(new StoryEditorFileExplorer()));
            using (TestSetup.Patch(typeof(StoryEditorTextEditorPatches)))
                Assert.IsType<FlatTabControl>(DarkModeView.One<TabControl>(new StoryEditorTextEditor()));
        }

        /// <summary>
        /// Call invokes the explorer's methods by reflection. AddScriptItem's second argument
        /// separates the mod's own scripts (true) from other mods' scripts (false).
        /// </summary>
        [Fact]
        public void ScriptsOfOtherModsAreGreyedAndOwnOnesColoured()
        {
            using (TestSetup.Patch(typeof(StoryEditorFileExplorerPatches)))
            {
                var explorer = new StoryEditorFileExplorer();
                object Call(string method, params object[] args) =>
                    AccessTools.Method(typeof(StoryEditorFileExplorer), method).Invoke(explorer, args);
                Call("AddScriptItem", "Mine", true);
                Call("AddScriptItem", "Theirs", false);
                var nodes = DarkModeView.One<TreeView>(explorer).Nodes;
                // Own scripts take the dark style's header blue. Other mods' scripts are greyed
                // with an Empty back colour, so no tint is added. Filter nodes use the warning
                // colour.
                Assert.Equal(DarkStyle.Instance.TimeIndicatorHeaderColor, nodes[0].ForeColor);
                Assert.Equal(DarkModeOSColors.TextInactive, nodes[1].ForeColor);
                Assert.Equal(Color.Empty, nodes[1].BackColor);
                Assert.Equal(DarkStyle.Instance.WarningTextForeColor, ((TreeNode)Call("CreateFilterNode", "Goals")).ForeColor);
            }
        }

        /// <summary>
        /// Rows 0 and 2 are selected and row 1 is not. Each copied line reads [file|line]: message,
        /// with the message trimmed (" Unknown symbol " becomes "Unknown symbol"), and lines are
        /// joined by NewLine.
        /// </summary>
        [Fact]
        public void ErrorListCopiesTheSelectedRowsFromMenuAndCtrlC()
        {
            using (TestSetup.Patch(typeof(StoryErrorWindowPatches)))
            using (var form = DarkModeView.Show(new StoryErrorWindow()))
            {
                var list = DarkModeView.One<ListView>(form);
                list.Items.Add(new ListViewItem(new[] { "Error", "12", " Unknown symbol ", "Goals/Act1.txt" }));
                list.Items.Add(new ListViewItem(new[] { "Warning", "3", "Unused rule", "Goals/Act2.txt" }));
                list.Items.Add(new ListViewItem(new[] { "Error", "7", "Wrong type", "Goals/Act3.txt" }));
                list.Items[0].Selected = true;
                list.Items[2].Selected = true;
                var expected = "[Goals/Act1.txt|12]: Unknown symbol" + Environment.NewLine + "[Goals/Act3.txt|7]: Wrong type";

                // The clipboard is overwritten first so that text left from an earlier copy cannot
                // make the assertion pass.
                Clipboard.SetText("-");
                list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Copy").PerformClick();
                Assert.Equal(expected, Clipboard.GetText());

                Clipboard.SetText("-");
                // The key press as the list view raises it (SendKeys reaches no focused window under Xvfb).
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(list, new object[] { new KeyEventArgs(Keys.Control | Keys.C) });
                Assert.Equal(expected, Clipboard.GetText());
            }
        }

        /// <summary>
        /// Only builds queued after this test starts are compared. Each button, clicked in order,
        /// must add its own build type with false as the second value. The old button holder panel
        /// must be gone.
        /// </summary>
        [Fact]
        public void StoryPanelButtonsBuildTheirBuildType()
        {
            using (TestSetup.Patch(typeof(StoryPanelPatches)))
            using (var form = DarkModeView.Show(new StoryPanel()))
            {
                var builds = StoryEditorBackend.Instance.Builds;
                var before = builds.Count;
                foreach (var button in new[] { "Build", "Build and Reload", "Generate Definitions" })
                    TestSetup.Click(form, button);
                Assert.Equal(new[] { (EBuildType.BT_Build, false), (EBuildType.BT_BuildAndReload, false), (EBuildType.BT_DefinitionsOnly, false) },
                    builds.Skip(before));
                Assert.DoesNotContain(TestSetup.All(form), c => c.Name == "pnlButtonHolder");
            }
        }

        /// <summary>
        /// The fold margins must match the default style's background. The current line is
        /// highlighted in white at alpha 16.
        /// </summary>
        [Fact]
        public void StoryEditorMarginsAndCaretFollowTheBackground()
        {
            using (TestSetup.Patch(typeof(StoryPanelPatches)))
            {
                var editor = DarkModeView.One<Scintilla>(new StoryPanel());
                var background = editor.Styles[Style.Default].BackColor;
                Assert.Equal(BorderStyle.FixedSingle, editor.BorderStyle);
                Assert.Equal(background, editor.Margins.FoldMarginColor);
                Assert.Equal(background, editor.Margins.FoldMarginHighlightColor);
                Assert.True(editor.Caret.HighlightCurrentLine);
                Assert.Equal(Color.White, editor.Caret.CurrentLineBackgroundColor);
                Assert.Equal(16, editor.Caret.CurrentLineBackgroundAlpha);
            }
        }
    }

    /// <summary>MoonGlasses' own dark-mode controls, as their callers use them.</summary>
    public class DarkModeControlTests
    {
        /// <summary>
        /// The button is added after WinformsDarkMode is applied to the form, so its dark colours
        /// and flat style show that later additions are restyled too. Text boxes get the darker
        /// colour, and every control gets the active text colour.
        /// </summary>
        [Fact]
        public void DarkModeColoursATreeAndWhatIsAddedLater()
        {
            var form = new Form();
            form.Controls.Add(new Panel { Controls = { new TextBox() } });
            _ = new WinformsDarkMode(form);
            var button = new Button();
            form.Controls[0].Controls.Add(button);
            Assert.All(new Control[] { form, form.Controls[0], button }, c => Assert.Equal(DarkModeOSColors.Control, c.BackColor));
            Assert.Equal(DarkModeOSColors.ControlDark, DarkModeView.One<TextBox>(form).BackColor);
            Assert.All(TestSetup.All(form), c => Assert.Equal(DarkModeOSColors.TextActive, c.ForeColor));
            Assert.Equal(FlatStyle.Flat, button.FlatStyle);
        }

        /// <summary>
        /// The first, selected tab shows the control colour. The second tab's inner right edge and
        /// the empty strip right of the tabs show the darker colour.
        /// </summary>
        [Fact]
        public void FlatTabsAreDrawnFlatAndCloseOnlyWhenAsked()
        {
            var tabs = new FlatTabControl { TabPages = { new TabPage("Goals"), new TabPage("Rules") } };
            using (var form = DarkModeView.Show(tabs))
            {
                var image = DarkModeView.Draw(tabs);
                var first = tabs.GetTabRect(0);
                DarkModeView.AssertPixel(DarkModeOSColors.Control, image, first.Left + 1, first.Top + 1);
                DarkModeView.AssertPixel(DarkModeOSColors.ControlDark, image, tabs.GetTabRect(1).Right - 2, first.Top + 1);
                DarkModeView.AssertPixel(DarkModeOSColors.ControlDark, image, tabs.Width - 2, first.Top + 1);

                // The mouse-up is raised through reflection at 11 pixels left of the tab's right
                // edge, halfway down the tab.
                void ClickClose(int index)
                {
                    var tab = tabs.GetTabRect(index);
                    var onClose = new MouseEventArgs(MouseButtons.Left, 1, tab.Right - 11, tab.Top + tab.Height / 2, 0);
                    typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tabs, new object[] { onClose });
                }

                // With close buttons hidden, the click must leave both tabs. Once they are shown,
                // the same click must remove "Rules" and leave only "Goals".
                tabs.ShowTabCloseButton = false;
                ClickClose(1);
                Assert.Equal(2, tabs.TabCount);
                tabs.ShowTabCloseButton = true;
                ClickClose(1);
                Assert.Equal(new[] { "Goals" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            }
        }
    }
}
