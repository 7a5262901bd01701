using System.Windows.Forms;

namespace MoonGlasses.Utils;

/// <summary>
/// Utility methods attached to basic winforms utils.
/// </summary>
public static class WinformsUtils
{
    /// <summary>
    /// Creates a flow layout panel for writing horizontal controls.
    /// </summary>
    /// <param name="controls"> Controls to add </param>
    /// <returns> The flow layout panel. </returns>
    public static FlowLayoutPanel HorizontalFlow(params Control[] controls)
    {
        // Docked to the bottom, the panel stretches to the parent's width; the zero starting size
        // with AutoSize lets its height grow only as far as its children need. The top padding
        // separates the row from content above.
        FlowLayoutPanel flow = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.LeftToRight,
            Dock = DockStyle.Bottom,
            Size = new System.Drawing.Size(0, 0),
            Padding = new Padding(0, 5, 0, 0),
            AutoSize = true
        };
        // Controls appear left to right in argument order; with no arguments the panel stays
        // empty.
        flow.Controls.AddRange(controls);
        return flow;
    }

    /// <summary>
    /// Creates a button.
    /// </summary>
    /// <param name="text"> Text on the button. </param>
    /// <param name="onClick"> Onclick listener for the button. </param>
    /// <returns> The created button. </returns>
    public static Button Btn(string text, System.EventHandler onClick)
    {
        Button btn = new Button
        {
            Text = text,
            Margin = new Padding(5),
            AutoSize = true
        };
        btn.Click += onClick;
        return btn;
    }
}
