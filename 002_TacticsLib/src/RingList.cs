/*
 * Lists hexes grouped by distance from an origin at (0, 0). RingList holds one Ring for each
 * distance from 0 up to the requested one, and each Ring lists the offsets at exactly that
 * distance. Points keep the column in X and the row in Y. OffsetInDirection maps each of the six
 * compass directions to a row and column step, and GetPointInDir scales that step by a distance.
 */
using CommonLib;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;

namespace TacticsLib {
  public class RingList {
    private List<Ring> mRings;
    [XmlIgnore]
    public Ring this[int index] {
      get {
        if (index < 0 || index >= mRings.Count) return null;
        return mRings[index];
      }
      set {
        if (index < 0 || index >= mRings.Count) return;
        mRings[index] = value;
      }
    }
      
    public RingList() { mRings = new List<Ring>(); }
    public RingList(int aDist) {
      mRings = new List<Ring>();
      // The loop is inclusive, so there are aDist + 1 rings and index i holds the ring at distance
      // i.
      for (int i = 0; i <= aDist; i++) { mRings.Add(new Ring(i)); }
    }
    public IEnumerator GetEnumerator() { foreach (var ring in mRings) { yield return ring; } }
  }

  public class Ring {
    public List<Point> Hexes;

    public Ring() { Hexes = new List<Point>(); }

    public Ring(int aDist) {
      Hexes = new List<Point>();
      // A distance of zero or below gives just the origin. Distance 1 lists the six neighbours in
      // the order N, NE, SE, S, SW, NW.
      if (aDist < 1) { Hexes.Add(new Point(0, 0)); return; }
      if (aDist == 1) {
        Hexes.Add(GetPointInDir(0, 0, CompassDir.N, 1));
        Hexes.Add(GetPointInDir(0, 0, CompassDir.NE, 1));
        Hexes.Add(GetPointInDir(0, 0, CompassDir.SE, 1));
        Hexes.Add(GetPointInDir(0, 0, CompassDir.S, 1));
        Hexes.Add(GetPointInDir(0, 0, CompassDir.SW, 1));
        Hexes.Add(GetPointInDir(0, 0, CompassDir.NW, 1));
        return;
      }
      Hexes = CreateRingAtDist(0, 0, aDist);
    }

    private List<Point> CreateRingAtDist(int aRow, int aCol, int aDist) {
      List<Point> rpts = new List<Point>();
      Point pt = GetPointInDir(aRow, aCol, CompassDir.N, aDist);
      rpts.Add(pt);
      // Building down and to right. 6 sides.
      rpts.AddRange(GetPointLine(pt, CompassDir.SE, aDist));
      rpts.AddRange(GetPointLine(rpts[rpts.Count-1], CompassDir.S, aDist));
      rpts.AddRange(GetPointLine(rpts[rpts.Count - 1], CompassDir.SW, aDist));
      rpts.AddRange(GetPointLine(rpts[rpts.Count - 1], CompassDir.NW, aDist));
      rpts.AddRange(GetPointLine(rpts[rpts.Count - 1], CompassDir.N, aDist));
      rpts.AddRange(GetPointLine(rpts[rpts.Count - 1], CompassDir.NE, aDist-1));
      return rpts;
    }

    private List<Point> GetPointLine(Point aStart, CompassDir aDir, int aDist) {
      List<Point> ptLine = new List<Point>();
      for (int i = 1; i <= aDist; i++) {
        // Each point is measured from the fixed start, i steps out, and the start itself is left
        // out.
        ptLine.Add(GetPointInDir((int)aStart.Y, (int)aStart.X, aDir, i));
      }
      return ptLine;
    }

    public enum CompassDir {N, NE, SE, S, SW, NW }

    public static Point GetPointInDir(int aRow, int aCol, CompassDir aDir, int aDist) {
      int rowOffset, colOffset;
      OffsetInDirection(aDir, out rowOffset, out colOffset);
      rowOffset *= aDist; colOffset *= aDist;
      return new Point(aCol + colOffset, aRow + rowOffset);
    }

    public static void OffsetInDirection(CompassDir aDir, out int aRowOffset, out int aColOffset) { 
      switch (aDir) {
        // Each direction's step is the negation of its opposite's: N and S move row and column
        // together, NE and SW move only the row, and SE and NW move only the column.
        case CompassDir.N: aRowOffset = -1; aColOffset = -1; break;
        case CompassDir.NE : aRowOffset = -1; aColOffset = 0; break;
        case CompassDir.SE: aRowOffset = 0; aColOffset = 1; break;
        case CompassDir.S: aRowOffset = 1; aColOffset = 1; break;
        case CompassDir.SW: aRowOffset = 1; aColOffset = 0; break;
        case CompassDir.NW: aRowOffset = 0; aColOffset = -1; break;
        default: aRowOffset = 0; aColOffset = 0; break;
      }
    }
  }
}
