/*
 * Shared static state and helpers for the tactics game. The state covers the current zoom step,
 * canvas z levels, game enums, the sound list, the working values, rings, the wait state and the
 * current command. The static constructor creates the working values, the ring list and the sound
 * manager, and it shows a message box instead of throwing when setup fails. The remaining helpers
 * are stateless utilities for shortening strings, mapping sides to factions, point-in-triangle
 * tests, clamping and finding the canvas rectangle under a point. ZoomChange is the one helper
 * that changes shared state: it moves FigSize and the background scale together. WindowExtensions
 * centers a WPF window in the screen's work area.
 */
using CommonLib;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using WpfGameLib;


namespace TacticsLib
{
    public static class Utility
    {
        /// <summary>
        /// Current zoom step; ZoomChange keeps it paired with Work.Offset.BackScaleFactor (SMALL
        /// 1.0, MEDIUM 2.0, LARGE 4.0), and UnitItem copies are built at this size.
        /// </summary>
        public static UnitImage.FigureSize FigSize  = UnitImage.FigureSize.SMALL;
        public const string           PackImagesPath = "pack://application:,,,/images";
        /// <summary>
        /// Z levels passed when sprites are added to the canvas; units use 3, between the outlines
        /// (1, 2) and explosions (4).
        /// </summary>
        public const int              OutlineZLevel = 1,  Outline2ZLevel = 2,
                                       UnitZLevel = 3, ExplodeZLevel = 4;
        
        public enum Faction {  WESTALLIES, AXIS, OTHER, UNKNOWN };
        public enum Side {  WHITE, BLACK, OTHER, UNKNOWN };
        /// <summary>
        /// Explicit values so a result can also be read as -1, 0 or 1.
        /// </summary>
        public enum TriState { FAIL = -1, UNDECIDED = 0, SUCCESS = 1 };
        public enum WaitState
        {
            PREGAME, ENDGAMELIST, ENDGAME, RESET_MAIN_SCREEN,
            STARTGAME, END_TURN, START_TURN, END_CHECKS, MOVE_SETUP, MOVE_HEX, MOVE_FROM_TO_HEX,
            LAUNCHWEAPON, DETONATEWEAPONS, DESTROYTARGETS,
            HDETONATEWEAPONLIST, HMOVE_SHIP, HTELEPORT_SHIP, SHOW_CURRENT_BOARD, NOTHING,
            UNKNOWN
        }
        public enum CommandMode { NONE, MOVE, FIRE, ATTACK, REPAIR };

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static Rectangle         mBackground;
        /// <summary>
        /// These are System.Drawing (Windows Forms) brushes, not WPF brushes.
        /// </summary>
        public static readonly System.Drawing.Brush   HeaderBrush = System.Drawing.Brushes.Blue,
            UnhappyBrush = System.Drawing.Brushes.DarkRed, WarnBrush = System.Drawing.Brushes.Gold;
        /// <summary>
        /// A single shared generator, so repeated calls draw from one sequence.
        /// </summary>
        public static System.Random   rnd = new System.Random();
        public static SoundManagerList SoundManager;
        public const string SOUND_SIREN = "sirenlow";
        public const string SOUND_SNEAK = "sneak2";
        public const string SOUND_SHOT = "shot";
        public const string SOUND_EXPL = "expl";
        public const string SOUND_AROUND = "sneaksaround";
        public const string SOUND_TITLE = "shortsemper-fidelis";
        public const string SOUND_TKMOVE1 = "tkmove1";
        public const string SOUND_TKMOVE2 = "tkmove2";
        public const string SOUND_BUILD = "build";

        /// <summary>
        /// Mutable globals shared by every caller; Work, mRings and SoundManager are assigned in
        /// the static constructor.
        /// </summary>
        public static bool IgnoreEvents = false;
        public static WorkingValues Work;
        public static WpfGameLib.SpriteAnimatedSequenceImage mEAnimation;
        public static WaitState mState;
        public static RingList mRings;
        public static VictoryCondition SaveVictory;
        public static CommandMode CurCommand = CommandMode.NONE;

        /// <summary>
        /// Runs once before the first use of Utility.
        /// </summary>
        static Utility()
        {
            try
            {
                CurCommand = CommandMode.NONE;
                mRings = new RingList(18);
                Work = new WorkingValues();
                SoundManager = new SoundManagerList();
                List<string> errs;
                // Registers each sound constant with its file; on failure errs holds the messages.
                if (!SoundManager.AddSoundPlayerList(new List<SoundPair>()
                    {
                        new SoundPair(SOUND_SIREN, "Sounds/sirenlow.wav"),
                        new SoundPair(SOUND_SNEAK, "Sounds/sneak2.wav"),
                        new SoundPair(SOUND_TKMOVE1, "Sounds/tkmove1.wav"),
                        new SoundPair(SOUND_TKMOVE2, "Sounds/tkmove2.wav"),
                        new SoundPair(SOUND_BUILD, "Sounds/build.wav"),
                        new SoundPair(SOUND_SHOT, "Sounds/shot.wav"),
                        new SoundPair(SOUND_EXPL, "Sounds/explshort.wav"),
                        new SoundPair(SOUND_AROUND, "Sounds/sneaksaround.wav"),
                        new SoundPair(SOUND_TITLE, "Sounds/shortsemper-fidelis.wav")
                    }, out errs))
                {
                    // Two inserts at index 0 put the header first, followed by a blank line, then
                    // the individual errors.
                    errs.Insert(0, "");
                    errs.Insert(0, "AddSoundPlayerList got errs: ");
                    CommonLib.ResultBox.ShowError(errs, (System.Windows.Forms.Control)null, CommonLib.ResultBox.CenterState.SCREEN, System.Windows.Forms.MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                // Catching here keeps a setup failure from surfacing as a
                // TypeInitializationException on every later use of Utility; fields assigned
                // before the failure keep their values and later ones stay null.
                CommonLib.ResultBox.ShowError("Utility: got ex: " + ex, (System.Windows.Forms.Control)null, CommonLib.ResultBox.CenterState.SCREEN, System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Keeps the start: a 60-character value with aLen 50 becomes its first 47 characters plus
        /// "...", 50 in total. Values of aLen below 3 make Substring throw on long input.
        /// </summary>
        public static string ShortString(string aValue, int aLen = 50)
        {
            if (aValue == null) return "<null>";
            if (aValue.Length <= aLen) return aValue;
            return aValue.Substring(0, aLen - 3) + "...";
        }
        /// <summary>
        /// Keeps the end: for 60 characters and aLen 50, Substring starts at 60 - 50 + 3 = 13 and
        /// takes 47 characters, after a leading "...".
        /// </summary>
        public static string ShortEndString(string aValue, int aLen = 50)
        {
            if (aValue == null) return "<null>";
            if (aValue.Length <= aLen) return aValue;
            return "..." + aValue.Substring(aValue.Length - aLen + 3, aLen - 3);
        }

        /// <summary>
        /// OTHER and UNKNOWN sides both map to Faction.OTHER; Faction.UNKNOWN is never returned.
        /// </summary>
        public static Faction SideToFaction(Side aSide)
        {
            if (aSide == Side.WHITE)
                return Faction.WESTALLIES;
            else if (aSide == Side.BLACK)
                return Faction.AXIS;
            else
                return Faction.OTHER;
        }

        public static bool IsPointInTriangle(System.Windows.Point aTri1, System.Windows.Point aTri2, System.Windows.Point aTri3, System.Windows.Point aMousePt)
        {
            return IsPointInTriangle(aTri1.X, aTri1.Y, aTri2.X, aTri2.Y, aTri3.X, aTri3.Y, aMousePt.X, aMousePt.Y);
        }

        /// <summary>
        /// Barycentric test: each weight is a sub-area divided by twiceArea, the signed doubled
        /// area. For (0,0),(1,0),(0,1) and point (0.25,0.25), twiceArea is 1 and the weights are
        /// 0.5, 0.25 and 0.25, so the point is inside.
        /// </summary>
        public static bool IsPointInTriangle(double aTriX1, double aTriY1, double aTriX2, double aTriY2, double aTriX3, double aTriY3, double aPtX, double aPtY)
        {
            var twiceArea = (aTriY2 - aTriY3) * (aTriX1 - aTriX3) + (aTriX3 - aTriX2) * (aTriY1 - aTriY3);

            var wPoint = ((aTriY2 - aTriY3) * (aPtX - aTriX3) + (aTriX3 - aTriX2) * (aPtY - aTriY3)) / twiceArea;
            var wPoint2 = ((aTriY3 - aTriY1) * (aPtX - aTriX3) + (aTriX1 - aTriX3) * (aPtY - aTriY3)) / twiceArea;
            var wPoint3 = 1 - wPoint - wPoint2;

            // Bounds are inclusive, so points on an edge count as inside; a degenerate triangle
            // divides by zero, giving NaN or infinity, which fails these checks and returns false.
            return wPoint >= 0 && wPoint <= 1 && wPoint2 >= 0 && wPoint2 <= 1 && wPoint3 >= 0 && wPoint3 <= 1;
        }

        /// <summary>
        /// Extension method; when min exceeds max, a value below min returns min.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        /// <summary>
        /// Hyphens are replaced as well as spaces; a null input throws.
        /// </summary>
        public static string SpaceToUnderscore(string aVal)
        {
            return aVal.Replace(' ', '_').Replace('-','_');
        }

        /// <summary>
        /// Collects every rectangle whose bounds contain the point and returns the one with the
        /// smallest area, so a unit lying on a larger field rectangle wins. Any exception is logged
        /// and null is returned.
        /// </summary>
        public static Rectangle GetRectangleAtMousePosition(RectCanvas aCanvas, System.Windows.Point aPt)
        {
            try
            {
                double imgX, imgY;
                List<System.Windows.Rect> rects = new List<System.Windows.Rect>();
                List<Rectangle> objects = new List<Rectangle>();
                foreach (var ci in aCanvas.Children)
                {
                    Rectangle img = ci as Rectangle;

                    // The background and names starting with "commence" are never hit-tested.
                    if (img != null && img.Name != "background" && !img.Name.StartsWith("commence"))
                    {
                        RectCanvas.GetPosition(img, out imgX, out imgY);
                        System.Windows.Rect r = new System.Windows.Rect(imgX, imgY, img.Width, img.Height);
                        if (r.Contains(aPt))
                        {
                            rects.Add(r);
                            objects.Add(img);
                        }
                    }
                }

                // Rectangles with an area of 10,000,000 or more can never be chosen. On equal
                // areas the first child in canvas order is kept, because the comparison is strict.
                int smallest = 10000000;
                Rectangle smallestObject = null;
                for (int i=0;i<rects.Count;i++)
                {
                    var r2 = rects[i];

                    if (r2.Width * r2.Height < smallest)
                    {
                        smallest = (int)(r2.Width * r2.Height);
                        smallestObject = objects[i];
                    }
                }

                return smallestObject;
            }
            catch (Exception ex)
            {
                logger.Error("GetRectangleAtMousePosition: got ex: " + ex);
                return null;
            }
        }

        /// <summary>
        /// One step per call whatever the size of aInc; a positive value zooms in, zero or negative
        /// zooms out, and at LARGE or SMALL the size is left as it is.
        /// </summary>
        public static void ZoomChange(int aInc)
        {
            if (aInc > 0)
            {
                switch (FigSize)
                {
                    case UnitImage.FigureSize.SMALL:
                        FigSize = UnitImage.FigureSize.MEDIUM;
                        Utility.Work.Offset.BackScaleFactor = 2.0;
                        break;
                    case UnitImage.FigureSize.MEDIUM:
                        FigSize = UnitImage.FigureSize.LARGE;
                        Utility.Work.Offset.BackScaleFactor = 4.0;
                        break;
                }
            }
            else
            {
                switch (FigSize)
                {
                    case UnitImage.FigureSize.MEDIUM:
                        FigSize = UnitImage.FigureSize.SMALL;
                        Utility.Work.Offset.BackScaleFactor = 1.0;
                        break;
                    case UnitImage.FigureSize.LARGE:
                        FigSize = UnitImage.FigureSize.MEDIUM;
                        Utility.Work.Offset.BackScaleFactor = 2.0;
                        break;
                }
            }

            // Re-applies the offset transform even when the size did not change.
            Work.Offset.SetRenderTransform(false /*ScaleFactor change doesn't need this*/);
        }

        /// <summary>
        /// Unlike the other overload, this returns the first containing rectangle in child order,
        /// with no smallest-area choice; an empty string in aExcludeStarts excludes every
        /// rectangle, since every name starts with it.
        /// </summary>
        public static Rectangle GetRectangleAtMousePosition(RectCanvas aCanvas, System.Windows.Point aPt, List<string> aExcludeStarts)
        {
            try
            {
                double imgX, imgY;

                foreach (var ci in aCanvas.Children)
                {
                    Rectangle img = ci as Rectangle;

                    if (img != null)
                    {
                        bool doContinue = false;
                        foreach (var exclude in aExcludeStarts)
                        {
                            if (img.Name.StartsWith(exclude))
                            {
                                doContinue = true;
                                break;
                            }
                        }
                        if (doContinue)
                            continue;
                        RectCanvas.GetPosition(img, out imgX, out imgY);
                        System.Windows.Rect r = new System.Windows.Rect(imgX, imgY, img.Width, img.Height);
                        if (r.Contains(aPt))
                        {
                            return img;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                logger.Error("GetRectangleAtMousePosition: got ex: " + ex);
                return null;
            }
        }
    }
    /// <summary>
    /// Centers a window in the work area, which excludes the taskbar.
    /// </summary>
    public static class WindowExtensions
    {
        private static bool m_firstTime = true;
        /// <summary>
        /// Centers a WPF Window on the screen
        /// </summary>
        public static void CenterInScreen(this System.Windows.Window window)
        {
            double width = window.ActualWidth,
                height = window.ActualHeight;

            // While m_firstTime is set, an explicit Width or Height (not NaN, meaning not
            // auto-sized) replaces ActualWidth and ActualHeight, which are 0 until the window has
            // been laid out.
            if (m_firstTime)
            {
                if (!double.IsNaN(window.Width))
                    width = window.Width;
                if (!double.IsNaN(window.Height))
                    height = window.Height;
            }
            // For a 1920-wide work area at left 0 and a width of 800, Left = (1920 - 800) / 2 =
            // 560.
            window.Left = (SystemParameters.WorkArea.Width - width) / 2 + SystemParameters.WorkArea.Left;
            window.Top = (SystemParameters.WorkArea.Height - height) / 2 + SystemParameters.WorkArea.Top;
        }
    }
}
