using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AnimeWin
{
    // ---------------- масштаб страницы ----------------

    /// <summary>Шаги масштаба страницы и допустимый диапазон 25–500%.</summary>
    internal static class PageZoom
    {
        /// <summary>
        /// Steps covers only 50–200 inside the wider 25–500 range.
        /// </summary>
        public const int Min = 25, Max = 500;
        public static readonly int[] Steps = { 50, 67, 75, 80, 90, 100, 110, 125, 150, 175, 200 };

        /// <summary>
        /// Takes a long so oversized inputs clamp instead of wrapping. For example, 600 gives 500
        /// and 10 gives 25.
        /// </summary>
        public static int Clamp(long pct) { return (int)Math.Max(Min, Math.Min(Max, pct)); }

        /// <summary>
        /// Moves to the nearest step beyond pct: a positive dir goes up, while zero or negative
        /// goes down. With no step beyond, pct comes back unchanged, e.g. Next(105, 1) = 110,
        /// Next(105, -1) = 100, Next(200, 1) = 200, Next(300, -1) = 200.
        /// </summary>
        public static int Next(int pct, int dir)
        {
            if (dir > 0) { foreach (int s in Steps) if (s > pct) return s; return pct; }
            for (int i = Steps.Length - 1; i >= 0; i--) if (Steps[i] < pct) return Steps[i];
            return pct;
        }
    }

    // ---------------- крупный курсор ----------------

    /// <summary>Большая белая стрелка с чёрной обводкой, подставляемая в страницу скриптом.
    /// Скрипт помечает элементы под указателем и раз в 0.7 с обновляет пометку.</summary>
    internal static class BigCursor
    {
        public const int DefaultPx = 48;

        /// <summary>Размер курсора по настройке «Размер указателя» Windows, в пределах 48–128 px.</summary>
        public static int SizeFromSystem()
        {
            // 32 is the base level that maps to DefaultPx, and it stays when no setting is found.
            int lvl = 32;                                            // предел 32..256 px
            try
            {
                using (var k = Registry.CurrentUser.OpenSubKey(@"Control Panel\Cursors"))
                {
                    var o = k?.GetValue("CursorBaseSize");
                    // Only an int within 32..256 is taken; other types or values are ignored.
                    if (o is int v && v >= 32 && v <= 256) lvl = v;
                }
                // The older key is read only when the newer one left the level at 32. Levels 2..15
                // map to 48..256 in steps of 16, so 3 gives 64. Level 1 is skipped since it would
                // give 32 anyway.
                if (lvl == 32)                                        // старый ключ: 1..15
                {
                    using (var k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Accessibility"))
                    {
                        var o = k?.GetValue("CursorSize");
                        if (o is int v && v > 1 && v <= 15) lvl = 32 + (v - 1) * 16;
                    }
                }
            }
            catch { /* ключа нет — эталон */ }
            // Scales 48 px by lvl / 32 and keeps the result in 48..128. For example, 64 gives 96,
            // and every level from 85 up gives 128.
            return Math.Max(DefaultPx, Math.Min(128, (int)Math.Round(DefaultPx * lvl / 32.0)));
        }

        /// <summary>
        /// Calls the top window's setter only when the injected script has defined it, so on a page
        /// without it the expression does nothing. The invariant culture keeps the number a plain
        /// JavaScript literal.
        /// </summary>
        public static string Apply(bool on, int px)
        {
            return "window.__bcSet&&window.__bcSet(" + (on ? 1 : 0) + "," + px.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Builds one script for every frame. A second run in the same window only passes the new
        /// state to the existing __bcSet0 instead of adding listeners again. __bcSet0 exists in
        /// every frame and __bcSet only in the top window. The top window forwards its state to
        /// child frames by postMessage, and a frame accepts such a message only from its direct
        /// parent. defineProperty without further flags makes both properties read-only and
        /// non-configurable, so page code cannot replace them.
        /// </summary>
        public static string Script(bool on, int px)
        {
            // The setter clamps px to 24..128 and falls back to 48 for a non-number, a lower bound
            // below SizeFromSystem's. The SVGs use a 32-unit view box, so hotspots scale by PX /
            // 32; at 64 px the arrow's hotspot is (4, 3) and the hand's is (25, 4). mark strips
            // its own attribute before reading the computed cursor, so it sees the page's cursor
            // rather than the one this stylesheet sets. Only pointer and default or auto are
            // marked, and other cursors such as text are left alone. The 0.7 s tick re-marks the
            // element under the pointer so that cursor changes made without a new pointerover are
            // picked up. Turning it off removes the style, stops the timer and strips every marker
            // attribute. Apply runs again on DOMContentLoaded because the style goes into head, or
            // into documentElement when head is missing, and frames get the state again on load.
            return
                "(function(){var ON=" + (on ? 1 : 0) + ",PX=" + px.ToString(CultureInfo.InvariantCulture) + ";"
                + "if(window.__bcSet0){window.__bcSet0(ON,PX);return;}"
                + "var st=null,cur=null,tm=0,A='',H='',N='data-agbc';"
                + "function u(svg,x,y,f){return 'url(\"data:image/svg+xml,'+encodeURIComponent(svg)+'\") '+x+' '+y+','+f;}"
                + "function mk(){var k=PX/32,w=' xmlns=\"http://www.w3.org/2000/svg\" width=\"'+PX+'\" height=\"'+PX+'\" viewBox=\"0 0 32 32\"'"
                + ",p=' fill=\"#fff\" stroke=\"#000\" stroke-width=\"1.5\" stroke-linejoin=\"round\" stroke-linecap=\"round\"';"
                + "A=u('<svg'+w+'><path d=\"M2.2 1.6V24.6L7.5 19.5L11.2 28.1L15 26.5L11.4 18H18.8Z\"'+p+'/></svg>',Math.round(2.2*k),Math.round(1.6*k),'default');"
                + "H=u('<svg'+w+'><path d=\"M10.5 4a2 2 0 0 1 4 0V12.6a2 2 0 0 1 4 .4a2 2 0 0 1 4 .6a1.9 1.9 0 0 1 3.6 1V22c0 4.4-3 8-7.5 8h-3"
                + "c-2.6 0-4.6-1.2-6-3.2L3.6 19.9c-.7-1-.5-2.4.5-3.1c1-.7 2.3-.5 3 .4L10.5 20Z\"'+p+'/><path d=\"M14.5 12.6V18.5M18.5 13V18.5M22.5 13.6V19\" fill=\"none\" stroke=\"#000\" stroke-width=\"1.3\" stroke-linecap=\"round\"/></svg>',Math.round(12.5*k),Math.round(2*k),'pointer');}"
                // !important: без него курсор, заданный страницей, перекрывал бы наш
                + "function css(){return 'html{cursor:'+A+'!important}['+N+'=a]{cursor:'+A+'!important}['+N+'=h]{cursor:'+H+'!important}"
                + ".agp.is-idle,.agp.is-idle *{cursor:none!important}';}"
                + "function kind(c){return c==='pointer'?'h':(c==='default'||c==='auto')?'a':'';}"
                + "function mark(t){if(!t||t.nodeType!==1)return;var o=t.getAttribute(N);if(o)t.removeAttribute(N);var k='';try{k=kind(getComputedStyle(t).cursor);}catch(e){}if(k)t.setAttribute(N,k);}"
                + "function tick(){if(ON&&cur&&cur.isConnected)mark(cur);}"
                + "function apply(){if(ON){mk();if(!st){st=document.createElement('style');st.id='__agbc';}st.textContent=css();"
                + "var r=document.head||document.documentElement;if(r&&st.parentNode!==r)r.appendChild(st);"
                + "if(!tm)tm=setInterval(tick,700);}"
                + "else{if(st&&st.parentNode)st.parentNode.removeChild(st);"
                + "if(tm){clearInterval(tm);tm=0;}cur=null;try{[].forEach.call(document.querySelectorAll('['+N+']'),function(x){x.removeAttribute(N);});}catch(e){}}}"
                + "function send(){for(var i=0;i<window.frames.length;i++){try{window.frames[i].postMessage({__bcs:[ON,PX]},'*');}catch(e){}}}"
                + "function set(on,px){ON=on?1:0;PX=Math.max(24,Math.min(128,+px||48));apply();send();}"
                + "Object.defineProperty(window,'__bcSet0',{value:set});"
                + "if(window.top===window)Object.defineProperty(window,'__bcSet',{value:set});"
                + "window.addEventListener('message',function(e){var d=e.data;"
                + "if(e.source&&e.source===window.parent&&window.parent!==window&&d&&typeof d==='object'&&d.__bcs&&d.__bcs.length===2)set(d.__bcs[0],d.__bcs[1]);});"
                + "document.addEventListener('pointerover',function(e){if(!ON)return;cur=e.target;mark(cur);},true);"
                + "document.addEventListener('DOMContentLoaded',function(){apply();send();});"
                + "window.addEventListener('load',send);"
                + "if(document.documentElement)apply();"
                + "})();";
        }
    }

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
            set { if (value == _on) return; _on = value; Invalidate(); var cc = CheckedChanged; if (cc != null) cc(); }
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

    /// <summary>Карточка управления масштабом: шаги, сброс и переключатель крупного курсора.</summary>
    internal sealed class ZoomPopup : ToolStripDropDown
    {
        private readonly Label _value;
        private readonly Button _minus, _plus, _reset;
        private readonly ToggleSwitch _cursor;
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
            _cursor = new ToggleSwitch
            {
                Location = new Point(w - S(16) - S(46), cy + S(2)), Size = new Size(S(46), S(24)),
                BackColor = back, Accent = accent, Track = Light(back, 40)
            };
            // Assigned before the handler is attached, so the initial state raises no
            // BigCursorChanged.
            _cursor.Checked = bigCursor;
            _cursor.CheckedChanged += () => { if (!_quiet) BigCursorChanged?.Invoke(_cursor.Checked); };
            var cl = new Label
            {
                Text = "Крупный курсор", Font = Dpi.Font("Segoe UI Semibold", 10f, FontStyle.Regular),
                ForeColor = Color.FromArgb(235, 235, 240), AutoSize = false,
                Location = new Point(S(16), cy), Size = new Size(w - S(32) - S(56), S(28)),
                TextAlign = ContentAlignment.MiddleLeft, Cursor = NativeMethods.HandCursor, UseMnemonic = false
            };
            // Clicking the caption toggles the switch through the same path, so it raises
            // BigCursorChanged too.
            cl.Click += (s, a) => _cursor.Checked = !_cursor.Checked;
            var cn = new Label
            {
                Text = "Большая белая стрелка с чёрной обводкой на страницах — её легче найти на большом экране."
                     + " Размер учитывает «Размер указателя» Windows.",
                Font = Dpi.Font("Segoe UI", 8.5f, FontStyle.Regular), ForeColor = Color.FromArgb(150, 150, 162),
                AutoSize = false, Location = new Point(S(16), cy + S(32)), Size = new Size(w - S(32), S(52)),
                UseMnemonic = false
            };

            // The final height comes from the last label and must be set before the host copies
            // Body.Size.
            Body.Height = cn.Bottom + S(10);
            Body.Controls.AddRange(new Control[] { title, _minus, _value, _plus, _reset, note, sep, _cursor, cl, cn });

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
            var b = new Button
            {
                Text = text, Bounds = r, FlatStyle = FlatStyle.Flat,
                Font = Dpi.Font("Segoe UI Semibold", pt, FontStyle.Regular),
                ForeColor = Color.FromArgb(225, 225, 232), BackColor = idle,
                TabStop = false, Cursor = NativeMethods.HandCursor, UseMnemonic = false,
                FlatAppearance = { BorderSize = 0, MouseOverBackColor = Light(idle, 16), MouseDownBackColor = _accent }
            };
            return b;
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
            get { return _cursor.Checked; }
            // _quiet is raised only for this assignment.
            set { _quiet = true; _cursor.Checked = value; _quiet = false; }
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

    // ---------------- горячие клавиши плеера ----------------

    internal enum GwMode { Legacy, Direct, Gateway }

    /// <summary>Жесты в странице плеера: двойной щелчок у левого или правого края — перемотка
    /// на −10 / +10 с, колесо в полноэкранном режиме — громкость; с всплывающими подсказками.</summary>
    internal static class PlayerKeys
    {
        /// <summary>
        /// The __apw flag keeps a repeated injection from adding the handlers twice. Both gestures
        /// stand down while an element with class agp is present. vid takes the first video with a
        /// non-zero duration. Double-clicks in the middle half (0.25–0.75 of the width) are left to
        /// the page. Edge double-clicks are handled in the capture phase and stopped so page
        /// handlers do not also see them. Seeking stays within 0 and duration − 1, so −10 at 4 s
        /// lands on 0. The wheel changes volume only in full screen, in 5% steps rounded to two
        /// decimals so repeated steps do not drift. passive: false is needed for preventDefault to
        /// take effect on the wheel. The toast goes into the fullscreen element so it stays visible
        /// there, and it fades 0.7 s after the last message.
        /// </summary>
        public const string Script =
            "(function(){if(window.__apw)return;window.__apw=1;"
            + "function agp(){return !!document.querySelector('.agp');}function vid(){var v=document.querySelectorAll('video');for(var i=0;i<v.length;i++){if(v[i].duration)return v[i];}return null;}function fs(){return document.fullscreenElement||document.webkitFullscreenElement;}"
            + "var tt=null,tm=0;function toast(s){if(!tt){tt=document.createElement('div');tt.style.cssText='position:fixed;left:50%;top:42%;"
            + "transform:translate(-50%,-50%);z-index:2147483647;background:rgba(24,25,26,.85);color:#fff;padding:9px 18px;border-radius:10px;"
            + "font:600 15px Segoe UI,sans-serif;pointer-events:none;transition:opacity .2s';}(fs()||document.body||document.documentElement).appendChild(tt);tt.textContent=s;tt.style.opacity='1';"
            + "clearTimeout(tm);tm=setTimeout(function(){tt.style.opacity='0';},700);}"
            + "document.addEventListener('dblclick',function(e){if(agp())return;var v=vid();if(!v)return;var r=(fs()||document.documentElement).getBoundingClientRect();if(!r.width)return;var x=(e.clientX-r.left)/r.width;if(x>=0.25&&x<=0.75)return;e.preventDefault();e.stopImmediatePropagation();var d=x<0.25?-10:10;v.currentTime=Math.max(0,Math.min((v.duration||1e9)-1,v.currentTime+d));toast(d<0?'−10 сек':'+10 сек');},true);"
            + "document.addEventListener('wheel',function(e){if(agp()||!fs())return;var v=vid();if(!v)return;e.preventDefault();e.stopImmediatePropagation();v.muted=false;v.volume=Math.max(0,Math.min(1,Math.round((v.volume+(e.deltaY<0?0.05:-0.05))*100)/100));toast('Громкость '+Math.round(v.volume*100)+'%');},{capture:true,passive:false});"
            + "})();";
    }
}
