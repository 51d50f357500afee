/*
 * Checks the static tables of ProductionSlotItem: supply cost per strength point, movement rate
 * and the category of a slot type name. It also checks that ProductionSlotList.GetCategoryList
 * filters one category, in store order, into separate items.
 */
using TacticsLib;
using Xunit;

namespace TacticsLib.Tests
{
    public class ProductionTests
    {
        [Fact]
        public void RepairAndBuildCostIsTheCombatPlusTheMovementCostPerStrengthPoint()
        {
            // The cost adds the combat part's cost to the movement part's cost: ARTY 3 plus WHEEL
            // 4 gives 7.
            Assert.Equal(3 + 4, ProductionSlotItem.GetSupplyPerSp(UnitImage.TopType.ARTY, UnitImage.BaseType.WHEEL));
            // INF 2 plus TRACK 5 gives 7, so different pairs can share a cost.
            Assert.Equal(2 + 5, ProductionSlotItem.GetSupplyPerSp(UnitImage.TopType.INF, UnitImage.BaseType.TRACK));
            // TANK 4 plus STA 1 gives 5.
            Assert.Equal(4 + 1, ProductionSlotItem.GetSupplyPerSp(UnitImage.TopType.TANK, UnitImage.BaseType.STA));
            // A missing part makes the cost too high to build with (the window asks for both).
            Assert.True(ProductionSlotItem.GetSupplyPerSp(UnitImage.TopType.ERROR, UnitImage.BaseType.FOOT) > 10);
        }

        [Fact]
        public void ABuiltUnitMovesAsItsMovementComponentAllows()
        {
            Assert.Equal(ProductionSlotItem.MOVE_WHEEL_RATE, ProductionSlotItem.GetMovementRate(UnitImage.BaseType.WHEEL));
            Assert.Equal(ProductionSlotItem.MOVE_TRACK_RATE, ProductionSlotItem.GetMovementRate(UnitImage.BaseType.TRACK));
            // A missing movement part gives rate 0 rather than an error.
            Assert.Equal(0, ProductionSlotItem.GetMovementRate(UnitImage.BaseType.ERROR));
        }

        [Fact]
        public void SlotTypesFallIntoTheirCategories()
        {
            // Categories come from exact type names: Mechanized is a movement part, Artillery a
            // combat part and Supplies neither.
            Assert.Equal(ProductionSlotItem.CAT_MOVE, ProductionSlotItem.TypeToCategory("Mechanized"));
            Assert.Equal(ProductionSlotItem.CAT_COMBAT, ProductionSlotItem.TypeToCategory("Artillery"));
            Assert.Equal(ProductionSlotItem.CAT_OTHER, ProductionSlotItem.TypeToCategory("Supplies"));
            // Lowercase "artillery" gives null, so the name match is case-sensitive.
            Assert.Null(ProductionSlotItem.TypeToCategory("artillery"));
        }

        [Fact]
        public void TheBuildRowsOfferCopiesOfTheStoresOfOneCategoryInStoreOrder()
        {
            // Four stores, in this order, mixing all three categories. The second constructor
            // argument is the amount, as the check at the end shows.
            var stores = new ProductionSlotList();
            stores.AddItem(new ProductionSlotItem("Motorized", 1, 0, 100));
            stores.AddItem(new ProductionSlotItem("Artillery", 1, 0, 100));
            stores.AddItem(new ProductionSlotItem("Supplies", 500, 0, 0));
            stores.AddItem(new ProductionSlotItem("Infantry", 1, 0, 100));

            // Only Artillery and Infantry are combat. Motorized (movement) and Supplies (other)
            // are skipped, and the two kept keep their store order even though Infantry comes
            // last.
            var combat = stores.GetCategoryList(ProductionSlotItem.CAT_COMBAT);

            Assert.Equal(new[] { "Artillery", "Infantry" }, new[] { combat.GetItem(0).TypeValue, combat.GetItem(1).TypeValue });
            Assert.Equal(2, combat.GetCount());
            // Zeroing the amount on the category list's item leaves the store's Artillery at 1.
            // The list therefore holds copies, and editing a build row does not change the stores.
            combat.GetItem(0).AmountValue = 0;
            Assert.Equal(1, stores.GetType("Artillery").AmountValue);
        }
    }
}
