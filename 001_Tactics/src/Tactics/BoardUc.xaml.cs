/*
 * Runs the game board control. Left clicks select a unit, or open a location's production dialog.
 * Right clicks, and left clicks in MOVE or FIRE mode, either spend move points or start an attack.
 * Each outcome is passed as a WaitStateWithArgList to the callback given to Init. Selection state
 * is shared across clicks through Work.mMovingUnit and Work.mDestinationHex, and IgnoreEvents
 * drops clicks that arrive while one is being handled. Edge scrolling shifts Work.Offset and then
 * redraws. The animation methods hand their next states back to the same callback when they
 * finish. Init positions mBackground from Work.Offset, and SetBackground replaces both.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfGameLib;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CommonLib;
using static WpfGameLib.WglUtility;
using static TacticsLib.WindowExtensions;
using TacticsLib;
using static TacticsLib.Utility;

namespace Tactics
{
    public partial class BoardUc : UserControl
    {
        /// <summary>
        /// Callback from Init that receives every next-state list produced by clicks, attacks and
        /// animations, so Init must run before the first click.
        /// </summary>
        private Action<object> mHandleWaitState;
        /// <summary>
        /// Label from Init that names the selected unit; it is emptied whenever the selection is
        /// dropped.
        /// </summary>
        private Label mSelectedMessage;
        private Window mWindow;
        private ImageBrush backgroundSprite = new ImageBrush();
        private bool EnableScroll = true;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Constructor.
        //***************************************************************
        public BoardUc()
        {
            InitializeComponent();
            gc.Focus();

            // Each handler passes its action to Arg1ExceptionLogging, with the position relative
            // to this control as the argument and two text labels.
            this.gc.MouseLeave += new MouseEventHandler(gc_MouseLeave);
            this.gc.MouseMove += new MouseEventHandler(gc_MouseMove);
            this.gc.MouseLeftButtonUp += new MouseButtonEventHandler(gc_MouseLeftButtonUp);
            this.gc.MouseRightButtonUp += new MouseButtonEventHandler(gc_MouseRightButtonUp);
        }

        public void Init(Window aWindow, Action<object> aHandleWaitState, Label aSelectedMessage)
        {
            mWindow = aWindow;
            mHandleWaitState = aHandleWaitState;
            mSelectedMessage = aSelectedMessage;
            string lTag;
            // Centres the background on GridCenter: a 2000×1000 image with centre (400,300) gets
            // its top-left at (-600,-200).
            gc.AddShapeToCanvas(mBackground, Work.Offset.GridCenter.X - mBackground.Width / 2.0, Work.Offset.GridCenter.Y - mBackground.Height / 2.0, 0, out lTag);
        }

        // Mouse routines
        //***************************************************************
        private void gc_MouseMove(object sender, MouseEventArgs e)
        {
            Arg1ExceptionLogging(MouseMoveAction, e.GetPosition(this), "Gc_MouseMove", "Mouse Move");
        }
        private void MouseMoveAction(object arg1)
        {
            if (!(arg1 is Point))
            {
                // Show error message box.
                ResultBox.ShowError("MouseMoveAction: null argument");
                return; // fatal error.
            }
        }

        private void gc_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void gc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // LeftButtonUpAction ignores this position and reads the mouse again through
            // GetAdjustedMousePosition.
            Arg1ExceptionLogging(LeftButtonUpAction, e.GetPosition(this), "Gc_MouseLeftButtonUp", "Left Mouse Click");
        }
        private void LeftButtonUpAction(object arg1)
        {
            // While a click is being handled IgnoreEvents is true, so a second click is dropped;
            // it is cleared after SpriteClick returns.
            if (IgnoreEvents)
            {
                // It's busy
                return;
            }
            IgnoreEvents = true;
            Point adjMouse = GetAdjustedMousePosition();
            // Hit testing works in map coordinates, so the transformed point is used rather than
            // the raw control position.
            var sprite = GetRectangleAtMousePosition(gc, adjMouse);
            if (sprite != null)
                SpriteClick(sprite, adjMouse);
            IgnoreEvents = false;
        }

        private void SpriteClick(System.Windows.Shapes.Rectangle sprite, Point adjMouse)
        {
            // In MOVE or FIRE command mode a left click takes the same move-or-attack path as a
            // right click.
            if (CurCommand == CommandMode.MOVE || CurCommand == CommandMode.FIRE)
            {
                RSpriteClick(sprite, adjMouse);
                return;
            }
            // Left-Click.
            var unit = Work.Board.GetUnitByImageRectName(sprite.Name, out GameHex lGameHex);
            // A click on an empty hex, or on the already selected unit (compared by BaseName),
            // drops the selection and clears highlights. If that hex holds a location, its
            // production dialog opens for the current side.
            if (unit == null || unit.BaseName == Work.mMovingUnit?.BaseName)
            {
                mSelectedMessage.Content = "";
                Work.mMovingUnit = null;
                Work.Board.SetHighlights(gc, true, 0);
                var location = Work.Board.GetLocationByImageRectName(sprite.Name, out lGameHex);
                if (location != null)
                {
                    var ab = new ProductionWindow(location, Work.Players.GetCurrentSide());
                    ab.CenterInScreen();
                    ab.ShowDialog();
                    // Once the modal dialog closes, the hex's canvas contents are replaced so its
                    // drawing is rebuilt.
                    lGameHex.ReplaceCanvasContents(gc);
                }
                return;
            }
            // Select unit
            Work.mMovingUnit = unit;
            // The path search gets one point more than the unit has, while highlighting uses the
            // exact amount. With 3 points, a hex costing 4 gets a path but is not highlighted.
            // IsMoveValid then rejects it on cost, which sends it into the adjacent-enemy branch
            // of RSpriteClick.
            Work.Board.SetMovePaths(lGameHex.ToPoint(), SideToFaction(unit.Owner), unit.MovePoints + 1);
            // true highlights all, false highlights only where units can go.
            Work.Board.SetHighlights(gc, false, unit.MovePoints);
            mSelectedMessage.Content = unit.Name + " selected.";
        }

        private void gc_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Arg1ExceptionLogging(RightButtonUpAction, e.GetPosition(this), "Gc_MouseRightButtonUp", "Right Mouse Click");
        }
        private void RightButtonUpAction(object arg1)
        {
            // Right clicks do nothing unless the board is idle, which is when it waits for a right-click target.
            if (IgnoreEvents || mState != WaitState.SHOW_CURRENT_BOARD)
                return;
            IgnoreEvents = true;
            Point adjMouse = GetAdjustedMousePosition();
            var sprite = GetRectangleAtMousePosition(gc, adjMouse);
            if (sprite != null)
                RSpriteClick(sprite, adjMouse);
            IgnoreEvents = false;
        }
        // Right-Click - move to.
        private void RSpriteClick(System.Windows.Shapes.Rectangle sprite, Point adjMouse)
        {
            // On rejection, mDestinationHex is still set if a hex was found, and the
            // adjacent-enemy check relies on it; rejections before that point leave it null.
            if (!IsMoveValid(sprite, adjMouse, out string rejected, out int moveCost))
            {
                Work.Board.ClearPathHighlights(gc);
                if (Work.Board.IsAdjacentEnemy(Work.mMovingUnit, Work.mDestinationHex))
                {
                    if (!IsAttackValid(Work.mMovingUnit, out rejected))
                    {
                        // A refused attack also drops the selection, so the unit must be selected
                        // again.
                        Work.mMovingUnit = null;
                        ResultBox.ShowWarning(rejected);
                        return;
                    }
                    AttackEnemy(Work.mMovingUnit, Work.mDestinationHex);
                    return;
                }
                Work.mMovingUnit = null;
                ResultBox.ShowWarning(rejected);
                return;
            }
            // Only the cost is deducted here; the unit itself is not moved, and control passes to
            // the MOVE_SETUP state.
            Work.mMovingUnit.MovePoints -= moveCost;
            Work.Board.ClearPathHighlights(gc);

            // A VictoryCondition built from Work.Victory is stored in SaveVictory before the state
            // change, as AttackEnemy also does.
            SaveVictory = new VictoryCondition(Work.Victory);
            WaitStateWithArg nextStates = new WaitStateWithArg(WaitState.MOVE_SETUP);
            mHandleWaitState(new WaitStateWithArgList(nextStates));
        }

        private bool IsAttackValid(UnitItem aMovingUnit, out string errmsg)
        {
            errmsg = null;
            // An attack needs at least one move point, so a unit with 0 points is refused.
            if (aMovingUnit != null && aMovingUnit.MovePoints < 1)
            {
                errmsg = "Not enough movement to attack";
                return false;
            }
            return true;
        }

        public void AttackEnemy(UnitItem aMovingUnit, GameHex aDestinationHex)
        {
            // Two handler calls bracket the modal combat dialog, HDETONATEWEAPONLIST before and
            // DESTROYTARGETS after, both with the same hex list.
            const WaitState lStartAttackAnimation = WaitState.HDETONATEWEAPONLIST;
            const WaitState lEndAttackAnimation = WaitState.DESTROYTARGETS;
            SaveVictory = new VictoryCondition(Work.Victory);
            var lSquaresInvolved = GetSquaresInvolved(aMovingUnit, aDestinationHex);
            // Announce animation coming.
            WaitStateWithArg nextStates = new WaitStateWithArg(
                aCurrentState: lStartAttackAnimation,
                aArg1: this,
                aArg2: Work.mMovingUnit,
                aGameSquareListArg: lSquaresInvolved);
            mHandleWaitState(new WaitStateWithArgList(nextStates));

            // Only the first unit in the destination hex's Units list takes part in combat.
            var ab = new CombatWindow(aMovingUnit, aDestinationHex.Units[0]);
            ab.CenterInScreen();
            ab.ShowDialog();

            // Announce animation completing.
            nextStates = new WaitStateWithArg(
                aCurrentState: lEndAttackAnimation,
                aArg1: this,
                aArg2: Work.mMovingUnit,
                aGameSquareListArg: lSquaresInvolved);
            mHandleWaitState(new WaitStateWithArgList(nextStates));

            // The selection is cleared after combat, so another attack needs a new selection.
            Work.mMovingUnit = null;
        }

        private List<GameHex> GetSquaresInvolved(UnitItem aMovingUnit, GameHex aDestinationHex)
        {
            // The attacker's hex comes first when found, then the target. DoDetonateWeapons
            // attaches the ending callback to index 0.
            var squares = new List<GameHex>();

            // Add already-occupied Square, if any
            var sec = Work.Board.GetHexWithUnit(aMovingUnit);
            if (sec != null)
                squares.Add(sec);

            // Add target Square, if any
            if (aDestinationHex != null)
                squares.Add(aDestinationHex);

            return squares;
        }

        private bool IsMoveValid(System.Windows.Shapes.Rectangle sprite, Point adjMouse, out string errmsg, out int moveCost)
        {
            // 999 comes back as the cost on every rejection; RSpriteClick reads the cost only on
            // success.
            moveCost = 999;
            // A rejection before the destination is chosen leaves none, so no earlier one is reused.
            Work.mDestinationHex = null;
            if (Work.mMovingUnit == null)
            {
                errmsg = "No unit selected.";
                return false;
            }
            // SpriteClick selects units of either side, so ownership is enforced only here.
            if (Work.Players.GetCurrentSide() != Work.mMovingUnit.Owner)
            {
                errmsg = "You can only move your own units.";
                return false;
            }
            var hex = Work.Board.GetHexByImageRectName(sprite.Name);
            if (hex == null)
            {
                errmsg = "You must select a hex.";
                return false;
            }
            // The hex from the rectangle name is refined with the exact mouse point. The result
            // becomes the destination for the later checks and for RSpriteClick.
            Work.mDestinationHex = Work.Board.AdjustHexForDiagonal(sprite, hex, adjMouse);
            if(Work.mDestinationHex== null)
            {
                errmsg = "Destination hex not found.";
                return false;
            }
            if (Work.DestinationPathIsEmpty())
            {
                errmsg = "No valid destination.";
                return false;
            }
            // With 3 move points, a path costing 3 passes and one costing 4 fails.
            moveCost = Work.mDestinationHex.MovePath.MoveCost;
            if (moveCost > Work.mMovingUnit.MovePoints)
            {
                errmsg = "Not enough movement points.";
                return false;
            }
            errmsg = null;
            return true;
        }

        public void AdjustPositionFromMap()
        {
            Work.Board.AdjustPositionFromMap(gc, Work.Offset.BackScaleFactor, Work.Offset.BackOffsetX, Work.Offset.BackOffsetY);
        }

        private string GetHelpMessageForSprite(System.Windows.Shapes.Rectangle sprite, Point adjMouse)
        {
            // Units are checked first, then locations, then bare hexes. A sprite matching none
            // gives null, while GetHelpMessage gives an empty string when no sprite is under the
            // mouse.
            var unit = Work.Board.GetUnitByImageRectName(sprite.Name, out GameHex sec);
            if (unit != null)
                return "Unit: " + unit.GetHelpInfo();

            var location = Work.Board.GetLocationByImageRectName(sprite.Name, out sec);
            if (location != null)
                return "Loc: " + location.GetHelpInfo();

            sec = Work.Board.GetHexByImageRectName(sprite.Name);
            if (sec != null)
                return Work.Board.AdjustHexForDiagonal(sprite, sec, adjMouse).GetHelpInfo();
            return null;
        }

        public void ReloadCanvas()
        {
            // Images are rebuilt before being placed on the canvas around GridCenter.
            Work.Board.SetImages();
            Work.Board.AddToCanvas(gc, Work.Offset.GridCenter);
        }

        internal void AdjustSize(int vWidth, int vHeight)
        {
            gc.Width = vWidth;
            gc.Height = vHeight;
        }

        public void MousePositionCheck()
        {
            if (!EnableScroll)
                return; // Don't scroll if not enabled.
            if (AdjustmentByMouseQuadrant(out int xAdj, out int yAdj))
            {
                // Each step shifts the map by 10. The lower limit for its top-left is the control
                // size minus the scaled map size minus 20, and the upper limit is 0. A 2000-wide
                // map at scale 1 in an 800-wide control gives a left limit of -1220.
                AdjustPosition(10 * xAdj, 10 * yAdj,
                        -Utility.mBackground.Width * Work.Offset.BackScaleFactor + gc.Width - 20.0, 0,
                        -Utility.mBackground.Height * Work.Offset.BackScaleFactor + gc.Height - 20.0 , 0);
            }
        }
        private bool AdjustmentByMouseQuadrant(out int xAdj, out int yAdj)
        {
            Point mousePos = Mouse.GetPosition(this);
            xAdj = 0;
            yAdj = 0;
            // Outside the control nothing scrolls. A 30-unit band along each edge sets the
            // direction, checked corners first, so (10,10) gives (1,1). Left or top bands give +1
            // and right or bottom bands give -1.
            if (mousePos.X < 0 || mousePos.X >= gc.Width || mousePos.Y < 0 || mousePos.Y >= gc.Height)
                return false;
            if (mousePos.X >= 0 && mousePos.X < 30 && mousePos.Y >= 0 && mousePos.Y < 30)
            {
                xAdj = 1;
                yAdj = 1;
                return true;
            }
            if (mousePos.X >= gc.Width - 30 && mousePos.X < gc.Width && mousePos.Y >= 0 && mousePos.Y < 30)
            {
                xAdj = -1;
                yAdj = 1;
                return true;
            }
            if (mousePos.X >= 0 && mousePos.X < 30 && mousePos.Y >= gc.Height - 30 && mousePos.Y < gc.Height)
            {
                xAdj = 1;
                yAdj = -1;
                return true;
            }
            if (mousePos.X >= gc.Width - 30 && mousePos.X < gc.Width && mousePos.Y >= gc.Height - 30 && mousePos.Y < gc.Height)
            {
                xAdj = -1;
                yAdj = -1;
                return true;
            }
            if (mousePos.X >= 0 && mousePos.X < 30)
            {
                xAdj = 1;
                yAdj = 0;
                return true;
            }
            if (mousePos.X >= gc.Width - 30 && mousePos.X < gc.Width)
            {
                xAdj = -1;
                yAdj = 0;
                return true;
            }
            if (mousePos.Y >= 0 && mousePos.Y < 30)
            {
                xAdj = 0;
                yAdj = 1;
                return true;
            }
            if (mousePos.Y >= gc.Height - 30 && mousePos.Y < gc.Height)
            {
                xAdj = 0;
                yAdj = -1;
                return true;
            }
            xAdj = 0;
            yAdj = 0;
            return false;
        }

        /// <summary>
        /// The limits are for the map's top-left corner on the control. A step that would take
        /// it further out of them is not taken.
        /// </summary>
        private void AdjustPosition(int aXInc, int aYInc, double aXMin, double aXMax, double aYMin, double aYMax)
        {
            // The map's top-left after the step is GridCenter plus the scaled offset less half the
            // image. With centre 400, scale 1, offset 0, step 10 and width 2000 it is
            // 400+(10-1000) = -590.
            double scale = Work.Offset.BackScaleFactor;
            double left = Work.Offset.GridCenter.X + scale * (Work.Offset.BackOffsetX + aXInc - Utility.mBackground.Width / 2);
            double top = Work.Offset.GridCenter.Y + scale * (Work.Offset.BackOffsetY + aYInc - Utility.mBackground.Height / 2);
            // A step is cancelled only when it would push further past a limit, so a map already
            // beyond one can still move back.
            if ((aXInc < 0 && left < aXMin) || (aXInc > 0 && left > aXMax))
                aXInc = 0;
            if ((aYInc < 0 && top < aYMin) || (aYInc > 0 && top > aYMax))
                aYInc = 0;
            Work.Offset.AdjustOffset(aXInc, aYInc);
            AdjustPositionFromMap();
        }

        internal void AddCanvas()
        {
            Work.Board.AddToCanvas(gc, Work.Offset.GridCenter);
        }

        public void SetBackground(string aImagePath)
        {
            // Replaces mBackground and resets Work.Offset to its defaults, so the map position
            // starts over.
            mBackground = RectCanvas.CreateImageRectangle(new BitmapImage(new Uri(@"pack://application:,,,/" + aImagePath)), "background", "background");
            mBackground.Stretch = Stretch.Fill;
            Work.Offset = new Offsets();
            Work.Offset.SetDefaultValues();
            BackgroundHolder.Init(mBackground);
            Work.Offset.SetRenderTransform(false);
        }

        public string GetHelpMessage()
        {
            var adjMouse = GetAdjustedMousePosition();
            var sprite = GetRectangleAtMousePosition(gc, adjMouse);
            if (sprite != null)
                return GetHelpMessageForSprite(sprite, adjMouse);
            return "";
        }

        public Point GetAdjustedMousePosition()
        {
            Point mousePos = Mouse.GetPosition(this);
            // The control point is mapped back through the offset transform into map coordinates,
            // which all hit tests here use.
            Work.Offset.AdjustXyForTransform(mousePos.X, mousePos.Y, out double backX, out double backY, false);
            return new Point(backX, backY);
        }

        public void DoDetonateWeapons(List<GameHex> aSquares, WaitStateWithArgList aNextStates)
        {
            // Use these sq as target squares to render above.

            foreach (var sq in aSquares)
            {
                // Each hex gets crosshairs and an explosion. Its effect image is then transformed
                // with the current offset so it lines up with the scrolled map.
                sq.Enhancement2 = GameHex.EnhancementType2.CROSSHAIRS_HIT;
                sq.SetTerrainImage(gc);
                sq.AddExplosionToCanvas(gc);
                sq.GetEnhancement2Sasi().SetRenderTransform(gc, Work.Offset.BackScaleFactor, Work.Offset.BackOffsetX,
                    Work.Offset.BackOffsetY, true);
            }

            aNextStates.GetFirstItem();
            gc.Logit(NLog.LogLevel.Info, "", "DoDetonateWeapons:");

            for (int i = 0; i < aSquares.Count; i++)
            {
                var sasi = aSquares[i].GetEnhancement2Sasi();
                // Only the first hex's animation carries the ending, so mHandleWaitState receives
                // aNextStates once rather than once per hex.
                if (i == 0)
                    // On lowest item set the mHandleTurns stateus
                    sasi.SetEnding(mHandleWaitState, aNextStates);
                var image = gc.FindImage(sasi.TaggedName, true);
                sasi.BeginKeyFrameAnimation(image);
            }

            // With no hexes no animation would call back, so the handler is called directly to
            // keep the state sequence going.
            if (aSquares.Count < 1)
            {
                mHandleWaitState(aNextStates);
                return;
            }
        }

        public void EndDetonations(Object aArg)
        {
            // Anything other than a List<GameHex> is ignored. Resetting Enhancement2 and redrawing
            // the terrain removes the crosshairs set by DoDetonateWeapons.
            var squares = aArg as List<GameHex>;
            if (squares == null)
                return;
            foreach (var sq in squares)
            {
                sq.Enhancement2 = GameHex.EnhancementType2.NONE;
                sq.SetTerrainImage(gc);
            }
            logger.Info("EndDetonations: SetTerrainImage completed");
        }

        // Animation routines.
        //****************************************************************
        internal void DoShipMovement(GameHex fromSec, GameHex sec, WaitStateWithArgList aNextStates)
        {
            // Capture old characteristics.
            // Add back at destination.
            var imageName = Work.mMovingUnit.GetImageTaggedName();
            var rect = gc.FindRectangle(imageName, true);
            var sasi = Work.mMovingUnit.GetImageRect();

            // The unit starts from its point on the old hex and ends at slot 0 of the new one.
            // Both coordinates animate over 800 ms and hold their final values, and the ending
            // passes aNextStates to mHandleWaitState.
            var oldPoint = fromSec.GetMapPoint(Work.mMovingUnit);
            var newPoint = sec.GetMapPoint(0);

            double left = oldPoint.X;
            double top = oldPoint.Y;
            sasi.AddDoubleAnimation(left, newPoint.X, new TimeSpan(0, 0, 0, 0, 800), false, 1,
                Canvas.LeftProperty, FillBehavior.HoldEnd);
            sasi.AddDoubleAnimation(top, newPoint.Y, new TimeSpan(0, 0, 0, 0, 800), false, 1,
                Canvas.TopProperty, FillBehavior.HoldEnd);
            sasi.SetEnding(mHandleWaitState, aNextStates);
            sasi.BeginKeyFrameAnimation(gc);
            sasi.BeginDoubleAnimation(rect);
        }
    }
}
