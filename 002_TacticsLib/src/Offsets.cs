/*
 * Holds the map view settings: base coordinates for scales 1, 2 and 4, a grid centre, and the
 * background's scale factor and X/Y offset. GetBaseXYbyScale picks the base pair that matches
 * BackScaleFactor. AdjustXyForTransform shifts a point by the scaled background offset.
 * AdjustOffset moves the background within clamped bounds and pushes the new transform to
 * BackgroundHolder. The whole object round-trips through XML with the same
 * ToXML/FromXML/WriteFile/ReadFile pattern the other data classes use.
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
    public class Offsets
    {
        /// <summary>
        /// The base pairs are chosen by GetBaseXYbyScale: Base2 for a scale near 2, Base4 for one
        /// near 4, and Base1 for any other scale.
        /// </summary>
        public int Base1X { get; set; }
        public int Base1Y { get; set; }
        public int Base2X { get; set; }
        public int Base2Y { get; set; }
        public int Base4X { get; set; }
        public int Base4Y { get; set; }
        public Point GridCenter { get; set; }
        /// <summary>
        /// Multiplies BackOffsetX and BackOffsetY in AdjustXyForTransform and is passed with them
        /// to BackgroundHolder. It defaults to 1.
        /// </summary>
        public double BackScaleFactor { get; set; }
        public double BackOffsetX { get; set; }
        public double BackOffsetY { get; set; }

        /// <summary>
        /// Sets every base, offset and centre value to zero with a scale of 1. SetDefaultValues
        /// holds the preset layout instead.
        /// </summary>
        public Offsets()
        {
            Base1X = 0;
            Base1Y = 0;
            Base2X = 0;
            Base2Y = 0;
            Base4X = 0;
            Base4Y = 0;
            GridCenter = new Point(0, 0);
            BackScaleFactor = 1;
            BackOffsetX = 0;
            BackOffsetY = 0;
        }
        public Offsets(int aBase1X, int aBase1Y, int aBase2X, int aBase2Y, int aBase4X, int aBase4Y,
                       Point aGridCenter, double aBackScaleFactor, double aBackOffsetX, double aBackOffsetY)
        {
            Base1X = aBase1X;
            Base1Y = aBase1Y;
            Base2X = aBase2X;
            Base2Y = aBase2Y;
            Base4X = aBase4X;
            Base4Y = aBase4Y;
            GridCenter = aGridCenter;
            BackScaleFactor = aBackScaleFactor;
            BackOffsetX = aBackOffsetX;
            BackOffsetY = aBackOffsetY;
        }
        public Offsets(Offsets aLoc) { Set(aLoc); }
        /// <summary>
        /// Copies all ten values. GridCenter is a Point struct, so the copy does not share it with
        /// the source.
        /// </summary>
        public void Set(Offsets aLoc)
        {
            Base1X = aLoc.Base1X;
            Base1Y = aLoc.Base1Y;
            Base2X = aLoc.Base2X;
            Base2Y = aLoc.Base2Y;
            Base4X = aLoc.Base4X;
            Base4Y = aLoc.Base4Y;
            GridCenter = aLoc.GridCenter;
            BackScaleFactor = aLoc.BackScaleFactor;
            BackOffsetX = aLoc.BackOffsetX;
            BackOffsetY = aLoc.BackOffsetY;
        }
        /// <summary>
        /// Replaces every field with the fixed numbers below, which differ from the zeros the
        /// parameterless constructor leaves.
        /// </summary>
        public void SetDefaultValues()
        {
            Base1X = -2500;
            Base1Y = -230;
            Base2X = -5620;
            Base2Y = -800;
            Base4X = -12000;
            Base4Y = -2000;
            GridCenter = new Point(695, 375);
            BackScaleFactor = 1.0;
            BackOffsetX = 2500;
            BackOffsetY = 300;
        }

        public override string ToString()
        {
            string lRet;
            lRet = "Base1(" + Base1X + "," + Base1Y + ")" + 
                    ", Base2(" + Base2X + "," + Base2Y + ")" +
                    ", Base4(" + Base4X + "," + Base4Y + ")" +
                    ", Center(" + GridCenter.ToString() + "), Scale=" + BackScaleFactor +
                    ", BackOffset(X=" + BackOffsetX + ", Y=" + BackOffsetY + ")";
            return lRet;
        }
        /// <summary>
        /// A failure is logged at Error level and rethrown inside an Exception whose message is
        /// ToXML.
        /// </summary>
        public string ToXML()
        {
            try
            {
                XmlSerializer lSerializer = new XmlSerializer(typeof(Offsets));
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
        /// Returns a new Offsets without touching this one, or null for null or empty input. Parse
        /// failures are logged and rethrown wrapped.
        /// </summary>
        public Offsets FromXML(String xml)
        {
            Offsets lRetItem = null;
            if (xml != null && xml.Length > 0)
            {
                StringReader lStrReader;
                XmlSerializer lSerializer;
                try
                {
                    lSerializer = new XmlSerializer(typeof(Offsets));
                    lStrReader = new StringReader(xml);
                    lRetItem = (Offsets)(lSerializer.Deserialize(lStrReader));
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
        /// Any write or serialize failure is logged at Info level and returned as false.
        /// </summary>
        public bool WriteFile(String fileName)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                sw.Write(ToXML());
                sw.Close();
            }
            catch (Exception exc)
            {
                logger.Info("WriteFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Overwrites all fields through Set. An empty file makes FromXML return null, so Set
        /// throws and false is returned.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                Offsets item = FromXML(xml);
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
        /// The scale windows are open intervals, 3.9 to 4.1 and 1.9 to 2.1, so small floating-point
        /// drift still matches. For example, 2.05 selects Base2, while 3.0 and exactly 4.1 fall
        /// through to Base1.
        /// </summary>
        public void GetBaseXYbyScale(out int baseX, out int baseY)
        {
            // Determine baseX and baseY based on current scale
            if (BackScaleFactor > 3.9 && BackScaleFactor < 4.1) // for giant scale of 4
            {
                baseX = Base4X;
                baseY = Base4Y;
                return;
            }
            if (BackScaleFactor > 1.9 && BackScaleFactor < 2.1) // for giant scale of 2
            {
                baseX = Base2X;
                baseY = Base2Y;
                return;
            }
            // assume normal scale of 1
            baseX = Base1X;
            baseY = Base1Y;
        }

        /// <summary>
        /// True adds the scaled offset and false subtracts it, so the two directions undo each
        /// other. With offset (2500, 300) and scale 2, the point (10, 20) becomes (5010, 620) going
        /// positive, and that result goes back to (10, 20) going negative.
        /// </summary>
        public void AdjustXyForTransform(double aX, double aY, out double aNewX, out double aNewY, bool aDoPositive)
        {
            // collect info for starting
            BackgroundHolder.GetRenderSize();
            // Compute new coordinates for this item
            if (aDoPositive)
            {
                aNewX = aX + (BackOffsetX * BackScaleFactor);
                aNewY = aY + (BackOffsetY * BackScaleFactor);
            }
            else
            {
                aNewX = aX - (BackOffsetX * BackScaleFactor);
                aNewY = aY - (BackOffsetY * BackScaleFactor);
            }
        }

        /// <summary>
        /// Hands the current scale and offsets to BackgroundHolder, passing aTranslateOnly straight
        /// through. AdjustOffset passes false here.
        /// </summary>
        public void SetRenderTransform(bool aTranslateOnly)
        {
            BackgroundHolder.SetRenderTransform(BackScaleFactor, BackOffsetX, BackOffsetY, aTranslateOnly);
        }

        /// <summary>
        /// Utility.mBackground must be set before this is called. Each offset is moved and then
        /// clamped to the range from minus (size - 10) to plus (size - 10). For example, with a
        /// width of 1000 and BackOffsetX at 2500, adding 100 gives 990. A clamped value is cast to
        /// int, so a fractional size truncates toward zero.
        /// </summary>
        public void AdjustOffset(int aXadj, int aYadj)
        {
            BackOffsetX += aXadj;
            if (BackOffsetX < -Utility.mBackground.Width + 10)
            {
                BackOffsetX = (int)(-Utility.mBackground.Width + 10);
            }
            if (BackOffsetX > Utility.mBackground.Width - 10)
            {
                BackOffsetX = (int)(Utility.mBackground.Width - 10);
            }
            BackOffsetY += aYadj;
            if (BackOffsetY < -Utility.mBackground.Height + 10)
            {
                BackOffsetY = (int)(-Utility.mBackground.Height + 10);
            }
            if (BackOffsetY > Utility.mBackground.Height - 10)
            {
                BackOffsetY = (int)(Utility.mBackground.Height - 10);
            }
            // apply the offset to the background renders
            BackgroundHolder.SetRenderTransform(BackScaleFactor, BackOffsetX, BackOffsetY, false);
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
