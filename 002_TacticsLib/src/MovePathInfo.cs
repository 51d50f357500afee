/*
 * Holds a movement route as grid points in (column, row) order plus its total cost, which GameHex
 * compares with a unit's move points to pick a hex's highlight. Paths come from the list-and-cost
 * constructor, a copy, or FromHexes.
 */
using NLog;
using System.Collections.Generic;
using System.Windows;

namespace TacticsLib
{
    public class MovePathInfo
    {
        public List<Point> Points;     // midpoint list: (col, row)
        public int MoveCost;
        public MovePathInfo()
        {
            Points = new List<Point>();
            MoveCost = 0;
        }
        public MovePathInfo(List<Point> aPoints, int aMoveCost)
        {
            Points = aPoints;
            MoveCost = aMoveCost;
        }
        /// <summary>
        /// A null source gives an empty path with cost 0, and a negative source cost is also copied
        /// as 0.
        /// </summary>
        public MovePathInfo(MovePathInfo aFrom)  // deep copy
        {
            Points = new List<Point>();
            if (aFrom != null && aFrom.Points.Count > 0)
                Points.AddRange(aFrom.Points);
            MoveCost = 0;
            if (aFrom != null && aFrom.MoveCost > 0)
                MoveCost = aFrom.MoveCost;
        }
        public override string ToString()
        {
            return ("MoveCost=" + this.MoveCost + ", Points=[" + this.Points.Count + "]");
        }
        /// <summary>
        /// The cost is the number of hexes in the list, so three hexes give MoveCost 3, with points
        /// kept in list order.
        /// </summary>
        internal static MovePathInfo FromHexes(List<GameHex> hexes)
        {
            int cost = hexes.Count;
            List<Point> points = new List<Point>();
            foreach (GameHex gh in hexes)
                points.Add(new Point(gh.Col, gh.Row));
            return new MovePathInfo(points, cost);
        }
    }
}
