using System.Globalization;

namespace AnimeWin
{
    /// <summary>Усиление громкости в странице: видео идут через GainNode Web Audio с усилением pct / 100.</summary>
    internal static class VolumeBoost
    {
        /// <summary>
        /// Builds one script for every frame. A second run in the same window only passes the new
        /// gain to the existing __vbSet0. Each video is routed once, on the run and, for later
        /// ones, when it starts playing; its GainNode is kept as __vbg and only its gain changes
        /// afterwards. At a gain of 1 no node is made, so the page's audio stays as it is. Every
        /// window passes the level to its child frames by postMessage, and a frame accepts such a
        /// message only from its direct parent.
        /// </summary>
        public static string Script(int pct)
        {
            return
                "(function(){var G=" + (pct / 100.0).ToString(CultureInfo.InvariantCulture) + ";"
                + "if(window.__vbSet0){window.__vbSet0(G);return;}"
                + "var ctx=null;"
                + "function hook(v){if(v.__vbg){v.__vbg.gain.value=G;}else if(G!==1){try{"
                + "ctx=ctx||new (window.AudioContext||window.webkitAudioContext)();var g=ctx.createGain();"
                + "ctx.createMediaElementSource(v).connect(g);g.connect(ctx.destination);g.gain.value=G;v.__vbg=g;}catch(e){}}"
                + "if(ctx&&ctx.state==='suspended')ctx.resume();}"
                + "function all(){[].forEach.call(document.querySelectorAll('video'),hook);}"
                + "function send(){for(var i=0;i<window.frames.length;i++){try{window.frames[i].postMessage({__vbs:G},'*');}catch(e){}}}"
                + "function set(g){G=+g>0?+g:1;all();send();}"
                + "Object.defineProperty(window,'__vbSet0',{value:set});"
                + "window.addEventListener('message',function(e){var d=e.data;"
                + "if(e.source&&e.source===window.parent&&window.parent!==window&&d&&typeof d==='object'&&typeof d.__vbs==='number')set(d.__vbs);});"
                + "document.addEventListener('play',function(e){var t=e.target;if(t&&t.tagName==='VIDEO')hook(t);},true);"
                + "document.addEventListener('DOMContentLoaded',all);"
                + "window.addEventListener('load',send);"
                + "all();"
                + "})();";
        }
    }
}
