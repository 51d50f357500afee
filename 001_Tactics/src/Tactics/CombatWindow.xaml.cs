/*
 * Shows a battle between an attacking and a defending unit and runs it round by round. The
 * constructor splits each unit into squads and draws two grids, one per side, with a row of squad
 * dots above a unit picture. The Go button fights the first round. Each round shuffles every squad
 * by a random key, lets each able squad fire once, sums squad strength back into the two units and
 * redraws both grids. The first hit burst drawn in a redraw gets BurstEnd as its ending callback,
 * which fights the next round. If no squad was hit, no callback is set. Rounds stop once the
 * attacker has no move points or no defending squad has strength and non-negative move points.
 */
using CommonLib;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TacticsLib;
using static TacticsLib.Utility;
using WpfGameLib;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for CombatWindow.xaml
    /// </summary>
    public partial class CombatWindow : Window
    {
        /// <summary>
        /// The two units in the fight. After each round their Strength is rewritten from their
        /// squads, and the attacker's MovePoints is the round budget.
        /// </summary>
        private UnitItem mAttacker;
        private UnitItem mDefender;
        /// <summary>
        /// The squads built from each unit. These are the objects that fire, take damage and are
        /// drawn as dots.
        /// </summary>
        private List<SquadItem> mAtkSquads;
        private List<SquadItem> mDefSquads;
        /// <summary>
        /// Number of the next round to fight, shown by SetRoundLabel. BattleRound sets it to one
        /// more than the round it is fighting.
        /// </summary>
        private int mRound;
        private Action emptyDelegate = delegate () { };

        /// <summary>
        /// Leaves both units null and the squad lists empty, and builds no grids.
        /// </summary>
        public CombatWindow()
        {
            InitializeComponent();
            mAttacker = null;
            mDefender = null;
            mAtkSquads = new List<SquadItem>();
            mDefSquads = new List<SquadItem>();
            mRound = 1;
        }

        public CombatWindow(UnitItem aAttacker, UnitItem aDefender)
        {
            InitializeComponent();
            mAttacker = aAttacker;
            mDefender = aDefender;
            SetAtkDefLabels();

            mAtkSquads = SquadItem.BuildSquadsFromUnit(mAttacker);
            mDefSquads = SquadItem.BuildSquadsFromUnit(mDefender);
            mRound = 1;
            SetRoundLabel();

            // One flag shared by both grids, so only the first hit squad's burst across both sides
            // starts the next round.
            bool firstburst = true;
            // Height 320 gives row 0 (squads) 220 px and row 1 (unit picture) 100 px, since
            // CreateRowsColumns fixes row 1 at 100.
            CreateRowsColumns(atkGrid, (int)this.Width, 320, 1);
            CreateGridImages(atkGrid, mAtkSquads, mAttacker, false, ref firstburst);
            CreateRowsColumns(defGrid, (int)this.Width, 320, 1);
            CreateGridImages(defGrid, mDefSquads, mDefender, false, ref firstburst);
        }

        private void SetAtkDefLabels()
        {
            // The attacker's move points are shown because each round costs the attacker one of
            // them.
            attackerslabel.Content = "Attacker(s): " + mAttacker.Name + "(" + mAttacker.MovePoints + "mp)";
            defenderslabel.Content = "Defender(s): " + mDefender.Name;
        }

        /// <summary>
        /// Row 0 gets the squad canvas and row 1 gets the unit picture. aDoClear removes the
        /// previous canvases so a redraw does not stack on the old one.
        /// </summary>
        private void CreateGridImages(Grid aGrid, List<SquadItem> aSquads, UnitItem aUnit, bool aDoClear, ref bool aFirstBurst)
        {
            if (aDoClear)
                aGrid.Children.Clear();

            AddSquads(aGrid, aSquads, aUnit.BaseName, false, ref aFirstBurst);
            AddUnitImage(aGrid, aUnit);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var child in atkGrid.Children)
            {
                if (child is RectCanvas)
                    return;
            }
        }
        /// <summary>
        /// Dots are spaced 30 px apart horizontally, so squad 3 sits at x = 90. The first animation
        /// that fails shows an error and stops adding the remaining squads.
        /// </summary>
        private void AddSquads(Grid aGrid, List<SquadItem> aSquads, string aBaseName, bool aIsTop, ref bool aFirstBurst)
        {
            int clientwidth = (int)aGrid.Width; 
            int clientheight = (int)aGrid.RowDefinitions[0].Height.Value;
            string err;
            RectCanvas gc = new RectCanvas() { Name = "gc", Width = clientwidth, Height = clientheight };
            aGrid.Children.Add(gc);
            Grid.SetRow(gc, 0); Grid.SetColumn(gc, 0);
            int trow = 30;

            for (int ii = 0; ii < aSquads.Count; ii++)
            {
                WpfGameLib.SpriteAnimatedSequenceImage burstdot;
                WpfGameLib.SpriteAnimatedSequenceImage sasi = GetSquadDot(aSquads[ii], aBaseName, ii, out burstdot);
                // Dots go 30 px from the top, or 40 px above the bottom of the row. For the 220 px
                // row that is y = 180.
                int pass = aIsTop ? trow : clientheight - (trow + 10); 
                if (burstdot != null)
                {
                    // The burst is offset 5 px up and left of its dot. Prefixing the grid name
                    // keeps element names distinct between atkGrid and defGrid.
                    if (!burstdot.AddAnimationToCanvas(gc, aGrid.Name + burstdot.Name, trow*ii - 5, pass - 5, 4, out err))
                    {
                        ResultBox.ShowError("AddSquads burst Err: " + err, null, ResultBox.CenterState.Parent);
                        return;
                    }

                    // Only the first burst gets the callback. The flag is cleared after any burst
                    // so later bursts do not start extra rounds.
                    if (aFirstBurst)
                        burstdot.SetEnding(BurstEnd, -1);
                    aFirstBurst = false;
                }

                if (!sasi.AddAnimationToCanvas(gc, aGrid.Name + sasi.Name, trow * ii, pass, 2, out err))
                {
                    ResultBox.ShowError("AddSquads Err: " + err, null, ResultBox.CenterState.Parent);
                    return;
                }
            }

        }

        /// <summary>
        /// Looks for squads with the unit's BaseName among the attacker's squads first, then the
        /// defender's, and sums their strength: squads of 12, 7 and 0 give 19. With no matching
        /// squad the unit drops to 0 strength and 0 move points. Otherwise MovePoints is left
        /// unchanged.
        /// </summary>
        public void SetUnitStrengthFromSquads(UnitItem aUnit)
        {            
            int tstrength = 0;
            List<SquadItem> squads = mAtkSquads.FindAll(x => x.BaseName == aUnit.BaseName);
            if (squads == null || squads.Count < 1)
                squads = mDefSquads.FindAll(x => x.BaseName == aUnit.BaseName);
            if (squads == null || squads.Count < 1)
            {
                aUnit.Strength = 0;
                aUnit.MovePoints = 0;
                return;
            }
            foreach (var squad in squads)
            {
                if (squad.ParentUnit.BaseName == aUnit.BaseName)
                    tstrength += squad.Strength;
            }

            aUnit.Strength = tstrength;
        }

        /// <summary>
        /// Ending callback of the first burst animation. The argument is ignored and the round
        /// number comes from mRound.
        /// </summary>
        private void BurstEnd(object aArg)
        {            
            BattleRound(mRound);
        }

        private WpfGameLib.SpriteAnimatedSequenceImage GetBurstDot(string aBaseName, int aIdx)
        {
            string file;
            file = "burstdot.png";
            return new WpfGameLib.SpriteAnimatedSequenceImage("Images\\Fields\\" + file, "burst_" + aBaseName + "_" + aIdx);
        }

        /// <summary>
        /// The image is picked by the first state that matches, in order: dead, retreating,
        /// stopped, wounded under 10, ready. A squad with strength 8 and move points -1 therefore
        /// shows as retreating, not wounded.
        /// </summary>
        private WpfGameLib.SpriteAnimatedSequenceImage GetSquadDot(SquadItem aSi, string aBaseName, int aIdx, out WpfGameLib.SpriteAnimatedSequenceImage burstImg)
        {
            string file;
            if (aSi.Strength < 1)
                file = "deaddot.png";
            else if (aSi.MovePoints  < 0)
                file = "retreatdot.png";
            else if (aSi.MovePoints == 0)
                file = "stoppeddot.png";
            else if (aSi.Strength < 10)
                file = "wounddot.png";
            else
                file = "readydot.png";

            // A burst sprite is created only for a squad hit in the last round. Otherwise burstImg
            // stays null and AddSquads skips it.
            burstImg = null;
            if (aSi.WasHit)
                burstImg = new WpfGameLib.SpriteAnimatedSequenceImage("Images/miniburstSheet.png", "Images/stoppeddot.png", "miniairburst", 2, 8, new TimeSpan(0, 0, 0, 2), 100, 1, false);

            return new WpfGameLib.SpriteAnimatedSequenceImage("Images\\Fields\\" + file, "dot_" + aBaseName + "_" + aIdx);
        }

        /// <summary>
        /// Draws the unit's medium figure in row 1. The canvas is added to the grid only after the
        /// animation is placed, so it is dropped on failure.
        /// </summary>
        private void AddUnitImage(Grid aGrid, UnitItem aUnit)
        {
            int clientwidth = (int)aGrid.Width;
            int clientheight = (int)aGrid.RowDefinitions[1].Height.Value;
            string err;
            RectCanvas gc2 = new RectCanvas() { Width = clientwidth, Height = clientheight };

            SpriteAnimatedSequenceImage bsi = UnitImage.CreateImageRectNoTransform(aUnit.Ttype, aUnit.Btype, UnitImage.FigureSize.MEDIUM, aUnit.Name, aUnit.BaseName, aUnit.Strength, aUnit.Owner, false);

            if (!bsi.AddAnimationToCanvas(gc2, aGrid.Name + "u01", 0, 0, 1, out err))
            {
                ResultBox.ShowError("Err: " + err, null, ResultBox.CenterState.Parent);
                return;
            }
            aGrid.Children.Add(gc2);
            Grid.SetRow(gc2, 1); Grid.SetColumn(gc2, 0);

            gc2.Logit(LogLevel.Info, "", "After asi.Add");
        }
        /// <summary>
        /// Hiding the button keeps a second click from starting a parallel chain of rounds.
        /// </summary>
        private void goBtn_Click(object sender, RoutedEventArgs e)
        {
            goBtn.Visibility = Visibility.Hidden ;
            Utility.SoundManager.StartSound(Utility.SOUND_EXPL);
            SetRoundLabel();
            SetAtkDefLabels();
            BattleRound(mRound);
        }
        
        /// <summary>
        /// Does nothing once the battle is over. Otherwise it fights round i, folds squad results
        /// into the units, clears and redraws both grids, and refreshes the labels. The label then
        /// reads "Battle Over" if this round ended it.
        /// </summary>
        private void BattleRound(int i)
        {
            if (!BattleContinues())
                return;

            // For example, fighting round 1 sets mRound to 2 before the fight, so the label and
            // the next BurstEnd use 2.
            mRound = i + 1;
            DoCombatRound(i);

            bool firstburst = true;
            SetUnitStrengthFromSquads(mAttacker);
            SetUnitStrengthFromSquads(mDefender);
            CreateGridImages(atkGrid, mAtkSquads, mAttacker, true, ref firstburst);
            CreateGridImages(defGrid, mDefSquads, mDefender, true, ref firstburst);
            SetRoundLabel();
            SetAtkDefLabels();
        }
       
        private bool BattleContinues()
        {
            // A defender counts only with strength above 0 and move points of at least 0; a squad
            // knocked into retreat (-1) no longer counts.
            return AtLeastOneAttackMp() && AtLeastOneDefender();
        }

        /// <summary>
        /// WasHit is cleared on every squad before anyone fires, so the redraw shows bursts only
        /// for this round's hits. A squad reduced to 0 earlier in the round no longer fires when
        /// its turn comes. The attacker loses one move point per round, so a 3 mp attacker fights
        /// at most 3 rounds.
        /// </summary>
        private void DoCombatRound(int aRound)
        {
            List<Tuple<int, SquadItem>> orderedSquads = GenerateOrderedSquadList();
            List<SquadItem> sis = new List<SquadItem>();

            Faction atkFac = SideToFaction(mAttacker.Owner);
            foreach(Tuple<int, SquadItem> tsi in orderedSquads)
            {
                sis.Add(tsi.Item2);
            }
            foreach (SquadItem si in sis)
            {
                si.WasHit = false;
            }
            foreach (SquadItem si in sis)
            {
                SquadFire(si, sis, atkFac);
            }

            if (mAttacker.MovePoints > 0)
                mAttacker.MovePoints--;
        }

        private void SquadFire(SquadItem aSi, List<SquadItem> squads, Faction aAtkFac)
        {
            // Dead, stopped and retreating squads (move points below 1) do not fire.
            if (aSi.Strength < 1 || (aSi.MovePoints < 1))
                return;

            // Only squads on the attacking faction spend a move point per shot, so an attacking
            // squad with 2 mp fires at most twice in the battle. Defenders fire without cost.
            if (SideToFaction(aSi.Owner) == aAtkFac && (aSi.MovePoints > 0))
                aSi.MovePoints--;

            SquadItem ttSi = aSi.PickTarget(squads);
            if (ttSi != null)
            {
                DamageTarget(ttSi);
            }        
        }

        /// <summary>
        /// Damage is rnd.Next(5) + 1, so 1 to 5, and strength is clamped at 0, so 3 − 5 gives 0.
        /// rnd.Next(100) &gt; 80 holds for 81 to 99, which sets the target retreating in 19 of 100
        /// hits.
        /// </summary>
        private void DamageTarget(SquadItem targetSi)
        {
            int rawDamage;
            rawDamage = rnd.Next(5) + 1;

            targetSi.Strength -= rawDamage;
            if (targetSi.Strength < 0)
                targetSi.Strength = 0;

            if (rnd.Next(100) > 80)
                targetSi.MovePoints = -1;

            targetSi.WasHit = true;
        }

        /// <summary>
        /// Each squad from both sides gets a random key from 0 to 99, and a lower key fires first.
        /// List.Sort is not stable, so the order of squads with equal keys is not fixed.
        /// </summary>
        private List<Tuple<int, SquadItem>> GenerateOrderedSquadList()
        {
            List<Tuple<int, SquadItem>> randTSqis = new List<Tuple<int, SquadItem>>();

            foreach (var sq in mAtkSquads)
            {
                randTSqis.Add(new Tuple<int, SquadItem>(rnd.Next(100), sq));
            }
            foreach (var sq in mDefSquads)
            {
                randTSqis.Add(new Tuple<int, SquadItem>(rnd.Next(100), sq));
            }

            randTSqis.Sort((emp1, emp2) => emp1.Item1.CompareTo(emp2.Item1));

            return randTSqis;
        }

        private bool AtLeastOneAttackMp()
        {
            return mAttacker.MovePoints > 0;
        }

        private bool AtLeastOneDefender()
        {
            return mDefSquads.Find(x => (x.Strength > 0 && x.MovePoints >= 0)) != null;
        }

        private void SetRoundLabel()
        {
            if (BattleContinues())
                roundLbl.Content = "Round " + mRound;
            else
                roundLbl.Content = "Battle Over";
        }
        /// <summary>
        /// Row 1 is fixed at 100 px and row 0 takes the rest. Each column is aClientWidth /
        /// aColCount by integer division. The grid's own width is set 20 px below aClientWidth.
        /// Children and definitions are cleared first, so the method can rebuild an existing grid.
        /// </summary>
        static void CreateRowsColumns(Grid gr, int aClientWidth, int aClientHeight, int aColCount)
        {
            int clientwidth = aClientWidth;
            int coldef = clientwidth / aColCount;
            int clientheight = aClientHeight;
            int rowdef1 = 100;
            int rowdef0 = clientheight - rowdef1;

            gr.Width = clientwidth-20;
            gr.Height = clientheight;
            RowDefinition rd0 = new RowDefinition();
            rd0.Height = new GridLength(rowdef0);
            RowDefinition rd1 = new RowDefinition();
            rd1.Height = new GridLength(rowdef1);
            List<ColumnDefinition> cds = new List<ColumnDefinition>();
            for (int ii = 0; ii < aColCount; ii++)
            {
                ColumnDefinition cd = new ColumnDefinition() { Width = new System.Windows.GridLength(coldef) };
                cds.Add(cd);
            }

            gr.Children.Clear();
            gr.RowDefinitions.Clear();
            gr.RowDefinitions.Add(rd0);
            gr.RowDefinitions.Add(rd1);
            gr.ColumnDefinitions.Clear();
            foreach (var cd in cds)
                gr.ColumnDefinitions.Add(cd);
        }
    }
}
