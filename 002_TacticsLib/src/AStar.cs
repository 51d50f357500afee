using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using static TacticsLib.Utility;

namespace TacticsLib
{
    /// <summary>
    /// An A* search across the game board.
    /// </summary>
    public static class AStar
    {
        /// <summary>
        /// Both lists are rebuilt at the start of every DeterminePath call. BackTrack reads
        /// mClosedList afterwards, so it must run after the search and before the next one.
        /// </summary>
        public static List<AStarTile> mOpenList;
        public static List<AStarTile> mClosedList;

        // this is the "end result" of our entire A-Star search.
        // The rest of the code is helper functions to accquire this
        // information.

        /// <summary>
        /// A* search
        /// </summary>
        /// <param name="aBoard">The board on which the path is to be determined.</param>
        /// <param name="aFromRow">The row of the hex which this path will search from.</param>
        /// <param name="aFromCol">The column of the hex which this path will search from.</param>
        /// <param name="aToRow">The row of the hex which this path will try to search to.</param>
        /// <param name="aToCol">The column of the hex which this path will try to search to.</param>
        /// <param name="aOurFaction">The faction of the one whom will search a path along this board.</param>
        /// <returns>Returns a list of hexes indicating the most effective path to a hex.</returns>
        public static List<GameHex> DeterminePath(GameBoard aBoard,
            int aFromRow, int aFromCol,
            int aToRow, int aToCol,
            Faction aOurFaction)
        {
            List<GameHex> final = new List<GameHex>();

            mOpenList = new List<AStarTile>();
            mClosedList = new List<AStarTile>();

            // get our from/to information.
            GameHex fromHex = aBoard.GetHex(aFromRow, aFromCol);
            GameHex toHex = aBoard.GetHex(aToRow, aToCol);

            // Stage 1.
            AStarTile start = new AStarTile(fromHex);
            // RoughCost sums the column and row differences. For example, from column 2, row 3 to
            // column 5, row 1 it gives 3 + 2 = 5.
            start.H = RoughCost(fromHex.Col, fromHex.Row, toHex.Col, toHex.Row);
            start.F = start.G + start.H;

            // add first to open
            mOpenList.Add(start);

            bool ended = false;

            // Stage 2.
            while (mOpenList.Count > 0)
            {
                // get the tile that has the lowest F.
                AStarTile working = GetLowestFValue();
                // A tile leaves the open list before it is expanded, so it is never expanded
                // again.
                mOpenList.Remove(working);
                mClosedList.Add(working);

                // Check the adjacent 6 neighboring pts.
                foreach (Ring.CompassDir dir in System.Enum.GetValues(typeof(Ring.CompassDir)))
                {
                    Point consideredPoint = Ring.GetPointInDir(
                        working.Hex.Row, working.Hex.Col,
                        dir, 1);

                    // The point from Ring holds the column in X and the row in Y, so Y goes to the
                    // row argument and X to the column argument.
                    GameHex consideredHex = aBoard.GetHex((int)consideredPoint.Y, (int)consideredPoint.X);
                    // Off-board hexes come back null and are skipped, as are hexes this faction
                    // cannot enter.
                    if(consideredHex != null && !consideredHex.IsImpassible(aOurFaction))
                        if (mClosedList.Find(x => x.R == consideredHex.Row && x.C == consideredHex.Col) == null)
                        {
                            // if it's not in the open list, add it and compute costs.
                            // else, check if the F cost is lower w/ this path - if so,
                            //  recalc costs.
                            AStarTile consideredTile = mOpenList.Find(x => x.R == consideredHex.Row && x.C == consideredHex.Col);
                            // Every step costs the same, so G is the number of steps taken from
                            // the start hex.
                            int moveCost = 1;
                            int G = working.G + moveCost;
                            int H = RoughCost(consideredHex.Col, consideredHex.Row, toHex.Col, toHex.Row);
                            int F = G + H;

                            if (consideredTile == null) // new
                            {
                                consideredTile = new AStarTile(consideredHex);
                                consideredTile.G = G;
                                consideredTile.H = H;
                                consideredTile.F = F;
                                mOpenList.Add(consideredTile);
                            }
                            else // already on the open list, check cost of F
                            {
                                // H is the same for a given hex on every visit, so a lower F here
                                // always means a lower G, that is, a shorter route from the start.
                                if (F < consideredTile.F)
                                {
                                    // set cost.
                                    consideredTile.G = G;
                                    consideredTile.H = H;
                                    consideredTile.F = F;
                                }
                            }

                            // The goal is tested as soon as it is seen as a neighbour, not when it
                            // is taken off the open list. It is moved to the closed list here so
                            // that BackTrack can find it there.
                            if (consideredHex.Row == toHex.Row && consideredHex.Col == toHex.Col)
                            {
                                ended = true;
                                mOpenList.Remove(consideredTile);
                                mClosedList.Add(consideredTile);
                                break;
                            }
                        }
                }

                // break out of our while loop cleanly.
                if (ended) break;
            }

            // When the goal was never reached, the empty list made above is returned.
            if (ended)
            {
                final = BackTrack(aBoard, toHex, fromHex, aOurFaction);
            }

            return final;
        }

        /// <summary>
        /// Loops through OpenList to find and return the A-Star tile
        /// with the lowest F value.
        /// </summary>
        /// <returns>return tile with lowest F</returns>
        private static AStarTile GetLowestFValue()
        {
            int lowestF = 9999;
            int relevantGValue = -1;
            AStarTile final = null;

            foreach (AStarTile cnt in mOpenList)
                if (cnt.F < lowestF || (cnt.F == lowestF && cnt.G > relevantGValue))
                {
                    lowestF = cnt.F;
                    relevantGValue = cnt.G;
                    final = cnt;
                }

            return final;
        }

        /// <summary>
        /// Walks back from the end hex to the start hex through the closed list,
        /// always stepping to a neighbour with a lower G value.
        /// </summary>
        /// <param name="aBoard">The board on which the path was searched.</param>
        /// <param name="endHex">The hex the path ends at.</param>
        /// <param name="startHex">The hex the path starts from.</param>
        /// <param name="aOurFaction">The faction searching the path.</param>
        /// <returns>The path from start to end, or an empty list if the search failed.</returns>
        private static List<GameHex> BackTrack(GameBoard aBoard,
            GameHex endHex, GameHex startHex, Faction aOurFaction)
        {
            List<GameHex> final = new List<GameHex>();
            List<GameHex> partTwo = new List<GameHex>();

            // The end tile is missing only when the goal was never closed. In that case the empty
            // list is returned.
            AStarTile backtrack = mClosedList.Find(x => x.R == endHex.Row && x.C == endHex.Col);

            if (backtrack == null) // meaning the search failed.
            {
                return final; // empty
            }

            // partTwo is built from the goal back to the start, so the goal goes in first.
            partTwo.Add(backtrack.Hex);

            GameHex lookingToBackTrackTo = endHex;
            int recentClosestG = backtrack.G;
            backtrack = null;

            // Walk from the goal back to the start, each time stepping to a passable neighbour on
            // the closed list whose G is strictly lower than the last one taken. Because G only
            // falls, no hex is added twice. The foreach may take several steps in one sweep of the
            // six directions, since it keeps scanning from the new hex.
            while (lookingToBackTrackTo.Row != startHex.Row ||
                lookingToBackTrackTo.Col != startHex.Col)
                foreach (Ring.CompassDir dir in Enum.GetValues(typeof(Ring.CompassDir)))
                {
                    Point consideredPoint = Ring.GetPointInDir(
                        lookingToBackTrackTo.Row, lookingToBackTrackTo.Col,
                        dir, 1);

                    GameHex consideredHex = aBoard.GetHex((int)consideredPoint.Y, (int)consideredPoint.X);
                    if(consideredHex != null && !consideredHex.IsImpassible(aOurFaction))
                    {
                        backtrack = mClosedList.Find(x => x.R == consideredHex.Row && x.C == consideredHex.Col);
                        if(backtrack != null && backtrack.G < recentClosestG)
                        {
                            recentClosestG = backtrack.G;
                            partTwo.Add(consideredHex);
                            lookingToBackTrackTo = consideredHex;
                        }
                    }
                }

            // Reverse partTwo so the result runs from start to goal, with both ends included.
            for (int cnt = partTwo.Count - 1; cnt >= 0; --cnt)
                final.Add(partTwo[cnt]);

            return final;
        }

        /// <summary>
        /// Returns a rough 'cost' for moving from position x1, y1 to x2, y2 without considering terrain.
        /// </summary>
        /// <param name="x1">The starting column.</param>
        /// <param name="y1">The starting row.</param>
        /// <param name="x2">The target column.</param>
        /// <param name="y2">The target row.</param>
        /// <returns>Returns an integer value indicating the approximate cost of moving from (col1,row1) to (col2,row2).</returns>
        public static int RoughCost(int x1, int y1, int x2, int y2)
        {
            // this helper method gets the cost of moving roughly from x1,y1 to x2,y2
            // without taking terrain into consideration.
            return Math.Abs(x1 - x2) + Math.Abs(y1 - y2);
        }
    }

    /// <summary>
    /// A Star Tile :D
    /// </summary>
    public class AStarTile
    {
        public int R;
        public int C;
        public int F;
        public int G;
        public int H;
        public GameHex Hex;

        /// <summary>
        /// Creates a tile for the given hex with zeroed costs.
        /// </summary>
        /// <param name="aHex">The hex this tile stands for.</param>
        public AStarTile(GameHex aHex)
        {
            // Costs start at zero, so the start tile has G = 0 and F equals its H.
            F = 0;
            G = 0;
            H = 0;

            R = aHex.Row;
            C = aHex.Col;
            Hex = aHex;
        }

        /// <summary>
        /// Describes the tile's position, costs and hex.
        /// </summary>
        /// <returns>A readable description of the tile.</returns>
        public override string ToString()
        {
            return "R=" + R + ", C=" + C + "   F=" + F + ", G=" + G + ", H=" + H + "  Hex=" +
                        (Hex != null ? "[" + Hex.Row + "," + Hex.Col + "]" : "null");
        }

    }
}
