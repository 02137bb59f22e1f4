using System;
using System.Globalization;
using Microsoft.Win32;

namespace AnimeWin
{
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
}
