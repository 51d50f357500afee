/*
 * Holds one game unit's type, owner, strength, move points and names, and turns them into two
 * sprites: a full unit picture and a red-dot marker. SetImageRect builds both sprites from the
 * unit's values at that moment, so it has to run before AddToCanvas or AdjustPositionFromMap.
 * AddToCanvas places one of the two sprites. The lookup methods prefer the full picture and fall
 * back to the dot. The text helpers read player names and supply figures from the shared
 * Utility.Work state, which must already be set up.
 */
using CommonLib;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;
using WpfGameLib;

namespace TacticsLib
{
    /// <summary>
    /// Serializable unit record; the sprites and the screen location are kept out of XML, so a
    /// deserialized unit needs SetImageRect again before it can be drawn.
    /// </summary>
    [System.Serializable]
    public class UnitItem
    {
        #region fields
        /// <summary>
        /// Btype is the base (mobility) kind and Ttype the top (arm) kind; together they pick the
        /// picture, the English name and the supply cost per strength point.
        /// </summary>
        public UnitImage.BaseType Btype;
        public UnitImage.TopType  Ttype;
        public Utility.Side       Owner;
        /// <summary>
        /// Current and maximum values; nothing here checks that a current value stays within its
        /// maximum.
        /// </summary>
        public int                Strength       ,  MaxStrength;
        public int                MovePoints     ,  MaxMovePoints;
        public string             Name           ,  BaseName;
        /// <summary>
        /// ImageRect is the full unit picture and DotSasi the red-dot marker; both stay null until
        /// SetImageRect runs.
        /// </summary>
        [XmlIgnore]
        private WpfGameLib.SpriteAnimatedSequenceImage ImageRect     ,  DotSasi;
        /// <summary>
        /// Set to the point last passed to AddToCanvas; the copy constructor duplicates it.
        /// </summary>
        [XmlIgnore]
        public  System.Windows.Point AbsoluteLocation { get; set; }
        #endregion fields

        #region ctor
        /// <summary>
        /// Parameterless form used for XML deserialization; it builds no sprites.
        /// </summary>
        public UnitItem()
        {
            this.Btype             = UnitImage.BaseType.STA;
            this.Ttype             = UnitImage.TopType.INF;
            this.Owner             = Utility.Side.UNKNOWN;
            this.Strength          = this.MaxStrength = 0;
            this.MovePoints        = this.MaxMovePoints = 0;
            this.Name              = "";
            this.BaseName          = "";
            AbsoluteLocation       = new System.Windows.Point(0, 0);
        }
        /// <summary>
        /// Owner is assigned before SetImageRect because the unit picture is built from Owner along
        /// with the other values.
        /// </summary>
        public UnitItem(UnitImage.BaseType aBtype, UnitImage.TopType aTtype, UnitImage.FigureSize aSize, string aName, string aBaseName, int aStrength, int aMaxStrength, int aMovePoints, int aMaxMovePoints, Utility.Side aOwner)
        {
            this.Btype             = aBtype;
            this.Ttype             = aTtype;
            this.Name              = aName;
            this.BaseName          = aBaseName;
            this.Strength          = aStrength;
            this.MaxStrength       = aMaxStrength;
            this.MovePoints        = aMovePoints;
            this.MaxMovePoints     = aMaxMovePoints;
            AbsoluteLocation       = new System.Windows.Point(0, 0);
            this.Owner             = aOwner;
            SetImageRect(aSize);
        }
        /// <summary>
        /// Copies the values but builds new sprites at the current global Utility.FigSize rather
        /// than the source's size, so the copy never shares sprites with the original.
        /// </summary>
        public UnitItem(UnitItem aFrom)
        {
            this.Btype          = aFrom.Btype;
            this.Ttype          = aFrom.Ttype;
            this.Name           = aFrom.Name;
            this.BaseName       = aFrom.BaseName;
            this.Strength       = aFrom.Strength;
            this.MaxStrength    = aFrom.MaxStrength;
            this.MovePoints     = aFrom.MovePoints;
            this.MaxMovePoints  = aFrom.MaxMovePoints;
            this.AbsoluteLocation = new System.Windows.Point(aFrom.AbsoluteLocation.X, aFrom.AbsoluteLocation.Y);
            this.Owner          = aFrom.Owner;
            SetImageRect(Utility.FigSize);
        }
        public override string ToString()
        {
            return "Btype=" + Btype + ", Ttype=" + Ttype + ", BaseName='" + (BaseName == null ? "null" : BaseName) + "', Owner=" + Owner + ", MovePts=" + MovePoints;
        }
        /// <summary>
        /// The dot gets the current global back offset and scale; the picture is built from the
        /// unit's values now, with MovePoints below 1 passed as a flag, so later value changes need
        /// another call here to show.
        /// </summary>
        public void SetImageRect(UnitImage.FigureSize aSize)
        {
            System.Windows.Shapes.Rectangle dotrect = WpfGameLib.RectCanvas.CreateImageRectangle(UnitImage.GetImage("reddot", "Fields"), "reddot", "reddot");
            dotrect.RenderTransform = WglUtility.CreateRenderTransform(dotrect, Utility.Work.Offset.BackScaleFactor, Utility.Work.Offset.BackOffsetX, Utility.Work.Offset.BackOffsetY, true);
            DotSasi = new SpriteAnimatedSequenceImage(dotrect);
            ImageRect = UnitImage.CreateImageRect(Ttype, Btype, aSize, Name, BaseName, Strength, Owner, (MovePoints < 1));
        }
        /// <summary>
        /// A sprite that is null or has no TaggedName is skipped, so calling this before
        /// SetImageRect or twice in a row does nothing.
        /// </summary>
        public void RemoveFromCanvas(RectCanvas aCanvas)
        {
            if (DotSasi?.TaggedName != null)
                aCanvas.RemoveSasi(DotSasi);
            if (ImageRect?.TaggedName != null)
                aCanvas.RemoveSasi(ImageRect);
        }
        /// <summary>
        /// Only one sprite is placed, chosen by aUseDot; success means the out message came back
        /// null.
        /// </summary>
        public bool AddToCanvas(RectCanvas aCanvas, System.Windows.Point aPt, bool aUseDot)
        {
            string st;

            AbsoluteLocation = new System.Windows.Point(aPt.X, aPt.Y);
            if (aUseDot)
                DotSasi.AddAnimationToCanvas(aCanvas, DotSasi.Name, aPt.X, aPt.Y, Utility.UnitZLevel, out st);
            else
                ImageRect.AddAnimationToCanvas(aCanvas, ImageRect.Name, aPt.X, aPt.Y, Utility.UnitZLevel, out st);
            return st == null;
        }
        /// <summary>
        /// Uses the full picture when it has a TaggedName and otherwise the dot; if neither has
        /// one, nothing moves.
        /// </summary>
        public void AdjustPositionFromMap(RectCanvas aCanvas, double aBackScaleFactor, double aBackOffsetX, double aBackOffsetY)
        {
           //  if there's a name, then use the image
            if (ImageRect.TaggedName != null)
            {
                ImageRect.SetRenderTransform(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY, true);
            }
            else if (DotSasi.TaggedName != null)
            {
                DotSasi.SetRenderTransform(aCanvas, aBackScaleFactor, aBackOffsetX, aBackOffsetY, true);
            }
        }
        /// <summary>
        /// Same preference as GetImageRect; the dot's TaggedName is returned even when it is null.
        /// </summary>
        public string GetImageTaggedName()
        {
            if (ImageRect?.TaggedName != null) return ImageRect.TaggedName;
            if (DotSasi != null) return DotSasi.TaggedName;
            return null;
        }
        public SpriteAnimatedSequenceImage GetImageRect()
        {
            if (ImageRect?.TaggedName != null) return ImageRect;
            if (DotSasi != null) return DotSasi;
            return null;
        }
        /// <summary>
        /// For example, a tracked tank "Able" with strength 5 and 3 move points gives the owner's
        /// player name, then "Str 5 Move 3 Tracked Tank "Able"". The raw Side name is used when no
        /// player matches.
        /// </summary>
        public string GetHelpInfo()
        {
            PlayerItem pi = Utility.Work.Players.GetSide(Owner);
            string owner = (pi != null)? pi.NameValue : Owner.ToString();
            string englishType = GetEnglishType(Btype, Ttype);
            return owner + "  Str " + Strength + " Move " + MovePoints + " " + englishType + " \"" + Name + "\"";
        }
        /// <summary>
        /// Builds "&lt;base&gt; &lt;top&gt;", for example FOOT with INF gives "Foot Infantry" and
        /// WHEEL with ARTY gives "Motorized Artillery"; unmatched values give "UnknownB" or
        /// "UnknownT".
        /// </summary>
        public static string GetEnglishType(UnitImage.BaseType btype, UnitImage.TopType ttype)
        {
            string eBtype = "";
            switch (btype)
            {
                case UnitImage.BaseType.FOOT:
                    eBtype = "Foot";
                    break;
                case UnitImage.BaseType.HORSE:
                    eBtype = "Horse";
                    break;
                case UnitImage.BaseType.STA:
                    eBtype = "Static";
                    break;
                case UnitImage.BaseType.TRACK:
                    eBtype = "Mechanized";
                    break;
                case UnitImage.BaseType.WHEEL:
                    eBtype = "Motorized";
                    break;
                default:
                    eBtype = "UnknownB";
                    break;
            }
            string eTtype;
            switch (ttype)
            {
                case UnitImage.TopType.ARTY:
                    eTtype = "Artillery";
                    break;
                case UnitImage.TopType.INF:
                    eTtype = "Infantry";
                    break;
                case UnitImage.TopType.TANK:
                    eTtype = "Tank";
                    break;
                default:
                    eTtype = "UnknownT";
                    break;
            }
            // Tanks get their own base words, so TRACK with TANK is "Tracked Tank" and not
            // "Mechanized Tank"; STA has no override and stays "Static Tank".
            if (ttype == UnitImage.TopType.TANK)
            {
                if (btype == UnitImage.BaseType.FOOT)
                    eBtype = "Slow";
                else if (btype == UnitImage.BaseType.HORSE)
                    eBtype = "Horse speed";
                else if (btype == UnitImage.BaseType.WHEEL)
                    eBtype = "Wheeled";
                else if (btype == UnitImage.BaseType.TRACK)
                    eBtype = "Tracked";
            }
            return (eBtype + " " + eTtype);
        }
        /// <summary>
        /// supplyAmt is the current player's SUPPLIES production slot amount, or 0 when the slot is
        /// missing; supplyPerSp depends only on this unit's types.
        /// </summary>
        public void GetSupplyPer(out int supplyAmt, out int supplyPerSp)
        {
            ProductionSlotItem psi = Utility.Work.Players.GetCurrentItem().SlotsValue.GetType(UnitImage.OtherTypeToString(UnitImage.OtherType.SUPPLIES));
            supplyAmt = (psi != null) ? psi.AmountValue : 0;
            supplyPerSp = ProductionSlotItem.GetSupplyPerSp(Ttype, Btype);
        }
        #endregion ctor
    }  // end of public class UnitItem
}
