namespace AnimeWin
{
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
