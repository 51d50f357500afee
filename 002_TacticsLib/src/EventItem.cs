/*
 * Holds one scripted game event: its type, its side, the turn on which it fires, two string
 * arguments, an integer argument, a unit, display text, a parent event name, a victory type and
 * whether it has completed. An instance starts from Reset's defaults, from explicit values, or
 * from another event, and each path builds a new UnitItem rather than keeping the caller's. It
 * renders itself as one line or as a multi-line log block. It round-trips through XmlSerializer to
 * a string or a file, and ReadFile deserializes into a temporary instance and then copies its
 * fields into this one.
 */
using System;
using System.Linq;
using System.Text;

using System.Xml.Serialization;
using System.IO;

using CommonLib;

using NLog;

using WpfGameLib;

namespace TacticsLib
{
    [Serializable()]
    public class EventItem
    {
        public static string CLASS_NAME = typeof(EventItem).ToString();

        /// <summary>
        /// UNKNOWN is the type Reset assigns; EventList only dispatches ADDUNIT and ADDOBJECTIVE.
        /// </summary>
        public enum EType { ADDUNIT, ADDCONDITIONAL, ADDOBJECTIVE, REMOVE_OBJECTIVE, REPLACE_OTHER, UNKNOWN };

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private EType mEType;
        private Utility.Side mESide;
        private string mParentEvent;
        private bool mCompleted;
        /// <summary>
        /// EventList.CheckEvents runs the event only when the game's current turn equals this value
        /// exactly; Reset sets it to -1.
        /// </summary>
        private int mTurn;
        /// <summary>
        /// For ADDUNIT, EventList parses this as the hex column; for ADDOBJECTIVE it is the
        /// location name looked up on the board.
        /// </summary>
        private string mStringArg1;
        /// <summary>
        /// For ADDUNIT, EventList parses this as the hex row; for ADDOBJECTIVE it is passed, with
        /// mIntArg2, into the new VictoryConditionItem.
        /// </summary>
        private string mStringArg2;
        private int mIntArg2;
        /// <summary>
        /// The unit that EventList's add-unit handler places on the board; the handler uses this
        /// object itself, not a copy.
        /// </summary>
        private UnitItem mSpy;
        private string mText;

        public EType ETypeValue
        {
            get
            {
                return mEType;
            }
            set
            {
                mEType = value;
            }
        }
        public string ParentEventValue
        {
            get
            {
                return mParentEvent;
            }
            set
            {
                mParentEvent = value;
            }
        }
        public Utility.Side ESideValue
        {
            get
            {
                return mESide;
            }
            set
            {
                mESide = value;
            }
        }
        public bool CompletedValue
        {
            get
            {
                return mCompleted;
            }
            set
            {
                mCompleted = value;
            }
        }
        public int TurnValue
        {
            get
            {
                return mTurn;
            }
            set
            {
                mTurn = value;
            }
        }
        public string StringArg1Value
        {
            get
            {
                return mStringArg1;
            }
            set
            {
                mStringArg1 = value;
            }
        }
        public string StringArg2Value
        {
            get
            {
                return mStringArg2;
            }
            set
            {
                mStringArg2 = value;
            }
        }
        public int IntArg2Value
        {
            get
            {
                return mIntArg2;
            }
            set
            {
                mIntArg2 = value;
            }
        }
        public UnitItem SpyValue
        {
            get
            {
                return mSpy;
            }
            set
            {
                mSpy = value;
            }
        }
        public string TextValue
        {
            get
            {
                return mText;
            }
            set
            {
                mText = value;
            }
        }

        /// <summary>
        /// Not included in ToString, but written by the multi-line log output and by XML
        /// serialization.
        /// </summary>
        public VictoryConditionItem.VictoryType VicType { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; deserialized properties then
        /// overwrite Reset's defaults.
        /// </summary>
        public EventItem()
        {
            Reset();
        }
        public EventItem(EType aEType, Utility.Side aESide, bool aCompleted, int aTurn, string aStringArg1, string aStringArg2, int aIntArg2, UnitItem aSpy, string aText,
                          string aParentEvent, VictoryConditionItem.VictoryType aVicType)
        {
            Set(aEType, aESide, aCompleted, aTurn, aStringArg1, aStringArg2, aIntArg2, aSpy, aText, aParentEvent, aVicType);
        }
        public EventItem(EventItem aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mEType = EventItem.EType.UNKNOWN;
            mESide = Utility.Side.OTHER;
            mCompleted = false;
            mTurn = -1;
            mStringArg1 = "unused";
            mStringArg2 = "unused";
            mIntArg2 = -1;
            // Reset gives a fresh default unit rather than null.
            mSpy = new UnitItem();
            mText = "unused";
            mParentEvent = "";
            VicType = VictoryConditionItem.VictoryType.ANY;
        }
        public void Set(EType aEType, Utility.Side aESide, bool aCompleted, int aTurn, string aStringArg1, string aStringArg2, int aIntArg2, UnitItem aSpy, string aText,
                         string aParentEvent, VictoryConditionItem.VictoryType aVicType)
        {
            mEType = aEType;
            mESide = aESide;
            mCompleted = aCompleted;
            mTurn = aTurn;
            mStringArg1 = aStringArg1;
            mStringArg2 = aStringArg2;
            mIntArg2 = aIntArg2;
            // A non-null unit is rebuilt through the UnitItem constructor so this event holds its
            // own object; a null unit stays null.
            mSpy = ((aSpy == null) ? null : new UnitItem(aSpy));
            mText = aText;
            mParentEvent = aParentEvent;
            VicType = aVicType;
        }
        public void Set(EventItem aFrom)
        {
            // Strings are immutable, so sharing them with the source is harmless; only the unit
            // gets a new object.
            mEType = aFrom.mEType;
            mESide = aFrom.mESide;
            mCompleted = aFrom.mCompleted;
            mTurn = aFrom.mTurn;
            mStringArg1 = aFrom.mStringArg1;
            mStringArg2 = aFrom.mStringArg2;
            mIntArg2 = aFrom.mIntArg2;
            mSpy = new UnitItem(aFrom.mSpy);
            mText = aFrom.mText;
            mParentEvent = aFrom.mParentEvent;
            VicType = aFrom.VicType;
        }

        /// <summary>
        /// Null-safe variant of ToString for use when the reference may be null.
        /// </summary>
        public static string ToStringP(EventItem aValue)
        {
            if (aValue == null)
                return "null";
            else
                return aValue.ToString();
        }
        public override string ToString()
        {
            // Omits the unit, the parent event and VicType.
            return "mEType=" + mEType + ", mESide=" + mESide + ", mCompleted=" + mCompleted.ToString() +
                   ", mTurn=" + mTurn + ", mStringArg1='" + mStringArg1 + "', mStringArg2='" + mStringArg2 + "', mIntArg2=" + mIntArg2 +
                   ", mText='" + mText + "'";
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string outs = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, outs);
        }
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When IdLibrary.WithinLoggerLevel rejects the level, an empty string is returned and
            // no text is built.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            // SINGLE_LINE reuses ToString after the header; every other depth produces the
            // indented block below, which adds VicType.
            if (aDepth == IdLibrary.LogDocDepth.SINGLE_LINE)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }

            sb.AppendLine(aIndent + aHeader + " EventItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mEType=" + mEType + ", mESide=" + mESide + ", mCompleted=" + mCompleted.ToString() + ", VicType=" + VicType);
            sb.AppendLine(aIndent + "    mTurn=" + mTurn + ", mStringArg1='" + mStringArg1 + "', mStringArg2='" + mStringArg2 + "', mText='" + mText + "'");
            sb.AppendLine(aIndent + "    End of EventItem");

            return sb.ToString();
        }

        /// <summary>
        /// Serializes the public read/write properties of this object; any failure is logged as an
        /// error and rethrown wrapped with the message "ToXML".
        /// </summary>
        public string ToXML()
        {
            try
            {
                Type theType = typeof(EventItem);
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(theType);
                using (var writer = new IdLibrary.Utf8StringWriter())
                {
                    x.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }

        /// <summary>
        /// Does not touch this instance; it returns a new deserialized EventItem, or null when xml
        /// is null or empty.
        /// </summary>
        public EventItem FromXML(String xml)
        {
            EventItem theItem = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(EventItem));
                    theItem = (EventItem)x.Deserialize(new System.IO.StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }

            return theItem;
        }

        /// <summary>
        /// Reports failure as false, logging the exception at Info level instead of throwing.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                StreamWriter xmlOut = new StreamWriter(fileName);
                xmlOut.Write(ToXML());
                xmlOut.Close();
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }
        /// <summary>
        /// An empty file makes FromXML return null, Set(null) then throws, and the catch turns that
        /// into a false return.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader xmlIn = new StreamReader(fileName);
                String xml = xmlIn.ReadToEnd();
                xmlIn.Close();
                EventItem theItem = FromXML(xml);
                Set(theItem);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }
    }
}
