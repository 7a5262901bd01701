// Replacement for ScintillaNET (not served): the Scintilla control with the styles, margins and caret MoonGlasses sets, drawn with them.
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

        private int m_EndStyled;

        // The lexer styles the text of a range; GetEndStyled tells how far the text is styled.
        public void Colorize(int startPos, int endPos)
        {
            // No lexer runs and no text is styled; only the largest endPos is kept. A call with
            // (0, 80) followed by (0, 120) gives 120, and an endPos of -1, which Scintilla reads
            // as the end of the text, changes nothing.
            m_EndStyled = Math.Max(m_EndStyled, endPos);
            Invalidate();
        }

        public int GetEndStyled() => m_EndStyled;

        // Draws the text (style 0) on the default style's background, the line numbers in their margin, the current line and the border.
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            var graphics = e.Graphics;
            var lineHeight = Font.Height;
            var lines = Text.Split('\n');
            graphics.Clear(Styles[Style.Default].BackColor);
            if (Caret.HighlightCurrentLine)
            {
                using (var current = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(Caret.CurrentLineBackgroundAlpha, Caret.CurrentLineBackgroundColor)))
                {
                    // The band always covers the first line because no caret position is kept,
                    // whereas Scintilla highlights the caret's line.
                    graphics.FillRectangle(current, 0, 0, Width, lineHeight);
                }
            }
            using (var margin = new System.Drawing.SolidBrush(Styles.LineNumber.BackColor))
            {
                // The margin is always 32 pixels wide, whatever the margins' settings.
                graphics.FillRectangle(margin, 0, 0, 32, Height);
            }
            using (var number = new System.Drawing.SolidBrush(Styles.LineNumber.ForeColor))
            using (var text = new System.Drawing.SolidBrush(Styles[0].ForeColor))
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    graphics.DrawString((i + 1).ToString(), Font, number, 4, i * lineHeight);
                    graphics.DrawString(lines[i], Font, text, 36, i * lineHeight);
                }
            }
            if (BorderStyle != System.Windows.Forms.BorderStyle.None)
            {
                System.Windows.Forms.ControlPaint.DrawBorder3D(graphics, ClientRectangle);
            }
        }
    }

    public class Style
    {
        public const int Default = 32;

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
