using System.Windows.Forms;

namespace AnimeWin
{
    /// <summary>Системные ресурсы оболочки.</summary>
    internal static class NativeMethods
    {
        /// <summary>The hand cursor of buttons and switches; Cursors.Hand serves on Windows and Mono.</summary>
        public static readonly Cursor HandCursor = Cursors.Hand;
    }
}
