// Stand-in for the toolkit: UiLibrary's dark style colours.
using System.Drawing;

namespace UiLibrary.Styles
{
    public class DarkStyle
    {
        public static DarkStyle Instance { get; } = new DarkStyle();

        public Color TextForeColor { get; set; } = Color.FromArgb(241, 241, 241);

        public Color SelectedTextForeColor { get; set; } = Color.White;

        public Color WarningTextForeColor { get; set; } = Color.FromArgb(255, 204, 0);

        public Color EffectPickerBackColor { get; set; } = Color.FromArgb(62, 62, 66);

        public Color MenuBorderColor { get; set; } = Color.FromArgb(51, 51, 55);

        public Color MenuItemSelectedBackColor { get; set; } = Color.FromArgb(62, 62, 64);

        public Color TimeIndicatorHeaderColor { get; set; } = Color.FromArgb(0, 122, 204);

        public Color RequiredModuleBookmarkColor { get; set; } = Color.FromArgb(104, 33, 122);
    }
}
