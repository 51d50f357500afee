/*
 * Plays one side's turn for the computer by running an operation over every board hex. For each of
 * that side's units on a hex, it may first ask to move into an empty adjacent hex. It then attacks
 * the first adjacent enemy hex whose first unit is weaker. Moves and attacks are handed back
 * through the two delegates supplied at construction. Before each call it sets the moving unit,
 * and for moves the destination and a victory-condition snapshot, in Utility.Work.
 */
using System;
using NLog;
using TacticsLib;
using static TacticsLib.Utility;
using WpfGameLib;

namespace Tactics
{
    public class ComputerPlayerTurn
    {
        private BoardUc mComBoardUc;
        private Action<object> mHandleWaitState;
        private Action<UnitItem, GameHex> mAttackEnemy;

        public ComputerPlayerTurn(BoardUc aComBoard, Action<object> aHandleWaitState, Action<UnitItem, GameHex> aAttackEnemy)
        {
            mComBoardUc = aComBoard;
            mAttackEnemy = aAttackEnemy;
            mHandleWaitState = aHandleWaitState;
        }

        public void DoRound(Side aSide)
        {
            // The board canvas and board control are packed so OperMoveAttackAdjacent can check
            // their types. The fourth argument is a bare placeholder object.
            GeneralArg ga = new GeneralArg(aSide, mComBoardUc.gc, mComBoardUc, new object());
            Utility.Work.Board.ForAllHexes(OperMoveAttackAdjacent, ga);
        }
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true when the packed arguments lack the expected types, and false on every other
        /// path.
        /// </summary>
        public bool OperMoveAttackAdjacent(GameHex aHex, GeneralArg aObject)
        {
            Side? side = aObject?.Arg1 as Side?;
            if (!side.HasValue)
                return true;
            Side curSide = side.Value;
            if (!(aObject?.Arg2 is RectCanvas))
                return true;
            if (!(aObject?.Arg3 is BoardUc))
                return true;
            if (aHex.Units.Count < 1)
                return false;
            var curUnits = aHex.Units.FindAll(x => x.Owner == curSide);
            if (curUnits.Count < 1)
                return false;
            foreach(var curUnit in curUnits)
            {
                var adjacentHexes = Utility.Work.Board.GetAdjacentHexesToUnit(curUnit);
                // first move 
                if (aHex.Loc == null || curUnits.Count > 1)
                {
                    foreach (var ah in adjacentHexes)
                    {
                        if (ah.Loc == null) continue;
                        if (ah.Units.Count < 1)
                        {
                            curUnit.MovePoints = 0;
                            Utility.SaveVictory = new VictoryCondition(Utility.Work.Victory);
                            Utility.Work.mMovingUnit = curUnit;
                            Utility.Work.mDestinationHex = ah;
                            WaitStateWithArg wsa = new WaitStateWithArg(Utility.WaitState.MOVE_SETUP, null, null, null);
                            mHandleWaitState(new WaitStateWithArgList(wsa, null, null, null, null, null));
                            break;
                        }
                    }

                }

                // then attack
                foreach (var ah in adjacentHexes)
                {
                    if (ah.ContainsOtherFactionUnit(Utility.SideToFaction(curSide)))
                    {
                        var otherUnit = ah.Units[0];
                        if (curUnit.Strength > otherUnit.Strength)
                        {
                            Utility.Work.mMovingUnit = curUnit;
                            mAttackEnemy(curUnit, ah);
                            break;
                        }
                    }
                }
            }

            return false;
        }
    }
}
