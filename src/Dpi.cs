using System;
using System.Drawing;

namespace AnimeWin
{
    /// <summary>Масштаб интерфейса по DPI экрана.</summary>
    internal static class Dpi
    {
        /// <summary>The screen's DPI over 96, so 1 at 96 DPI; S(px) scales design pixels by it.</summary>
        public static readonly float Factor = ReadFactor();

        private static float ReadFactor()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero)) return g.DpiX / 96f;
        }

        /// <summary>
        /// The font of a card's text. A size in points already follows the screen's DPI, so it
        /// grows by Factor like S() and is not scaled again.
        /// </summary>
        public static Font Font(string family, float pt, FontStyle style)
        {
            return new Font(family, pt, style, GraphicsUnit.Point);
        }
    }
}
