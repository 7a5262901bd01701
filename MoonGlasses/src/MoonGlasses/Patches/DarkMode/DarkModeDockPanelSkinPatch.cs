using WeifenLuo.WinFormsUI.Docking;
using static MoonGlasses.Patches.DarkMode.WinformsDarkMode;

namespace MoonGlasses.Patches.DarkMode
{
    /// <summary>
    /// The dock panel skin in the dark colours.
    /// </summary>
    public static class DarkModeDockPanelSkinPatch
    {
        public static DockPanelSkin DarkSkin { get; } = CreateDarkSkin();

        private static DockPanelSkin CreateDarkSkin()
        {
            var skin = new DockPanelSkin();
            var document = skin.DockPaneStripSkin.DocumentGradient;
            document.DockStripGradient.StartColor = DarkModeOSColors.ControlDark;
            document.DockStripGradient.EndColor = DarkModeOSColors.ControlDark;
            document.ActiveTabGradient.StartColor = DarkModeOSColors.Control;
            document.ActiveTabGradient.EndColor = DarkModeOSColors.Control;
            document.ActiveTabGradient.TextColor = DarkModeOSColors.TextActive;
            document.InactiveTabGradient.StartColor = DarkModeOSColors.ControlDark;
            document.InactiveTabGradient.EndColor = DarkModeOSColors.ControlDark;
            document.InactiveTabGradient.TextColor = DarkModeOSColors.TextInactive;
            return skin;
        }
    }
}
