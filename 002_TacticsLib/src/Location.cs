/*
 * Represents a named map place owned by a side, with its production slots and two ways to draw it:
 * a full location image and a small red dot. SetImageRect builds both images. AddToCanvas places
 * one of them at a point and records that point, AdjustPositionFromMap reapplies the map transform
 * to whichever image is on the canvas, and RemoveFromCanvas takes both off. Only Name, BaseName,
 * Owner and Slots are written to XML, so a Location built by FromXML has no images.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace TacticsLib
{
    [Serializable]
    public class Location
    {
        public String Name { get; set; }
        public String BaseName { get; set; }
        public Utility.Side Owner { get; set; }
        public MiniProductionSlotList Slots { get; set; }
        [XmlIgnore]
        public SpriteAnimatedSequenceImage ImageRect;
        [XmlIgnore]
        private SpriteAnimatedSequenceImage DotSasi;
        [XmlIgnore]
        public Point AbsoluteLocation { get; set; }

        /// <summary>
        /// Parameterless form used by XmlSerializer. It builds no images and leaves DotSasi null.
        /// </summary>
        public Location()
        {
            Name = "";
            BaseName = "";
            Owner = Utility.Side.OTHER;
            ImageRect = null;
            Slots = new MiniProductionSlotList();
        }
        /// <summary>
        /// Name, BaseName and Owner must be assigned before SetImageRect runs, because the location
        /// image is created from them.
        /// </summary>
        public Location(UnitImage.FigureSize aSize, String aName, String aBaseName,
                        Utility.Side aOwner, MiniProductionSlotList aSlots)
        {
            Name = aName;
            BaseName = aBaseName;
            AbsoluteLocation = new Point(0, 0);
            Owner = aOwner;
            Slots = new MiniProductionSlotList(aSlots);
            SetImageRect(aSize);
        }
        public Location(Location aLoc) { Set(aLoc); }
        /// <summary>
        /// The ImageRect object is shared with the source, not rebuilt, so both locations draw with
        /// the same sprite. The slot list is a new MiniProductionSlotList built from the source's.
        /// </summary>
        public void Set(Location aLoc)
        {
            Name = aLoc.Name;
            BaseName = aLoc.BaseName;
            Owner = aLoc.Owner;
            Slots = new MiniProductionSlotList(aLoc.Slots);
            ImageRect = aLoc.ImageRect;
            AbsoluteLocation = new Point(aLoc.AbsoluteLocation.X, aLoc.AbsoluteLocation.Y);
        }

        public override string ToString()
        {
            // Width and height are truncated to int. A missing image prints as ImageRect=null.
            int lw = (ImageRect != null) ? (int)ImageRect.GetWidth() : 0;
            int lh = (ImageRect != null) ? (int)ImageRect.GetHeight() : 0;
            String lStrImageRect = (ImageRect != null) ? ("Name=" + ImageRect.Name + " [W" + lw + ", H" + lh + "]") : "null";
            return "Name='" + Name + "', Owner='" + Owner + "', ImageRect=" + lStrImageRect;
        }

        public void SetImageRect(UnitImage.FigureSize aSize)
        {
            System.Windows.Shapes.Rectangle rectImage;

            // The dot takes the scale and offsets from Utility.Work.Offset at build time. The
            // location image instead comes from size, names and owner.
            rectImage = RectCanvas.CreateImageRectangle(UnitImage.GetImage("reddot", "Fields"), "reddot", "reddot");
            rectImage.RenderTransform = WglUtility.CreateRenderTransform(rectImage,
                                        Utility.Work.Offset.BackScaleFactor,
                                        Utility.Work.Offset.BackOffsetX,
                                        Utility.Work.Offset.BackOffsetY, true);
            DotSasi = new SpriteAnimatedSequenceImage(rectImage);
            ImageRect = LocationImage.CreateImageRect(aSize, Name, BaseName, Owner);
        }

        public void RemoveFromCanvas(RectCanvas aCanvas)
        {
            // Each image is removed only when it carries a TaggedName, so calling this on a
            // location that was never placed does nothing.
            if (DotSasi?.TaggedName != null)
            {
                aCanvas.RemoveSasi(DotSasi);
            }
            if (ImageRect?.TaggedName != null)
            {
                aCanvas.RemoveSasi(ImageRect);
            }
        }
        /// <summary>
        /// Draws the dot when aUseDot is true and the full image otherwise. Returns true when the
        /// add reported no error text.
        /// </summary>
        public bool AddToCanvas(RectCanvas aCanvas, Point aPt, Boolean aUseDot)
        {
            // Remember what we placed here
            AbsoluteLocation = new Point(aPt.X, aPt.Y);

            string lErr;
            if (aUseDot)
            {
                DotSasi.AddAnimationToCanvas(aCanvas, DotSasi.Name, aPt.X, aPt.Y,
                                     3, out lErr);
            }
            else
            {
                ImageRect.AddAnimationToCanvas(aCanvas, ImageRect.Name, aPt.X, aPt.Y,
                                           3, out lErr);
            }
            return lErr == null;
        }
        /// <summary>
        /// The full image takes priority: if it is on the canvas, the dot is not transformed in the
        /// same call.
        /// </summary>
        public void AdjustPositionFromMap(RectCanvas aCanvas, double aBackScaleFactor,
                                  double aBackOffsetX, double aBackOffsetY)
        {
            if (ImageRect.TaggedName != null)
            {
                ImageRect.SetRenderTransform(aCanvas, aBackScaleFactor,
                                     aBackOffsetX, aBackOffsetY, true);
                return;
            }
            if (DotSasi.TaggedName != null)
            {
                DotSasi.SetRenderTransform(aCanvas, aBackScaleFactor,
                                     aBackOffsetX, aBackOffsetY, true);
                return;
            }
        }
        /// <summary>
        /// Returns the full image's tag if it has one, otherwise the dot's, otherwise null.
        /// </summary>
        public string GetImageTaggedName()
        {
            if (ImageRect?.TaggedName != null)
            {
                return ImageRect.TaggedName;
            }
            return DotSasi?.TaggedName;
        }

        /// <summary>
        /// Serializes only the public members not marked XmlIgnore. A failure is logged and
        /// rethrown inside an Exception whose message is ToXML.
        /// </summary>
        public String ToXML()
        {
            try
            {
                XmlSerializer lSerializer = new XmlSerializer(typeof(Location));
                using (StringWriter lSw = new Utf8StringWriter())
                {
                    lSerializer.Serialize(lSw, this);
                    return lSw.ToString();
                }
            }
            catch (Exception exc)
            {
                logger.Error("ToXML: Exception '" + exc + "'");
                throw new Exception("ToXML", exc);
            }
        }
        /// <summary>
        /// Leaves this instance unchanged and returns a new Location, or null for null or empty
        /// input. Parse errors are logged and rethrown wrapped.
        /// </summary>
        public Location FromXML(String xml)
        {
            Location lRetItem = null;
            if (xml != null && xml.Length > 0)
            {
                StringReader lStrReader;
                XmlSerializer lSerializer;
                try
                {
                    lSerializer = new XmlSerializer(typeof(Location));
                    lStrReader = new StringReader(xml);
                    lRetItem = (Location)(lSerializer.Deserialize(lStrReader));
                }
                catch (Exception exc)
                {
                    logger.Error("FromXML: Got exception '" + exc + "'");
                    throw new Exception("FromXML", exc);
                }
            }
            return lRetItem;
        }
        /// <summary>
        /// Any I/O or serializing error is logged at Info level and reported as false instead of
        /// being thrown.
        /// </summary>
        public bool WriteFile(String fileName)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.Write(ToXML());
                }
            }
            catch (Exception exc)
            {
                logger.Info("WriteFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Replaces this location's fields through Set. An empty file makes FromXML return null, so
        /// Set throws and the method returns false. After a successful read ImageRect is null and
        /// AbsoluteLocation is (0,0), because neither is stored in XML.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                Location item = FromXML(xml);
                Set(item);
            }
            catch (Exception exc)
            {
                logger.Info("ReadFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Produces text such as "Depot (US/UK)" when a player in Utility.Work.Players has the
        /// owner's side. When no player has that side, the side's enum name replaces the player
        /// name.
        /// </summary>
        public String GetHelpInfo()
        {
            String lSideName;
            PlayerItem lPlayerItem = Utility.Work.Players.GetSide(Owner);
            if (lPlayerItem != null)
            {
                lSideName = lPlayerItem.NameValue;
            }
            else
            {
                lSideName = Owner.ToString();
            }
            return Name + " (" + lSideName + ")";
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
