// Stand-in for the maker's CommonLib (not available): the message dialogs the game calls, shown
// as plain WinForms message boxes. Colours, fonts and line alignment are not applied.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CommonLib
{
    public static class ResultBox
    {
        public enum CenterState { LEFT, SCREEN, Center, Parent }

        public static void ShowError(string aMsg)
        {
            ShowError(aMsg, null, CenterState.SCREEN);
        }

        public static void ShowError(string aMsg, Control aParent, CenterState aCenter, MessageBoxButtons aButtons = MessageBoxButtons.OK)
        {
            ShowBox(aParent, "Error", new List<string> { aMsg }, aButtons, MessageBoxIcon.Error);
        }

        public static void ShowError(List<string> aLines, Control aParent, CenterState aCenter, MessageBoxButtons aButtons)
        {
            ShowBox(aParent, "Error", aLines, aButtons, MessageBoxIcon.Error);
        }

        public static void ShowWarning(string aMsg)
        {
            ShowBox(null, "Warning", new List<string> { aMsg }, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Show(string aTitle, string aMsg)
        {
            ShowBox(null, aTitle, new List<string> { aMsg }, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void Show(string aTitle, List<ResultLine> aLines)
        {
            ShowF(aTitle, aLines, null);
        }

        public static void Show(string aTitle, List<string> aLines, Control aParent, bool aIsError, CenterState aCenter)
        {
            ShowBox(aParent, aTitle, aLines, MessageBoxButtons.OK, aIsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        public static void Show(string aTitle, List<ResultLine> aLines, Control aParent, bool aIsError, MessageBoxButtons aButtons, Font aFont)
        {
            ShowBox(aParent, aTitle, aLines.Select(x => x.Text).ToList(), aButtons, aIsError ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        public static void ShowF(string aTitle, List<ResultLine> aLines, Font aFont)
        {
            Show(aTitle, aLines, null, false, MessageBoxButtons.OK, aFont);
        }

        private static void ShowBox(Control aParent, string aTitle, List<string> aLines, MessageBoxButtons aButtons, MessageBoxIcon aIcon)
        {
            MessageBox.Show(aParent, string.Join("\n", aLines), aTitle, aButtons, aIcon);
        }
    }

    /// <summary>
    /// One line of a ResultBox; a plain message box shows only its text.
    /// </summary>
    public class ResultLine
    {
        public string Text { get; set; }

        public ResultLine() : this("") { }
        public ResultLine(string aText) { Text = aText; }
        public ResultLine(string aText, ResultBox.CenterState aCenter) : this(aText) { }
        public ResultLine(string aText, Brush aBrush, ResultBox.CenterState aCenter) : this(aText) { }
    }
}
