// Stand-in for the Chromium-based web view that the real program embeds; it does not exist
// under Mono. It runs no JavaScript: it keeps what it was given and paints it as text, so that
// a person sees what the page received.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Заглушка страницы: масштаб, скрипты новых документов и последний выполненный скрипт.</summary>
    internal sealed class WebView : Control
    {
        private readonly Dictionary<string, string> _documentScripts = new Dictionary<string, string>();
        private int _nextId;
        private double _zoomFactor = 1;

        public WebView()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public double ZoomFactor
        {
            get { return _zoomFactor; }
            set { _zoomFactor = value; Invalidate(); }
        }

        public IEnumerable<string> DocumentScripts { get { return _documentScripts.Values; } }
        public string LastScript { get; private set; }

        /// <summary>Keeps a script for every new document and returns its id for removal.</summary>
        public string AddScriptToExecuteOnDocumentCreated(string script)
        {
            string id = (++_nextId).ToString(CultureInfo.InvariantCulture);
            _documentScripts[id] = script;
            Invalidate();
            return id;
        }

        public void RemoveScriptToExecuteOnDocumentCreated(string id)
        {
            _documentScripts.Remove(id);
            Invalidate();
        }

        /// <summary>Runs a script in the current page: here it is only kept and shown.</summary>
        public void ExecuteScript(string script)
        {
            LastScript = script;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var lines = new List<string> { "Масштаб: " + Math.Round(_zoomFactor * 100) + "%", "", "Скрипты новых документов:" };
            foreach (var s in _documentScripts.Values) lines.Add("  " + Shorten(s));
            lines.Add("");
            lines.Add("Последний выполненный скрипт:");
            lines.Add("  " + Shorten(LastScript ?? "—"));
            using (var b = new SolidBrush(ForeColor))
                e.Graphics.DrawString(string.Join("\n", lines), Font, b, new RectangleF(8, 8, Width - 16, Height - 16));
        }

        private static string Shorten(string s)
        {
            return s.Length <= 110 ? s : s.Substring(0, 110) + "…";
        }
    }
}
