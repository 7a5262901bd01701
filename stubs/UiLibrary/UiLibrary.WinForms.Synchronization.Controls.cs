// Stand-in for the toolkit: UiLibrary's synchronisation controls (an animation's wave and track bars) with their colours, brushes and drawing.
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace UiLibrary.WinForms.Synchronization.Controls
{
    public class SynchControl : UserControl
    {
        private Color waveBackgroundColor;

        public SynchControl()
        {
            InitializeComponent();
        }

        public Brush TrackPenBrush { get; set; }

        public Brush WaveTickBrush { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            SuspendLayout();
            waveBackgroundColor = Color.White;
            TrackPenBrush = new SolidBrush(Color.Black);
            WaveTickBrush = new SolidBrush(Color.Gray);
            Name = "SynchControl";
            Size = new Size(400, 120);
            ResumeLayout(false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var background = new SolidBrush(waveBackgroundColor))
            {
                e.Graphics.FillRectangle(background, ClientRectangle);
            }
            for (int x = 0; x < ClientSize.Width; x += 10)
            {
                e.Graphics.FillRectangle(WaveTickBrush, x, 0, 1, 4);
            }
            e.Graphics.FillRectangle(TrackPenBrush, 0, ClientSize.Height / 2, ClientSize.Width, 1);
        }
    }

    public class ScaleableAssetSynchControl : SynchControl
    {
        public Color AssetPenColor { get; set; } = Color.Black;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(AssetPenColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }
    }

    // One track of a SynchControl: RedrawView draws the track into ViewImage, which is painted.
    public class SynchTrackControl : UserControl
    {
        private static SolidBrush lightBlackBrush = new SolidBrush(Color.FromArgb(64, 64, 64));
        private static SolidBrush whiteBrush = new SolidBrush(Color.White);
        private static Pen animationSeparator = new Pen(Color.LightGray);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SynchTrackControl(SynchControl owner, int trackIndex)
        {
            DefaultTrackBarColor = Color.LightSteelBlue;
            SelectedTrackBarColor = Color.SteelBlue;
            Size = new Size(400, 24);
        }

        public Color DefaultTrackBarColor { get; set; }

        public Color SelectedTrackBarColor { get; set; }

        public bool Selected { get; set; }

        public Bitmap ViewImage { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RedrawView()
        {
            int width = Math.Max(1, ClientSize.Width);
            int height = Math.Max(1, ClientSize.Height);
            var image = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(whiteBrush, 0, 0, width, 2);
                using (var bar = new SolidBrush(Selected ? SelectedTrackBarColor : DefaultTrackBarColor))
                {
                    graphics.FillRectangle(bar, width / 4, height / 4, width / 2, Math.Max(1, height / 2));
                }
                graphics.FillRectangle(lightBlackBrush, 0, height - 2, width, 2);
                graphics.DrawLine(animationSeparator, width / 2, 0, width / 2, height);
            }
            ViewImage?.Dispose();
            ViewImage = image;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ViewImage != null)
            {
                e.Graphics.DrawImage(ViewImage, 0, 0);
            }
        }
    }
}
