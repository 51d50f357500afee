/*
 * Records one victory condition: its name, the figure and side it concerns, its score,
 * description, victory type and a three-way result plus a completion flag. It can be built from
 * defaults, from explicit values or by copying another instance. MarkTimedOut resolves a condition
 * still open when time runs out, choosing the result and score from SideValue and leaving finished
 * conditions unchanged.
 */
namespace TacticsLib
{
	public class VictoryConditionItem
	{
        public const string TARGETPARIS = "Paris";
        public enum VictoryType
        {
            ALLIED_ONLY,
            ANY,
        };

        public string Name { get; set; }

        /// <summary>
        /// SUCCESS, FAIL or UNDECIDED
        /// </summary>
        public Utility.TriState IsSuccess { get; set; }

        public string FigureName { get; set; }

        public bool IsCompleted { get; set; }

        public Utility.Side SideValue { get; set; }

        public int Score { get; set; }

        public string Description { get; set; }

        public VictoryType VicType { get; set; }

        /// <summary>
        /// Starts as an open condition: result UNDECIDED, not completed, side OTHER, score 0, empty
        /// strings and type ANY.
        /// </summary>
        public VictoryConditionItem()
        {
            Name = "";
            IsSuccess = Utility.TriState.UNDECIDED;
            IsCompleted = false;
            FigureName = "";
            SideValue = Utility.Side.OTHER;
            Score = 0;
            Description = "";
            VicType = VictoryType.ANY;
        }

        public VictoryConditionItem(string aName, Utility.TriState aIsSuccess, bool aIsCompleted, string aFigureName, Utility.Side aSide, int aScore, string aDescription, VictoryType aVicType)
        {
            Name = aName;
            IsSuccess = aIsSuccess;
            IsCompleted = aIsCompleted;
            FigureName = aFigureName;
            SideValue = aSide;
            Score = aScore;
            Description = aDescription;
            VicType = aVicType;
        }

        /// <summary>
        /// Copies every property, so the new item starts in the same result and completion state as
        /// aFrom.
        /// </summary>
        public VictoryConditionItem(VictoryConditionItem aFrom)
        {
            Name = aFrom.Name;
            IsSuccess = aFrom.IsSuccess;
            IsCompleted = aFrom.IsCompleted;
            FigureName = aFrom.FigureName;
            SideValue = aFrom.SideValue;
            Score = aFrom.Score;
            Description = aFrom.Description;
            VicType = aFrom.VicType;
        }

        /// <summary>
        /// Completes an open condition by its side: WHITE gives SUCCESS and score 10, BLACK gives
        /// FAIL and score -10, and any other side gives UNDECIDED and score 0.
        /// </summary>
        public void MarkTimedOut()
        {
            // A completed condition keeps its result and score, so calling this again or after a
            // real outcome changes nothing.
            if(IsCompleted)     // Already has a result
            {
                return;
            }
            IsCompleted = true;
            if(SideValue == Utility.Side.WHITE)
            {
                IsSuccess = Utility.TriState.SUCCESS;
                Score = 10;
            }
            else if(SideValue == Utility.Side.BLACK)
            {
                IsSuccess = Utility.TriState.FAIL;
                Score = -10;
            }
            else
            {
                IsSuccess = Utility.TriState.UNDECIDED;
                Score = 0;
            }
        }
	}
}
