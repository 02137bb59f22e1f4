/*
 * Builds a drop-down whose single item is a hosted panel with a title, a large percentage readout,
 * a BoostSlider, 100%/500% captions, a row of preset buttons and a note. Drags and preset clicks
 * both set the slider's Value, and the slider's ValueChanged handler refreshes the readout and
 * preset highlighting and raises Changed. Setting Value from outside also refreshes the display.
 * Every pixel size passes through S, so the layout scales with Dpi.Factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Всплывающая карточка усиления громкости: слайдер 100–500% и кнопки-пресеты.</summary>
    internal sealed class BoostPopup : ToolStripDropDown
    {
        private readonly BoostSlider _slider;
        private readonly Label _value;
        private readonly Button[] _presets;
        private readonly Color _back, _accent;

        public event Action<int> Changed;

        public Panel Body { get; }

        private static readonly int[] Presets = { 100, 150, 200, 300, 400 };

        public BoostPopup(Color back, Color accent, int value)
        {
            _back = back; _accent = accent;
            Padding = Padding.Empty;
            Margin = Padding.Empty;
            BackColor = back;
            DropShadowEnabled = true;
            // The border colour is the background lightened by 28 per channel. Each channel is
            // capped at 255 because Color.FromArgb rejects larger components.
            Renderer = new FlatRenderer(back, Color.FromArgb(Math.Min(255, back.R + 28), Math.Min(255, back.G + 28), Math.Min(255, back.B + 28)));

            int w = S(320);
            Body = new Panel { BackColor = back, Size = new Size(w, S(212)), Margin = Padding.Empty };

            var title = new Label
            {
                Text = "Усиление громкости", Font = Dpi.Font("Segoe UI Semibold", 10.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(235, 235, 240),
                AutoSize = false, Location = new Point(S(16), S(12)), Size = new Size(w - S(110), S(26)),
                TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false
            };
            _value = new Label
            {
                Font = Dpi.Font("Segoe UI Semibold", 15f, FontStyle.Regular), ForeColor = Color.White,
                AutoSize = false, Location = new Point(w - S(110), S(6)), Size = new Size(S(96), S(36)),
                TextAlign = ContentAlignment.MiddleRight, UseMnemonic = false
            };

            _slider = new BoostSlider
            {
                Location = new Point(S(8), S(46)), Size = new Size(w - S(16), S(34)),
                BackColor = back, Accent = accent,
                Track = Color.FromArgb(Math.Min(255, back.R + 40), Math.Min(255, back.G + 40), Math.Min(255, back.B + 40)),
                Value = value
            };
            // The initial Value is assigned before this handler is attached, so the startup value
            // does not raise Changed through it. The constructor calls UpdateValue at the end
            // instead.
            _slider.ValueChanged += () =>
            {
                UpdateValue();
                Changed?.Invoke(_slider.Value);
            };

            var min = SmallLabel("100%", new Point(S(14), S(80)), ContentAlignment.TopLeft, S(60));
            var max = SmallLabel("500%", new Point(w - S(74), S(80)), ContentAlignment.TopRight, S(60));

            // Кнопки-пресеты уровней усиления.
            _presets = new Button[Presets.Length];
            int gap = S(6);
            // The button width is split evenly across the inner width after the gaps are removed.
            // At a factor of 1 that is (320 - 32 - 24) / 5 = 52, and integer division drops the
            // remainder.
            int bw = (w - S(32) - gap * (Presets.Length - 1)) / Presets.Length;
            for (int i = 0; i < Presets.Length; i++)
            {
                // The preset is copied into a loop-local so each Click lambda captures its own
                // value. Capturing i would leave every handler seeing 5 after the loop.
                int p = Presets[i];
                var b = new Button
                {
                    Text = p + "%", Location = new Point(S(16) + i * (bw + gap), S(104)),
                    Size = new Size(bw, S(30)), FlatStyle = FlatStyle.Flat,
                    Font = Dpi.Font("Segoe UI", 9f, FontStyle.Regular),
                    TabStop = false, Cursor = NativeMethods.HandCursor, UseMnemonic = false
                };
                b.FlatAppearance.BorderSize = 0;
                // This only sets the slider's Value, so the refresh and the Changed event come
                // from the ValueChanged handler, not from here.
                b.Click += (s, a) => _slider.Value = p;
                _presets[i] = b;
                Body.Controls.Add(b);
            }

            var note = new Label
            {
                Text = "Делает звук в плеере громче обычного максимума. Выше 300% возможны искажения на громких сценах.",
                Font = Dpi.Font("Segoe UI", 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(150, 150, 162),
                AutoSize = false, Location = new Point(S(16), S(144)), Size = new Size(w - S(32), S(60)), UseMnemonic = false
            };

            Body.Controls.AddRange(new Control[] { title, _value, _slider, min, max, note });

            // AutoSize is off and the size is taken from Body so the drop-down matches the panel
            // exactly.
            var host = new ToolStripControlHost(Body)
            {
                Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false, Size = Body.Size
            };
            Items.Add(host);
            // Draws the readout and preset colours for the starting value, since the constructor
            // assignment did not reach the handler.
            UpdateValue();
        }

        /// <summary>
        /// Scales a design-time pixel size and rounds it. For example, 212 at a factor of 1.25
        /// becomes 265.
        /// </summary>
        private static int S(int px) { return (int)Math.Round(px * Dpi.Factor); }

        private Label SmallLabel(string text, Point at, ContentAlignment align, int width)
        {
            return new Label
            {
                Text = text, Font = Dpi.Font("Segoe UI", 8f, FontStyle.Regular), ForeColor = Color.FromArgb(130, 130, 142),
                AutoSize = false, Location = at, Size = new Size(width, S(18)), TextAlign = align, UseMnemonic = false
            };
        }

        public int Value
        {
            get { return _slider.Value; }
            // UpdateValue is called explicitly so the display stays current even without the
            // slider's own notification.
            set { _slider.Value = value; UpdateValue(); }
        }

        private void UpdateValue()
        {
            int v = _slider.Value;
            _value.Text = v + "%";
            // The readout switches to the accent colour only when the level is above 100.
            _value.ForeColor = v > 100 ? _accent : Color.White;
            var idle = Color.FromArgb(Math.Min(255, _back.R + 22), Math.Min(255, _back.G + 22), Math.Min(255, _back.B + 22));
            for (int i = 0; i < _presets.Length; i++)
            {
                var b = _presets[i];
                // Only an exact match is highlighted, so a value between presets, such as 250,
                // leaves every button idle.
                bool sel = Presets[i] == v;
                b.BackColor = sel ? _accent : idle;
                b.ForeColor = sel ? Color.White : Color.FromArgb(215, 215, 222);
                // The hover colour lightens the idle colour by another 16 per channel, while the
                // selected button keeps the accent on hover.
                b.FlatAppearance.MouseOverBackColor = sel ? _accent : Color.FromArgb(Math.Min(255, idle.R + 16), Math.Min(255, idle.G + 16), Math.Min(255, idle.B + 16));
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Gives the slider focus each time the popup opens.
            _slider.Focus();
        }

        /// <summary>
        /// Draws a flat solid background and a one-pixel border in place of the professional
        /// renderer's default painting.
        /// </summary>
        private sealed class FlatRenderer : ToolStripProfessionalRenderer
        {
            private readonly Color _back, _border;
            public FlatRenderer(Color back, Color border) { _back = back; _border = border; }
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                using (var b = new SolidBrush(_back)) e.Graphics.FillRectangle(b, e.AffectedBounds);
            }
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                // Width - 1 and Height - 1 keep the outline inside the strip, because
                // DrawRectangle also paints the right and bottom edge pixels.
                using (var p = new Pen(_border)) e.Graphics.DrawRectangle(p, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
            }
        }
    }
}
