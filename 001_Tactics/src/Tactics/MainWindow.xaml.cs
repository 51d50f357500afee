/*
 * Runs the main game window: menu and button handlers start, load, save and end games, and a chain
 * of wait states drives each multi-step action, such as a unit move or a weapon detonation.
 * HandleWaitState takes the first state of a WaitStateWithArgList. WaitPopper moves that state to
 * the completed items and calls its handler; a false result goes on with the rest of the list,
 * while a true result leaves the list to whatever the handler passed it to. Game data lives in
 * Utility.Work, which StartLoadCommon replaces on each start or load, and Utility.mState records
 * the state being handled. A 20 ms DispatcherTimer, started once a game is set up, refreshes mouse
 * checks, labels and the Move, Fire and Repair buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media;
using System.Diagnostics;
using TacticsLib;
using static TacticsLib.Utility;
using CommonLib;
using WpfGameLib;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Relative to the working directory. LoadGameAction reads the same file back by passing
        /// "save.xml" to StartLoadCommon, which adds the Scenarios folder.
        /// </summary>
        private const string SaveFileName = @"Scenarios\save.xml";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private Action emptyDelegate = delegate() { return; };

        #region Action Delegates

        private DispatcherTimer gameTimer = new DispatcherTimer();
        /// <summary>
        /// Starts at DateTime.MinValue so the first timer tick always passes the elapsed-time check
        /// in GameEngine.
        /// </summary>
        private DateTime mLastMoveAdjust = DateTime.MinValue;

        #endregion
        /// <summary>
        /// Width and height of the map area in whole pixels, as summed by GetViewScreen and passed
        /// to map1.AdjustSize.
        /// </summary>
        private int vWidth;
        private int vHeight;
        private const bool UseXyDebug = false;
        /// <summary>
        /// Collects event and end-of-turn messages. It must be non-null before CheckEvents or
        /// EndTurnState uses it, so EndTurnAction and StartNewGame each assign a new list before
        /// the states that read it run.
        /// </summary>
        public List<CommonLib.ResultLine> mEndOfTurnMessages;
        public MainWindow()
        {
            // The timer is wired to GameEngine here but is not started. StartNewGame,
            // LoadGameAction and ZoomAction start it, so there are no ticks before a game is set
            // up.
            this.InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            WindowState = WindowState.Normal;
            SetMenuEnable(Utility.Work.mTurn > 0);    // if we loaded from file, then look at it
            gameTimer.Tick += new EventHandler(GameEngine);
            gameTimer.Interval = TimeSpan.FromMilliseconds(20);
            SoundManager.StartSound(SOUND_TITLE);
            // NaN lets the intro and win messages size to their content instead of a fixed size.
            IntroMessage.Width = double.NaN;
            IntroMessage.Height = double.NaN;
            WinGameMessage.Width = double.NaN;
            WinGameMessage.Height = double.NaN;
            // PREGAME shows the intro. The list is then empty, so HandleWaitState falls back to
            // SHOW_CURRENT_BOARD, which is the state New Game needs in order to start a game.
            HandleWaitState(new WaitStateWithArgList(
                new WaitStateWithArg(WaitState.PREGAME)));
        }

        /// <summary>
        /// Only the victory menu item is toggled. It stays disabled until a game has a turn or
        /// StartLoadCommon succeeds.
        /// </summary>
        private void SetMenuEnable(bool aEnable)
        {
            vic.IsEnabled = aEnable;
        }


        #region Event Handlers

        private void vic_Click(object sender, RoutedEventArgs e)
        {
            // The false second argument sets this window apart from the one EndTurnState opens at
            // the final turn, which passes true.
            VictoryWindow vw = new VictoryWindow(Utility.Work.mTurn, false);
            vw.CenterInScreen();
            vw.ShowDialog();
        }

        private void newGame_Click(object sender, RoutedEventArgs e)
        {
            // The action runs through the exception-logging wrapper. The argument 1 is passed
            // through to MenuGameAction, which ignores it.
            WglUtility.Arg1ExceptionLogging(MenuGameAction, 1, "newGame_Click", "menu game start");
        }

        /// <summary>
        /// When SetupMainPanel returns true it has already started the end-game chain instead, so
        /// nothing more is done here. Otherwise the main screen is reset and then STARTGAME runs
        /// StartNewGame.
        /// </summary>
        private void MenuGameAction(object arg1)
        {
            if (SetupMainPanel(true))
            {
                return;
            }
            HandleWaitState(new WaitStateWithArgList(
                new WaitStateWithArg(WaitState.RESET_MAIN_SCREEN),
                new WaitStateWithArg(WaitState.STARTGAME)));
        }

        /// <summary>
        /// Reads the stored settings, replaces only the game number and writes them back. The next
        /// New Game uses the new number, because StartNewGame chooses its scenario from
        /// VariationList.GetGameNumber.
        /// </summary>
        private void ResetToGameNumber(int aGameNumber, string aMsg)
        {
            var vl = new VariationList();
            vl.ReadGameSettings();
            vl.GameNumberValue = aGameNumber;
            vl.WriteGameSettings();
            ResultBox.Show("Success", aMsg);
        }

        private void loadGame_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.Arg1ExceptionLogging(LoadGameAction, 1, "loadGame_Click", "menu game load");
        }

        /// <summary>
        /// SetupMainPanel returns true only for a new game, so the first check never stops a load.
        /// The timer starts only if StartLoadCommon succeeded.
        /// </summary>
        private void LoadGameAction(object arg1)
        {
            if (SetupMainPanel(false))
            {
                return;
            }
            if (!StartLoadCommon("save.xml"))
            {
                return;
            }
            gameTimer.Start();
            return;
        }

        private void saveGame_Click(object sender, RoutedEventArgs e)
        {
            // Writes the whole of Utility.Work. A false result shows an error and skips the
            // success message.
            bool r = Utility.Work.WriteFile(SaveFileName);
            if (!r)
            {
                ResultBox.ShowError("saveGame_Click: Read save.xml failed");
                return;
            }
            ResultBox.Show("Success", "Game saved successfully");
        }

        private void reset1_Click(object sender, RoutedEventArgs e)
        {
            ResetToGameNumber(1, "Reset to first Tutorial");
        }

        private void reset2_Click(object sender, RoutedEventArgs e)
        {
            ResetToGameNumber(2, "Reset to second Tutorial");
        }

        private void Normal1_Click(object sender, RoutedEventArgs e)
        {
            // Game number 5 falls to the default case in StartNewGame, which loads scn.xml.
            ResetToGameNumber(5, "Reset to Standard Game 5");
        }

        /// <summary>
        /// Runs the production step for the current side, then a computer round for each side in
        /// sideList, then shows what was reported. endTurnBtn_Click calls this before the END_TURN
        /// state, so the production and computer moves happen before the turn counter goes up.
        /// </summary>
        private void EndTurnAction()
        {
            // A fresh list for this turn. EndTurnState later adds to it through CheckEvents and
            // shows it.
            this.mEndOfTurnMessages = new List<ResultLine>();

            SoundManager.StartSound(SOUND_SNEAK);

            List<ResultLine> messages = new List<ResultLine>();
            // GetCurrentSide picks the side whose production slots are processed here.
            PlayerItem p = Utility.Work.Players.GetSide(Utility.Work.Players.GetCurrentSide());
            Utility.Work.Board.DoProduction(p.SideValue, p.SlotsValue);

            // The list holds only BLACK, so BLACK is the one side that gets a computer round.
            List<Side> sideList = new List<Side>();
            sideList.Add(Side.BLACK);

            foreach (Side cSide in sideList)
            {
                logger.Info("endTurnBtn_Click:2: side=" + cSide);
                // The computer side's units get their move points back before its round, as the
                // player's side does in EndTurnState.
                Utility.Work.Board.RestoreSideMovePoints(cSide, map1.gc);
                // The computer turn gets the board, this window's state handler and AttackEnemy as
                // callbacks, so its moves and attacks use the same wait-state chain as the
                // player's.
                ComputerPlayerTurn ci = new ComputerPlayerTurn(map1, HandleWaitState, AttackEnemy);
                ci.DoRound(cSide);
                messages.Add(new ResultLine("Side " + cSide + " took it's turn"));
            }
            // One line is added per side in the loop, so with BLACK in the list this block runs.
            // Blank lines are removed before display.
            if (messages.Count > 0)
            {
                messages.RemoveAll(x => x.Text.Length < 1);
                ShowTurnEvents("Messages", messages);
            }
        }

        /// <summary>
        /// The order matters: EndTurnAction sets mEndOfTurnMessages, which EndTurnState reads when
        /// END_TURN is handled.
        /// </summary>
        private void endTurnBtn_Click(object sender, RoutedEventArgs e)
        {
            EndTurnAction();
            HandleWaitState(new WaitStateWithArgList(
                new WaitStateWithArg(WaitState.END_TURN)));
            logger.Info("endTurnBtn_Click:6:");
            return;
        }

        private void mnuInstructions_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(InstructionsAction, "mnuInstructions_Click", "Instructions Menu");
        }

        private void InstructionsAction()
        {
            // Process.Start opens the relative HTML path with the program the system has
            // registered for it.
            System.Diagnostics.Process.Start(@"Web\instructions.htm");
        }

        private void about_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(AboutAction, "about_Click", "About Menu");
        }

        private void AboutAction()
        {
            AboutWindow aw = new AboutWindow();
            aw.ShowDialog();
        }

        /// <summary>
        /// The grid has its actual sizes once the window has loaded, so measuring here gives real
        /// column and row sizes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetViewScreen();
        }

        /// <summary>
        /// Measures again and resizes the map each time the window size changes.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GetViewScreen();
            this.map1.AdjustSize(vWidth, vHeight);
        }

        /// <summary>
        /// Runs on each 20 ms timer tick. The 10 ms check lets at most one refresh through per 10
        /// ms, so at the normal interval every tick refreshes: with the last refresh at 0 ms, a
        /// tick at 20 ms sees 20 &gt; 10 and runs.
        /// </summary>
        private void GameEngine(object sender, EventArgs e)
        {
            if ((DateTime.Now - mLastMoveAdjust).TotalMilliseconds > 10)
            {
                mLastMoveAdjust = DateTime.Now;
                this.map1.MousePositionCheck();
                SetCurLbl();
                UpdateHelpSelectedLabels();
                UpdateUnitButtons();
            }
        }

        /// <summary>
        /// Returns true when the caller must stop. A New Game request outside SHOW_CURRENT_BOARD,
        /// such as during a move or detonation chain, runs the end-game and intro screens instead
        /// of starting a game. Loading a game always proceeds.
        /// </summary>
        private bool SetupMainPanel(bool aIsNewGame)
        {
            if (aIsNewGame)
            {
                if (Utility.mState != WaitState.SHOW_CURRENT_BOARD)
                {
                    HandleWaitState(new WaitStateWithArgList(
                        new WaitStateWithArg(WaitState.ENDGAMELIST)));
                    return true;
                }
            }
            // Puts the main grid back in place of whatever the panel showed, such as the intro,
            // then maximizes and measures so the map fits the larger window.
            MainPanel.Children.Clear();
            MainPanel.Children.Add(MainGrid);
            WindowState = WindowState.Maximized;
            GetViewScreen();
            map1.AdjustSize(vWidth, vHeight);
            return false;
        }

        #endregion

        #region Wait State Handling

        /// <summary>
        /// Passed to ComputerPlayerTurn as its attack callback, so computer attacks run through the
        /// board control.
        /// </summary>
        public void AttackEnemy(UnitItem aMovingUnit, GameHex aDestinationHex)
        {
            map1.AttackEnemy(aMovingUnit, aDestinationHex);
        }

        /// <summary>
        /// Dispatches the first state in the list. An empty list falls back to SHOW_CURRENT_BOARD, so
        /// every chain of states ends with the board shown and Utility.mState set to
        /// SHOW_CURRENT_BOARD. SetupMainPanel depends on that.
        /// </summary>
        public void HandleWaitState(object aArg)
        {
            // The argument is typed object so the method can also be handed to callers as a plain
            // callback. Anything other than a WaitStateWithArgList is reported and ignored.
            WaitStateWithArgList wsa1 = aArg as WaitStateWithArgList;
            if (wsa1 == null)
            {
                ResultBox.ShowError("HandleWaitState: invalid arg");
                return;
            }
            WaitStateWithArg wsa;
            // When the list is empty, SHOW_CURRENT_BOARD is used without being taken from the
            // list, so WaitPopper is not involved and the chain stops.
            if (wsa1.GetCount() < 1)
            {
                wsa = new WaitStateWithArg(WaitState.SHOW_CURRENT_BOARD);
            }
            else
            {
                wsa = wsa1.GetFirstItem();
            }
            logger.Info("HandleWaitState:1: mState(prev)=" + mState + ", wsa.Current=" + wsa.CurrentState);
            // Set before the handler runs, so a handler that starts a new chain sees its own state
            // as current until the next state is dispatched.
            mState = wsa.CurrentState;
            switch (wsa.CurrentState)
            {
                case WaitState.PREGAME:
                    WaitPopper(PreGame, wsa1);
                    break;
                case WaitState.STARTGAME:
                    WaitPopper(StartGame, wsa1);
                    break;
                // This state and HDETONATEWEAPONLIST do not go through WaitPopper. Each one builds a
                // new list and handles that, so the list passed in is not continued here.
                case WaitState.ENDGAMELIST:    // a shortcut since this one does not have user's intervention
                    EndGameList();
                    break;
                case WaitState.END_TURN:
                    WaitPopper(EndTurnState, wsa1);
                    break;
                case WaitState.ENDGAME:
                    WaitPopper(EndGame, wsa1);
                    break;
                case WaitState.RESET_MAIN_SCREEN: // no actions required for this state
                    WaitPopper(ResetMainScreen, wsa1);
                    break;
                case WaitState.HDETONATEWEAPONLIST:    // a shortcut since this one does not have user's intervention
                    HDetonateWeaponList(map1, wsa.GameSquareListArg);
                    break;
                case WaitState.DETONATEWEAPONS:
                    WaitPopper(DetonateWeapons, wsa1);
                    break;
                case WaitState.DESTROYTARGETS:
                    WaitPopper(DestroyTargets, wsa1);
                    break;
                case WaitState.MOVE_SETUP:
                    WaitPopper(MoveSetup, wsa1);
                    break;
                case WaitState.MOVE_HEX:
                    WaitPopper(MoveHex, wsa1);
                    break;
                case WaitState.HMOVE_SHIP:
                    WaitPopper(HMoveShip, wsa1);
                    break;
                case WaitState.HTELEPORT_SHIP:
                    WaitPopper(HTeleportShip, wsa1);
                    break;
                // Neither state pops the list. Any items left behind a NOTHING state are not
                // handled here.
                case WaitState.NOTHING:
                case WaitState.SHOW_CURRENT_BOARD:    // no actions required for either of these states
                    break;
                default:
                    ResultBox.ShowError("Unidentified Wait state " + wsa.CurrentState);
                    break;
            }
        }

        /// <summary>
        /// Moves the first item to the completed items and runs its handler with that item and the
        /// remaining list. A handler returns true when it has handed the list on, for example to
        /// the board control or a new HandleWaitState call. It returns false to have this method
        /// dispatch the next state. Each false result re-enters HandleWaitState, so a chain of n
        /// states nests n calls deep.
        /// </summary>
        private void WaitPopper(Func<WaitStateWithArg, WaitStateWithArgList, bool> aFunc, WaitStateWithArgList arg)
        {
            WaitStateWithArg wsa = arg.MoveFirstItemToCompleted();
            // A null item means there was nothing to move. The error uses aFunc.GetType().Name,
            // which is the delegate type's name, not the handler's.
            if (wsa == null)
            {
                ResultBox.ShowError(aFunc.GetType().Name + ": No current item");
                return;
            }
            if (aFunc(wsa, arg))
            {
                return;
            }
            HandleWaitState(arg);
        }

        /// <summary>
        /// Wraps the hex list in a single DETONATEWEAPONS state and starts a new chain with it.
        /// Whatever list held the HDETONATEWEAPONLIST state is not continued.
        /// </summary>
        private void HDetonateWeaponList(BoardUc boardUcArg, List<GameHex> gameSquareListArg)
        {
            WaitStateWithArgList arg = new WaitStateWithArgList(
                  new WaitStateWithArg(WaitState.DETONATEWEAPONS, true, null, gameSquareListArg));
            HandleWaitState(arg);
        }

        /// <summary>
        /// Returns true because the remaining list goes to DoDetonateWeapons along with the hexes,
        /// so WaitPopper must not dispatch it as well.
        /// </summary>
        bool DetonateWeapons(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            map1.DoDetonateWeapons(wa.GameSquareListArg, aNextStates);
            return true;
        }

        bool DestroyTargets(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // Don't do anything with aNextStates, continue with remaining states, if any
            var boardUc = map1;
            List<GameHex> squares = wa.GameSquareListArg;
            logger.Info("DestroyTargets: squares.Count=" + squares.Count);
            boardUc.EndDetonations(squares);
            // The last hex in the list is the one whose units are checked for destruction.
            var targetHex = squares[squares.Count - 1];
            // Walks backward so RemoveAt does not shift the units still to be visited. With three
            // units the indices are 2, 1, 0, and removing index 2 leaves 0 and 1 in place.
            for (var ix = targetHex.Units.Count - 1; ix >= 0; ix--)
            {
                var unit = targetHex.Units[ix];
                if (unit.Strength <= 0)
                {
                    // A unit with strength zero or less is removed from the canvas and the hex,
                    // and then passed to the victory tracker.
                    unit.RemoveFromCanvas(boardUc.gc);
                    targetHex.Units.RemoveAt(ix);
                    var messages = new List<ResultLine>();
                    Utility.Work.Victory.VictoryUpdateUnit(unit, messages);
                }
            }
            // Both the target hex and the first hex in the list are redrawn after the removals.
            targetHex.ReplaceCanvasContents(boardUc.gc);
            squares[0].ReplaceCanvasContents(boardUc.gc);
            Utility.Work.Victory.ReportChanges(Utility.SaveVictory);
            return false;
        }

        /// <summary>
        /// StartNewGame does not touch the list, so false lets the chain go on. It is normally
        /// empty by then, which ends at SHOW_CURRENT_BOARD.
        /// </summary>
        bool StartGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            StartNewGame();
            return false;
        }

        /// <summary>
        /// Does no work of its own. Its place in the list only gives the chain a step before
        /// STARTGAME.
        /// </summary>
        bool ResetMainScreen(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            return false;
        }

        bool EndGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // Removes the board and any other panel content. PREGAME, which follows in
            // EndGameList, adds the intro back.
            MainPanel.Children.Clear();
            Background = Brushes.WhiteSmoke;
            return false;
        }

        bool PreGame(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // The panel holds only the intro message until SetupMainPanel replaces it with the
            // main grid.
            MainPanel.Children.Clear();
            MainPanel.Children.Add(IntroMessage);
            return false;
        }

        /// <summary>
        /// Restores move points for the current side and moves the turn counter on. The game ends
        /// when the new turn number passes mLastTurn or every victory condition is met. For
        /// example, with mLastTurn 6, ending turn 6 gives 7, which is greater than 6, so the final
        /// branch runs. Ending turn 5 gives 6, which is not final but triggers the last-turn
        /// warning.
        /// </summary>
        bool EndTurnState(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            Side currentSide = Utility.Work.Players.GetCurrentSide();
            Utility.Work.Board.RestoreSideMovePoints(currentSide, map1.gc);
            Utility.Work.mTurn++;
            if (Utility.Work.mTurn > Utility.Work.mLastTurn
                || Utility.Work.Victory.AllConditionsFulFilled())
            {   // final turn
                Utility.Work.Victory.TimeOutAll();
                // Advancing the stored game number is what moves the player to the next scenario
                // on the next New Game.
                Utility.Work.Variations.GameNumberValue++;
                bool r = Utility.Work.Variations.WriteGameSettings();
                if (!r)
                {
                    ResultBox.ShowError("Unable to update settings.txt . You will not be able to advance to next level.");
                }
                VictoryWindow vw = new VictoryWindow(Utility.Work.mTurn, true);
                vw.CenterInScreen();
                vw.ShowDialog();
                // EndGameList starts its own chain, so true is returned to keep WaitPopper from
                // also continuing the current list.
                EndGameList();
                return true;
            }
            else
            {   // not final turn
                logger.Info("endTurnState:2: ");
                // Events add their messages to mEndOfTurnMessages, which EndTurnAction prepared,
                // before the blank lines are removed and the messages are shown.
                CheckEvents();
                mEndOfTurnMessages.RemoveAll(x => x.Text.Length < 1);
                ShowTurnEvents("End of Turn", mEndOfTurnMessages);
                if (Utility.Work.mTurn == Utility.Work.mLastTurn)
                {
                    ResultBox.Show("Warning", new List<string>()
                    {   "This is the last turn.", "", "Make it count."}, null, false, ResultBox.CenterState.Center);
                }
                // Sets the board state directly before returning, so the mode is already
                // SHOW_CURRENT_BOARD while any remaining states are handled.
                Utility.mState = WaitState.SHOW_CURRENT_BOARD;
                return false;
            }
        }

        /// <summary>
        /// Clears the panel, shows the intro, then settles in SHOW_CURRENT_BOARD, which lets the next
        /// New Game start a game.
        /// </summary>
        private void EndGameList()
        {
            WaitStateWithArgList arg = new WaitStateWithArgList(
                new WaitStateWithArg(WaitState.ENDGAME),
                new WaitStateWithArg(WaitState.PREGAME),
                new WaitStateWithArg(WaitState.SHOW_CURRENT_BOARD));
            HandleWaitState(arg);
        }

        /// <summary>
        /// Checks the selection and builds mHexPath. On any failure the queued states are cleared
        /// and false is returned, so the chain falls through to SHOW_CURRENT_BOARD. A hex that
        /// already has three or more units counts as full.
        /// </summary>
        bool MoveSetup(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            // The moving unit is looked up again by BaseName to find the hex it is in now, rather
            // than relying on a stored source hex.
            UnitItem ui = Work.mMovingUnit;
            GameHex sourceHex;
            Utility.Work.Board.GetUnitByBaseName(ui.BaseName, out sourceHex);
            if (sourceHex == null)
            {
                aNextStates.Clear();
                ResultBox.ShowError("MoveSetup: Moving unit not found");
                return false;
            }
            GameHex destHex = Work.mDestinationHex;
            if (destHex == null)
            {
                aNextStates.Clear();
                Work.mMovingUnit = null;
                ResultBox.ShowError("MoveSetup: Destination hex not found");
                return false;
            }
            if (destHex.Units.Count > 2)
            {
                aNextStates.Clear();
                Utility.Work.mMovingUnit = null;
                ResultBox.ShowError("MoveSetup: Destination hex is full");
                return false;
            }
            string reason;
            // The path is stored in Work.mHexPath, which each MOVE_HEX consumes one hex at a time.
            // The reason text from GetHexPath is not shown to the user.
            Work.mHexPath = Work.Board.GetHexPath(sourceHex, destHex, Utility.SideToFaction(ui.Owner), out reason);
            if (Work.mHexPath == null)
            {
                aNextStates.Clear();
                Work.mMovingUnit = null;
                ResultBox.ShowError("MoveSetup: Unable to move there.");
                return false;
            }
            SoundManager.StartSound(SOUND_TKMOVE1);
            // MOVE_HEX gets map1 as its argument, because MoveHex reads the board from OtherArg1.
            WaitStateWithArg nextState = new WaitStateWithArg(
                WaitState.MOVE_HEX, map1);
            aNextStates.CurrentItems.Add(nextState);
            return false;
        }

        bool MoveHex(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            BoardUc boardUc = wa.OtherArg1 as BoardUc;
            // An empty path means the move is done. The selection is cleared, victory changes are
            // reported, and false lets the chain go on.
            if (Work.mHexPath == null || Work.mHexPath.Count < 1)
            {
                selectedMessage.Content = "";
                Utility.Work.mMovingUnit = null;
                Utility.Work.Victory.ReportChanges(Utility.SaveVictory);
                return false;
            }
            if (boardUc == null)
            {
                aNextStates.Clear();
                ResultBox.ShowError("MoveHex: BoardUcArg not set");
                return false;
            }
            // Takes the next hex off the front of the path, so the list shrinks by one per step. A
            // three-hex path runs MOVE_HEX four times, and the fourth call finds it empty.
            GameHex toHex = Work.mHexPath[0];
            Work.mHexPath.RemoveAt(0);
            GameHex fromHex;
            // The unit's current hex is looked up each step, because the previous HTELEPORT_SHIP
            // step moved it.
            Utility.Work.Board.GetUnitByBaseName(Work.mMovingUnit.BaseName, out fromHex);
            if (fromHex == null)
            {
                aNextStates.Clear();
                ResultBox.ShowError("MoveHex: Cannot find location of '" + Work.mMovingUnit.BaseName + "'");
                return false;
            }
            // Entering a hex gives it to the mover's side. A hex with a location also updates
            // victory tracking for that side.
            toHex.SetToOurSide(Work.mMovingUnit.Owner);
            if (toHex.Loc != null)
            {
                List<ResultLine> messages = new List<ResultLine>();
                Work.Victory.VictoryUpdateLoc(Utility.Work.mMovingUnit.Owner, toHex.Loc, messages);
            }
            MoveFromToHex(fromHex, toHex, aNextStates);
            // MoveFromToHex has already dispatched the new list, so true keeps WaitPopper from
            // dispatching it a second time.
            return true;
        }

        /// <summary>
        /// Replaces whatever was queued with ship movement, placement into the new hex, then
        /// another MOVE_HEX. Repeating this drives the move until the path runs out.
        /// </summary>
        private void MoveFromToHex(GameHex fromHex, GameHex toHex, WaitStateWithArgList aNextStates)
        {
            // Anything left in the list is dropped. Each step of a move carries only these three
            // states.
            aNextStates.Clear();
            aNextStates.CurrentItems.Add(new WaitStateWithArg(WaitState.HMOVE_SHIP, fromHex, toHex));
            aNextStates.CurrentItems.Add(new WaitStateWithArg(WaitState.HTELEPORT_SHIP, fromHex, toHex));
            aNextStates.CurrentItems.Add(new WaitStateWithArg(WaitState.MOVE_HEX, map1));
            HandleWaitState(aNextStates);
        }

        /// <summary>
        /// Returns true because DoShipMovement receives the remaining list, so WaitPopper does not
        /// dispatch it.
        /// </summary>
        bool HMoveShip(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            GameHex fromHex = wa.OtherArg1 as GameHex;
            GameHex toHex = wa.OtherArg2 as GameHex;
            map1.DoShipMovement(fromHex, toHex, aNextStates);
            return true;
        }

        /// <summary>
        /// The unit is taken off the canvas before it leaves fromHex, and the target canvas is
        /// cleared before the unit is added. SetImages runs before AddToCanvas so the redraw
        /// includes the arrival. Returns false to go on to the next MOVE_HEX.
        /// </summary>
        bool HTeleportShip(WaitStateWithArg wa, WaitStateWithArgList aNextStates)
        {
            GameHex fromHex = wa.OtherArg1 as GameHex;
            GameHex toHex = wa.OtherArg2 as GameHex;

            // Uses Work.mMovingUnit, so a unit must still be selected when this state runs.
            Work.mMovingUnit.RemoveFromCanvas(map1.gc);
            fromHex.RemoveUnit(Work.mMovingUnit);
            fromHex.ReplaceCanvasContents(map1.gc);

            toHex.ClearCanvas(map1.gc);
            toHex.AddUnit(Work.mMovingUnit);
            toHex.SetImages();
            toHex.AddToCanvas(map1.gc);
            return false;
        }

        #endregion
        #region Wait State support

        /// <summary>
        /// Chooses the scenario file and opening instructions from the stored game number: 1 gives
        /// tutorial1.xml, 2 gives tutorial2.xml, and any other number, such as 5, gives scn.xml
        /// with the D-Day text.
        /// </summary>
        public void StartNewGame()
        {
            int fileNum = VariationList.GetGameNumber();
            string fileName;
            List<ResultLine> instructionLines;
            switch (fileNum)
            {
                case 1:
                    fileName = "tutorial1.xml";
                    instructionLines = InstructionLinesTutorial1();
                    break;
                case 2:
                    fileName = "tutorial2.xml";
                    instructionLines = InstructionLinesTutorial2();
                    break;
                default:
                    fileName = "scn.xml";
                    instructionLines = new List<ResultLine>()
		{
			new ResultLine("D-Day to Paris", System.Drawing.Brushes.Blue, ResultBox.CenterState.Center),
			new ResultLine(),
			new ResultLine("You are to get the Allied troops ashore and on their way to Paris."),
			new ResultLine("The Germans are not to stop Eisenhower's Crusade in Europe."),
			new ResultLine(),
			new ResultLine("Unfortunately, in version 0.2 this scenario is only partly"),
			new ResultLine("implemented."),
		};
                    break;
            }
            // If loading fails, the method returns before the variations, events and timer are set
            // up, so the timer stays stopped.
            if (!StartLoadCommon(fileName))
            {
                return;
            }
            // Variations are rebuilt from the game number after Work has been replaced, because
            // StartLoadCommon creates a new WorkingValues.
            Utility.Work.Variations = VariationList.CreateVariationsByGameNumber();
            Utility.Work.Board.SetHexNumbers();
            ResultBox.Show("Start New Game", instructionLines, null, false, System.Windows.Forms.MessageBoxButtons.OK,
                new System.Drawing.Font("Arial", 24.0f, System.Drawing.FontStyle.Bold));

            // Events are checked once at the start so that opening events are shown before the
            // first turn. Their messages go into a fresh list.
            mEndOfTurnMessages = new List<ResultLine>();
            CheckEvents();
            map1.gc.Logit(NLog.LogLevel.Info, "", "StartNewGame, after CheckEvents:");
            if (mEndOfTurnMessages.Count > 0)
            {
                mEndOfTurnMessages.RemoveAll(x => x.Text.Length < 1);
                ShowTurnEvents("Events", mEndOfTurnMessages);
            }
            gameTimer.Start();
        }

        /// <summary>
        /// The opening text for game number 1, shown in the Start New Game box.
        /// </summary>
        private List<ResultLine> InstructionLinesTutorial1()
        {
            return new List<ResultLine>()
            {
                new ResultLine("Tutorial 1: Move and Fire", System.Drawing.Brushes.Blue, ResultBox.CenterState.Center),
                new ResultLine(),
                new ResultLine("Your mission is to break up the protests over food rationing."),
                new ResultLine("Apparently those blokes don't realize there's a war on."),
                new ResultLine(),
                new ResultLine("Use your white training unit to defeat both protestors (non-lethal) and"),
                new ResultLine("capture their HQ. Mouse over a hex or unit to get information."),
                new ResultLine(),
                new ResultLine("To move, click on your unit. Hexes you can move to and still attack"),
                new ResultLine("are shown in white, ones you can only move to are in yellow. You cannot"),
                new ResultLine("enter a hex containing an enemy unit."),
                new ResultLine(),
                 new ResultLine("Right-click the hex itself to move your unit there. If you still have moves left,"),
                new ResultLine("you can do it again. To attack an enemy unit, right-click on it. The enemy"),
                new ResultLine("will be damaged or destroyed."),
                new ResultLine(),
                 new ResultLine("Click 'End Turn' when you are done with the turn. If you move into the"),
                new ResultLine("HQ to capture it, and eliminate the 2 enemy units, you win. Otherwise,"),
                new ResultLine("after 6 turns, scenario ends."),
                new ResultLine(),
                 new ResultLine("Onward to Victory!")
            };
        }

        /// <summary>
        /// The opening text for game number 2, shown in the Start New Game box.
        /// </summary>
        private List<ResultLine> InstructionLinesTutorial2()
        {
            return new List<ResultLine>()
            {
                new ResultLine("Tutorial 2: Production and Repair", System.Drawing.Brushes.Blue, ResultBox.CenterState.Center),
                new ResultLine(),
                new ResultLine("The mission to France was a disaster. By a divine miracle,"),
                  new ResultLine("we evacuated from Dunkirk, but the survivors lack equipment."),
                new ResultLine(),
                new ResultLine("When a unit is selected, buttons now appear at the bottom of"),
                  new ResultLine("the screen, M for Move, F for Fire, R for repair. M and F can be"),
                  new ResultLine("used instead of right-clicking, Repairs are done only by clicking"),
                  new ResultLine("the R button when a unit is selected."),
                new ResultLine(),
                new ResultLine("Supplies are a form of money. You will need to use them to repair"),
                  new ResultLine("the damaged units. All units need to be up to strength 60"),
                  new ResultLine("in order to win."),
                new ResultLine(),
                new ResultLine("Production is done by factories, which are in cities. The slots"),
                  new ResultLine("can be set to produce unit components or supplies. Click on"),
                  new ResultLine("London to see what this looks like."),
                new ResultLine(),
                new ResultLine("Building a new unit requires a combat component (attack/defense"),
                  new ResultLine("capabilities), a movement component (movement type),"),
                  new ResultLine("and some supplies to give it strength. The combat component shows in"),
                  new ResultLine("the top half of the unit picture on the map, the movement component"),
                  new ResultLine("on the bottom."),
                new ResultLine(),
                new ResultLine("To win, repair all units to at least 60 strength, and construct 3 new"),
                  new ResultLine("divisions: a Motorized Artillery, a Mechanized Infantry, and a unit"),
                  new ResultLine("of your choice."),
                new ResultLine(),
                new ResultLine("You start with the Artillery and Motorized components, do a build with them "),
                  new ResultLine("to satisfy the first requirement. Then change the production order for"),
                  new ResultLine("Artillery to be Mechanized movement."),
                new ResultLine(),
                new ResultLine("When the Mechanized component gets done, combine it with your"),
                  new ResultLine("starting Infantry to satisfy the mechanized Infantry requirement."),
                new ResultLine(),
                new ResultLine("Then set production to a combat and movement component of"),
                  new ResultLine("your choice to build the 3rd unit. In the meantime, do repairs on other"),
                  new ResultLine("units as supplies permit. Switch all production over to supplies once"),
                  new ResultLine("3rd unit is completed."),
                new ResultLine(),
                new ResultLine("Be aware, the Luftwaffe is gearing up for a major"),
                  new ResultLine("air campaign, your units may be bombed."),
                new ResultLine(),
                 new ResultLine("Onward to Victory!")
            };
        }

        #endregion
        #region Start and End support

        /// <summary>
        /// Clears the map canvas, initializes the board control and replaces Utility.Work with new
        /// values. All earlier game state is dropped before the new data is read. A null name
        /// builds an empty board with two players. A name is read from the Scenarios folder, and a
        /// missing file or failed read returns false.
        /// </summary>
        private bool StartLoadCommon(string aFileName)
        {
            map1.gc.Children.Clear();
            map1.SetBackground("images/europemapsml.jpg");
            map1.Init(this, HandleWaitState, selectedMessage);

            Utility.Work = new WorkingValues(null);
            if (aFileName == null)
            {
                Utility.Work.Board.Init();
                Utility.Work.Board.FillWithObjects();
                Utility.Work.Players.AddItem(
                    new PlayerItem(Side.WHITE, "US/U.K.", new ProductionSlotList()));
                Utility.Work.Players.AddItem(
                    new PlayerItem(Side.BLACK, "German", new ProductionSlotList()));
            }
            else
            {
                string path = @"Scenarios\" + aFileName;
                if (!File.Exists(path))
                {
                    ResultBox.ShowError("No '" + path + "' file to read in");
                    return false;
                }
                bool r = Work.ReadFile(path, false);
                if (!r)
                {
                    ResultBox.ShowError("StartLoadCommon: Read scn.xml failed");
                    return false;
                }
                var pi = Utility.Work.Players;
                // The figure size follows the loaded scale as GetBaseXYbyScale reads it, and the
                // background takes the loaded offsets.
                double scale = Utility.Work.Offset.BackScaleFactor;
                // Picks a figure size from the loaded scale, with a tolerance of 0.1 either way: a
                // scale of 4.0 gives LARGE, 2.0 gives MEDIUM, and any other value, such as 3.0 or
                // 1.0, gives SMALL.
                Utility.FigSize = scale > 3.9 && scale < 4.1 ? UnitImage.FigureSize.LARGE
                    : scale > 1.9 && scale < 2.1 ? UnitImage.FigureSize.MEDIUM : UnitImage.FigureSize.SMALL;
                Utility.Work.Offset.SetRenderTransform(false);
                Utility.Work.Board.SetImages();
            }
            // Reached on both paths. The canvas is added and the victory menu item enabled only
            // after Work holds the new game.
            map1.AddCanvas();
            SetMenuEnable(true);
            return true;
        }

        #endregion

        /// <summary>
        /// Called on every refresh tick. The labels are assigned only when the text changes, so
        /// unchanged text is not written again on each tick.
        /// </summary>
        private void UpdateHelpSelectedLabels()
        {
            string s = map1.GetHelpMessage() ?? "";
            if (s != helpMessage.Content.ToString())
            {
                helpMessage.Content = s;
            }
            string s1 = Work.mMovingUnit != null ? Work.mMovingUnit.Name + " selected." : "" ;
            // A null label content is compared as null, so an empty selection text still replaces
            // it once.
            if (s1 != (selectedMessage.Content == null ? null : selectedMessage.Content.ToString()))
            {
                selectedMessage.Content = s1;
            }
        }

        /// <summary>
        /// The NO_REPAIR variation hides all three command buttons. Fire also needs an adjacent
        /// German unit. Repair is offered only while the unit still has all its move points. A blue
        /// background marks the active command.
        /// </summary>
        private void UpdateUnitButtons()
        {
            // With no selected unit, the current command is reset to NONE, so no button stays
            // marked blue.
            bool hasMovingUnit = Work.mMovingUnit != null && Work.Variations.GetType(VariationItem.VType.NO_REPAIR) == null;
            if (Work.mMovingUnit == null)
            {
                Utility.CurCommand = CommandMode.NONE;
            }
            MoveUnit.Background = (Utility.CurCommand == CommandMode.MOVE ? Brushes.Blue : Brushes.Green);
            // Only the Hidden and Visible states are switched. A button that is Collapsed keeps
            // that state.
            if (hasMovingUnit && MoveUnit.Visibility == Visibility.Hidden)
            {
                MoveUnit.Visibility = Visibility.Visible;
            }
            else if (!hasMovingUnit && MoveUnit.Visibility == Visibility.Visible)
            {
                MoveUnit.Visibility = Visibility.Hidden;
            }

            bool hasFireUnit = Work.mMovingUnit != null && Work.Variations.GetType(VariationItem.VType.NO_REPAIR) == null
                 && Work.Board.IsSideUnitAdjacent(Work.mMovingUnit, Side.BLACK);
            FireUnit.Background = (Utility.CurCommand == CommandMode.FIRE ? Brushes.Blue : Brushes.Green);
            if (hasFireUnit && FireUnit.Visibility == Visibility.Hidden)
            {
                FireUnit.Visibility = Visibility.Visible;
            }
            else if (!hasFireUnit && FireUnit.Visibility == Visibility.Visible)
            {
                FireUnit.Visibility = Visibility.Hidden;
            }

            // Full move points is the only extra condition for repair. A unit that has moved this
            // turn loses the Repair button.
            bool hasRepairUnit = Work.mMovingUnit != null && Work.Variations.GetType(VariationItem.VType.NO_REPAIR) == null
                 && Work.mMovingUnit.MovePoints == Work.mMovingUnit.MaxMovePoints;
            RepairUnit.Background = (Utility.CurCommand == CommandMode.REPAIR ? Brushes.Blue : Brushes.Green);
            if (hasRepairUnit && RepairUnit.Visibility == Visibility.Hidden)
            {
                RepairUnit.Visibility = Visibility.Visible;
            }
            else if (!hasRepairUnit && RepairUnit.Visibility == Visibility.Visible)
            {
                RepairUnit.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The caller's list is changed: a single "Nothing to report" line is added when it is
        /// empty, so the box always has content.
        /// </summary>
        private void ShowTurnEvents(string aHdr, List<ResultLine> aEndOfTurnMessages)
        {
            if (aEndOfTurnMessages.Count < 1)
            {
                aEndOfTurnMessages.Add(new ResultLine("Nothing to report"));
            }
            ResultBox.ShowF(aHdr, aEndOfTurnMessages, new System.Drawing.Font("Arial", 24.0f, System.Drawing.FontStyle.Bold));
        }

        private void CheckEvents()
        {
            // Passes the window itself and the message list, so events can add lines that the
            // callers show afterwards.
            Utility.Work.Events.CheckEvents(map1.gc, mEndOfTurnMessages, this);
        }

        /// <summary>
        /// Stops the timer and removes from the map canvas every Rectangle not named "background",
        /// every Line and every Image. Other elements and the background rectangle stay. The loop
        /// runs backward so removal does not skip elements.
        /// </summary>
        private void ClearPreviousRectangles()
        {
            if (gameTimer != null) { gameTimer.Stop(); }
            for (int ix = map1.gc.Children.Count - 1; ix >= 0; ix--)
            {
                Rectangle x = map1.gc.Children[ix] as Rectangle;
                if (x != null && x.Name != "background")
                {
                    map1.gc.Children.RemoveAt(ix);
                }
                else if (map1.gc.Children[ix] is Line)
                {
                    map1.gc.Children.RemoveAt(ix);
                }
                else if (map1.gc.Children[ix] is Image)
                {
                    map1.gc.Children.RemoveAt(ix);
                }
            }
        }

        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive delta zooms in one step, a negative one zooms out one step, and zero is
            // ignored.
            if (e.Delta > 0)
            {
                ZoomAction(1);
            }
            else if (e.Delta < 0)
            {
                ZoomAction(-1);
            }
        }

        /// <summary>
        /// The coordinate labels are hidden on every refresh tick and zoom, so they never appear.
        /// </summary>
        private void SetCurLbl()
        {
            curX.Visibility = System.Windows.Visibility.Hidden;
            curY.Visibility = System.Windows.Visibility.Hidden;
            curS.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// The timer is stopped while the canvas is cleared and reloaded at the new zoom, then
        /// started again. A zoom before any game has been started therefore starts the refresh
        /// timer too.
        /// </summary>
        private void ZoomAction(int aDir)
        {
            Utility.ZoomChange(aDir);
            SetCurLbl();
            ClearPreviousRectangles();
            this.map1.ReloadCanvas();
            gameTimer.Start();
        }


        private void MoveUnit_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the active command again turns it off. Otherwise Move becomes the command
            // and replaces any other one.
            if (Utility.CurCommand == CommandMode.MOVE)
            {
                Utility.CurCommand = CommandMode.NONE;
                return;
            }
            Utility.CurCommand = CommandMode.MOVE;
        }

        private void FireUnit_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.CurCommand == CommandMode.FIRE)
            {
                Utility.CurCommand = CommandMode.NONE;
                return;
            }
            Utility.CurCommand = CommandMode.FIRE;
        }

        private void RepairUnit_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.Work.mMovingUnit == null)
            {
                return;
            }
            // A unit already at MaxStrength is deselected without opening the repair window.
            if (Utility.Work.mMovingUnit.Strength >= Utility.Work.mMovingUnit.MaxStrength)
            {
                ResultBox.ShowError("Unit is already at full strength.");
                UnselectUnit();
                return;
            }
            RepairWindow rw = new RepairWindow(Utility.Work.mMovingUnit);
            // The unit is kept in a local variable because UnselectUnit clears Work.mMovingUnit,
            // and its hex still has to be found for the redraw afterwards.
            UnitItem ui = Utility.Work.mMovingUnit;
            rw.CenterInScreen();
            rw.ShowDialog();
            UnselectUnit();
            GameHex withUnit = Work.Board.GetHexWithUnit(ui);
            if (withUnit != null)
            {
                withUnit.ReplaceCanvasContents(this.map1.gc);
            }
        }

        /// <summary>
        /// Resets the command, the label and the selected unit together, so UpdateUnitButtons hides
        /// the buttons on the next tick.
        /// </summary>
        public void UnselectUnit()
        {
            Utility.CurCommand = CommandMode.NONE;
            selectedMessage.Content = "";
            Utility.Work.mMovingUnit = null;
            Utility.Work.Board.SetHighlights(this.map1.gc, true, 0);
        }

        /// <summary>
        /// Adds up columns 1 to 3 and rows 1 to 3 of MainGrid, leaving out column 0 and row 0, then
        /// truncates each sum. For example, widths of 120.6, 800 and 79.9 sum to 1000.5, which
        /// gives a vWidth of 1000.
        /// </summary>
        private void GetViewScreen()
        {
            double w1 = this.MainGrid.ColumnDefinitions[1].ActualWidth;
            double w2 = this.MainGrid.ColumnDefinitions[2].ActualWidth;
            double w3 = this.MainGrid.ColumnDefinitions[3].ActualWidth;
            vWidth = (int)(w1 + w2 + w3);
            double h1 = this.MainGrid.RowDefinitions[1].ActualHeight;
            double h2 = this.MainGrid.RowDefinitions[2].ActualHeight;
            double h3 = this.MainGrid.RowDefinitions[3].ActualHeight;
            vHeight = (int)(h1 + h2 + h3);
        }
    }
}
