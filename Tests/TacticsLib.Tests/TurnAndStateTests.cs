/*
 * Covers four areas: PlayerList's lookup of the current side, a check on the shipped scn.xml that
 * the standard game's reinforcement arrives beside an empty Paris, the queue behaviour of
 * WaitStateWithArgList, and the hex rings RingList builds. The XML test reads hex positions and
 * the event's arguments as (column, row) points and uses ring 1 as the set of neighbour offsets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using TacticsLib;
using Xunit;
using static TacticsLib.Utility;

namespace TacticsLib.Tests
{
    public class TurnAndStateTests
    {
        [Fact]
        public void EndTurnProducesForTheCurrentPlayersSide()
        {
            // As MainWindow.EndTurnAction finds the stores to produce into.
            var players = PlayerList.CreatePlayers();
            // A freshly created PlayerList has a current index that points at no player, so the
            // side is UNKNOWN and GetItem gives null instead of throwing.
            Assert.Equal(Side.UNKNOWN, players.GetCurrentSide());
            Assert.Null(players.GetItem(players.CurIdxValue));

            // Index 0 is the white player, named "US/UK".
            players.CurIdxValue = 0;
            var current = players.GetSide(players.GetCurrentSide());
            Assert.Equal(Side.WHITE, current.SideValue);
            Assert.Equal("US/UK", current.NameValue);
            Assert.Equal(Side.BLACK, players.GetSide(Side.BLACK).SideValue);
            // A side that no player holds gives null.
            Assert.Null(players.GetSide(Side.OTHER));
        }

        [Fact]
        public void TheStandardGamesReinforcementArrivesBesideAnEmptyParisForTheComputerToMoveIn()
        {
            // scn.xml is copied beside the tests.
            var level = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scn.xml"));
            // Keyed by (Col, Row). ToDictionary throws on a repeated coordinate, so the level must
            // also list each hex once.
            var hexes = level.Descendants("GameHex").ToDictionary(h => new Point((int)h.Element("Col"), (int)h.Element("Row")));
            // Hexes without a Loc yield null through ?. and are skipped. Single then requires
            // exactly one hex named Paris.
            var paris = hexes.Values.Single(h => (string)h.Element("Loc")?.Element("Name") == "Paris");
            // Exactly one ADDUNIT event must exist, or Single throws.
            var reinforcement = level.Descendants("EventItem").Single(e => (string)e.Element("ETypeValue") == "ADDUNIT");
            // EventList reads StringArg1 as the column and StringArg2 as the row.
            var arrival = new Point((int)reinforcement.Element("StringArg1Value"), (int)reinforcement.Element("StringArg2Value"));

            // ComputerPlayerTurn moves a unit that is not in a city into a neighbouring city with no units.
            Assert.Null(hexes[arrival].Element("Loc"));
            // Paris minus the arrival hex must be a ring-1 offset. For example, an offset of (1,
            // 0) puts Paris one column right of the arrival, so the two are neighbours.
            Assert.Contains(new Point((int)paris.Element("Col") - arrival.X, (int)paris.Element("Row") - arrival.Y), new RingList(1)[1].Hexes);
            // Paris must have a Units element with no children, so the computer can move in.
            Assert.Empty(paris.Element("Units").Elements());
        }

        [Fact]
        public void TheWaitPopperTakesStatesInOrderUntilTheChainIsEmpty()
        {
            // The end of a level, as MainWindow.EndGameList queues it.
            var chain = new WaitStateWithArgList(
                new WaitStateWithArg(WaitState.ENDGAME),
                new WaitStateWithArg(WaitState.PREGAME),
                new WaitStateWithArg(WaitState.SHOW_CURRENT_BOARD));

            // MoveFirstItemToCompleted returns the item it moved, here ENDGAME, and PREGAME
            // becomes the first item.
            Assert.Equal(WaitState.ENDGAME, chain.MoveFirstItemToCompleted().CurrentState);
            Assert.Equal(WaitState.PREGAME, chain.GetFirstItem().CurrentState);
            Assert.Equal(2, chain.GetCount());
            Assert.Single(chain.CompletedItems);

            // These two calls move PREGAME and SHOW_CURRENT_BOARD. The third call finds the chain
            // empty, returns null and adds nothing, so the completed list stays at 3.
            chain.MoveFirstItemToCompleted();
            chain.MoveFirstItemToCompleted();
            Assert.Null(chain.MoveFirstItemToCompleted());
            Assert.Null(chain.GetFirstItem());
            Assert.Equal(3, chain.CompletedItems.Count);
        }

        [Fact]
        public void AMoveStepReplacesWhatWasQueued()
        {
            // As MainWindow.MoveFromToHex queues the next hex of a move.
            var chain = new WaitStateWithArgList(new WaitStateWithArg(WaitState.MOVE_HEX), new WaitStateWithArg(WaitState.SHOW_CURRENT_BOARD));
            // After this call MOVE_HEX is completed and SHOW_CURRENT_BOARD is still queued.
            chain.MoveFirstItemToCompleted();
            // Clear empties both lists; the completed list is checked to be empty below.
            chain.Clear();
            // CurrentItems is modified directly. Items stay in the order added, and each one
            // carries its two string arguments.
            chain.CurrentItems.Add(new WaitStateWithArg(WaitState.HMOVE_SHIP, "from", "to"));
            chain.CurrentItems.Add(new WaitStateWithArg(WaitState.HTELEPORT_SHIP, "from", "to"));

            Assert.Empty(chain.CompletedItems);
            Assert.Equal(2, chain.GetCount());
            var first = chain.GetFirstItem();
            Assert.Equal(WaitState.HMOVE_SHIP, first.CurrentState);
            Assert.Equal("from", first.OtherArg1);
            Assert.Equal("to", first.OtherArg2);
        }

        [Fact]
        public void RingDHoldsTheSixDHexesAtDistanceD()
        {
            // Builds rings 0 through 18.
            var rings = new RingList(18);
            // Ring 0 holds only the origin.
            Assert.Equal(new[] { new Point(0, 0) }, rings[0].Hexes);
            // Ring 1 is the six neighbours (col, row) that movement and attacks use.
            Assert.True(new HashSet<Point>(rings[1].Hexes).SetEquals(new[] { new Point(-1, -1), new Point(0, -1), new Point(1, 0), new Point(1, 1), new Point(0, 1), new Point(-1, 0) }));
            // From ring 2 onwards only the count and the distance are checked, not exact
            // coordinates.
            for (int d = 2; d <= 18; d++)
            {
                var hexes = rings[d].Hexes;
                // Ring d has 6·d distinct hexes; ring 2, for example, has 12. With the distance
                // rule below, (2, 1) lies on ring 2 because max(2, 1, 1) = 2.
                Assert.Equal(6 * d, hexes.Distinct().Count());
                // On this board the distance of (col, row) is the largest of |col|, |row| and |col - row|.
                Assert.All(hexes, p => Assert.Equal(d, new[] { System.Math.Abs(p.X), System.Math.Abs(p.Y), System.Math.Abs(p.X - p.Y) }.Max()));
            }
            // An index past the last ring built gives null rather than throwing.
            Assert.Null(rings[19]);
        }
    }
}
