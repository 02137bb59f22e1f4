using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Слайдер уровня усиления 100–500% с шагом 10: скруглённый трек и круглый бегунок.</summary>
    internal sealed class BoostSlider : Control, IMessageFilter
    {
        public const int Min = 100, Max = 500, StepPct = 10;
        private int _value = Min;

        public event Action ValueChanged;
        public Color Accent = Color.FromArgb(0xE5, 0x39, 0x35);
        public Color Track = Color.FromArgb(70, 70, 80);

        public BoostSlider()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
            TabStop = true;
            Cursor = NativeMethods.HandCursor;
        }

        public int Value
        {
            get { return _value; }
            // Kept within 100..500; ValueChanged fires only on a real change, after the repaint is
            // queued, also when the value is assigned from code.
            set
            {
                value = Math.Max(Min, Math.Min(Max, value));
                if (value == _value) return;
                _value = value; Invalidate();
                ValueChanged?.Invoke();
            }
        }

        /// <summary>The knob's diameter; the track's ends are inset by its radius so the knob stays inside.</summary>
        private float Knob { get { return Height * 0.5f; } }
        private float TrackLeft { get { return Knob / 2f + 1f; } }
        private float TrackRight { get { return Width - Knob / 2f - 1f; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(BackColor);
            float cy = Height / 2f, x = TrackLeft + (TrackRight - TrackLeft) * (_value - Min) / (Max - Min);
            using (var p = new Pen(Track, Height * 0.18f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                g.DrawLine(p, TrackLeft, cy, TrackRight, cy);
                p.Color = Accent;
                g.DrawLine(p, TrackLeft, cy, x, cy);
            }
            using (var b = new SolidBrush(Accent)) g.FillEllipse(b, x - Knob / 2f, cy - Knob / 2f, Knob, Knob);
        }

        /// <summary>Sets the value at x on the track, rounded to a step of 10.</summary>
        private void SetFromX(int x)
        {
            float f = (x - TrackLeft) / Math.Max(1f, TrackRight - TrackLeft);
            Value = Min + (int)Math.Round(f * (Max - Min) / StepPct) * StepPct;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            Focus();
            SetFromX(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) SetFromX(e.X);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down: return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down) { Value -= StepPct; e.Handled = true; }
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up) { Value += StepPct; e.Handled = true; }
        }

        // Under Mono the open drop-down takes the arrow keys for its own item navigation before
        // the focused control sees them, so a message filter hands them to the slider first.
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Application.AddMessageFilter(this); }
        protected override void OnHandleDestroyed(EventArgs e) { Application.RemoveMessageFilter(this); base.OnHandleDestroyed(e); }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_KEYDOWN = 0x100;
            if (m.Msg != WM_KEYDOWN || m.HWnd != Handle) return false;
            var key = (Keys)(int)m.WParam & Keys.KeyCode;
            if (!IsInputKey(key)) return false;
            OnKeyDown(new KeyEventArgs(key));
            return true;
        }
    }
}
