/*
 * Unit tests for the zoom and volume boost cards, the BoostSlider's key and mouse handling,
 * PageZoom's stepping and clamping, and BigCursor's size lookup from the registry. Each card is
 * built with fixed colours and a starting value, then driven through controls that Ui finds by
 * type or caption, and checked through its events and properties. The registry test writes real
 * values under HKEY_CURRENT_USER and removes them in a finally block, so it relies on the tests
 * not running in parallel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AnimeWin.Tests
{
    public class CardTests
    {
        private static readonly Color Back = Color.FromArgb(30, 30, 34), Accent = Color.FromArgb(0xE5, 0x39, 0x35);

        [Fact]
        public void ZoomCard_ButtonsRaiseStepAndReset_AndDisableAtTheEdges()
        {
            using (var card = new ZoomPopup(Back, Accent, 100, false))
            {
                card.Show(Point.Empty);
                var steps = new System.Collections.Generic.List<int>();
                int resets = 0;
                card.Step += steps.Add;
                card.Reset += () => resets++;
                Button minus = Ui.Button(card.Body, "−"), plus = Ui.Button(card.Body, "+"), reset = Ui.Button(card.Body, "Сбросить (100%)");

                // Built at 100%, so reset has nothing to undo and starts disabled; setting Zoom to
                // 125 then enables it.
                Assert.False(reset.Enabled);
                card.Zoom = 125;
                plus.PerformClick();
                minus.PerformClick();
                reset.PerformClick();
                // Plus and minus raise Step with +1 and -1, and reset raises Reset once; none of
                // them changes Zoom, which stays at 125 until its owner assigns a new value.
                Assert.Equal(new[] { 1, -1 }, steps);
                Assert.Equal(1, resets);
                Assert.Equal(125, card.Zoom);

                // 50 and 200 are the ends of the step range, so only the button that would leave
                // the range is disabled at each end.
                card.Zoom = 50;
                Assert.False(minus.Enabled);
                Assert.True(plus.Enabled);
                card.Zoom = 200;
                Assert.False(plus.Enabled);
                Assert.True(minus.Enabled);
            }
        }

        [Fact]
        public void ZoomCard_SwitchAndCaptionRaiseBigCursorChanged_AssignmentRaisesNothing()
        {
            using (var card = new ZoomPopup(Back, Accent, 100, false))
            {
                var raised = new System.Collections.Generic.List<bool>();
                card.BigCursorChanged += raised.Add;
                // The switch and its caption both toggle the state and raise BigCursorChanged with
                // the new value, giving true and then false; assigning BigCursor raises nothing
                // but still sets it.
                Ui.Click(Ui.Find<ToggleSwitch>(card.Body));
                Ui.Click(Ui.Find<Label>(card.Body, l => l.Text == "Крупный курсор"));
                card.BigCursor = true;
                Assert.Equal(new[] { true, false }, raised);
                Assert.True(card.BigCursor);
            }
        }

        [Fact]
        public void BoostCard_PresetRaisesChangedAndShowsTheValue()
        {
            using (var card = new BoostPopup(Back, Accent, 100))
            {
                card.Show(Point.Empty);
                int got = 0;
                card.Changed += v => got = v;
                Ui.Button(card.Body, "200%").PerformClick();
                Assert.Equal(200, got);
                Assert.NotNull(Ui.Find<Label>(card.Body, l => l.Text == "200%"));
            }
        }

        [Fact]
        public void BoostSlider_KeysAndMouseMoveTheValue_WithinTheRange()
        {
            using (var card = new BoostPopup(Back, Accent, 100))
            {
                card.Show(Point.Empty);
                var slider = Ui.Find<BoostSlider>(card.Body);
                var changes = 0;
                card.Changed += v => changes++;

                // At 100 a Left press raises nothing, so 100 is the lower end; Right and Up each
                // add 10, giving 120.
                Key(slider, Keys.Left);
                Assert.Equal(0, changes);
                Key(slider, Keys.Right);
                Key(slider, Keys.Up);
                Assert.Equal(120, card.Value);

                // A press at half the width gives 300 and a drag past the right edge stops at 500,
                // so the slider maps 100 to 500 across its width; the final Right at 500 raises
                // nothing, leaving four changes.
                Mouse(slider, "OnMouseDown", slider.Width / 2);
                Assert.Equal(300, card.Value);
                Mouse(slider, "OnMouseMove", slider.Width + 50);
                Assert.Equal(500, card.Value);
                Key(slider, Keys.Right);
                Assert.Equal(500, card.Value);
                Assert.Equal(4, changes);
            }
        }

        /// <summary>A key down as the message loop hands it to the focused slider.</summary>
        private static void Key(BoostSlider slider, Keys key)
        {
            // Reading Handle creates the window if it does not exist yet; PreFilterMessage must
            // return true, meaning the slider takes the arrow key for itself.
            var m = Message.Create(slider.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
            Assert.True(((IMessageFilter)slider).PreFilterMessage(ref m));
        }

        private static void Mouse(Control c, string handler, int x)
        {
            // Left button, one click, at the vertical middle, so only x decides the value.
            Ui.Raise(c, handler, new MouseEventArgs(MouseButtons.Left, 1, x, c.Height / 2, 0));
        }

        [Fact]
        public void PageZoom_StepsAndClampStopAtTheirEdges()
        {
            // Next moves to the neighbouring step: 105 goes up to 110 or down to 100, it stays at
            // 200 going up and at 50 going down, and 300 stepping down lands on 200; Clamp has the
            // wider bounds of 25 and 500.
            Assert.Equal(110, PageZoom.Next(105, 1));
            Assert.Equal(100, PageZoom.Next(105, -1));
            Assert.Equal(200, PageZoom.Next(200, 1));
            Assert.Equal(200, PageZoom.Next(300, -1));
            Assert.Equal(50, PageZoom.Next(50, -1));
            Assert.Equal(500, PageZoom.Clamp(600));
            Assert.Equal(25, PageZoom.Clamp(10));
        }

        [Fact]
        public void BigCursorSize_ComesFromTheNewKey_ElseFromTheOldOne()
        {
            // The old key alone gives 72 for CursorSize 2; CursorBaseSize in the new key wins once
            // set, 64 giving 96 and 256 giving 128; with both values deleted the result is
            // DefaultPx.
            const string NewKey = @"Control Panel\Cursors", OldKey = @"Software\Microsoft\Accessibility";
            try
            {
                Set(OldKey, "CursorSize", 2);
                Assert.Equal(72, BigCursor.SizeFromSystem());
                Set(NewKey, "CursorBaseSize", 64);
                Assert.Equal(96, BigCursor.SizeFromSystem());
                Set(NewKey, "CursorBaseSize", 256);
                Assert.Equal(128, BigCursor.SizeFromSystem());
            }
            finally
            {
                Delete(NewKey, "CursorBaseSize");
                Delete(OldKey, "CursorSize");
            }
            Assert.Equal(BigCursor.DefaultPx, BigCursor.SizeFromSystem());
        }

        private static void Set(string key, string name, int value)
        {
            // CreateSubKey opens the key or creates it, so the test works on a profile that has
            // never had it.
            using (var k = Registry.CurrentUser.CreateSubKey(key)) k.SetValue(name, value, RegistryValueKind.DWord);
        }

        private static void Delete(string key, string name)
        {
            // OpenSubKey gives null when the key is missing, hence the null check, and DeleteValue
            // with false does not throw when the value is missing.
            using (var k = Registry.CurrentUser.OpenSubKey(key, true)) k?.DeleteValue(name, false);
        }
    }
}
