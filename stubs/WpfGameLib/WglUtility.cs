// Stand-in for the maker's WpfGameLib (not available): transforms for the scrolled and zoomed
// map, the background that carries them, exception guards for UI actions, and logging helpers.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using NLog;

namespace WpfGameLib
{
    public static class WglUtility
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Moves an element by the map offset at the map's scale; unless aTranslateOnly, the element
        /// is scaled about its centre as well, as the map is centred on the grid centre.
        /// </summary>
        public static Transform CreateRenderTransform(UIElement aElement, double aScale, double aOffsetX, double aOffsetY, bool aTranslateOnly)
        {
            var move = new TranslateTransform(aOffsetX * aScale, aOffsetY * aScale);
            if (aTranslateOnly)
                return move;
            var element = (FrameworkElement)aElement;
            var both = new TransformGroup();
            both.Children.Add(new ScaleTransform(aScale, aScale, element.Width / 2, element.Height / 2));
            both.Children.Add(move);
            return both;
        }

        public static void Arg1ExceptionLogging(Action<object> aAction, object aArg, string aMethod, string aDesc)
        {
            ButtonActionExceptionLogging(() => aAction(aArg), aMethod, aDesc);
        }

        /// <summary>
        /// Runs the action; an exception is logged and shown instead of ending the program.
        /// </summary>
        public static void ButtonActionExceptionLogging(Action aAction, string aMethod, string aDesc)
        {
            try
            {
                aAction();
            }
            catch (Exception ex)
            {
                logger.Error(aMethod + " (" + aDesc + "): got ex: " + ex);
                MessageBox.Show(aMethod + " (" + aDesc + "): " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// The map background, which follows the map's scale and offset.
    /// </summary>
    public static class BackgroundHolder
    {
        private static Rectangle mBackground;

        public static void Init(Rectangle aBackground)
        {
            mBackground = aBackground;
        }

        public static Size GetRenderSize()
        {
            return mBackground.RenderSize;
        }

        public static void SetRenderTransform(double aScale, double aOffsetX, double aOffsetY, bool aTranslateOnly)
        {
            mBackground.RenderTransform = WglUtility.CreateRenderTransform(mBackground, aScale, aOffsetX, aOffsetY, aTranslateOnly);
        }
    }

    public static class IdLibrary
    {
        /// <summary>
        /// How much a Logit call writes.
        /// </summary>
        public enum LogDocDepth
        {
            SINGLE_LINE, ONELINE, BASIC, COMPACT, Compact, Simple, SHORT, SUMMARY, TERSE, LOW, MEDIUM, NORMAL, Normal,
            GENERIC, LIST, LONG, HIGH, Full, JSON
        }

        /// <summary>
        /// A StringWriter whose text says it is UTF-8, as saved files are.
        /// </summary>
        public class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }

        public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel)
        {
            return aLogger.IsEnabled(aLevel);
        }
    }
}
