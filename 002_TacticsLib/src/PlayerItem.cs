/*
 * Describes one player: its side, display name and production slot list, along with copy, log-text
 * and XML file helpers. Reset and both Set overloads give the item a new ProductionSlotList rather
 * than reusing one, while the side and name are copied across. XmlSerializer works through
 * SideValue, NameValue and SlotsValue, so those three make up the saved form.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace TacticsLib
{
    [Serializable]
    public class PlayerItem
    {
        private Utility.Side mSide;
        private String mName;
        /// <summary>
        /// Public wrappers over mSide and mName, because XmlSerializer reads and writes only public
        /// members.
        /// </summary>
        public Utility.Side SideValue
        {
            get { return mSide; }
            set { mSide = value; }
        }
        public String NameValue
        {
            get { return mName; }
            set { mName = value; }
        }
        public ProductionSlotList SlotsValue { get; set; }

        //
        // Constructors
        //

        public PlayerItem() { Reset(); }
        public PlayerItem(Utility.Side aSide, String aName, ProductionSlotList aSlots)
        {
            Set(aSide, aName, aSlots);
        }
        public PlayerItem(PlayerItem aItem) { Set(aItem); }

        //
        // Methods for PlayerItem
        //

        public void Reset()
        {
            // Empty state: side UNKNOWN, an empty name and an empty slot list. The parameterless
            // constructor, which XmlSerializer uses, starts from here.
            mSide = Utility.Side.UNKNOWN;
            mName = "";
            SlotsValue = new ProductionSlotList();
        }
        /// <summary>
        /// The item keeps a new ProductionSlotList built from aSlots rather than aSlots itself.
        /// </summary>
        public void Set(Utility.Side aSide, String aName, ProductionSlotList aSlots)
        {
            mSide = aSide;
            mName = aName;
            SlotsValue = new ProductionSlotList(aSlots);
        }
        /// <summary>
        /// Reads the source's private fields directly, which C# allows between instances of the
        /// same class.
        /// </summary>
        public void Set(PlayerItem aFrom)
        {
            mSide = aFrom.mSide;
            mName = aFrom.mName;
            SlotsValue = new ProductionSlotList(aFrom.SlotsValue);
        }

        #region "Static Helper Methods"
        /// <summary>
        /// Null-safe form of ToString that returns the text null for a null item.
        /// </summary>
        public static string ToStringP(PlayerItem aValue)
        {
            if (aValue == null) { return "null"; }
            return aValue.ToString();
        }
        #endregion

        /// <summary>
        /// For a new player this gives, for example: mSide=WHITE, mName='US/UK', SlotsValue=[0]. A
        /// null name or slot list prints as null.
        /// </summary>
        public override String ToString()
        {
            String lRetStr;
            lRetStr = "mSide=" + mSide + ", mName='" + (mName ?? "null") + "'" +
                      ", SlotsValue=" + ((SlotsValue != null)?("[" + SlotsValue.GetCount() + "]"):"null");
            return lRetStr;
        }

        /// <summary>
        /// Builds the whole text first and sends it as a single entry at aLevel.
        /// </summary>
        public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            string lStr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, lStr);
        }
        public string LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            // Returns an empty string when IdLibrary.WithinLoggerLevel reports that aLevel is
            // outside this logger, which skips building the text.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }
            StringBuilder lRetVal = new StringBuilder();
            // TERSE gives one line with no trailing newline. The other depths give several lines,
            // each ending in a newline.
            if (aDepth == LogDocDepth.TERSE)
            {
                lRetVal.Append(aIndent + aHeader + " " + ToString());
            }
            else
            {
                // HIGH, MEDIUM and LOW all produce the same three lines. The only difference is
                // the depth named in this header line.
                lRetVal.AppendLine(aIndent + aHeader + " PlayerItem (" + aDepth + "):");
                lRetVal.AppendLine(aIndent + "    mSide=" + mSide + ", mName='" + (mName ?? "null") + "'" +
                                               ", SlotsValue = " + ((SlotsValue != null) ? ("[" + SlotsValue.GetCount() + "]") : "null"));
                lRetVal.AppendLine(aIndent + "    End of PlayerItem");
            }
            return lRetVal.ToString();
        }

        /// <summary>
        /// Full type name of the class, TacticsLib.PlayerItem.
        /// </summary>
        public static string CLASS_NAME = typeof(PlayerItem).ToString();

        /// <summary>
        /// A failure is logged at Error level and rethrown inside an Exception whose message is
        /// ToXML.
        /// </summary>
        public String ToXML()
        {
            try
            {
                XmlSerializer lSerializer = new XmlSerializer(typeof(PlayerItem));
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
        /// Returns a new PlayerItem without changing this one, or null for null or empty input.
        /// Parse errors are logged and rethrown wrapped.
        /// </summary>
        public PlayerItem FromXML(String xml)
        {
            PlayerItem lRetItem = null;
            if (xml != null && xml.Length > 0)
            {
                StringReader lStrReader;
                XmlSerializer lSerializer;
                try
                {
                    lSerializer = new XmlSerializer(typeof(PlayerItem));
                    lStrReader = new StringReader(xml);
                    lRetItem = (PlayerItem)(lSerializer.Deserialize(lStrReader));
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
        /// Any write failure is logged at Info level and reported as false.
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
        /// Replaces side, name and slots through Set. An empty file makes FromXML return null, so
        /// Set throws and false is returned.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                PlayerItem item = FromXML(xml);
                Set(item);
            }
            catch (Exception exc)
            {
                logger.Info("ReadFile: Got exception '" + exc + "'");
                return false;
            }
            return true;
        }

        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
