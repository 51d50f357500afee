/*
 * Lets a side manage production at one location and assemble units there. The constructor adds a
 * production control for each location slot to actobjLb. It then adds up to two build controls to
 * buildLb, the first Combat and then the first Movement type the side holds. Finally it refreshes
 * the supply labels and build visibility. The controls call UpdateCallerLines and
 * UpdateLocalProduction when their selection changes, so the labels follow the chosen components
 * and the location's slot types follow the list. The build button checks hex room, strength points
 * and supply, adds the unit, takes one of each component plus the supply cost, reloads the build
 * controls and runs victory checks.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using TacticsLib;
using static TacticsLib.Utility;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for ProductionWindow.xaml
    /// </summary>
    public partial class ProductionWindow : System.Windows.Window
    {
        /// <summary>
        /// Location whose slots are listed and edited; slot i corresponds to item i of actobjLb.
        /// </summary>
        Location mLoc;
        Side mCurSide;
        public ProductionWindow()
        {
            InitializeComponent();
            LoadHeaderLabel("None", Side.WHITE);
        }

        /// <summary>
        /// Both lists must exist before UpdateCallerLines, which reads the build controls to work
        /// out the supply labels and button visibility.
        /// </summary>
        public ProductionWindow(Location aLoc, Side aCurSide)
        {
            InitializeComponent();
            mLoc = aLoc;
            mCurSide = aCurSide;
            LoadLbSlots();
            LoadBuildSlots();
            LoadHeaderLabel(aLoc.Name, aLoc.Owner);
            UpdateCallerLines();
        }

        private void buildBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            GameHex gh;
            Work.Board.GetLocation(mLoc.Name, out gh);
            // A hex that already holds four or more units is refused, so at most four units share
            // a hex after a build.
            if (gh == null || gh.Units.Count > 3) { ResultBox.ShowError("Hex is full."); return; }
            GetSupplyPer(out int supplyAmt, out int supplyPerSp);
            // The minimum build is 10 SP; text that is not a number fails TryParse and gets the
            // same message.
            if (!int.TryParse(supplybox.Text, out int numSp) || numSp < 10) { ResultBox.ShowError("Need to enter the number of Strength Points (SP) to build, min 10."); return; }
            // For example, 20 SP at 5 supply per SP costs 100 supply, which must not exceed the
            // side's stock.
            int supplyCost = numSp * supplyPerSp;
            if (supplyCost > supplyAmt) { ResultBox.ShowError("This would require " + supplyCost + " supplies, which is more than you have."); return; }
            string error;
            // Null means both components were read from the build controls.
            if ((error = GetMoveCombatComponent(out UnitImage.BaseType moveComponent, out UnitImage.TopType combatComponent)) != null) { ResultBox.ShowError(error); return; }
            string name = Work.Board.GetNextUnitName(UnitImage.TopTypeToString(combatComponent));
            int rate = ProductionSlotItem.GetMovementRate(moveComponent);
            // The movement rate of the movement component is passed for two parameters, and the
            // second name is the unit name with its spaces removed.
            gh.AddUnit(moveComponent, combatComponent, TacticsLib.Utility.FigSize, numSp, 100, rate, rate, name, name.Replace(" ", string.Empty), mCurSide);
            // Stock is reduced only after the unit is added; this call also rebuilds the build
            // controls from the new amounts.
            RemoveComponentsFromInventory(moveComponent, combatComponent, supplyCost);
            supplybox.Text = "0";
            UpdateCallerLines();
            ResultBox.Show("Success", "Build Completed.");
            // Victory checks run after every build, and their results get a second box only when
            // there are any.
            List<ResultLine> results = new List<ResultLine>();
            Work.Victory.VictoryArmySize(results);
            Work.Victory.VictoryBuildUnit(results, UnitImage.TopType.ARTY, UnitImage.BaseType.WHEEL, "Motorized Artillery");
            Work.Victory.VictoryBuildUnit(results, UnitImage.TopType.INF, UnitImage.BaseType.TRACK, "Mechanized Infantry");
            if (results.Count > 0) ResultBox.Show("Success", results);
        }

        public void LoadLbSlots()
        {
            PlayerItem pi = Work.Players.GetSide(mCurSide);
            foreach (MiniProductionSlotItem mpsi in mLoc.Slots)
            {
                // Each location slot is matched to the side's slot of the same type, and the
                // location slot's ProductionValue becomes the points per turn that are shown.
                ProductionSlotItem psi = pi.SlotsValue.GetType(mpsi.TypeValue);
                AddSlotToLb(psi, UnitImage.FigureSize.MEDIUM, mCurSide, mpsi.ProductionValue);
            }
        }

        /// <summary>
        /// Passed to every control and run after each selection, and also after construction.
        /// </summary>
        private void UpdateCallerLines()
        {
            GetSupplyPer(out int supplyAmt, out int supplyPerSp);
            SetBuildSupplyLines(supplyAmt, supplyPerSp);
            EnableDisableBuild();
        }

        /// <summary>
        /// Finds the control's position in actobjLb and changes the type of the location slot at
        /// that same index. Build controls sit in buildLb, so for them no item matches and nothing
        /// changes.
        /// </summary>
        private void UpdateLocalProduction(string aToType, ProductionSlotSummaryUc aUc)
        {
            int i = 0;
            foreach (object obj in actobjLb.Items)
            {
                ProductionSlotSummaryUc psuc = obj as ProductionSlotSummaryUc;
                if (psuc != aUc) { i++; continue; }
                mLoc.Slots[i].TypeValue = aToType;
                return;
            }
        }

        private void EnableDisableBuild()
        {
            GetMoveCombatComponent(out UnitImage.BaseType moveComponent, out UnitImage.TopType combatComponent);
            GetSupplyPer(out int supplyAmt, out int supplyPerSp);
            // The supply entry and build button stay hidden until both components resolve and the
            // side holds at least 100 supply.
            if (moveComponent == UnitImage.BaseType.ERROR || combatComponent == UnitImage.TopType.ERROR || supplyAmt < 100)
            {
                supplybox.Visibility = System.Windows.Visibility.Hidden;
                buildBtn.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                supplybox.Visibility = System.Windows.Visibility.Visible;
                buildBtn.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void GetSupplyPer(out int supplyAmt, out int supplyPerSp)
        {
            PlayerItem pi = Work.Players.GetSide(mCurSide);
            ProductionSlotItem supplies = pi.SlotsValue.GetType(UnitImage.OtherTypeToString(UnitImage.OtherType.SUPPLIES));
            // A side with no supply slot counts as holding 0.
            supplyAmt = supplies != null ? supplies.AmountValue : 0;
            GetMoveCombatComponent(out UnitImage.BaseType moveComponent, out UnitImage.TopType combatComponent);
            // The per-SP cost depends on the selected combat and movement pair; both components
            // are ERROR when the build controls are incomplete.
            supplyPerSp = ProductionSlotItem.GetSupplyPerSp(combatComponent, moveComponent);
        }

        public void SetBuildSupplyLines(int aSupplyAmt, int aSupplyPerPoint)
        {
            buildlabel.Content = "Select components to build a unit (" + aSupplyAmt + " Supplies available)";
            // Integer division gives the largest affordable SP count: 250 supply at 5 per SP gives
            // 50.
            int supplyPerPointMax = aSupplyAmt / aSupplyPerPoint;
            // Above 10 supply per SP, the label shows the requirement text instead of the cost and
            // maximum.
            if (aSupplyPerPoint > 10)
                supplylabel.Content = "Need combat & move components, at least 100 Supply";
            else
                supplylabel.Content = "Strength points to build (" + aSupplyPerPoint + " Supply/SP, max " + supplyPerPointMax + ")";
        }

        /// <summary>
        /// Adds at most one control per category, the first Combat slot with stock and then the
        /// first Movement slot with stock. A category with no stock adds nothing and leaves fewer
        /// than two controls.
        /// </summary>
        public void LoadBuildSlots()
        {
            PlayerItem pi = Work.Players.GetSide(mCurSide);
            foreach (ProductionSlotItem psi in pi.SlotsValue.GetCategoryList("Combat"))
            {
                if (psi.AmountValue > 0)
                { AddSlotToBuildLb(psi, UnitImage.FigureSize.MEDIUM, mCurSide); break; }
            }
            foreach (ProductionSlotItem psi in pi.SlotsValue.GetCategoryList("Movement"))
            {
                if (psi.AmountValue > 0)
                { AddSlotToBuildLb(psi, UnitImage.FigureSize.MEDIUM, mCurSide); break; }
            }
        }

        private void AddSlotToBuildLb(ProductionSlotItem psi, UnitImage.FigureSize aSize, Side aOwner)
        {
            Rectangle rect = UnitImage.StringToImageRectangle(psi.TypeValue, aSize, aOwner);
            PlayerItem pi = Work.Players.GetSide(aOwner);
            ProductionSlotSummaryUc psuc = new ProductionSlotSummaryUc(rect, psi, pi, mCurSide, ProductionSlotSummaryUc.BUILD_TYPE, 50,
                UpdateCallerLines, UpdateLocalProduction);
            buildLb.Children.Add(psuc);
        }

        private void AddSlotToLb(ProductionSlotItem psi, UnitImage.FigureSize aSize, Side aOwner, int aProdValue)
        {
            Rectangle rect = UnitImage.StringToImageRectangle(psi.TypeValue, aSize, aOwner);
            ProductionSlotSummaryUc psuc = new ProductionSlotSummaryUc(rect, psi, mCurSide, ProductionSlotSummaryUc.PROD_TYPE, aProdValue,
                UpdateCallerLines, UpdateLocalProduction);
            // Items are appended in mLoc.Slots order, and UpdateLocalProduction relies on that
            // order to map a control back to its slot.
            actobjLb.Items.Add(psuc);
        }

        public void LoadHeaderLabel(string aName, Side aSide)
        {
            hdrlabel.Content = aName + " (" + aSide + ")";
            hdrlabel.Foreground = Brushes.Blue;
        }

        private void RemoveComponentsFromInventory(UnitImage.BaseType moveComponent, UnitImage.TopType combatComponent, int aSupplyCost)
        {
            PlayerItem pi = Work.Players.GetSide(mCurSide);
            ProductionSlotItem psiMove = pi.SlotsValue.GetType(UnitImage.BaseTypeToString(moveComponent));
            ProductionSlotItem psiCombat = pi.SlotsValue.GetType(UnitImage.TopTypeToString(combatComponent));
            ProductionSlotItem psiSupply = pi.SlotsValue.GetType(UnitImage.OtherTypeToString(UnitImage.OtherType.SUPPLIES));
            // Each shortage shows an error and returns at once, so the components checked after it
            // are not reduced.
            if (psiMove == null || psiMove.AmountValue < 1) { ResultBox.ShowError("No movement component to decrement."); return; }
            psiMove.AmountValue--;
            if (psiCombat == null || psiCombat.AmountValue < 1) { ResultBox.ShowError("No combat component to decrement."); return; }
            psiCombat.AmountValue--;
            if (psiSupply == null || psiSupply.AmountValue < aSupplyCost) { ResultBox.ShowError("No supply component to decrement."); return; }
            psiSupply.AmountValue -= aSupplyCost;
            // Rebuilt because a component that reached 0 must drop out, and the next type still in
            // stock, if any, takes its place.
            buildLb.Children.Clear();
            LoadBuildSlots();
        }

        /// <summary>
        /// Returns null on success or the error text otherwise; each out value stays ERROR when no
        /// control names that part.
        /// </summary>
        private string GetMoveCombatComponent(out UnitImage.BaseType moveComponent, out UnitImage.TopType combatComponent)
        {
            moveComponent = UnitImage.BaseType.ERROR;
            combatComponent = UnitImage.TopType.ERROR;
            // Both build controls are needed, and LoadBuildSlots adds fewer when a category has no
            // stock.
            if (buildLb.Children.Count < 2) return "Need a move component and a combat component to build a unit.";
            object o1 = buildLb.Children[0];
            object o2 = buildLb.Children[1];
            ProductionSlotSummaryUc psuc1 = o1 as ProductionSlotSummaryUc;
            ProductionSlotSummaryUc psuc2 = o2 as ProductionSlotSummaryUc;
            if (psuc1 == null || psuc2 == null) return "Unable to find both component slots.";
            // The order of the two controls does not matter, since each fills only the part its
            // selection names.
            psuc1.UpdateComponent(ref moveComponent, ref combatComponent);
            psuc2.UpdateComponent(ref moveComponent, ref combatComponent);
            if (moveComponent == UnitImage.BaseType.ERROR || combatComponent == UnitImage.TopType.ERROR) return "Unable to find both components.";
            return null;
        }
    }
}
