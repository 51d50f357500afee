/*
 * Bundles a wait state with up to two untyped arguments and an optional hex list, so a pending
 * step and its data travel as one value. Both constructors set NextState to END_CHECKS, so callers
 * change it when another state should follow.
 */
using System.Collections.Generic;

namespace TacticsLib
{
	public class WaitStateWithArg
	{
        public Utility.WaitState CurrentState { get; set; }
        public Utility.WaitState NextState { get; set; }
        public object OtherArg1 { get; set; }
        public object OtherArg2 { get; set; }
        public List<GameHex> GameSquareListArg { get; set; }

        public WaitStateWithArg(Utility.WaitState aCurrentState, object aArg1 = null)
        {
            CurrentState = aCurrentState;
            NextState = Utility.WaitState.END_CHECKS;
            OtherArg1 = aArg1;
            OtherArg2 = null;
            GameSquareListArg = null;
        }

        public WaitStateWithArg(Utility.WaitState aCurrentState, object aArg1, object aArg2, List<GameHex> aGameSquareListArg = null)
        {
            CurrentState = aCurrentState;
            NextState = Utility.WaitState.END_CHECKS;
            OtherArg1 = aArg1;
            OtherArg2 = aArg2;
            GameSquareListArg = aGameSquareListArg;
        }

        public override string ToString()
        {
            // Arguments appear only as "set" or "null", so their contents never reach this text.
            return "wsa: CurrentState=" + CurrentState + ", GameSquareArg=, OtherArg1=" + (OtherArg1 != null ? "set" : "null") + ", OtherArg2=" + (OtherArg2 != null ? "set" : "null");
        }
	}
}
