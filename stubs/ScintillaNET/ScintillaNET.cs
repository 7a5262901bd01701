// Replacement for ScintillaNET (not served): the Scintilla control with the styles, margins and caret MoonGlasses sets.
namespace ScintillaNET
{
    public class Scintilla : System.Windows.Forms.Control
    {
        private readonly StyleCollection m_Styles = new StyleCollection();
        private readonly MarginCollection m_Margins = new MarginCollection();
        private readonly CaretInfo m_Caret = new CaretInfo();

        public StyleCollection Styles => m_Styles;

        public MarginCollection Margins => m_Margins;

        public CaretInfo Caret => m_Caret;

        public System.Windows.Forms.BorderStyle BorderStyle { get; set; } = System.Windows.Forms.BorderStyle.Fixed3D;

        internal Dictionary<string, System.Drawing.Color> ColorBag { get; } = new Dictionary<string, System.Drawing.Color>();
    }

    public class Style
    {
        internal Style(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public System.Drawing.Color BackColor { get; set; } = System.Drawing.Color.White;

        public System.Drawing.Color ForeColor { get; set; } = System.Drawing.Color.Black;
    }

    public class StyleCollection
    {
        private readonly Dictionary<int, Style> m_Styles = new Dictionary<int, Style>();

        public Style this[int index]
        {
            get
            {
                if (!m_Styles.TryGetValue(index, out var style))
                {
                    style = new Style(index);
                    m_Styles[index] = style;
                }
                return style;
            }
        }

        public Style LineNumber => this[33];

        public Style CallTip => this[38];

        public Style Max => this[255];
    }

    public enum MarginType
    {
        Symbol = 0,
        BackColor = 2
    }

    public class Margin
    {
        public MarginType Type { get; set; }
    }

    public class MarginCollection
    {
        public Margin Margin4 { get; } = new Margin();

        public System.Drawing.Color FoldMarginColor { get; set; }

        public System.Drawing.Color FoldMarginHighlightColor { get; set; }
    }

    public class CaretInfo
    {
        public bool HighlightCurrentLine { get; set; }

        public System.Drawing.Color CurrentLineBackgroundColor { get; set; }

        public int CurrentLineBackgroundAlpha { get; set; }
    }
}
