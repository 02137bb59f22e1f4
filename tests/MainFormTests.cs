/*
 * Tests that build MainForm, show it, and find its WebView to check how the toolbar cards, the
 * Ctrl shortcuts and the startup scripts reach the page. The cards are ToolStripDropDowns outside
 * the control tree, so they are read from the form's private field of their type. Results are read
 * from the WebView: ZoomFactor, LastScript for what ExecuteScript last got, and DocumentScripts
 * for what is registered for new documents.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace AnimeWin.Tests
{
    /// <summary>The main window as Program creates it, read on the page stand-in.</summary>
    public class MainFormTests
    {
        private static void WithWindow(System.Action<MainForm, WebView> test)
        {
            using (var form = new MainForm())
            {
                form.Show();
                test(form, Ui.Find<WebView>(form));
            }
        }

        /// <summary>Opens a card from its toolbar button and returns it.</summary>
        private static T Open<T>(MainForm form, string button) where T : ToolStripDropDown
        {
            Ui.Button(form, button).PerformClick();
            // Part needs exactly one private field of type T on the form, because Single throws
            // otherwise.
            var card = Ui.Part<T>(form);
            Assert.True(card.Visible);
            return card;
        }

        [Fact]
        public void ZoomCard_StepsAndResetsThePageZoom()
        {
            WithWindow((form, page) =>
            {
                var card = Open<ZoomPopup>(form, "Масштаб");
                Ui.Button(card.Body, "+").PerformClick();
                Ui.Button(card.Body, "+").PerformClick();
                // Two steps from 100 pass through 110 to 125, and the page gets the percentage
                // divided by 100; here the form also writes the new value back into the card's
                // Zoom.
                Assert.Equal(1.25, page.ZoomFactor);
                Assert.Equal(125, card.Zoom);
                Ui.Button(card.Body, "Сбросить (100%)").PerformClick();
                Assert.Equal(1.0, page.ZoomFactor);
            });
        }

        [Fact]
        public void CtrlKeys_StepAndResetTheZoom()
        {
            WithWindow((form, page) =>
            {
                // Ctrl+minus takes 100 to 90, the card following the page; two Ctrl+Add then go 90
                // to 100 to 110, and Ctrl+0 returns to 100.
                Press(form, Keys.Control | Keys.OemMinus);
                Assert.Equal(0.9, page.ZoomFactor);
                Assert.Equal(90, Ui.Part<ZoomPopup>(form).Zoom);
                Press(form, Keys.Control | Keys.Add);
                Press(form, Keys.Control | Keys.Add);
                Assert.Equal(1.1, page.ZoomFactor);
                Press(form, Keys.Control | Keys.D0);
                Assert.Equal(1.0, page.ZoomFactor);
            });
        }

        private static void Press(Form form, Keys keys)
        {
            // Only the key code goes into the message, while the modifiers reach ProcessCmdKey
            // through its keyData argument; the protected method is called by reflection and must
            // return true, meaning the form handled the key.
            var m = Message.Create(form.Handle, 0x100, (System.IntPtr)(int)(keys & Keys.KeyCode), System.IntPtr.Zero);
            var args = new object[] { m, keys };
            Assert.True((bool)typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args));
        }

        [Fact]
        public void BigCursorSwitch_AppliesInThePageAndReplacesTheDocumentScript()
        {
            WithWindow((form, page) =>
            {
                // At startup the form registers the script for the switch being off; turning it on
                // runs Apply in the current page and swaps the registered script for the on
                // version.
                int px = BigCursor.SizeFromSystem();
                Assert.Contains(BigCursor.Script(false, px), page.DocumentScripts);
                var card = Open<ZoomPopup>(form, "Масштаб");
                Ui.Click(Ui.Find<ToggleSwitch>(card.Body));
                Assert.Equal(BigCursor.Apply(true, px), page.LastScript);
                Assert.Contains(BigCursor.Script(true, px), page.DocumentScripts);
                Assert.DoesNotContain(BigCursor.Script(false, px), page.DocumentScripts);
            });
        }

        [Fact]
        public void BoostPreset_RunsTheBoostAndReplacesTheDocumentScript()
        {
            WithWindow((form, page) =>
            {
                // The preset runs the 200% script in the current page and replaces the registered
                // 100% script, so new documents get the boost too.
                var card = Open<BoostPopup>(form, "Усиление громкости");
                Ui.Button(card.Body, "200%").PerformClick();
                Assert.Equal(VolumeBoost.Script(200), page.LastScript);
                Assert.Contains(VolumeBoost.Script(200), page.DocumentScripts);
                Assert.DoesNotContain(VolumeBoost.Script(100), page.DocumentScripts);
            });
        }

        [Fact]
        public void PlayerScript_IsRegisteredForEveryDocument()
        {
            WithWindow((form, page) => Assert.Contains(PlayerKeys.Script, page.DocumentScripts));
        }
    }
}
