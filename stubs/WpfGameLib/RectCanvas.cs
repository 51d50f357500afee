// Stand-in for the maker's WpfGameLib (not available): the map canvas, which places, finds and
// removes named image rectangles. Only the members the game calls are here.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using NLog;

namespace WpfGameLib
{
    public class RectCanvas : Canvas
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static int mNextTag;

        /// <summary>
        /// A rectangle the size of the image, filled with it. The name is the key the game finds
        /// it by, the tag says what kind of picture it is.
        /// </summary>
        public static Rectangle CreateImageRectangle(ImageSource aImage, string aName, string aTag)
        {
            var r = new Rectangle { Width = aImage.Width, Height = aImage.Height, Fill = new ImageBrush(aImage), Tag = aTag };
            r.Name = ToElementName(aName);
            return r;
        }

        /// <summary>
        /// The same for a drawn figure (a grid of images and text), sized as the figure.
        /// </summary>
        public static Rectangle CreateImageRectangle(Visual aContent, string aName, string aTag)
        {
            var fe = aContent as FrameworkElement;
            fe.Measure(new Size(fe.Width, fe.Height));
            fe.Arrange(new Rect(0, 0, fe.Width, fe.Height));
            var r = new Rectangle { Width = fe.Width, Height = fe.Height, Fill = new VisualBrush(aContent), Tag = aTag };
            r.Name = ToElementName(aName);
            return r;
        }

        /// <summary>
        /// Loads aRelPath under the pack base, at aScale times the image size.
        /// </summary>
        public static Rectangle CreateImageRectangle(string aPackBase, string aRelPath, string aName, int aScale)
        {
            var r = CreateImageRectangle(new BitmapImage(new Uri(aPackBase + "/" + aRelPath)), aName, aName);
            r.Width *= aScale;
            r.Height *= aScale;
            return r;
        }

        public static void SetPosition(UIElement aElement, double aLeft, double aTop)
        {
            SetLeft(aElement, aLeft);
            SetTop(aElement, aTop);
        }

        public static void GetPosition(UIElement aElement, out double aLeft, out double aTop)
        {
            aLeft = GetLeft(aElement);
            aTop = GetTop(aElement);
        }

        /// <summary>
        /// Element names may hold only letters, digits and '_', and may not start with a digit.
        /// </summary>
        internal static string ToElementName(string aName)
        {
            string name = Regex.Replace(aName ?? "", @"\W", "_");
            return name.Length > 0 && !char.IsDigit(name[0]) ? name : "_" + name;
        }

        /// <summary>
        /// Places aShape at left, top and layer aZ; aTag is the name it can be found by.
        /// </summary>
        public void AddShapeToCanvas(Shape aShape, double aLeft, double aTop, int aZ, out string aTag)
        {
            (VisualTreeHelper.GetParent(aShape) as Panel)?.Children.Remove(aShape);
            SetPosition(aShape, aLeft, aTop);
            SetZIndex(aShape, aZ);
            Children.Add(aShape);
            aTag = aShape.Name;
        }

        /// <summary>
        /// Gives a placed shape a name no other child has, so it can be found again by it.
        /// </summary>
        internal string AddTaggedShape(Shape aShape, string aName, double aLeft, double aTop, int aZ)
        {
            aShape.Name = ToElementName(aName) + "_" + (++mNextTag);
            AddShapeToCanvas(aShape, aLeft, aTop, aZ, out string tag);
            return tag;
        }

        public FrameworkElement FindImage(string aTaggedName, bool aLogMissing)
        {
            return FindRectangle(aTaggedName, aLogMissing);
        }

        public Rectangle FindRectangle(string aTaggedName, bool aLogMissing)
        {
            var r = Children.OfType<Rectangle>().FirstOrDefault(x => x.Name == aTaggedName);
            if (r == null && aLogMissing)
                logger.Warn("FindRectangle: no '" + aTaggedName + "'");
            return r;
        }

        public void RemoveImageByName(string aTaggedName)
        {
            var r = FindRectangle(aTaggedName, false);
            if (r != null)
                Children.Remove(r);
        }

        public void RemoveSasi(SpriteAnimatedSequenceImage aSasi)
        {
            Children.Remove(aSasi.Rect);
            aSasi.TaggedName = null;
        }

        public void GetShapePosition(SpriteAnimatedSequenceImage aSasi, out double aLeft, out double aTop)
        {
            GetPosition(aSasi.Rect, out aLeft, out aTop);
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            logger.Log(aLevel, aIndent + aHeader + " RectCanvas: " + Children.Count + " children");
        }
    }
}
