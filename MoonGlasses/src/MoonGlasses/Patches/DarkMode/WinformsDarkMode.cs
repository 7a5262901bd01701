/*
 * Recolours a WinForms control tree in a dark palette. The constructor hands its control to Apply,
 * which sets the back and fore colours, gives buttons a flat style with a light border and then
 * recurses into every current child. It also hooks ControlAdded, so controls added later get the
 * same treatment. InitializeSmartPropertyGridColors runs the same walk on a property grid.
 */
using System.Drawing;
using System.Windows.Forms;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace MoonGlasses.Patches.DarkMode
{
    /// <summary>
    /// Themes a WinForms control and its children (also those added later) in the editor's dark colours.
    /// </summary>
    public class WinformsDarkMode
    {
        /// <summary>
        /// In this file ControlLight is used only for the borders of flat buttons, and TextInactive
        /// is not read.
        /// </summary>
        public static class DarkModeOSColors
        {
            public static readonly Color TextActive = Color.FromArgb(241, 241, 241);
            public static readonly Color TextInactive = Color.FromArgb(153, 153, 153);
            public static readonly Color Control = Color.FromArgb(45, 45, 48);
            public static readonly Color ControlDark = Color.FromArgb(30, 30, 30);
            public static readonly Color ControlLight = Color.FromArgb(63, 63, 70);
        }

        public WinformsDarkMode(Control control)
        {
            Apply(control);
        }

        private static void Apply(Control control)
        {
            // Controls that take input get the darker ControlDark background, so they stand out
            // from the surrounding Control colour.
            var input = control is TextBoxBase or ComboBox or ListBox or ListView or TreeView;
            control.BackColor = input ? DarkModeOSColors.ControlDark : DarkModeOSColors.Control;
            control.ForeColor = DarkModeOSColors.TextActive;
            if (control is ButtonBase button)
            {
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderColor = DarkModeOSColors.ControlLight;
            }

            foreach (Control child in control.Controls)
                Apply(child);
            // A child added later is themed by this handler, and that Apply call also hooks the
            // child's own ControlAdded, so every level of the subtree stays covered.
            control.ControlAdded += (_, e) => Apply(e.Control);
        }

        public static void InitializeSmartPropertyGridColors(PropertyGrid grid)
        {
            Apply(grid);
        }
    }
}
