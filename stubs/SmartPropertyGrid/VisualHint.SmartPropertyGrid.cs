// Replacement for VisualHint SmartPropertyGrid (not served): the property grid control, its enumerator and property colours.
namespace VisualHint.SmartPropertyGrid
{
    public class PropertyGrid : System.Windows.Forms.UserControl
    {
    }

    public class Property
    {
        public System.Drawing.Color BackColor { get; set; } = System.Drawing.Color.White;
    }

    public class PropertyEnumerator
    {
        public PropertyEnumerator(Property property)
        {
            Property = property;
        }

        public Property Property { get; }
    }
}
