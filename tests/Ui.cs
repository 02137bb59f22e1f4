using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono wants one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnimeWin.Tests
{
    /// <summary>Finds and clicks controls as a user reaches them.</summary>
    internal static class Ui
    {
        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t && (match == null || match(t))) return t;
                var inner = Find(c, match);
                if (inner != null) return inner;
            }
            return null;
        }

        public static Button Button(Control root, string text) { return Find<Button>(root, b => b.Text == text); }

        /// <summary>A click as the control receives it from the mouse.</summary>
        public static void Click(Control c) { Raise(c, "OnClick", EventArgs.Empty); }

        /// <summary>Calls the control's protected On… handler, as its input would.</summary>
        public static void Raise(Control c, string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        /// <summary>The one private field of type T, for parts that live outside the control tree.</summary>
        public static T Part<T>(object owner)
        {
            return (T)owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(T)).GetValue(owner);
        }
    }
}
