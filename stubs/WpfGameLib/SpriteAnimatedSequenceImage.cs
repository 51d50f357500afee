// Stand-in for the maker's WpfGameLib (not available): a sprite on a RectCanvas. Animation is
// plain: a sheet shows its still picture for the sheet's running time, and moves use WPF's own
// DoubleAnimation. The ending callback is called once the sheet or the moves have run.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace WpfGameLib
{
    public class SpriteAnimatedSequenceImage
    {
        internal Rectangle Rect { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// The name the sprite has on its canvas; null while it is on none.
        /// </summary>
        public string TaggedName { get; internal set; }

        private readonly TimeSpan mSheetLength;
        private TimeSpan mMoveLength;
        private readonly List<Tuple<DependencyProperty, DoubleAnimation>> mMoves = new List<Tuple<DependencyProperty, DoubleAnimation>>();
        private DispatcherTimer mTimer;
        private Action<object> mEnding;
        private object mEndingArg;

        public SpriteAnimatedSequenceImage(Rectangle aRect)
        {
            Rect = aRect;
            Name = aRect.Name;
        }

        /// <summary>
        /// A still sprite from an image built into the application.
        /// </summary>
        public SpriteAnimatedSequenceImage(string aImagePath, string aName)
            : this(RectCanvas.CreateImageRectangle(LoadImage(aImagePath), aName, aName))
        {
        }

        /// <summary>
        /// A sheet of aSheetRows by aSheetCols frames played over aDuration, aRepeat times, in a
        /// square of aFrameSize; it starts when placed on a canvas.
        /// </summary>
        public SpriteAnimatedSequenceImage(string aSheetPath, string aStillPath, string aName, int aSheetRows, int aSheetCols,
            TimeSpan aDuration, int aFrameSize, int aRepeat, bool aForever)
            : this(RectCanvas.CreateImageRectangle(LoadImage(aStillPath), aName, aName))
        {
            Rect.Width = aFrameSize;
            Rect.Height = aFrameSize;
            mSheetLength = TimeSpan.FromTicks(aDuration.Ticks * Math.Max(1, aRepeat));
        }

        private static ImageSource LoadImage(string aPath)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + aPath.Replace('\\', '/')));
        }

        public double GetWidth() { return Rect.Width; }
        public double GetHeight() { return Rect.Height; }

        /// <summary>
        /// Places the sprite; aErr is null on success.
        /// </summary>
        public bool AddAnimationToCanvas(RectCanvas aCanvas, string aName, double aX, double aY, int aZ, out string aErr)
        {
            TaggedName = aCanvas.AddTaggedShape(Rect, aName, aX, aY, aZ);
            aErr = null;
            if (mSheetLength > TimeSpan.Zero)
                StartTimer(mSheetLength);
            return true;
        }

        public void SetRenderTransform(RectCanvas aCanvas, double aScale, double aOffsetX, double aOffsetY, bool aTranslateOnly)
        {
            Rect.RenderTransform = WglUtility.CreateRenderTransform(Rect, aScale, aOffsetX, aOffsetY, aTranslateOnly);
        }

        /// <summary>
        /// aEnding(aArg) is called once, when the running animation ends.
        /// </summary>
        public void SetEnding(Action<object> aEnding, object aArg)
        {
            mEnding = aEnding;
            mEndingArg = aArg;
        }

        public void AddDoubleAnimation(double aFrom, double aTo, TimeSpan aDuration, bool aAutoReverse, int aRepeat,
            DependencyProperty aProperty, FillBehavior aFillBehavior)
        {
            var move = new DoubleAnimation(aFrom, aTo, aDuration, aFillBehavior) { AutoReverse = aAutoReverse, RepeatBehavior = new RepeatBehavior(aRepeat) };
            mMoves.Add(Tuple.Create(aProperty, move));
            var length = TimeSpan.FromTicks(aDuration.Ticks * aRepeat * (aAutoReverse ? 2 : 1));
            if (length > mMoveLength)
                mMoveLength = length;
        }

        /// <summary>
        /// Runs the sheet, or the moves added, and then calls the ending.
        /// </summary>
        public void BeginKeyFrameAnimation(FrameworkElement aTarget)
        {
            StartTimer(mSheetLength > mMoveLength ? mSheetLength : mMoveLength);
        }

        public void BeginDoubleAnimation(Rectangle aRect)
        {
            foreach (var move in mMoves)
                aRect.BeginAnimation(move.Item1, move.Item2);
        }

        private void StartTimer(TimeSpan aLength)
        {
            mTimer?.Stop();
            var timer = new DispatcherTimer { Interval = aLength };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var ending = mEnding;
                mEnding = null;
                ending?.Invoke(mEndingArg);
            };
            mTimer = timer;
            timer.Start();
        }
    }
}
