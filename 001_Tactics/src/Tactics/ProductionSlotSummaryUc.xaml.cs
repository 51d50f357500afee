/*
 * Shows one production or build slot as a user control: a centered unit image in the canvas gc, a
 * combo box of component choices and two text lines. The production constructor lists all three
 * categories, and the build constructor lists only the category of the slot's type. With ItemType
 * equal to BUILD_TYPE, either list keeps only the types the side holds one or more of. The
 * constructors fill the control while ignoreEvent is set, so picking the first item does not run
 * the selection handler. When the user picks another item, the handler reloads the slot, refreshes
 * the lines, calls the two callbacks supplied by the owner and swaps in the new image.
 */
using CommonLib;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using TacticsLib;
using static TacticsLib.Utility;
using WpfGameLib;

namespace Tactics
{
    /// <summary>
    /// Interaction logic for ProductionSlotSummaryUc.xaml
    /// </summary>
    public partial class ProductionSlotSummaryUc : UserControl
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// ItemType is compared with these values: BUILD_TYPE filters the choices to held types and
        /// makes the lines show stock, and any other value shows production progress.
        /// </summary>
        public const string PROD_TYPE = "Production";
        public const string BUILD_TYPE = "Build";
        public string ItemType { get; set; }
        /// <summary>
        /// Set by the owner and called from the selection handler with the new type text and this
        /// control, so the owner can find which of its slots changed.
        /// </summary>
        Action<string, ProductionSlotSummaryUc> UpdateLocalProduction;
        /// <summary>
        /// Owner callback, run after every user selection, so that summary lines outside this
        /// control can be refreshed.
        /// </summary>
        Action UpdateCallerLines;
        /// <summary>
        /// Slot whose cost, saved points or amount feed the text lines; on each selection it is
        /// replaced with the side's slot of the chosen type.
        /// </summary>
        ProductionSlotItem mPsi;
        /// <summary>
        /// Points added per turn. Only the production text reads this.
        /// </summary>
        int mProductionPoints;
        Side mCurSide;
        /// <summary>
        /// Set while the control is being filled, so that SelectionChanged events raised by
        /// populating or preselecting the combo box are dropped.
        /// </summary>
        bool ignoreEvent;

        /// <summary>
        /// Leaves the control with no slot, no choices and no callbacks.
        /// </summary>
        public ProductionSlotSummaryUc()
        {
            ignoreEvent = true;
            InitializeComponent();
            ignoreEvent = false;
        }

        /// <summary>
        /// Production constructor. The callbacks are stored only after ignoreEvent is cleared, and
        /// no selection event is handled until then, so they are not invoked while still null.
        /// </summary>
        public ProductionSlotSummaryUc(Rectangle aImageRect, ProductionSlotItem psi, Side aCurSide, string aItemType,
            int aProductionPoints, Action aUpdateCallerLines, Action<string, ProductionSlotSummaryUc> aUpdateLocalProduction)
        {
            ignoreEvent = true;
            InitializeComponent();
            mPsi = psi;
            mProductionPoints = aProductionPoints;
            mCurSide = aCurSide;
            Width = 700;
            ItemType = aItemType;
            Init(aImageRect);
            ignoreEvent = false;
            UpdateCallerLines = aUpdateCallerLines;
            UpdateLocalProduction = aUpdateLocalProduction;
        }

        /// <summary>
        /// Build constructor: the choices come from aPlayer's slot list and are limited to the
        /// category of psi's type.
        /// </summary>
        public ProductionSlotSummaryUc(Rectangle aImageRect, ProductionSlotItem psi, PlayerItem aPlayer, Side aCurSide, string aItemType,
            int aProductionPoints, Action aUpdateCallerLines, Action<string, ProductionSlotSummaryUc> aUpdateLocalProduction)
        {
            ignoreEvent = true;
            InitializeComponent();
            mPsi = psi;
            mCurSide = aCurSide;
            Width = 700;
            ItemType = aItemType;
            InitBuild(aImageRect, aPlayer);
            ignoreEvent = false;
            UpdateCallerLines = aUpdateCallerLines;
            UpdateLocalProduction = aUpdateLocalProduction;
        }

        public void Init(Rectangle aImageRect)
        {
            gc.Children.Add(aImageRect);
            selectBox.Items.Clear();
            CreateChoicesAll();
            // Centers the image: on a canvas 100 wide with an image 60 wide, x = (100 - 60) / 2 =
            // 20. The cast truncates half pixels.
            int x = (int)((gc.Width - aImageRect.Width) / 2);
            int y = (int)((gc.Height - aImageRect.Height) / 2);
            RectCanvas.SetPosition(aImageRect, x, y);
            // Preselects the slot's current type; if that type is not among the choices, the first
            // item is selected.
            selectBox.SelectedIndex = GetSelectBoxTypeIndex(mPsi.TypeValue);
            SetOtherLines();
        }

        private void SetOtherLines()
        {
            if (ItemType == PROD_TYPE)
            {
                line2.Content = mProductionPoints.ToString() + " points / turn";
                // Ceiling division of the remaining cost by the per-turn points: cost 100, saved
                // 30 and 20 points gives (70 + 19) / 20 = 4 turns. Zero points would divide by
                // zero, so 999 is shown instead.
                int turnsComplete = mProductionPoints > 0 ? (mPsi.ProductionCost - mPsi.PointsSaved + mProductionPoints - 1) / mProductionPoints : 999;
                line3.Content = turnsComplete + " Turn(s) to Completion";
            }
            else
            {
                // Build mode shows the stock of the selected component and leaves the third line
                // blank.
                line2.Content = mPsi.AmountValue.ToString() + " available";
                line3.Content = "";
            }
        }

        /// <summary>
        /// Fills the combo box with Other, then Combat, then Movement choices, each in enum order.
        /// </summary>
        private void CreateChoicesAll()
        {
            ProductionSlotList psl = Work.Players.GetSide(mCurSide).SlotsValue;
            foreach (UnitImage.OtherType otherType in Enum.GetValues(typeof(UnitImage.OtherType)))
            {
                // If the side has no slot of this type, ?. yields null and the comparison is
                // false, so build mode leaves the type out; any other mode adds it regardless.
                bool add = psl.GetType(UnitImage.OtherTypeToString(otherType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                // The ERROR members are placeholders and never appear as choices.
                if (otherType != UnitImage.OtherType.ERROR && add)
                {
                    selectBox.Items.Add(MakeSelectLine("Other", UnitImage.OtherTypeToString(otherType)));
                }
            }
            foreach (UnitImage.TopType combatType in Enum.GetValues(typeof(UnitImage.TopType)))
            {
                bool add = psl.GetType(UnitImage.TopTypeToString(combatType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                if (combatType != UnitImage.TopType.ERROR && add)
                {
                    selectBox.Items.Add(MakeSelectLine("Combat", UnitImage.TopTypeToString(combatType)));
                }
            }
            foreach (UnitImage.BaseType moveType in Enum.GetValues(typeof(UnitImage.BaseType)))
            {
                bool add = psl.GetType(UnitImage.BaseTypeToString(moveType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                if (moveType != UnitImage.BaseType.ERROR && add)
                {
                    selectBox.Items.Add(MakeSelectLine("Movement", UnitImage.BaseTypeToString(moveType)));
                }
            }
        }

        public void InitBuild(Rectangle aImageRect, PlayerItem aPlayer)
        {
            gc.Children.Add(aImageRect);
            selectBox.Items.Clear();
            // Build lists are limited to the slot's own category, so a movement slot can only be
            // switched to another movement type.
            string cat = ProductionSlotItem.TypeToCategory(mPsi.TypeValue);
            CreateChoicesBuild(cat, aPlayer);
            int x = (int)((gc.Width - aImageRect.Width) / 2);
            int y = (int)((gc.Height - aImageRect.Height) / 2);
            RectCanvas.SetPosition(aImageRect, x, y);
            selectBox.SelectedIndex = GetSelectBoxTypeIndex(mPsi.TypeValue);
            SetOtherLines();
        }

        private void CreateChoicesBuild(string aCat, PlayerItem aPi)
        {
            selectBox.Items.Clear();
            ProductionSlotList psl = aPi.SlotsValue;
            // Any category other than Movement or Combat falls through to the Other list.
            if (aCat == "Movement")
            {
                foreach (UnitImage.BaseType moveType in Enum.GetValues(typeof(UnitImage.BaseType)))
                {
                    bool add = psl.GetType(UnitImage.BaseTypeToString(moveType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                    if (moveType != UnitImage.BaseType.ERROR && add)
                    {
                        selectBox.Items.Add(MakeSelectLine("Movement", UnitImage.BaseTypeToString(moveType)));
                    }
                }
            }
            else if (aCat == "Combat")
            {
                foreach (UnitImage.TopType combatType in Enum.GetValues(typeof(UnitImage.TopType)))
                {
                    bool add = psl.GetType(UnitImage.TopTypeToString(combatType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                    if (combatType != UnitImage.TopType.ERROR && add)
                    {
                        selectBox.Items.Add(MakeSelectLine("Combat", UnitImage.TopTypeToString(combatType)));
                    }
                }
            }
            else
            {
                foreach (UnitImage.OtherType otherType in Enum.GetValues(typeof(UnitImage.OtherType)))
                {
                    bool add = psl.GetType(UnitImage.OtherTypeToString(otherType))?.AmountValue > 0 || ItemType != BUILD_TYPE;
                    if (otherType != UnitImage.OtherType.ERROR && add)
                    {
                        selectBox.Items.Add(MakeSelectLine("Other", UnitImage.OtherTypeToString(otherType)));
                    }
                }
            }
        }

        /// <summary>
        /// Parses the selected type and writes only the part it names, leaving the other ref
        /// argument untouched. Calling this on a combat control and then on a movement control
        /// therefore fills both.
        /// </summary>
        internal void UpdateComponent(ref UnitImage.BaseType moveComponent, ref UnitImage.TopType combatComponent)
        {
            UnitImage.BaseType tempBase;
            UnitImage.TopType tempTop;
            UnitImage.OtherType tempOther;
            UnitImage.StringToImageType(GetSlotType(), out tempBase, out tempTop, out tempOther);
            if (tempBase != UnitImage.BaseType.ERROR) moveComponent = tempBase;
            if (tempTop != UnitImage.TopType.ERROR) combatComponent = tempTop;
        }

        internal string GetSlotType()
        {
            ComboBoxItem cbi = selectBox.SelectedItem as ComboBoxItem;
            return GetSlotType(cbi);
        }

        /// <summary>
        /// Linear search comparing each item's type text; 0 is returned when nothing matches.
        /// </summary>
        private int GetSelectBoxTypeIndex(string aType)
        {
            for (int i = 0; i < selectBox.Items.Count; i++)
            {
                string slotType = GetSlotType(selectBox.Items[i]);
                if (slotType != null && slotType == aType) return i;
            }
            return 0;
        }

        /// <summary>
        /// Reads the type back from the layout MakeSelectLine builds: child 0 holds the category
        /// prefix and child 1 the bare type, so changing that order breaks this lookup. Any other
        /// item shape yields null.
        /// </summary>
        private string GetSlotType(object aCbi)
        {
            ComboBoxItem cbi = aCbi as ComboBoxItem;
            if (cbi == null) return null;
            StackPanel sp = cbi.Content as StackPanel;
            if (sp == null) return null;
            TextBlock type = sp.Children[1] as TextBlock;
            if (type == null) return null;
            return type.Text;
        }

        private ComboBoxItem MakeSelectLine(string aCategory, string aType)
        {
            ComboBoxItem cbi = new ComboBoxItem();
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            sp.Children.Add(new TextBlock() { Name = "cat", FontSize = 18, Foreground = Brushes.Blue, FontWeight = System.Windows.FontWeights.Bold, Text = aCategory + ": " });
            sp.Children.Add(new TextBlock() { Name = "type", FontSize = 18, Foreground = Brushes.Blue, FontWeight = System.Windows.FontWeights.Bold, Text = aType });
            cbi.Content = sp;
            return cbi;
        }

        /// <summary>
        /// Runs only after construction. It reloads the slot from the current side, refreshes the
        /// lines, lets the owner update its summary and its location slot, then draws the new type
        /// at MEDIUM size.
        /// </summary>
        private void selectBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ignoreEvent) return;
            string selectedType = GetSlotType(selectBox.SelectedItem);
            if (selectedType == null) return;
            PlayerItem pi = Work.Players.GetSide(mCurSide);
            // The slot is looked up by type text in the side's full list, not taken from the one
            // passed to the constructor.
            mPsi = pi.SlotsValue.GetType(selectedType);
            SetOtherLines();
            UpdateCallerLines();
            UpdateLocalProduction(selectedType, this);
            ReplaceRectangle(selectedType, UnitImage.FigureSize.MEDIUM, mCurSide);
        }

        /// <summary>
        /// Clears the canvas first, so the new image replaces every child, including the one added
        /// at construction.
        /// </summary>
        public void ReplaceRectangle(string aType, UnitImage.FigureSize aSize, Side aOwner)
        {
            Rectangle rect = UnitImage.StringToImageRectangle(aType, aSize, aOwner);
            gc.Children.Clear();
            gc.Children.Add(rect);
            int x = (int)((gc.Width - rect.Width) / 2);
            int y = (int)((gc.Height - rect.Height) / 2);
            RectCanvas.SetPosition(rect, x, y);
        }
    }
}
