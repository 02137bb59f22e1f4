using System;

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
}
