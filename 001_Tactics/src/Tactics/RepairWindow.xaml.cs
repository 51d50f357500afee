/*
 * Lets the player spend supplies to restore a unit's strength. The constructor shows current
 * strength, supplies, cost per strength point and the largest allowed repair. The Repair button
 * checks the entry against the minimum, the supplies and that cap. It then takes the cost from the
 * current player's SUPPLIES slot, adds the strength and zeroes the unit's move points. Finally it
 * shows any victory-condition results and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TacticsLib;
using static TacticsLib.Utility;
using CommonLib;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for RepairWindow.xaml
    /// </summary>
    public partial class RepairWindow : Window
    {
        private UnitItem mUnit;

        public RepairWindow()
        {
            InitializeComponent();
            unitNamelabel.Content = "";
            mUnit = null;
        }

        public RepairWindow(UnitItem aUnit)
        {
            InitializeComponent();
            unitNamelabel.Content = aUnit.Name;
            mUnit = aUnit;
            curStrlabel.Content = "Current strength " + aUnit.Strength + "/" + aUnit.MaxStrength;

            int supplies, supPerSp;

            mUnit.GetSupplyPer(out supplies, out supPerSp);

            supplieslabel.Content = "Current supplies " + supplies + ", Repairs are " + supPerSp + "/SP";
            int maxRepair = GetMaxRepair(mUnit.Strength, mUnit.MaxStrength, supplies, supPerSp);
            straddlabel.Content = "Strength to Add (max " + maxRepair + ")";

        }

        /// <summary>
        /// Affordable points are capped by the missing strength and floored at 0. With 250 supplies
        /// at 20 per SP, 12 are affordable; at strength 40/50 the cap gives 10.
        /// </summary>
        private int GetMaxRepair(int str, int maxStr, int supplyAmt, int supplyPerSp)
        {
            int amt = supplyAmt / supplyPerSp;
            int maxRep = maxStr - str;

            if (amt > maxRep)
                amt = maxRep;

            if (amt < 0)
                amt = 0;

            return amt;
        }
        private void repairBtn_Click(object sender, RoutedEventArgs e)
        {
            int supplies, supPerSp;
            mUnit.GetSupplyPer(out supplies, out supPerSp);
            int str;
            // Rejects non-numeric text and anything under 10 strength points.
            if (!Int32.TryParse(supplybox.Text, out str) || str < 10)
            {
                CommonLib.ResultBox.ShowError("Need to enter the number of Strength Points (SP) to build, min 10.");
                return;
            }

            // Total cost is points times cost per point: 10 SP at 20 each is 200 supplies.
            int rcost = str * supPerSp;
            if (rcost > supplies)
            {
                CommonLib.ResultBox.ShowError("This would require " + rcost + " supplies, which is more than you have.");
                return;
            }
            int maxRepair = GetMaxRepair(mUnit.Strength, mUnit.MaxStrength, supplies, supPerSp);
            if (str > maxRepair)
            {
                CommonLib.ResultBox.ShowError("At most " + maxRepair + " strength can be added.");
                return;
            }

            DropSupplies(rcost);

            mUnit.Strength += str;
            supplybox.Text = "0";
            // A repaired unit cannot move again this turn.
            mUnit.MovePoints = 0;

            ResultBox.Show("Success", "Repair of " + str + " strength Completed.");
            List<ResultLine> lrl = new List<ResultLine>();
            // VictoryRepair adds result lines to lrl, and a second message appears only if it
            // added any.
            Utility.Work.Victory.VictoryRepair(lrl);
            if (lrl.Count > 0)
                ResultBox.Show("Success", lrl);
            Close();

        }

        /// <summary>
        /// Subtracts the cost from the current player's SUPPLIES production slot. If the player has
        /// no such slot, no amount changes.
        /// </summary>
        private void DropSupplies(int supplyCost)
        {
            var rsi = Utility.Work.Players.GetCurrentItem();
            ProductionSlotItem psi = rsi.SlotsValue.GetType(UnitImage.OtherTypeToString(UnitImage.OtherType.SUPPLIES));
            if (psi != null)
            {
                psi.AmountValue -= supplyCost;                
            }

        }
    }
}
