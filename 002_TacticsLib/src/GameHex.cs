/*
 * Models one map hex of a tactics board: its grid position, terrain, owning side, stacked units,
 * optional location, and the sprites that draw it on a RectCanvas. Row and column, scaled by the
 * per-size hex width and height from the shared map offset, give the pixel origin that
 * AddToCanvas, SetHighlight and the explosion placement all start from. Units and the location
 * then sit at fixed slot offsets from that origin. Sprites are built for the current global figure
 * size, so a redraw goes through ReplaceCanvasContents, which removes the old sprites before
 * SetImages creates new ones. A MovePathInfo set from outside drives the colour of the second
 * outline, and DoProduction feeds a location's slots into the shared production stores.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WpfGameLib;
using System.Xml.Serialization;
using System.Text;
using NLog;

namespace TacticsLib
{
    [Serializable]
    public class GameHex
    {
        public enum TerrainType { CLEAR, OCEAN, IMPASSIBLE };               // these values are stored in XML
        public enum EnhancementType { CITY, TOWN, MISSILE, SUB, BOMBER, NONE };
        /// <summary>
        /// Only CROSSHAIRS_INTERCEPT and CROSSHAIRS_HIT get a sprite in SetTerrainImage; every
        /// other value of this enum leaves the hex without a second enhancement sprite.
        /// </summary>
        public enum EnhancementType2 { CROSSHAIRS, CROSSHAIRS_MISS, CROSSHAIRS_INTERCEPT, CROSSHAIRS_HIT, NONE };

        public int Row { get; set; }
        public int Col { get; set; }
        public long Id { get; set; }
        public TerrainType Terrain { get; set; }
        /// <summary>
        /// OTHER is the default for a new or deserialized hex; SetHighlight skips drawing the
        /// highlight of such a hex when no move path applies.
        /// </summary>
        public Utility.Side OwnSide { get; set; }     // owned by this side?
        /// <summary>
        /// Neither enhancement is written to XML, so a deserialized hex starts with NONE for both.
        /// </summary>
        [XmlIgnore]public EnhancementType Enhancement { get; set; }
        [XmlIgnore]public EnhancementType2 Enhancement2 { get; set; }

        /// <summary>
        /// Set by AddToCanvas from GetStartXy and read by GetMapPoint, so it stays (0,0) until the
        /// hex has been drawn once.
        /// </summary>
        [XmlIgnore]
        public Point AbsoluteLocation { get; set; }   // upper-left corner in the Map

        /// <summary>
        /// Units are drawn in list order, and each unit's index picks its slot offset from GetXAdj
        /// and GetYAdj; every index from 3 up shares one slot position.
        /// </summary>
        public List<UnitItem> Units { get; set; }
        public Location Loc { get; set; }

        /// <summary>
        /// Grid step per figure size: GetStartXy places column c at c times the width and row r at
        /// r times the height from the base point, so column 3 at medium size lands 405 pixels
        /// right of the base.
        /// </summary>
        public const int LrgHexWidth = 270;
        public const int MedHexWidth = 135;
        public const int SmlHexWidth = 70;
        public const int LrgHexHeight = 210;
        public const int MedHexHeight = 106;
        public const int SmlHexHeight = 55;

        /// <summary>
        /// Offsets from a hex's upper-left corner to its centre, chosen by AdjustToCenter for the
        /// current figure size and used to centre the explosion sprite.
        /// </summary>
        public const int LrgHexCenterAdjX = 220;
        public const int MedHexCenterAdjX = 110;
        public const int SmlHexCenterAdjX =  50;
        public const int LrgHexCenterAdjY = 100;
        public const int MedHexCenterAdjY =  50;
        public const int SmlHexCenterAdjY =  20;

        /// <summary>
        /// Terrain frame sprite; its tagged name joins size and Id, so each hex's frame has its own
        /// name on the canvas.
        /// </summary>
        [XmlIgnore]public SpriteAnimatedSequenceImage HexOutline;
        /// <summary>
        /// Move or enemy highlight sprite; it is null when GetOutline2String picks no image.
        /// </summary>
        [XmlIgnore]public SpriteAnimatedSequenceImage HexOutline2;
        [XmlIgnore]private SpriteAnimatedSequenceImage mEnhancementImage;
        [XmlIgnore]private SpriteAnimatedSequenceImage mEnhancementImage2;
        /// <summary>
        /// Set from outside; null or a MoveCost below 1 means the hex is treated as not on a move
        /// route when choosing the highlight.
        /// </summary>
        [XmlIgnore]public MovePathInfo MovePath;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // for serialization
        public GameHex()
        {
            Row = 0;
            Col = 0;
            Id = -1;
            OwnSide = Utility.Side.OTHER;
            MovePath = null;
            SetTerrain(TerrainType.CLEAR, EnhancementType.NONE, EnhancementType2.NONE);
            AbsoluteLocation = new Point(0, 0);
            Units = new List<UnitItem>();
            Loc = null;
            // Both outlines stay null here, so a deserialized hex draws nothing until SetImages
            // builds its sprites.
            HexOutline = null;
            HexOutline2 = null;
        }

        public GameHex(int aRow, int aCol, UnitImage.FigureSize aSize, long aId, TerrainType aTerrain, Utility.Side aOwnSide)
        {
            Row = aRow;
            Col = aCol;
            Id = aId;
            MovePath = null;

            SetTerrain(aTerrain, EnhancementType.NONE, EnhancementType2.NONE);
            OwnSide = aOwnSide;
            Units = new List<UnitItem>();
            Loc = null;
            AbsoluteLocation = new Point(0, 0);
            // The outlines need Id and Terrain set first, because the tagged name uses Id and
            // impassible terrain selects a different image.
            SetOutlineImage(aSize);
            // With no move path yet, the highlight appears only when the hex's own faction differs
            // from WHITE's faction.
            SetOutline2Image(Utility.Side.WHITE, aSize, 0);
        }

        public GameHex(GameHex aFrom)
        {
            Row = aFrom.Row;
            Col = aFrom.Col;
            Id = aFrom.Id;
            OwnSide = aFrom.OwnSide;
            SetTerrain(aFrom.Terrain, aFrom.Enhancement, aFrom.Enhancement2);
            // The copy always gets a non-null MovePath; when the source has none, the copy's path
            // is empty with MoveCost 0, which GetOutline2String still treats as no route.
            MovePath = new MovePathInfo(aFrom.MovePath);
            // Units and the location are copied item by item, so the copy can change them without
            // touching the source's lists.
            Units = new List<UnitItem>();
            if (aFrom.Units != null)
                foreach (UnitItem ui in aFrom.Units)
                    Units.Add(new UnitItem(ui));
            Loc = null;
            if (aFrom.Loc != null)
                Loc = new Location(aFrom.Loc);

            AbsoluteLocation = new Point(aFrom.AbsoluteLocation.X, aFrom.AbsoluteLocation.Y);
            // Sprites are rebuilt at the current global figure size instead of being taken from
            // the source.
            SetOutlineImage(Utility.FigSize);
            SetOutline2Image(Utility.Side.WHITE, Utility.FigSize, 0);
        }

        private void SetTerrain(TerrainType aTerrainType, EnhancementType aEnhancement, EnhancementType2 aEnhancement2)
        {
            Terrain = aTerrainType;
            Enhancement = aEnhancement;
            Enhancement2 = aEnhancement2;
            // Passing null skips canvas removal and only resets the enhancement sprites.
            SetTerrainImage(null);
        }

        /// <summary>
        /// Given a canvas, first removes the current enhancement sprites from it, then rebuilds the
        /// second enhancement from Enhancement2; the first enhancement sprite always ends up null
        /// after this method.
        /// </summary>
        public void SetTerrainImage(RectCanvas aCanvas)
        {
            if (aCanvas != null)
            {
                string errmsg;
                RemoveExistingImages(aCanvas, out errmsg);
            }
            mEnhancementImage = null;
            mEnhancementImage2 = null;

            // Interception and hit use the same sprite sheet and differ only in the animation name
            // taken from it.
            switch(Enhancement2)
            {
                case EnhancementType2.CROSSHAIRS_INTERCEPT:
                    mEnhancementImage2 = new SpriteAnimatedSequenceImage(@"Images/airburstSheet.png", "Images/blackdotcontent.png", "airburst", 2, 8, new TimeSpan(0, 0, 0, 2), LrgHexCenterAdjY, 1, false);
                    break;
                case EnhancementType2.CROSSHAIRS_HIT:
                    mEnhancementImage2 = new SpriteAnimatedSequenceImage(@"Images/airburstSheet.png", "Images/blackdotcontent.png", "expl2", 2, 8, new TimeSpan(0, 0, 0, 2), LrgHexCenterAdjY, 1, false);
                    break;
                default:
                    mEnhancementImage2 = null;
                    break;
            }
        }

        /// <summary>
        /// Removes each sprite by its tagged name and drops the reference, so a second call finds
        /// nothing left to remove; errmsg is always null.
        /// </summary>
        private void RemoveExistingImages(RectCanvas aCanvas, out string errmsg)
        {
            errmsg = null;
            if (mEnhancementImage != null)
            {
                aCanvas.RemoveImageByName(mEnhancementImage.TaggedName);
                mEnhancementImage = null;
            }
            if (mEnhancementImage2 != null)
            {
                aCanvas.RemoveImageByName(mEnhancementImage2.TaggedName);
                mEnhancementImage2 = null;
            }
        }

        /// <summary>
        /// Picks the image name from size and terrain, with small as the default for any size other
        /// than medium or large; a large impassible hex, for example, uses hexLrgImpass.
        /// </summary>
        private void SetOutlineImage(UnitImage.FigureSize aSize)
        {
            string figureName = "hexSm";
            if (aSize == UnitImage.FigureSize.MEDIUM)
                figureName = "hexMed";
            else if (aSize == UnitImage.FigureSize.LARGE)
                figureName = "hexLrg";

            if (Terrain == TerrainType.IMPASSIBLE)
            {
                figureName = "hexSmImpass";
                if (aSize == UnitImage.FigureSize.MEDIUM)
                    figureName = "hexMedImpass";
                else if (aSize == UnitImage.FigureSize.LARGE)
                    figureName = "hexLrgImpass";
            }
            BitmapImage bimg = GetOutlineImage(figureName, "Fields");
            // The tagged name joins the size name and Id, so hex 42 at medium size is tagged
            // outlineMEDIUM42.
            Rectangle r = RectCanvas.CreateImageRectangle(bimg, "outline" + aSize + Id, "outline" + aSize);
            // Map scale and back offset go into the render transform; the position passed later to
            // AddAnimationToCanvas is the plain grid origin.
            r.RenderTransform = WglUtility.CreateRenderTransform(r, Utility.Work.Offset.BackScaleFactor, Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
            HexOutline = new SpriteAnimatedSequenceImage(r);
        }

        private void SetOutline2Image(Utility.Side aSide, UnitImage.FigureSize aSize, int aMovePoints)
        {
            // A null name means no highlight, and HexOutline2 is cleared so later draws and
            // removals skip it.
            string figureName = GetOutline2String(aSide, aSize, aMovePoints);
            if (figureName != null)
            {
                BitmapImage bimg = GetOutlineImage(figureName, "Fields");
                Rectangle r = RectCanvas.CreateImageRectangle(bimg, "outline2" + aSize + Id, "outline2" + aSize);
                r.RenderTransform = WglUtility.CreateRenderTransform(r, Utility.Work.Offset.BackScaleFactor, Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
                HexOutline2 = new SpriteAnimatedSequenceImage(r);
            }
            else
                HexOutline2 = null;
        }

        /// <summary>
        /// Chooses the highlight by comparing MovePath.MoveCost with aMovePoints: with 3 points,
        /// cost 2 gives the Full image, cost 3 gives the Move image, and cost 4 falls through to
        /// the faction check. With no path or a cost below 1, only a hex whose own faction differs
        /// from aSide's faction gets the Enemy image, and otherwise the result is null. The size
        /// picks the Sm, Med or Lrg variant, with small as the default.
        /// </summary>
        private string GetOutline2String(Utility.Side aSide, UnitImage.FigureSize aSize, int aMovePoints)
        {
            Utility.Faction aFaction = Utility.SideToFaction(aSide);
            string figureName;

            // if hex not for move, and enemy units, show red
            if (MovePath == null || MovePath.MoveCost < 1)
            {
                if (aFaction != OwnFaction())
                {
                    figureName = "hexSmEnemy";
                    if (aSize == UnitImage.FigureSize.MEDIUM)
                        figureName = "hexMedEnemy";
                    else if (aSize == UnitImage.FigureSize.LARGE)
                        figureName = "hexLrgEnemy";
                    return figureName;
                }
                return null;
            }

            // if done moving unit here, show in green
            if (MovePath.MoveCost <= aMovePoints - 1)
            {
                figureName = "hexSmFull";
                if (aSize == UnitImage.FigureSize.MEDIUM)
                    figureName = "hexMedFull";
                else if (aSize == UnitImage.FigureSize.LARGE)
                    figureName = "hexLrgFull";
                return figureName;
            }

            // if could still move from here, show in yellow
            if (MovePath.MoveCost <= aMovePoints)
            {
                figureName = "hexSmMove";
                if (aSize == UnitImage.FigureSize.MEDIUM)
                    figureName = "hexMedMove";
                else if (aSize == UnitImage.FigureSize.LARGE)
                    figureName = "hexLrgMove";
                return figureName;
            }

            // if could still move from here, and enemy units, show red
            if (aFaction != OwnFaction())
                {
                figureName = "hexSmEnemy";
                if (aSize == UnitImage.FigureSize.MEDIUM)
                    figureName = "hexMedEnemy";
                else if (aSize == UnitImage.FigureSize.LARGE)
                    figureName = "hexLrgEnemy";
                return figureName;
            }

            return null;
        }

        /// <summary>
        /// Loads a PNG by name from the application's packed Images resources, so hexMedEnemy in
        /// Fields resolves to Images/Fields/hexMedEnemy.png.
        /// </summary>
        public static BitmapImage GetOutlineImage(string aFigureName, string aDir)
        {
            return (new BitmapImage(new Uri("pack://application:,,,/Images/" + aDir + "/" + aFigureName + ".png")));
        }

        /// <summary>
        /// Rebuilds every sprite at the current global figure size, including the highlight with
        /// zero move points, and resizes each unit and the location; nothing is placed on a canvas
        /// here.
        /// </summary>
        public void SetImages()
        {
            SetOutlineImage(Utility.FigSize);
            SetOutline2Image(Utility.Side.WHITE, Utility.FigSize, 0);
            for (int i = 0; i < Units.Count; i++)
                Units[i].SetImageRect(Utility.FigSize);
            if (Loc != null)
                Loc.SetImageRect(Utility.FigSize);
        }

        public override string ToString()
        {
            return ("Id=" + Id + ", R=" + Row + ",C=" + Col +
                ", Terrain=" + Terrain +
                ", Enhancement=" + Enhancement +
                ", Enhancement2=" + Enhancement2 +
                ", Units=[" + (Units?.Count.ToString() ?? "null") +
                "], Loc=[" + (Loc?.Name ?? "null") +
                    "]");
        }

        public Utility.Faction OwnFaction()
        {
            return (Utility.SideToFaction(OwnSide));
        }

        /// <summary>
        /// Stores a new UnitItem built from ui's fields rather than ui itself, unlike the
        /// one-argument overload, which stores the given instance.
        /// </summary>
        public void AddUnit(UnitItem ui, UnitImage.FigureSize aSize)
        {
            AddUnit(ui.Btype, ui.Ttype, aSize, ui.Strength, ui.MaxStrength, ui.MovePoints, ui.MaxMovePoints, ui.Name, ui.BaseName, ui.Owner);
        }

        public void AddUnit(UnitImage.BaseType aBase, UnitImage.TopType aTop, UnitImage.FigureSize aSize, int aStr, int aMaxStr, int aMovePoints, int aMaxMovePoints, string aName, string aBaseName, Utility.Side aOwner)
        {
            Units.Add(new UnitItem(aBase, aTop, aSize, aName, aBaseName, aStr, aMaxStr, aMovePoints, aMaxMovePoints, aOwner));
        }

        public void AddUnit(UnitItem aItem)
        {
            Units.Add(aItem);
        }

        /// <summary>
        /// Replaces any existing location, since a hex holds at most one.
        /// </summary>
        internal void AddLocation(string aName, UnitImage.FigureSize aSize, string aBaseName, Utility.Side aOwner, MiniProductionSlotList aSlots)
        {
            Loc = new Location(aSize, aName, aBaseName, aOwner, aSlots);
        }

        /// <summary>
        /// Centers the explosion on the hex. Example: with a 100-pixel-wide sprite and an X
        /// adjustment of 110, the sprite's left edge is placed at x + 110 - 50. Like the hex, it
        /// gets the map offset as a transform alone.
        /// </summary>
        public void AddExplosionToCanvas(RectCanvas aCanvas)
        {
            int x, y, adjX, adjY;
            GetStartXy(out x, out y);
            AdjustToCenter(out adjX, out adjY);
            int width = (int)(mEnhancementImage2 != null ? mEnhancementImage2.GetWidth() : 0);
            x = x + (adjX) - width/2;
            int height = (int)(mEnhancementImage2 != null ? mEnhancementImage2.GetHeight() : 0);
            y = y + (adjY) - height/2;
            string errmsg;
            if (mEnhancementImage2 != null)
                mEnhancementImage2.AddAnimationToCanvas(aCanvas, "airburst", x, y, Utility.ExplodeZLevel, out errmsg);
        }

        /// <summary>
        /// Any size other than medium or large gets the small offsets, the same fallback
        /// GetHexWidth and GetHexHeight use.
        /// </summary>
        public static void AdjustToCenter(out int adjX, out int adjY)
        {
            switch (Utility.FigSize)
            {
                case UnitImage.FigureSize.MEDIUM:
                    adjX = MedHexCenterAdjX;
                    adjY = MedHexCenterAdjY;
                    return;
                case UnitImage.FigureSize.LARGE:
                    adjX = LrgHexCenterAdjX;
                    adjY = LrgHexCenterAdjY;
                    return;
                default:
                    adjX = SmlHexCenterAdjX;
                    adjY = SmlHexCenterAdjY;
                    return;
            }
        }

        /// <summary>
        /// Draws both outlines and the second enhancement at the hex's grid origin and records that
        /// origin in AbsoluteLocation; each unit and the location is placed at the slot offset for
        /// its index.
        /// </summary>
        public void AddToCanvas(RectCanvas aCanvas)
        {
            int x, y;
            GetStartXy(out x, out y);
            AbsoluteLocation = new Point(x, y);

            string errmsg;
            if (HexOutline != null)
                HexOutline.AddAnimationToCanvas(aCanvas, HexOutline.Name, x, y, Utility.OutlineZLevel, out errmsg);
            if (HexOutline2 != null)
                HexOutline2.AddAnimationToCanvas(aCanvas, HexOutline2.Name, x, y, Utility.Outline2ZLevel, out errmsg);

            if (Units.Count > 0)
            {
                for (int i = 0; i<Units.Count; i++)
                {
                    int xadj = GetXAdj(i, Utility.FigSize);
                    int yadj = GetYAdj(i, Utility.FigSize);
                    // At small size, every unit after the first is drawn as stacked.
                    bool isStacked = (Utility.FigSize == UnitImage.FigureSize.SMALL) && (i != 0);
                    Units[i].AddToCanvas(aCanvas, new Point(x + xadj, y + yadj), isStacked);
                }
            }

            if (Loc != null)
            {
                // The location takes the next slot after the units, so it gets slot 2 when two
                // units are present, or slot 0 on an empty hex, where it is not stacked.
                int i = Units.Count;
                int xadj = GetXAdj(i, Utility.FigSize);
                int yadj = GetYAdj(i, Utility.FigSize);
                bool isStacked = (Utility.FigSize == UnitImage.FigureSize.SMALL) && (i != 0);
                Loc.AddToCanvas(aCanvas, new Point(x + xadj, y + yadj), isStacked);
            }

            if (mEnhancementImage2 != null)
                mEnhancementImage2.AddAnimationToCanvas(aCanvas, "header", x, y, Utility.ExplodeZLevel, out errmsg);
        }

        /// <summary>
        /// Adds the back offset to the grid origin once at small size, twice at medium and four
        /// times at large; an X offset of 10 at large size adds 40. Unlike GetStartXy, the result
        /// includes the map offset that sprites otherwise receive only through their transform.
        /// </summary>
        public void GetStartXyNonTransform(out int startX, out int startY)
        {
            GetStartXy(out startX, out startY);
            int offsetX = (int)Utility.Work.Offset.BackOffsetX;
            int offsetY = (int)Utility.Work.Offset.BackOffsetY;
            startX = startX+offsetX;
            if (Utility.FigSize == UnitImage.FigureSize.MEDIUM)
                startX = startX + offsetX;
            else if (Utility.FigSize == UnitImage.FigureSize.LARGE)
                startX = startX + (3 * offsetX);
            startY = startY+offsetY;
            if (Utility.FigSize == UnitImage.FigureSize.MEDIUM)
                startY = startY + offsetY;
            else if (Utility.FigSize == UnitImage.FigureSize.LARGE)
                startY = startY + (3 * offsetY);
        }

        /// <summary>
        /// Starts from the base point the map offset gives for the current scale; at small size,
        /// row 2 and column 1 yield the base plus (70, 110).
        /// </summary>
        public void GetStartXy(out int startX, out int startY)
        {
            int baseX, baseY;
            Utility.Work.Offset.GetBaseXYbyScale(out baseX, out baseY);

            int hexWidth = GetHexWidth(Utility.FigSize);
            int hexHeight = GetHexHeight(Utility.FigSize);
            startX = baseX + (Col * hexWidth);
            startY = baseY + (Row * hexHeight);
        }

        /// <summary>
        /// Changes the owner of the hex and of its location, but leaves unit owners unchanged.
        /// </summary>
        public void SetToOurSide(Utility.Side aOwner)
        {
            OwnSide = aOwner;
            if (Loc != null)
                Loc.Owner = aOwner;
        }

        /// <summary>
        /// A hex blocks a faction when its terrain is impassible or when any unit on it belongs to
        /// another faction; an empty passable hex never blocks.
        /// </summary>
        internal bool IsImpassible(Utility.Faction aOurFaction)
        {
            if (Terrain == TerrainType.IMPASSIBLE)
                return (true);
            foreach(UnitItem ui in Units)
            {
                if (Utility.SideToFaction(ui.Owner) != aOurFaction)
                    return (true);
            }
            return (false);
        }

        /// <summary>
        /// Returns the column as X and the row as Y, the same order MovePathInfo uses for its
        /// points.
        /// </summary>
        public Point ToPoint()
        {
            return (new Point(Col, Row));
        }

        /// <summary>
        /// Matches on BaseName with a case-sensitive comparison and returns the first match or -1;
        /// GetUnitByBaseName, by contrast, ignores case.
        /// </summary>
        public int GetUnitIndex(UnitItem aUnit)
        {
            for (int i=0; i<Units.Count; i++)
            {
                if (Units[i].BaseName == aUnit.BaseName)
                    return (i);
            }
            return (-1);
        }

        public bool ContainsSideUnit(Utility.Side aSide)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (Units[i].Owner == aSide)
                    return (true);
            }
            return (false);
        }

        /// <summary>
        /// An empty hex returns false; one unit of any other faction is enough to return true.
        /// </summary>
        public bool ContainsOtherFactionUnit(Utility.Faction aFaction)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                if (Utility.SideToFaction(Units[i].Owner) != aFaction)
                    return (true);
            }
            return (false);
        }

        /// <summary>
        /// Reads AbsoluteLocation, so the result is meaningful only after AddToCanvas; a unit not
        /// on this hex yields (0,0).
        /// </summary>
        public Point GetMapPoint(UnitItem aUnit)
        {
            int idx = GetUnitIndex(aUnit);
            if (idx < 0)
                return (new Point(0, 0));
            int xadj = GetXAdj(idx, Utility.FigSize);
            int yadj = GetYAdj(idx, Utility.FigSize);
            return(new Point(AbsoluteLocation.X + xadj, AbsoluteLocation.Y + yadj));
        }

        public Point GetMapPoint(int aIdx)
        {
            int xadj = GetXAdj(aIdx, Utility.FigSize);
            int yadj = GetYAdj(aIdx, Utility.FigSize);
            return (new Point(AbsoluteLocation.X + xadj, AbsoluteLocation.Y + yadj));
        }

        /// <summary>
        /// Slot offsets from the hex origin by index and size, with large as the fallback for any
        /// size other than small or medium; every index from 3 up shares the last slot. At small
        /// size, for example, index 1 sits at (75, 32) from the origin.
        /// </summary>
        public static int GetXAdj(int i, UnitImage.FigureSize aSize)
        {
            if (i == 0)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (36);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (40);
                return (80);
            }
            else if (i == 1)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (75);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (90);
                return (180);
            }
            else if (i == 2)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (75);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (70);
                return (80 + 80);
            }
            else
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (85);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (120);
                return (260);
            }
        }

        /// <summary>
        /// Pairs with GetXAdj; at medium size, indices 0 and 1 share the top row and every index
        /// from 2 up drops by 50 pixels.
        /// </summary>
        public static int GetYAdj(int i, UnitImage.FigureSize aSize)
        {
            if (i == 0)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (0);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (0);
                return (0 + 5);
            }
            else if (i == 1)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (32);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (0);
                return (0 + 5);
            }
            else if (i == 2)
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (42);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (50);
                return (98);
            }
            else
            {
                if (aSize == UnitImage.FigureSize.SMALL)
                    return (42);
                else if (aSize == UnitImage.FigureSize.MEDIUM)
                    return (50);
                return (98);
            }
        }

        /// <summary>
        /// Reapplies the given scale and offset as render transforms to both outlines, every unit
        /// and the location, without removing them from the canvas or adding them again.
        /// </summary>
        public void AdjustPositionFromMap(RectCanvas aCanvas, double aBackScaleFactor, double aBackOffsetX, double aBackOffsetY)
        {
            double x, y;
            if (HexOutline != null)
            {
                aCanvas.GetShapePosition(HexOutline, out x, out y);
                HexOutline.SetRenderTransform(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY, true);
            }
            if (HexOutline2 != null)
            {
                aCanvas.GetShapePosition(HexOutline2, out x, out y);
                HexOutline2.SetRenderTransform(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY, true);
            }
            foreach (UnitItem ui in Units)
            {
                ui.AdjustPositionFromMap(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY);
            }
            if (Loc != null)
                Loc.AdjustPositionFromMap(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY);
        }

        /// <summary>
        /// Refills move points only for units owned by aSide; the canvas is redrawn only when asked
        /// to and only when the hex has units.
        /// </summary>
        internal void RestoreSideMovePoints(Utility.Side aSide, RectCanvas aCanvas, bool aUpdateCanvas)
        {
            foreach(UnitItem ui in Units)
            {
                if (ui.Owner == aSide)
                    ui.MovePoints = ui.MaxMovePoints;
            }
            if (aUpdateCanvas && Units.Count > 0)
                ReplaceCanvasContents(aCanvas);
        }

        /// <summary>
        /// Removes the current highlight, rebuilds it and draws it again at the hex origin. With no
        /// path, a cost below 1 or aClearOnly set, a hex owned by OTHER gets no highlight drawn,
        /// and any other hex gets only the faction check with zero move points. Otherwise the move
        /// cost is compared with aMovePoints.
        /// </summary>
        internal void SetHighlight(RectCanvas aCanvas, bool aClearOnly, int aMovePoints)
        {
            if (HexOutline2 != null && HexOutline2.TaggedName != null)
                aCanvas.RemoveSasi(HexOutline2);

            if (MovePath == null || MovePath.MoveCost < 1 || aClearOnly)
            {
                if (OwnSide == Utility.Side.OTHER)
                        return;

                SetOutline2Image(Utility.Side.WHITE, Utility.FigSize, 0);
            }
            else
            {
                SetOutline2Image(Utility.Side.WHITE, Utility.FigSize, aMovePoints);
            }

            if (HexOutline2 != null)
            {
                string errmsg;
                int x, y;
                GetStartXy(out x, out y);
               HexOutline2.AddAnimationToCanvas(aCanvas, HexOutline2.Name, x, y, Utility.Outline2ZLevel, out errmsg);
            }
        }

        /// <summary>
        /// Any size other than large or medium falls back to the small width.
        /// </summary>
        public static int GetHexWidth(UnitImage.FigureSize aFigSize)
        {
            if (aFigSize == UnitImage.FigureSize.LARGE)
                return (LrgHexWidth);
            else if (aFigSize == UnitImage.FigureSize.MEDIUM)
                return (MedHexWidth);
            else
                return (SmlHexWidth);
        }

        public static int GetHexHeight(UnitImage.FigureSize aFigSize)
        {
            if (aFigSize == UnitImage.FigureSize.LARGE)
                return (LrgHexHeight);
            else if (aFigSize == UnitImage.FigureSize.MEDIUM)
                return (MedHexHeight);
            else
                return (SmlHexHeight);

        }

        /// <summary>
        /// Removes the first unit whose BaseName matches exactly, which need not be the same
        /// instance as aUnit, and returns false when no unit matches.
        /// </summary>
        public bool RemoveUnit(UnitItem aUnit)
        {
            UnitItem ui = Units.Find(x => x.BaseName == aUnit.BaseName);
            if (ui == null)
                return (false);
            Units.Remove(ui);
            return (true);
        }

        /// <summary>
        /// Compares names ignoring case; a hex without a location returns null.
        /// </summary>
        public Location GetLocation(string aName)
        {
            if (this.Loc?.Name.ToLower() == aName.ToLower())
                return (Loc);
            return (null);
        }

        public string GetHexOutlineTaggedName()
        {
            return (HexOutline?.TaggedName);
        }

        public string GetHexOutline2TaggedName()
        {
            return (HexOutline2?.TaggedName);
        }

        public SpriteAnimatedSequenceImage GetEnhancementSasi()
        {
            return (mEnhancementImage);
        }

        public SpriteAnimatedSequenceImage GetEnhancement2Sasi()
        {
            return (mEnhancementImage2);
        }

        /// <summary>
        /// True when the name matches either outline's tagged name, any unit's image name or the
        /// location's image name.
        /// </summary>
        internal bool ContainsSpriteName(string aSpriteName)
        {
            string hexOutline = GetHexOutlineTaggedName();
            string hexOutline2 = GetHexOutline2TaggedName();
            if (hexOutline == aSpriteName || hexOutline2 == aSpriteName)
                return (true);
            if (GetUnitByImageRectName(aSpriteName) != null)
                return (true);
            if (GetLocationByImageRectName(aSpriteName) != null)
                return (true);
            return (false);
        }

        public UnitItem GetUnitByImageRectName(string aSpriteName)
        {
            foreach (UnitItem ui in Units)
            {
                if (ui.GetImageTaggedName() == aSpriteName)
                    return (ui);
            }
            return (null);
        }

        public UnitItem GetUnitByBaseName(string aBaseName)
        {
            foreach (UnitItem ui in Units)
            {
                if (ui.BaseName.ToLower() == aBaseName.ToLower())
                    return (ui);
            }
            return (null);
        }
       
        public Location GetLocationByImageRectName(string aSpriteName)
        {
            if (Loc?.GetImageTaggedName() == aSpriteName)
                return (Loc);
            return (null);
        }

        /// <summary>
        /// Builds a one-line summary such as "Hex R2,C3 CLEAR (WHITE): Depot, 2 units". A single
        /// unit is described by its own help text, and the colon appears only when location or unit
        /// text follows.
        /// </summary>
        public string GetHelpInfo()
        {
            string locText = Loc != null ? Loc.Name : "";
            string unitText = "";
            if (Units.Count > 1)
                unitText = Units.Count + " units";
            else if (Units.Count == 1)
                unitText = Units[0].GetHelpInfo();

            StringBuilder sb = new StringBuilder("Hex R" + Row + ",C" + Col + " " + Terrain + " (" + OwnSide.ToString() + ")");
            if (locText.Length > 0 || unitText.Length > 0)
                sb.Append(":");
            if (locText.Length > 0)
            {
                sb.Append(" " + locText);
                if (unitText.Length > 0)
                    sb.Append(", "+unitText);
            }
            else if (unitText.Length > 0)
                sb.Append(" " + unitText);
            return (sb.ToString());
        }

        /// <summary>
        /// Order matters: ClearCanvas removes sprites through the current outline references, which
        /// SetImages then replaces, so rebuilding first would leave the old sprites on the canvas.
        /// </summary>
        public void ReplaceCanvasContents(RectCanvas aCanvas)
        {
            ClearCanvas(aCanvas);
            SetImages();
            AddToCanvas(aCanvas);
        }

        public void ClearCanvas(RectCanvas aCanvas)
        {
            if (HexOutline != null && HexOutline.TaggedName != null)
                aCanvas.RemoveSasi(HexOutline);
            if (HexOutline2 != null && HexOutline2.TaggedName != null)
                aCanvas.RemoveSasi(HexOutline2);
            foreach (UnitItem ui in Units)
                ui.RemoveFromCanvas(aCanvas);
            if (Loc != null)
                Loc.RemoveFromCanvas(aCanvas);
        }

        public void ClearMovePath()
        {
            MovePath = null;
        }

        /// <summary>
        /// Runs only for a hex owned by aSide that has a location. Each slot either adds supplies
        /// straight to the store or saves points toward one unit: with value 3, cost 5 and 4 saved,
        /// saved becomes 7, one unit is added and 2 points remain. At most one unit per slot is
        /// added per call, and a slot type missing from the stores is logged and skipped.
        /// </summary>
        internal void DoProduction(Utility.Side aSide, ProductionSlotList aStores)
        {
            if (OwnSide != aSide)
                return;
            if (Loc == null)
                return;

            foreach(MiniProductionSlotItem msi in Loc.Slots)
            {
                ProductionSlotItem psi = aStores.GetType(msi.TypeValue);
                if (psi == null)
                    logger.Error("Hex.DoProduction: Can't find type '" + msi.TypeValue + "'");
                else if (msi.TypeValue != UnitImage.OtherTypeToString(UnitImage.OtherType.SUPPLIES))
                {
                    psi.PointsSaved += msi.ProductionValue;
                    if (psi.PointsSaved >= psi.ProductionCost)
                    {
                        psi.AmountValue++;
                        psi.PointsSaved -= psi.ProductionCost;
                    }
                }
                else
                    psi.AmountValue += msi.ProductionValue;
            }
        }

        /// <summary>
        /// Returns the first unit of aSide that matches both top and base type, or null.
        /// </summary>
        public UnitItem GetUnitByType(Utility.Side aSide, UnitImage.TopType aTt, UnitImage.BaseType aBt)
        {
            foreach(UnitItem ui in Units)
            {
                if (ui.Owner == aSide && ui.Ttype == aTt && ui.Btype == aBt)
                    return (ui);
            }
            return (null);
        }
    }
}
