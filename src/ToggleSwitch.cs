using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AnimeWin
{
    // ---------------- переключатель ----------------

    /// <summary>Табло-тумблер в едином стиле: скруглённый трек + бегунок.</summary>
    internal sealed class ToggleSwitch : Control
    {
        private bool _on;

        public event Action CheckedChanged;
        public Color Accent = Color.FromArgb(0xE5, 0x39, 0x35);
        public Color Track = Color.FromArgb(70, 70, 80);

        public ToggleSwitch()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Cursor = NativeMethods.HandCursor;
        }

        public bool Checked
        {
            get { return _on; }
            // Returns early on an unchanged value, so CheckedChanged fires only on a real change,
            // after the repaint is queued.
            set { if (value == _on) return; _on = value; Invalidate(); CheckedChanged?.Invoke(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(BackColor);
            // The track is inset by one pixel on each side, and two half-circle arcs of diameter d
            // round its ends. For a 46 × 24 switch, d = 22 and w = 44, and the right arc starts at
            // x = 23.
            float d = Height - 2f, w = Width - 2f;
            using (var path = new GraphicsPath())
            {
                path.AddArc(1f, 1f, d, d, 90, 180);
                path.AddArc(1f + w - d, 1f, d, d, 270, 180);
                path.CloseFigure();
                using (var b = new SolidBrush(_on ? Accent : Track)) g.FillPath(b, path);
            }
            // The knob is a quarter of the height smaller than the end circle and centred in it.
            // At 24 px high it is 16 px, placed at x = 4 when off and x = 26 when on.
            float knob = d - Height * 0.25f;
            float x = _on ? (1f + w - d) + (d - knob) / 2f : 1f + (d - knob) / 2f;
            using (var b = new SolidBrush(Color.White)) g.FillEllipse(b, x, 1f + (d - knob) / 2f, knob, knob);
        }

        protected override void OnClick(EventArgs e)
        {
            // Click handlers run before the state flips.
            base.OnClick(e);
            Checked = !Checked;
        }
    }
}
