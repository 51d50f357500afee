/*
 * Keeps the ordered list of players together with a current-player index and a header string, and
 * looks players up by position or by side. AddItem, both Set overloads and the copy constructor
 * store new PlayerItem copies, while the indexer and TheListValue setters store what they are
 * given. Index-based reads return null for an index out of range, and a current index of -1 means
 * no player is current. The list, index and header round-trip through XML, and CreatePlayers
 * builds the standard two-player setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using NLog;
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace TacticsLib
{
    [Serializable]
    public class PlayerList
    {
        private List<PlayerItem> mTheList;
        /// <summary>
        /// Position of the current player in mTheList. It is -1 after Reset and in CreatePlayers,
        /// and RemoveAt does not update it.
        /// </summary>
        private int mCurIdx;
        private String mHeader;
        /// <summary>
        /// Public wrapper so XmlSerializer saves the list. Setting it stores the caller's list
        /// object itself, with no copying.
        /// </summary>
        public List<PlayerItem> TheListValue
        {
            get { return mTheList; }
            set { mTheList = value; }
        }
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }
        public String HeaderValue
        {
            get { return mHeader; }
            set { mHeader = value; }
        }
        //
        // Array style interface
        //
        [XmlIgnore]
        public PlayerItem this[int index]
        {
            // An index out of range returns null instead of throwing.
            get
            {
                if (index < 0 || index >= mTheList.Count) { return null; }
                return mTheList[index];
            }
            // An index out of range is ignored. An in-range write stores the given item object
            // without copying it.
            set
            {
                if (index < 0 || index >= mTheList.Count) { return; }
                mTheList[index] = value;
            }
        }

        //
        // Constructors
        //

        public PlayerList() { Reset(); }
        public PlayerList(List<PlayerItem> aTheList, int aCurIdx, String aHeader)
        {
            Set(aTheList, aCurIdx, aHeader);
        }
        public PlayerList(PlayerList aItem) { Set(aItem); }

        //
        // Methods for PlayerList
        //

        public void Reset()
        {
            // The header starts as the text unused, and no player is current.
            mTheList = new List<PlayerItem>();
            mCurIdx = -1;
            mHeader = "unused";
        }
        /// <summary>
        /// Each player is copied with the PlayerItem copy constructor. A null aTheList makes the
        /// foreach throw, and aCurIdx is not checked against the count.
        /// </summary>
        public void Set(List<PlayerItem> aTheList, int aCurIdx, String aHeader)
        {
            mTheList = new List<PlayerItem>();
            foreach (PlayerItem lPlayerItem in aTheList)
            {
                PlayerItem lItem = new PlayerItem(lPlayerItem);
                mTheList.Add(lItem);
            }
            mCurIdx = aCurIdx;
            mHeader = aHeader;
        }
        /// <summary>
        /// Rebuilds the list from copies of the source's players, so the two lists never share
        /// PlayerItem objects.
        /// </summary>
        public void Set(PlayerList aFrom)
        {
            mCurIdx = aFrom.mCurIdx;
            mTheList = new List<PlayerItem>();
            foreach (PlayerItem lPlayerItem in aFrom.mTheList)
            {
                PlayerItem lItem = new PlayerItem(lPlayerItem);
                mTheList.Add(lItem);
            }
            mHeader = aFrom.mHeader;
        }

        /// <summary>
        /// Appends a copy, so later changes to item do not show up in the list.
        /// </summary>
        public void AddItem(PlayerItem item)
        {
            PlayerItem lItem = new PlayerItem(item);
            mTheList.Add(lItem);
        }
        public int GetCount()
        {
            return mTheList.Count;
        }
        public PlayerItem GetItem(int idx)
        {
            if (idx < 0 || idx >= mTheList.Count) { return null; }
            return mTheList[idx];
        }
        /// <summary>
        /// Returns false and removes nothing for an index out of range. The current index stays as
        /// it was, so removing an earlier player changes which player it names.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
            mTheList.RemoveAt(aIdx);

            return true;
        }
        /// <summary>
        /// Non-generic enumerator that yields items as object. This lets foreach over a PlayerList
        /// run with an explicit PlayerItem loop variable.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (Object lObj in mTheList)
            {
                yield return lObj;
            }
        }

        /// <summary>
        /// Returns the index of the first player with that side, or -1. If two players share a
        /// side, only the first is ever found.
        /// </summary>
        public int FindSide(Utility.Side aValue)
        {
            for (int index = 0; index < mTheList.Count; index++)
            {
                if (mTheList[index].SideValue == aValue) { return index; }
            }
            return -1;
        }
        /// <summary>
        /// Same search as FindSide but returns the item or null. Location.GetHelpInfo uses the null
        /// to fall back to the side's enum name.
        /// </summary>
        public PlayerItem GetSide(Utility.Side aValue)
        {
            foreach (PlayerItem lItem in mTheList)
            {
                 if (lItem.SideValue == aValue) { return lItem; }
            }
            return null;
        }
        /// <summary>
        /// Returns null while no player is current, for example at -1 or after the list has shrunk
        /// below the index.
        /// </summary>
        public PlayerItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                 return null;
            }
            return mTheList[mCurIdx];
        }

        #region "Static Helper Methods"
        public static string ToStringP(PlayerList aValue)
        {
            if (aValue == null) { return "null"; }
            return aValue.ToString();
        }
        #endregion

        /// <summary>
        /// For the list from CreatePlayers this gives: mTheList= (Cnt=2), mCurIdx=-1,
        /// mHeader='unused'.
        /// </summary>
        public override String ToString()
        {
            String lRetStr;
            lRetStr = "mTheList= " + ((mTheList == null)?"null":("(Cnt=" + mTheList.Count + ")")) +
                      ", mCurIdx=" + mCurIdx + ", mHeader='" + mHeader + "'";
            return lRetStr;
        }

        public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            string lStr = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, lStr);
        }
        /// <summary>
        /// Items are described one depth below the list: HIGH stays HIGH, MEDIUM becomes LOW and
        /// LOW becomes TERSE. Any other depth prints "unknown" for each item.
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth)
        {
            int index;
            string lLogit;
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel)) { return ""; }
            StringBuilder lRetVal = new StringBuilder();
            if (aDepth == LogDocDepth.TERSE)
            {
                // At TERSE depth only the summary line is written, without the individual players.
                lRetVal.Append(aIndent + aHeader + " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
            }
            else
            {
                // Non-TERSE text begins with a blank line and, unlike each player line, ends
                // without a trailing newline after End of PlayerList.
                lRetVal.AppendLine();
                lRetVal.AppendLine(aIndent + aHeader + " PlayerList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
                for (index = 0; index < mTheList.Count; index++)
                {
                    switch (aDepth)
                    {
                        case LogDocDepth.HIGH:
                            lLogit = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", aDepth);
                            break;
                        case LogDocDepth.MEDIUM:
                            lLogit = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", LogDocDepth.LOW);
                            break;
                        case LogDocDepth.LOW:
                            lLogit = mTheList[index].LogitDetailToString(aLevel, aIndent + "    ", "[" + index + "]:", LogDocDepth.TERSE);
                            break;
                        default:
                            lLogit = "unknown";
                            break;
                    }
                    // At LOW depth each player comes back as one TERSE line without a newline, and
                    // the newline added here puts each player on its own line.
                    lRetVal.AppendLine(lLogit);
                }
                lRetVal.AppendLine(aIndent + "        mHeader='" + mHeader + "'");
                lRetVal.Append(aIndent + "    End of PlayerList");
            }
            return lRetVal.ToString();
        }

        /// <summary>
        /// A failure is logged at Error level and rethrown inside an Exception whose message is
        /// ToXML.
        /// </summary>
        public String ToXML()
        {
            try
            {
                XmlSerializer lSerializer = new XmlSerializer(typeof(PlayerList));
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
        /// Returns a new PlayerList without changing this one, or null for null or empty input.
        /// Parse errors are logged and rethrown wrapped.
        /// </summary>
        public PlayerList FromXML(String xml)
        {
            PlayerList lRetItem = null;
            if (xml != null && xml.Length > 0)
            {
                StringReader lStrReader;
                XmlSerializer lSerializer;
                try
                {
                    lSerializer = new XmlSerializer(typeof(PlayerList));
                    lStrReader = new StringReader(xml);
                    lRetItem = (PlayerList)(lSerializer.Deserialize(lStrReader));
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
        /// Replaces players, current index and header through Set. An empty file makes FromXML
        /// return null, so Set throws and false is returned.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader sr = new StreamReader(fileName);
                string xml = sr.ReadToEnd();
                sr.Close();
                PlayerList item = FromXML(xml);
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
        /// Builds WHITE named US/UK at index 0 and BLACK named Germany at index 1, each with an
        /// empty slot list. The current index stays -1, so GetCurrentSide returns UNKNOWN until
        /// CurIdxValue is set.
        /// </summary>
        public static PlayerList CreatePlayers()
        {
            PlayerList lPlayerList = new PlayerList();
            lPlayerList.AddItem(new PlayerItem(Utility.Side.WHITE, "US/UK", new ProductionSlotList()));
            lPlayerList.AddItem(new PlayerItem(Utility.Side.BLACK, "Germany", new ProductionSlotList()));
            return lPlayerList;
        }

        /// <summary>
        /// Repeats GetCurrentItem's range check so it can return UNKNOWN rather than reading
        /// SideValue from a null item.
        /// </summary>
        public Utility.Side GetCurrentSide()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return Utility.Side.UNKNOWN;
            }
            return GetCurrentItem().SideValue;
        }

        /// <summary>
        /// Full type name of the class, TacticsLib.PlayerList.
        /// </summary>
        public static string CLASS_NAME = typeof(PlayerList).ToString();
        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
