/*
 * Runs the JavaScript that PlayerKeys, BigCursor and VolumeBoost produce in a headless chromium
 * process and checks what it reports. Run wraps each test body in a page that has a pre element
 * and an out() helper, which appends each value followed by a semicolon. It writes the page to a
 * new temporary folder, has chromium print the DOM after the scripts ran, and reads the pre's text
 * back. Each expected string is therefore the test's out() calls in order, each closed by a
 * semicolon. A chromium executable must be reachable on the path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace AnimeWin.Tests
{
    /// <summary>The page scripts as the C# code produces them, run in headless chromium.</summary>
    public class PageScriptTests
    {
        /// <summary>
        /// Runs a page whose body is html and returns the text that its scripts put into
        /// &lt;pre id=out&gt;, read from the DOM that chromium prints after they ran.
        /// </summary>
        private static string Run(string html)
        {
            // A new folder per run keeps the page and the browser profile of one test apart from
            // another's; it is deleted in finally even when chromium or an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "animewin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string page = Path.Combine(dir, "page.html");
                File.WriteAllText(page, "<!doctype html><html><head><meta charset=\"utf-8\"></head><body><pre id=\"out\"></pre>"
                    + "<script>function out(s){document.getElementById('out').textContent+=s+';';}</script>" + html + "</body></html>");
                // The virtual time budget lets timers and media events run for up to 2000 virtual
                // milliseconds before dump-dom prints the serialized DOM to standard output.
                var psi = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --no-first-run --disable-background-networking"
                    + " --disable-component-update --disable-sync --user-data-dir=" + Path.Combine(dir, "profile")
                    + " --virtual-time-budget=2000 --dump-dom file://" + page)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (var p = Process.Start(psi))
                {
                    // Standard error is read in the background and discarded, so chromium cannot
                    // stall on a full error pipe while standard output is read to the end.
                    p.ErrorDataReceived += (s, e) => { };
                    p.BeginErrorReadLine();
                    string dom = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    // The lazy match spans lines; with no pre in the output the group value is
                    // empty, so the test fails by comparing with an empty string.
                    return WebUtility.HtmlDecode(Regex.Match(dom, "<pre id=\"out\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);
                }
            }
            finally { Directory.Delete(dir, true); }
        }

        private static string Script(string js) { return "<script>" + js + "</script>"; }

        [Fact]
        public void PlayerKeys_DoubleClickAtTheEdgesSeeksTenSeconds()
        {
            // A 60 s silent WAV gives the video a known duration.
            string test =
                "var n=8000*60,b=new ArrayBuffer(44+n),d=new DataView(b);"
                + "function s(o,t){for(var i=0;i<t.length;i++)d.setUint8(o+i,t.charCodeAt(i));}"
                + "s(0,'RIFF');d.setUint32(4,36+n,true);s(8,'WAVEfmt ');d.setUint32(16,16,true);d.setUint16(20,1,true);d.setUint16(22,1,true);"
                + "d.setUint32(24,8000,true);d.setUint32(28,8000,true);d.setUint16(32,1,true);d.setUint16(34,8,true);s(36,'data');d.setUint32(40,n,true);"
                + "for(var i=0;i<n;i++)d.setUint8(44+i,128);"
                + "var v=document.querySelector('video');v.src=URL.createObjectURL(new Blob([b],{type:'audio/wav'}));"
                + "v.addEventListener('loadedmetadata',function(){v.currentTime=30;var w=document.documentElement.getBoundingClientRect().width;"
                + "function dbl(x){document.body.dispatchEvent(new MouseEvent('dblclick',{bubbles:true,clientX:x,clientY:10}));out(v.currentTime);}"
                + "dbl(10);out(document.querySelector('body>div').textContent);dbl(w-10);dbl(w/2);});";
            // From 30 s, a double click 10 px from the left edge goes to 20 and the first div
            // under the body reads "−10 сек"; 10 px from the right edge goes back to 30, and the
            // middle leaves 30.
            Assert.Equal("20;−10 сек;30;30;", Run("<video></video>" + Script(PlayerKeys.Script) + Script(test)));
        }

        [Fact]
        public void BigCursor_MarksTheLinkUnderThePointer_AndApplyOffTakesItAway()
        {
            string test =
                "var a=document.getElementById('a');a.dispatchEvent(new PointerEvent('pointerover',{bubbles:true}));"
                + "function state(){out(a.getAttribute('data-agbc')+','+!!document.getElementById('__agbc'));}state();"
                + BigCursor.Apply(false, 64) + ";state();";
            // A pointerover on the link marks it with data-agbc set to h and adds the __agbc
            // element; Apply with false removes both, giving null and false.
            Assert.Equal("h,true;null,false;", Run("<a id=\"a\" href=\"#x\">link</a>" + Script(BigCursor.Script(true, 64)) + Script(test)));
        }

        [Fact]
        public void VolumeBoost_RoutesVideosThroughOneGainNode()
        {
            string test =
                "var v=document.getElementById('v');out(v.__vbg===undefined);"
                + VolumeBoost.Script(200) + "var g=v.__vbg;out(g.gain.value);"
                + VolumeBoost.Script(300) + "out(v.__vbg===g&&g.gain.value);"
                + "var later=document.createElement('video');document.body.appendChild(later);later.dispatchEvent(new Event('play'));"
                + "out(later.__vbg.gain.value);";
            // After the 100% script the video has no gain node yet; 200% attaches one at 2, 300%
            // keeps that node and sets 3, and a video added later gets a node at 3 when it starts
            // playing.
            Assert.Equal("true;2;3;3;", Run("<video id=\"v\"></video>" + Script(VolumeBoost.Script(100)) + Script(test)));
        }
    }
}
