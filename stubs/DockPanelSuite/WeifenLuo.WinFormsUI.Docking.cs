// Replacement for DockPanelSuite (not served): the dock panel and the skin types MoonGlasses sets on it.
namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// This stub is a plain Panel that only holds a skin and docks nothing, unlike DockPanelSuite's
    /// DockPanel, which lays out dock panes and document tabs.
    /// </summary>
    public class DockPanel : System.Windows.Forms.Panel
    {
        public DockPanelSkin Skin { get; set; } = new DockPanelSkin();
    }

    public class DockPanelSkin
    {
        public DockPaneStripSkin DockPaneStripSkin { get; set; } = new DockPaneStripSkin();
    }

    public class DockPaneStripSkin
    {
        public DockPaneStripGradient DocumentGradient { get; set; } = new DockPaneStripGradient();
    }

    public class DockPaneStripGradient
    {
        public DockPanelGradient DockStripGradient { get; set; } = new DockPanelGradient();

        public TabGradient ActiveTabGradient { get; set; } = new TabGradient();

        public TabGradient InactiveTabGradient { get; set; } = new TabGradient();
    }

    public class DockPanelGradient
    {
        public System.Drawing.Color StartColor { get; set; } = System.Drawing.SystemColors.Control;

        public System.Drawing.Color EndColor { get; set; } = System.Drawing.SystemColors.Control;
    }

    public class TabGradient : DockPanelGradient
    {
        public System.Drawing.Color TextColor { get; set; } = System.Drawing.SystemColors.ControlText;
    }
}
