/*
 * Dark-mode and layout adjustments for the script panel. After setup, the build-status icon and
 * label are realigned. After each refresh, the text editor's styles are rewritten to dark colours,
 * once. Whenever the panel becomes visible, the IntelliSense lexer is restyled.
 */
using EoCPlugin;
using MoonGlasses.Snag;
using HarmonyLib;
using ScintillaNET;
using System;
using System.Drawing;
using System.Windows.Forms;
using UiLibrary.WPF.Media;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;

namespace MoonGlasses.Patches.MainUI {
    [HarmonyPatch(typeof(ScriptPanel))]
    [HarmonyPatchCategory("FrameworkPluginStart_4")]
    class ScriptPanelPatches {
        [HarmonyPostfix]
        [HarmonyPatch(nameof(ScriptPanel.InitializeComponent))]
        static void InitializeComponentPostfix(ScriptPanel __instance) {
            var pictureBox = Snag_ScriptPanel.m_ImageBuildStatus(__instance);
            var label = Snag_ScriptPanel.m_LabelBuildStatus(__instance);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // The icon sits 8 pixels right of the label, and the label is centred on it
            // vertically. With an icon Top of 10 and Height of 24 and a label Height of 14, the
            // label Top becomes 10 + (24 - 14) / 2 = 15.
            pictureBox.Left = label.Right + 8;
            label.Top = pictureBox.Top + (pictureBox.Height - label.Height) / 2;
            label.BackColor = Color.Transparent;
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(ScriptPanel.RefreshInternal))]
        static void RefreshInternalPostfix(ScriptPanel __instance) => FixupTextEditor(__instance);

        static void FixupTextEditor(ScriptPanel panel) {
            var textEditor = Snag_ScriptPanel.m_TextEditor(panel);
            // The border style serves as a done marker. The block sets it to None at the end, so
            // later refreshes skip the recolouring.
            if (textEditor.BorderStyle != System.Windows.Forms.BorderStyle.None) {
                // Covers styles whose index is below Styles.Max.Index. Every one gets the dark
                // background, and its text colour is converted by ForeColorToDark.
                for (int i = 0; i < textEditor.Styles.Max.Index; i++) {
                    textEditor.Styles[i].BackColor = DarkModeOSColors.Control;
                    textEditor.Styles[i].ForeColor = ForeColorToDark(textEditor.Styles[i].ForeColor);
                }
                textEditor.Margins.Margin4.Type = MarginType.BackColor;
                textEditor.Styles.LineNumber.ForeColor = Color.FromArgb(30, 220, 220);
                textEditor.Styles.CallTip.BackColor = DarkModeOSColors.ControlDark;
                textEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;
                textEditor.Margins.FoldMarginColor = DarkModeOSColors.Control;
                textEditor.Margins.FoldMarginHighlightColor = DarkModeOSColors.Control;
            }
        }

        /// <summary>
        /// Inverts lightness and raises saturation by 30%, capped at 1. Black has luminance 0,
        /// inverts to 1, and is kept at 1 because it is at least 0.9. A colour with luminance 0.8
        /// inverts to 0.2; times 1.2 that is 0.24, which is then raised to the 0.5 floor.
        /// </summary>
        static Color ForeColorToDark(Color color) {
            HslColor.RgbToHls(color.R, color.G, color.B, out double hue, out double luminance, out double saturation);
            saturation = Math.Min(saturation * 1.3, 1);
            luminance = 1 - luminance;
            luminance = luminance < 0.5 ? Math.Max(luminance * 1.2, 0.5) : luminance < 0.9 ? Math.Min(0.9 - (0.9 - luminance) * 1.2, 0.5) : luminance;
            HslColor.HlsToRgb(hue, luminance, saturation, out byte r, out byte g, out byte b);
            return Color.FromArgb(r, g, b);
        }

        [HarmonyPostfix]
        [HarmonyPatch(nameof(ScriptPanel.OnVisibleChanged))]
        static void OnVisibleChangedPostfix(ScriptPanel __instance) {
            // Restyling happens only when the panel becomes visible, not when it is hidden.
            if (__instance.Visible) {
                Snag_ScintillaLexer.Restyle(Snag_ScriptPanel.m_IntelliSense(__instance).m_Lexer);
            }
        }
    }
}
