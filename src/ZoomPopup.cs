using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Карточка управления масштабом: шаги, сброс и переключатель крупного курсора.</summary>
    internal sealed class ZoomPopup : ToolStripDropDown
    {
        private readonly Label _value;
        private readonly Button _minus, _plus, _reset;
        private readonly ToggleSwitch _cursorSwitch;
        private readonly Color _back, _accent;
        /// <summary>
        /// Set while BigCursor is assigned from code, so only user toggles raise BigCursorChanged.
        /// </summary>
        private bool _quiet;

        public event Action<int> Step;                  // +1 / -1
        public event Action Reset;
        public event Action<bool> BigCursorChanged;

        public Panel Body { get; }

        private static int S(int px) { return (int)Math.Round(px * Dpi.Factor); }

        public ZoomPopup(Color back, Color accent, int zoom, bool bigCursor)
        {
            _back = back; _accent = accent;
            Padding = Padding.Empty;
            Margin = Padding.Empty;
            BackColor = back;
            DropShadowEnabled = true;
            Renderer = new FlatRenderer(back, Light(back, 28));

            int w = S(320);
            Body = new Panel { BackColor = back, Size = new Size(w, S(300)), Margin = Padding.Empty };

            var title = new Label
            {
                Text = "Масштаб страницы", Font = Dpi.Font("Segoe UI Semibold", 10.5f, FontStyle.Regular),
                ForeColor = Color.FromArgb(235, 235, 240),
                AutoSize = false, Location = new Point(S(16), S(12)), Size = new Size(w - S(32), S(26)),
                TextAlign = ContentAlignment.MiddleLeft, UseMnemonic = false
            };

            int bw = S(56), rowH = S(42), rowY = S(48);
            _minus = Btn("−", new Rectangle(S(16), rowY, bw, rowH), 16f);
            _plus = Btn("+", new Rectangle(w - S(16) - bw, rowY, bw, rowH), 16f);
            // The buttons only raise Step, and the shown value changes only when the owner assigns
            // Zoom.
            _minus.Click += (s, a) => Step?.Invoke(-1);
            _plus.Click += (s, a) => Step?.Invoke(1);
            _value = new Label
            {
                Font = Dpi.Font("Segoe UI Semibold", 17f, FontStyle.Regular), ForeColor = Color.White,
                AutoSize = false, Location = new Point(S(16) + bw, rowY), Size = new Size(w - S(32) - 2 * bw, rowH),
                TextAlign = ContentAlignment.MiddleCenter, UseMnemonic = false
            };

            // The rows below are stacked from the bottom of the previous control, so moving or
            // resizing one shifts everything under it.
            _reset = Btn("Сбросить (100%)", new Rectangle(S(16), rowY + rowH + S(10), w - S(32), S(32)), 9.5f);
            _reset.Click += (s, a) => Reset?.Invoke();

            var note = new Label
            {
                Text = "Ещё: Ctrl + колёсико мыши, Ctrl + «+» / «−», Ctrl + 0 — сбросить.",
                Font = Dpi.Font("Segoe UI", 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(150, 150, 162),
                AutoSize = false, Location = new Point(S(16), _reset.Bottom + S(8)), Size = new Size(w - S(32), S(36)),
                UseMnemonic = false
            };

            var sep = new Panel
            {
                BackColor = Light(back, 18), Location = new Point(S(16), note.Bottom + S(6)),
                Size = new Size(w - S(32), Math.Max(1, S(1)))
            };

            int cy = sep.Bottom + S(12);
            _cursorSwitch = new ToggleSwitch
            {
                Location = new Point(w - S(16) - S(46), cy + S(2)), Size = new Size(S(46), S(24)),
                BackColor = back, Accent = accent, Track = Light(back, 40)
            };
            // Assigned before the handler is attached, so the initial state raises no
            // BigCursorChanged.
            _cursorSwitch.Checked = bigCursor;
            _cursorSwitch.CheckedChanged += () => { if (!_quiet) BigCursorChanged?.Invoke(_cursorSwitch.Checked); };
            var cursorCaption = new Label
            {
                Text = "Крупный курсор", Font = Dpi.Font("Segoe UI Semibold", 10f, FontStyle.Regular),
                ForeColor = Color.FromArgb(235, 235, 240), AutoSize = false,
                Location = new Point(S(16), cy), Size = new Size(w - S(32) - S(56), S(28)),
                TextAlign = ContentAlignment.MiddleLeft, Cursor = NativeMethods.HandCursor, UseMnemonic = false
            };
            // Clicking the caption toggles the switch through the same path, so it raises
            // BigCursorChanged too.
            cursorCaption.Click += (s, a) => _cursorSwitch.Checked = !_cursorSwitch.Checked;
            var cursorNote = new Label
            {
                Text = "Большая белая стрелка с чёрной обводкой на страницах — её легче найти на большом экране."
                     + " Размер учитывает «Размер указателя» Windows.",
                Font = Dpi.Font("Segoe UI", 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(150, 150, 162),
                AutoSize = false, Location = new Point(S(16), cy + S(32)), Size = new Size(w - S(32), S(52)),
                UseMnemonic = false
            };

            // The final height comes from the last label and must be set before the host copies
            // Body.Size.
            Body.Height = cursorNote.Bottom + S(10);
            Body.Controls.AddRange(new Control[] { title, _minus, _value, _plus, _reset, note, sep, _cursorSwitch, cursorCaption, cursorNote });

            var host = new ToolStripControlHost(Body)
            {
                Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false, Size = Body.Size
            };
            Items.Add(host);
            // Set last because the setter updates the label and buttons created above.
            Zoom = zoom;
        }

        private static Color Light(Color c, int d)
        {
            return Color.FromArgb(Math.Min(255, c.R + d), Math.Min(255, c.G + d), Math.Min(255, c.B + d));
        }

        private Button Btn(string text, Rectangle r, float pt)
        {
            Color idle = Light(_back, 22);
            return new Button
            {
                Text = text, Bounds = r, FlatStyle = FlatStyle.Flat,
                Font = Dpi.Font("Segoe UI Semibold", pt, FontStyle.Regular),
                ForeColor = Color.FromArgb(225, 225, 232), BackColor = idle,
                TabStop = false, Cursor = NativeMethods.HandCursor, UseMnemonic = false,
                FlatAppearance = { BorderSize = 0, MouseOverBackColor = Light(idle, 16), MouseDownBackColor = _accent }
            };
        }

        public int Zoom
        {
            get { return _zoom; }
            set
            {
                // Only displays the value; nothing is clamped and no event is raised.
                _zoom = value;
                _value.Text = value + "%";
                _value.ForeColor = value != 100 ? _accent : Color.White;
                // на крайнем шаге кнопка неактивна
                _minus.Enabled = PageZoom.Next(value, -1) != value;
                // An off-step value past the top, such as 300, disables plus but keeps minus,
                // which leads to 200.
                _plus.Enabled = PageZoom.Next(value, 1) != value;
                _reset.Enabled = value != 100;
            }
        }
        private int _zoom = 100;

        public bool BigCursor
        {
            get { return _cursorSwitch.Checked; }
            // _quiet is raised only for this assignment.
            set { _quiet = true; _cursorSwitch.Checked = value; _quiet = false; }
        }

        private sealed class FlatRenderer : ToolStripProfessionalRenderer
        {
            private readonly Color _bg, _border;
            public FlatRenderer(Color back, Color border) { _bg = back; _border = border; }
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
            {
                using (var b = new SolidBrush(_bg)) e.Graphics.FillRectangle(b, e.AffectedBounds);
            }
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                using (var p = new Pen(_border)) e.Graphics.DrawRectangle(p, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
            }
        }
    }
}
