/*
 * Holds a hex board as a list of rows of GameHex and answers lookups, pathing and per-side updates
 * over it. A board is built empty, deep-copied hex by hex, or filled by Init with a fixed 13 by 17
 * grid, which FillWithObjects then seeds with sample units and locations. Most searches go through
 * ForAllHexes, which hands a GeneralArg bag to a per-hex callback. Arg1 carries the key, and the
 * callback writes Result (and Arg3 for the matching hex) and returns true on a hit. Movement code
 * uses ring offsets from Utility.mRings plus AStar paths to fill each hex's MovePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Shapes;
using NLog;
using WpfGameLib;

namespace TacticsLib
{
  [Serializable]
  public class GameBoard
  {
    /// <summary>
    /// Outer index is the row and inner index is the column. GetHex bounds-checks each level
    /// separately, so a row may be shorter than another.
    /// </summary>
    public List<List<GameHex>> mHexes;

    public GameBoard() => this.mHexes = new List<List<GameHex>>();

    /// <summary>
    /// Builds new row lists and copies each hex through the GameHex copy constructor, so rows of
    /// the new board are not shared with aFrom.
    /// </summary>
    public GameBoard(GameBoard aFrom)
    {
      this.mHexes = new List<List<GameHex>>();
      foreach (List<GameHex> fromRow in aFrom.mHexes)
      {
        List<GameHex> row = new List<GameHex>();
        foreach (GameHex fromHex in fromRow)
          row.Add(new GameHex(fromHex));
        this.mHexes.Add(row);
      }
    }

    /// <summary>
    /// Appends rows without clearing mHexes, so this expects an empty board. Ids run row-major from
    /// 1 to 221, so the hex at row 2, column 3 gets 2*17+3+1 = 38.
    /// </summary>
    public void Init()
    {
      long id = 1;
      for (int row = 0; row < 13; ++row)
      {
        List<GameHex> gameHexList = new List<GameHex>();
        this.mHexes.Add(gameHexList);
        for (int col = 0; col < 17; ++col)
        {
          gameHexList.Add(new GameHex(row, col, Utility.FigSize, id, GameHex.TerrainType.CLEAR, Utility.Side.OTHER));
          ++id;
        }
      }
    }

    /// <summary>
    /// Indices go up to row 11 and column 14, so Init must have run first. One id counter is shared
    /// by units and locations, so the names are distinct: unit1, unit2, then loc3 London, then
    /// unit4 and so on. Several hexes receive both units and a location.
    /// </summary>
    public void FillWithObjects()
    {
      int id = 1;
      this.mHexes[3][0].AddUnit(UnitImage.BaseType.HORSE, UnitImage.TopType.INF, Utility.FigSize, 100, 100, 2, 2, "1st Horse", "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[3][3].AddUnit(UnitImage.BaseType.TRACK, UnitImage.TopType.TANK, Utility.FigSize, 75, 100, 3, 3, "unit" + id, "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[6][6].AddLocation("London", Utility.FigSize, "loc" + id, Utility.Side.WHITE, new MiniProductionSlotList());
      ++id;
      this.mHexes[6][6].AddUnit(UnitImage.BaseType.TRACK, UnitImage.TopType.INF, Utility.FigSize, 50, 50, 3, 3, "unit" + id, "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[6][6].AddUnit(UnitImage.BaseType.FOOT, UnitImage.TopType.INF, Utility.FigSize, 100, 100, 1, 1, "unit" + id, "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[6][6].AddUnit(UnitImage.BaseType.WHEEL, UnitImage.TopType.ARTY, Utility.FigSize, 100, 100, 2, 2, "unit" + id, "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[7][6].AddUnit(UnitImage.BaseType.TRACK, UnitImage.TopType.ARTY, Utility.FigSize, 100, 100, 3, 3, "unit" + id, "unit" + id, Utility.Side.WHITE);
      ++id;
      this.mHexes[11][1].AddUnit(UnitImage.BaseType.STA, UnitImage.TopType.ARTY, Utility.FigSize, 30, 30, 0, 0, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[9][5].AddUnit(UnitImage.BaseType.STA, UnitImage.TopType.ARTY, Utility.FigSize, 30, 30, 0, 0, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[7][11].AddUnit(UnitImage.BaseType.STA, UnitImage.TopType.TANK, Utility.FigSize, 30, 30, 2, 2, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[9][9].AddUnit(UnitImage.BaseType.STA, UnitImage.TopType.ARTY, Utility.FigSize, 30, 30, 0, 0, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[10][7].AddUnit(UnitImage.BaseType.FOOT, UnitImage.TopType.INF, Utility.FigSize, 30, 30, 1, 1, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[10][7].AddUnit(UnitImage.BaseType.STA, UnitImage.TopType.ARTY, Utility.FigSize, 30, 30, 0, 0, "unit" + id, "unit" + id, Utility.Side.BLACK);
      ++id;
      this.mHexes[9][5].AddLocation("Cherbourg", Utility.FigSize, "loc" + id, Utility.Side.BLACK, new MiniProductionSlotList());
      ++id;
      this.mHexes[9][9].AddLocation("LeHarve", Utility.FigSize, "loc" + id, Utility.Side.BLACK, new MiniProductionSlotList());
      ++id;
      this.mHexes[7][11].AddLocation("Calais", Utility.FigSize, "loc" + id, Utility.Side.BLACK, new MiniProductionSlotList());
      ++id;
      this.mHexes[11][1].AddLocation("Brest", Utility.FigSize, "loc" + id, Utility.Side.BLACK, new MiniProductionSlotList());
      ++id;
      this.mHexes[11][14].AddLocation("Paris", Utility.FigSize, "loc" + id, Utility.Side.BLACK, new MiniProductionSlotList());
    }

    /// <summary>
    /// Collects matches in row-major order, scanning every hex and every unit.
    /// </summary>
    internal List<UnitItem> GetSideUnits(Utility.Side aSide)
    {
      List<UnitItem> sideUnits = new List<UnitItem>();
      foreach (IEnumerable<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
        {
          foreach (UnitItem unit in gameHex.Units)
          {
            if (unit.Owner == aSide)
              sideUnits.Add(unit);
          }
        }
      }
      return sideUnits;
    }

    /// <summary>
    /// Tries "aType 1", "aType 2" and so on up to 999, scanning the whole board for each candidate.
    /// The first name no unit holds is returned; if "Tank 1" and "Tank 2" exist, the result is
    /// "Tank 3". Null means all 999 are taken.
    /// </summary>
    public string GetNextUnitName(string aType)
    {
      int num;
      for (num = 1; num < 1000; ++num)
      {
        GeneralArg arg = new GeneralArg(aType, num, null);
        this.ForAllHexes((aHex, aArg) =>
        {
          // The callback rebuilds the candidate from the bag's type string and number, not from
          // the loop variable.
          if (!(aArg.Arg1 is string str) || !(aArg.Arg2 is int?))
            return false;
          string newUnitName = str + " " + (aArg.Arg2 as int?);
          foreach (UnitItem unit in aHex.Units)
          {
            // Comparison ignores case, so "tank 1" blocks "Tank 1".
            if (unit.Name.ToLowerInvariant() == newUnitName.ToLowerInvariant())
            {
              aArg.Result = newUnitName;
              return true;
            }
          }
          return false;
        }, arg);
        // Result is set only on a clash, so a non-string Result means the candidate is free.
        if (!(arg.Result is string))
          return aType + " " + num;
      }
      return null;
    }

    /// <summary>
    /// Arg1 carries the next id starting at 1. Only hexes whose Id is below 1 are numbered, in
    /// row-major order, and hexes that already have an id keep it.
    /// </summary>
    public void SetHexNumbers() => this.ForAllHexes((aHex, aArg) =>
    {
      int? nextId = aArg.Arg1 as int?;
      if (!nextId.HasValue)
        return false;
      if (aHex.Id < 1L)
      {
        aHex.Id = nextId.Value;
        // Advancing the counter inside the bag carries it to the next hex visit.
        aArg.Arg1 = nextId.Value + 1;
      }
      // Always false, so every hex is visited.
      return false;
    }, new GeneralArg(1, null));

    public void SetImages()
    {
      foreach (IEnumerable<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
          gameHex.SetImages();
      }
    }

    public void AddToCanvas(RectCanvas aCanvas, Point aGridCenter)
    {
      foreach (List<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
          gameHex.AddToCanvas(aCanvas);
      }
      aCanvas.Logit(LogLevel.Info, "", "Finished Board.AddToCanvas");
    }

    /// <summary>
    /// Delegates to each hex in row-major order, so all hexes draw on the same aStores.
    /// </summary>
    public void DoProduction(Utility.Side aSide, ProductionSlotList aStores)
    {
      foreach (List<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
          gameHex.DoProduction(aSide, aStores);
      }
    }

    public void RestoreSideMovePoints(Utility.Side aSide, RectCanvas aCanvas)
    {
      foreach (List<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
          gameHex.RestoreSideMovePoints(aSide, aCanvas, true);
      }
    }

    public void AdjustPositionFromMap(
      RectCanvas aCanvas,
      double aBackScaleFactor,
      double aBackOffsetX,
      double aBackOffsetY)
    {
      foreach (List<GameHex> row in this.mHexes)
      {
        foreach (GameHex gameHex in row)
          gameHex.AdjustPositionFromMap(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY);
      }
    }

    /// <summary>
    /// Returns null instead of throwing when out of range. Neighbour and ring lookups rely on this
    /// to clip at the board edges.
    /// </summary>
    public GameHex GetHex(int r, int c)
    {
      if (r < 0 || r >= this.mHexes.Count)
        return null;
      List<GameHex> row = this.mHexes[r];
      return c < 0 || c >= row.Count ? null : row[c];
    }

    /// <summary>
    /// X is the column and Y is the row; both are truncated toward zero by the cast.
    /// </summary>
    public GameHex GetHex(Point aPt) => this.GetHex((int) aPt.Y, (int) aPt.X);

    /// <summary>
    /// True only when the destination is one of the unit's neighbouring hexes and holds a unit of
    /// another faction; false when there is no destination.
    /// </summary>
    public bool IsAdjacentEnemy(UnitItem aMovingUnit, GameHex aDestinationHex)
    {
      // A null list means the unit is not on the board.
      List<GameHex> adjacentHexesToUnit = this.GetAdjacentHexesToUnit(aMovingUnit);
      if (adjacentHexesToUnit == null || aDestinationHex == null)
        return false;
      // The owner's side is mapped to a faction, so units of another side in the same faction do
      // not count as enemies.
      Utility.Faction faction = Utility.SideToFaction(aMovingUnit.Owner);
      foreach (GameHex gameHex in adjacentHexesToUnit)
      {
        // Matches by row and column rather than by reference, so a destination taken from a copied
        // board still matches.
        if (gameHex.Row == aDestinationHex.Row && gameHex.Col == aDestinationHex.Col && gameHex.ContainsOtherFactionUnit(faction))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Tests by side, not faction, across the ring-1 neighbours of the unit's hex.
    /// </summary>
    public bool IsSideUnitAdjacent(UnitItem aMovingUnit, Utility.Side aSide)
    {
      List<GameHex> adjacentHexesToUnit = this.GetAdjacentHexesToUnit(aMovingUnit);
      if (adjacentHexesToUnit == null)
        return false;
      foreach (GameHex gameHex in adjacentHexesToUnit)
      {
        if (gameHex.ContainsSideUnit(aSide))
          return true;
      }
      return false;
    }

    public List<GameHex> GetAdjacentHexesToUnit(UnitItem aMovingUnit)
    {
      // The unit is located by its BaseName, so two units sharing a BaseName resolve to the first
      // one found.
      GameHex hexWithUnit = this.GetHexWithUnit(aMovingUnit);
      if (hexWithUnit == null)
        return null;
      return GetHexesToRange(hexWithUnit.Row, hexWithUnit.Col, 1, true);
    }

    public List<GameHex> GetHexesToRange(
      int aRow,
      int aCol,
      int aDistance,
      bool aExcludeOurs)
    {
      // Utility.mRings is indexed by distance, and each ring holds column (X) and row (Y) offsets
      // relative to the centre hex.
      Ring ring = Utility.mRings[aDistance];
      return GetHexesInRing(aRow, aCol, ring);
    }

    private List<GameHex> GetHexesInRing(int aRow, int aCol, Ring ringDist)
    {
      List<GameHex> hexesInRing = new List<GameHex>();
      foreach (Point hex in ringDist.Hexes)
      {
        // Offsets that fall off the board give null from GetHex and are dropped, so edge hexes
        // return fewer neighbours.
        var r = this.GetHex((int) (aRow + hex.Y), (int) (aCol + hex.X));
        if (r != null) hexesInRing.Add(r);
      }
      return hexesInRing;
    }

    public GameHex GetHexWithUnit(UnitItem aMovingUnit)
    {
      if (aMovingUnit == null)
        return null;
      GameHex aHex;
      this.GetUnitByBaseName(aMovingUnit.BaseName, out aHex);
      return aHex;
    }

    /// <summary>
    /// Counts units whose owner maps to aFaction, but only inside hexes whose own faction is
    /// aFaction. Returns -1 if Result never holds an int.
    /// </summary>
    public int GetFactionCount(Utility.Faction aFaction)
    {
      GeneralArg arg = new GeneralArg(aFaction, 0);
      this.ForAllHexes(this.OperCheckFaction, arg);
      int? count = arg.Result as int?;
      return count ?? -1;
    }

    public bool OperCheckFaction(GameHex aHex, GeneralArg aObject)
    {
      Utility.Faction? wantedFaction = aObject.Arg1 as Utility.Faction?;
      if (!wantedFaction.HasValue)
        return false;
      // Hexes owned by another faction are skipped entirely, even if they contain units of the
      // wanted faction.
      Utility.Faction faction = aHex.OwnFaction();
      if (wantedFaction.Value == faction)
      {
        foreach (UnitItem unit in aHex.Units)
        {
          int? count = aObject.Result as int?;
          // Example: a hex owned by the wanted faction with three units, two of that faction, adds
          // 2.
          if (Utility.SideToFaction(unit.Owner) == wantedFaction.Value && count.HasValue)
            aObject.Result = count.Value + 1;
        }
      }
      // Always false, so the count covers every hex.
      return false;
    }

    /// <summary>
    /// The callback returning true ends the scan of the current row only; later rows are still
    /// visited, and a later hit there overwrites the bag's Result. Null hexes are skipped.
    /// </summary>
    public void ForAllHexes(Func<GameHex, GeneralArg, bool> aHexOperation, GeneralArg arg)
    {
      for (int r = 0; r < this.mHexes.Count; ++r)
      {
        List<GameHex> row = this.mHexes[r];
        for (int c = 0; c < row.Count; ++c)
        {
          GameHex aHex = row[c];
          if (aHex != null && aHexOperation(aHex, arg))
            break;
        }
      }
    }

    /// <summary>
    /// Returns the hex containing the sprite name, or null when no hex does.
    /// </summary>
    public GameHex GetHexByImageRectName(string aSpriteName)
    {
      GeneralArg arg = new GeneralArg(aSpriteName, null);
      this.ForAllHexes(OperImageRectName, arg);
      return arg.Result as GameHex;
    }

    public bool OperImageRectName(GameHex aHex, GeneralArg aObject)
    {
      if (!(aObject?.Arg1 is string aSpriteName))
        return false;
      if (aHex.ContainsSpriteName(aSpriteName))
      {
        aObject.Result = aHex;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The found hex comes back through Arg3 and the location through Result; both are null when
    /// nothing matches.
    /// </summary>
    public Location GetLocationByImageRectName(string aSpriteName, out GameHex aHex)
    {
      GeneralArg arg = new GeneralArg(aSpriteName, null);
      this.ForAllHexes(OperLocImageRectName, arg);
      aHex = arg.Arg3 as GameHex;
      return arg.Result as Location;
    }

    public bool OperLocImageRectName(GameHex aHex, GeneralArg aObject)
    {
      if (!(aObject?.Arg1 is string aSpriteName))
        return false;
      Location locationByImageRectName = aHex.GetLocationByImageRectName(aSpriteName);
      if (locationByImageRectName != null)
      {
        aObject.Arg3 = aHex;
        aObject.Result = locationByImageRectName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The found hex comes back through Arg3 and the unit through Result; both are null when
    /// nothing matches.
    /// </summary>
    public UnitItem GetUnitByImageRectName(string aSpriteName, out GameHex aHex)
    {
      GeneralArg arg = new GeneralArg(aSpriteName, null);
      this.ForAllHexes(OperUnitImageRectName, arg);
      aHex = arg.Arg3 as GameHex;
      return arg.Result as UnitItem;
    }

    public bool OperUnitImageRectName(GameHex aHex, GeneralArg aObject)
    {
      if (!(aObject?.Arg1 is string aSpriteName))
        return false;
      UnitItem unitByImageRectName = aHex.GetUnitByImageRectName(aSpriteName);
      if (unitByImageRectName != null)
      {
        aObject.Arg3 = aHex;
        aObject.Result = unitByImageRectName;
        return true;
      }
      return false;
    }

    public List<GameHex> GetHexPath(
      GameHex fromHex,
      GameHex toHex,
      Utility.Faction aOurFaction,
      out string errmsg)
    {
      // The path is computed on Utility.Work.Board rather than on this instance, using row and
      // column of both hexes and the moving faction.
      List<GameHex> gameHexList = AStar.DeterminePath(Utility.Work.Board, fromHex.Row, fromHex.Col, toHex.Row, toHex.Col, aOurFaction);
      // Fewer than two hexes means nothing beyond the start was reached, so there is no usable
      // path.
      if (gameHexList.Count < 2)
      {
        errmsg = "GetHexPath: Can't find path from " + fromHex.Row + "," + fromHex.Col + " to " + toHex.Row + "," + toHex.Col;
        return null;
      }
      // Drops the start hex so the list begins with the first step; a result of [start, a, b]
      // becomes [a, b].
      gameHexList.RemoveAt(0);
      errmsg = null;
      return gameHexList;
    }

    /// <summary>
    /// Returns the unit and its hex, or null for both when no unit has that BaseName.
    /// </summary>
    public UnitItem GetUnitByBaseName(string aBaseName, out GameHex aHex)
    {
      GeneralArg arg = new GeneralArg(aBaseName, null);
      this.ForAllHexes(OperUnitBaseName, arg);
      aHex = arg.Arg3 as GameHex;
      return arg.Result as UnitItem;
    }

    public bool OperUnitBaseName(GameHex aHex, GeneralArg aObject)
    {
      if (!(aObject?.Arg1 is string aBaseName))
        return false;
      UnitItem unitByBaseName = aHex.GetUnitByBaseName(aBaseName);
      if (unitByBaseName != null)
      {
        aObject.Arg3 = aHex;
        aObject.Result = unitByBaseName;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Direct row-major scan that returns the first hex holding a location of that name.
    /// </summary>
    public Location GetLocation(string aName, out GameHex aHex)
    {
      for (int r = 0; r < this.mHexes.Count; ++r)
      {
        List<GameHex> row = this.mHexes[r];
        for (int c = 0; c < row.Count; ++c)
        {
          GameHex gameHex = row[c];
          Location location = gameHex.GetLocation(aName);
          if (location != null)
          {
            aHex = gameHex;
            return location;
          }
        }
      }
      aHex = null;
      return null;
    }

    /// <summary>
    /// Refines a clicked hex using the mouse offset from the rectangle's top-left corner. When
    /// offsetX exceeds 0.75*offsetY + 0.6*width, the hex to the right is chosen. With width 40 and
    /// offsetY 8, the threshold is 6+24 = 30, so offsetX 31 picks column+1. On the last column it
    /// falls back to the original hex.
    /// </summary>
    public GameHex AdjustHexForDiagonal(Rectangle aRect, GameHex hex, Point adjMouse)
    {
      double aLeft;
      double aTop;
      RectCanvas.GetPosition(aRect, out aLeft, out aTop);
      double offsetX = adjMouse.X - aLeft;
      double offsetY = adjMouse.Y - aTop;
      if (offsetX <= offsetY * 0.75 + aRect.Width * 0.6)
        return hex;
      GameHex gameHex = this.GetHex(hex.Row, hex.Col + 1);
      return gameHex ?? hex;
    }

    public void ClearMovePaths()
    {
      for (int r = 0; r < this.mHexes.Count; ++r)
      {
        List<GameHex> row = this.mHexes[r];
        for (int c = 0; c < row.Count; ++c)
          row[c].ClearMovePath();
      }
    }

    public void ClearPathHighlights(RectCanvas gc)
    {
      // Acts on Utility.Work.Board rather than this. Passing clear-only with 0 move points removes
      // every highlight.
      Utility.Work.Board.ClearMovePaths();
      Utility.Work.Board.SetHighlights(gc, true, 0);
    }

    /// <summary>
    /// aStart is a point with X as column and Y as row. Every hex within aDist rings gets an A*
    /// path from the start, or null when none is found.
    /// </summary>
    public void SetMovePaths(Point aStart, Utility.Faction aFaction, int aDist)
    {
      // Clearing first ensures hexes outside the new range hold no path from an earlier selection.
      this.ClearMovePaths();
      GameHex startHex = this.GetHex(aStart);
      if (startHex == null)
        return;
      for (int dist = aDist; dist >= 1; --dist)
      {
        foreach (Point point in Utility.mRings[dist].Hexes)
        {
          Point aPt = new Point(aStart.X + point.X, aStart.Y + point.Y);
          GameHex destHex = this.GetHex(aPt);
          if (destHex != null)
          {
            string aErrorMsg;
            List<GameHex> hexPath = this.GetHexPath(startHex, destHex, aFaction, out aErrorMsg);
            if (hexPath == null)
              destHex.MovePath = null;
            else
              destHex.MovePath = MovePathInfo.FromHexes(hexPath);
          }
        }
      }
    }

    public void SetHighlights(RectCanvas aCanvas, bool aClearOnly, int aMovePoints)
    {
      for (int r = 0; r < this.mHexes.Count; ++r)
      {
        List<GameHex> row = this.mHexes[r];
        for (int c = 0; c < row.Count; ++c)
          row[c].SetHighlight(aCanvas, aClearOnly, aMovePoints);
      }
    }

    /// <summary>
    /// Returns the first match in row-major order, or null.
    /// </summary>
    public UnitItem GetUnitByType(Utility.Side aSide, UnitImage.TopType aTt, UnitImage.BaseType aBt)
    {
      foreach (IEnumerable<GameHex> row in this.mHexes)
      {
        foreach (GameHex aHex in row)
        {
          UnitItem unitByType = aHex.GetUnitByType(aSide, aTt, aBt);
          if (unitByType != null)
            return unitByType;
        }
      }
      return null;
    }

    private static Logger logger = LogManager.GetCurrentClassLogger();
  }
}
