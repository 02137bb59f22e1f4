using System;
using System.Drawing;
using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Главное окно: панель с кнопками карточек и страница под ней.</summary>
    internal sealed class MainForm : Form
    {
        private static readonly Color Back = Color.FromArgb(30, 30, 34), Accent = Color.FromArgb(0xE5, 0x39, 0x35);

        private readonly WebView _page;
        private readonly ZoomPopup _zoomCard;
        private readonly BoostPopup _boostCard;
        private int _zoom = 100, _boost = 100;
        private bool _bigCursor;
        /// <summary>Ids of the page's document scripts that are replaced when their state changes.</summary>
        private string _cursorScript, _boostScript;

        private static int S(int px) { return (int)Math.Round(px * Dpi.Factor); }

        public MainForm()
        {
            Text = "AnimeWin";
            BackColor = Back;
            ForeColor = Color.FromArgb(225, 225, 232);
            ClientSize = new Size(S(1000), S(640));

            _page = new WebView { Dock = DockStyle.Fill, BackColor = Color.FromArgb(18, 18, 20), ForeColor = ForeColor };
            // Ctrl + wheel over the page steps the zoom like the card's buttons.
            _page.MouseWheel += (s, e) => { if (ModifierKeys == Keys.Control) SetZoom(PageZoom.Next(_zoom, e.Delta)); };
            _page.AddScriptToExecuteOnDocumentCreated(PlayerKeys.Script);
            _cursorScript = _page.AddScriptToExecuteOnDocumentCreated(BigCursor.Script(_bigCursor, BigCursor.SizeFromSystem()));
            _boostScript = _page.AddScriptToExecuteOnDocumentCreated(VolumeBoost.Script(_boost));

            _zoomCard = new ZoomPopup(Back, Accent, _zoom, _bigCursor);
            _zoomCard.Step += dir => SetZoom(PageZoom.Next(_zoom, dir));
            _zoomCard.Reset += () => SetZoom(100);
            _zoomCard.BigCursorChanged += on =>
            {
                _bigCursor = on;
                int px = BigCursor.SizeFromSystem();
                _page.ExecuteScript(BigCursor.Apply(on, px));
                _cursorScript = ReplaceDocumentScript(_cursorScript, BigCursor.Script(on, px));
            };

            _boostCard = new BoostPopup(Back, Accent, _boost);
            _boostCard.Changed += pct =>
            {
                _boost = pct;
                string script = VolumeBoost.Script(pct);
                _page.ExecuteScript(script);
                _boostScript = ReplaceDocumentScript(_boostScript, script);
            };

            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = S(44), Padding = new Padding(S(6)), BackColor = Back };
            bar.Controls.Add(CardButton("Масштаб", _zoomCard));
            bar.Controls.Add(CardButton("Усиление громкости", _boostCard));
            Controls.Add(_page);
            Controls.Add(bar);
        }

        /// <summary>A toolbar button that opens its card just under itself.</summary>
        private Button CardButton(string text, ToolStripDropDown card)
        {
            var b = new Button
            {
                Text = text, AutoSize = true, Height = S(32), FlatStyle = FlatStyle.Flat,
                Font = Dpi.Font("Segoe UI", 9.5f, FontStyle.Regular), BackColor = Color.FromArgb(52, 52, 56),
                Cursor = NativeMethods.HandCursor, UseMnemonic = false
            };
            b.FlatAppearance.BorderSize = 0;
            b.Click += (s, a) => card.Show(b, new Point(0, b.Height));
            return b;
        }

        private void SetZoom(int pct)
        {
            _zoom = PageZoom.Clamp(pct);
            _page.ZoomFactor = _zoom / 100.0;
            _zoomCard.Zoom = _zoom;
        }

        private string ReplaceDocumentScript(string id, string script)
        {
            _page.RemoveScriptToExecuteOnDocumentCreated(id);
            return _page.AddScriptToExecuteOnDocumentCreated(script);
        }

        /// <summary>The cards are not among the form's controls, so the form disposes them itself.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) { _zoomCard.Dispose(); _boostCard.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>Ctrl + «+» / «−» step the zoom and Ctrl + 0 resets it, as the zoom card's note says.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.Oemplus: case Keys.Control | Keys.Add: SetZoom(PageZoom.Next(_zoom, 1)); return true;
                case Keys.Control | Keys.OemMinus: case Keys.Control | Keys.Subtract: SetZoom(PageZoom.Next(_zoom, -1)); return true;
                case Keys.Control | Keys.D0: case Keys.Control | Keys.NumPad0: SetZoom(100); return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
