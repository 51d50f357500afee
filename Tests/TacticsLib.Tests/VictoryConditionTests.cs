/*
 * Checks VictoryCondition on hand-built objectives. AllConditionsFulFilled decides when a level
 * ends, TimeOutAll settles open objectives, and GetObjectiveScore totals the scores.
 */
using System.Collections.Generic;
using TacticsLib;
using Xunit;
using static TacticsLib.Utility;

namespace TacticsLib.Tests
{
    public class VictoryConditionTests
    {
        /// <summary>
        /// Makes an undecided objective held by aSide. The remaining arguments are fixed and the
        /// same for every test.
        /// </summary>
        private static VictoryConditionItem Item(string aName, Side aSide, bool aCompleted = false, int aScore = 0)
        {
            return new VictoryConditionItem(aName, TriState.UNDECIDED, aCompleted, "cityMed", aSide, aScore, "", VictoryConditionItem.VictoryType.ANY);
        }

        [Fact]
        public void TheLevelEndsOnlyWhenEveryObjectiveIsDecided()
        {
            var victory = new VictoryCondition();
            // This objective is completed and failed.
            victory.Items.Add(Item("HQ", Side.BLACK, aCompleted: true, aScore: -10));
            victory.Items[0].IsSuccess = TriState.FAIL;
            victory.Items.Add(Item(VictoryCondition.ENEMIES_CONDITION, Side.BLACK));
            // The second objective is still open, so the level has not ended. Only its IsCompleted
            // changes before the result turns true, even though it stays UNDECIDED.
            Assert.False(victory.AllConditionsFulFilled());

            victory.Items[1].IsCompleted = true;
            Assert.True(victory.AllConditionsFulFilled());
        }

        [Fact]
        public void TimeOutSettlesOpenObjectivesByTheSideHoldingThemAndKeepsDecidedOnes()
        {
            var victory = new VictoryCondition();
            victory.Items.Add(Item("London", Side.WHITE));
            victory.Items.Add(Item("Paris", Side.BLACK));
            victory.Items.Add(Item(VictoryCondition.ARMY_SIZE_CONDITION, Side.OTHER));
            victory.Items.Add(Item("HQ", Side.BLACK, aCompleted: true, aScore: 10));

            // The four items cover white-held, black-held, OTHER-held and already-completed
            // objectives.
            victory.TimeOutAll();

            Assert.All(victory.Items, x => Assert.True(x.IsCompleted));
            // London, held by WHITE, becomes SUCCESS and Paris, held by BLACK, becomes FAIL. The
            // army-size item held by OTHER and the completed HQ both stay UNDECIDED.
            Assert.Equal(new List<TriState> { TriState.SUCCESS, TriState.FAIL, TriState.UNDECIDED, TriState.UNDECIDED },
                victory.Items.ConvertAll(x => x.IsSuccess));
            // Paris gets −10 and the army-size item 0, while the HQ keeps its 10. The expected
            // total of 10 equals 10 − 10 + 0 + 10.
            Assert.Equal(new List<int> { 10, -10, 0, 10 }, victory.Items.ConvertAll(x => x.Score));
            // The victory window's total: failures subtract.
            Assert.Equal(10, victory.GetObjectiveScore());
        }
    }
}
