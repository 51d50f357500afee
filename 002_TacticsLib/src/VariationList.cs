/*
 * Holds an ordered list of VariationItem objects plus a current index and a game number, and moves
 * that state between memory, XML text, XML files and a small settings file. Items enter through
 * Set, AddItem or the copy constructor as new VariationItem objects, while lookups such as
 * GetItem, GetType and GetTbd hand back the stored instances themselves. ReadGameSettings supplies
 * the game number. CreateVariationsByGameNumber uses it to pick item types, and GameIntroScreen
 * uses it to pick intro text. ToXML and FromXML serialize the three public value properties, and
 * WriteFile and ReadFile wrap them with file I/O that reports failure as false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using NLog;
using CommonLib;
using WpfGameLib;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace TacticsLib
{
    //* **********************************************************************
    //* ****************************  VariationList  **********************
    //* **********************************************************************
    /// <summary>
    /// Handles VariationList data.
    /// </summary>
    [Serializable]
    public class VariationList
    {
        /// <summary>
        /// Full type name text from typeof(...).ToString(), so it includes the TacticsLib
        /// namespace.
        /// </summary>
        public static string CLASS_NAME = typeof(VariationList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Relative name, so ReadGameSettings and WriteGameSettings both resolve it against the
        /// process's current working directory.
        /// </summary>
        const string SettingsFile = "settings.txt";

        //* ****************************
        //* ***  DATA MEMBERS          ***
        //* ****************************
        private List<VariationItem> mTheList;
        /// <summary>
        /// Index into mTheList of the current item; -1 after Reset means none. RemoveAt does not
        /// adjust it, so GetCurrentItem rechecks bounds on every call.
        /// </summary>
        private int mCurIdx;
        /// <summary>
        /// Game number from the settings file or a caller; stays -1 after Reset until something
        /// sets it.
        /// </summary>
        private int mGameNumber;

        //* ***************************
        //* ***  Property accessors ***
        //* ***************************
        //* ****  value property for TheList
        public List<VariationItem> TheListValue
        {
            // Public read/write, so XmlSerializer writes and reads the list through it. The getter
            // returns the live list, and the setter stores the given list as is, unlike Set, which
            // builds a new one.
            get { return mTheList; }
            set { mTheList = value; }
        }
        //* ****  value property for mCurIdx
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        //* ****  value property for mGameNumber
        public int GameNumberValue
        {
            get { return mGameNumber; }
            set { mGameNumber = value; }
        }

        /// <summary>
        /// Out-of-range reads give null and out-of-range writes are silently dropped, the same
        /// bounds rule as GetItem and RemoveAt; XmlIgnore keeps the serializer away from it.
        /// </summary>
        [XmlIgnore]
        public VariationItem this[int index]
        {
            get { return (index < 0 || index >= mTheList.Count) ? null : mTheList[index]; }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                    return;
                mTheList[index] = value;
            }
        }

        /// <summary>
        /// Default constructor - just reset data.
        /// </summary>
        public VariationList()
        {
            // Starts with an empty list and -1 for index and game number; XmlSerializer needs this
            // public parameterless constructor when FromXML builds an object.
            Reset();
        }//* VariationList()


        /// <summary>
        /// Construct with supplied list and CurIdx.
        /// </summary>
        /// <param name="aTheList">VariationItem list to wrap</param>
        /// <param name="aCurIdx">Current idx</param>
        /// <param name="aGameNumber">Game Number</param>
        public VariationList(List<VariationItem> aTheList, int aCurIdx, int aGameNumber)
        {
            // Set builds a new list of new VariationItem objects, so adding to or removing from
            // aTheList afterwards does not change this list.
            Set(aTheList, aCurIdx, aGameNumber);
        }//* VariationList()

        /// <summary>
        /// Return the game number, static routine for logging.
        /// </summary>
        /// <returns></returns>
        public static int GetGameNumber()
        {
            // Reads the settings through a throwaway instance; a missing file or no parsable line
            // yields 1, so this never returns the Reset value -1 from that path.
            VariationList vl = new VariationList();
            vl.ReadGameSettings();
            return vl.GameNumberValue;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="aItem">item to copy.</param>
        public VariationList(VariationList aItem)
        {
            // Copies through Set(VariationList); a null aItem throws there.
            Set(aItem);
        }//* VariationList()
        /// <summary>
        /// Reset data to empty.
        /// </summary>
        public void Reset()
        {
            // A fresh list rather than Clear, so a list handed out earlier by TheListValue keeps
            // its items.
            mTheList = new List<VariationItem>();
            mCurIdx = -1;
            mGameNumber = -1;
        }//* Reset()

        /// <summary>
        /// Set list with supplied list and CurIdx.
        /// </summary>
        /// <param name="aTheList">VariationItem list to wrap</param>
        /// <param name="aCurIdx">Current idx</param>
        /// <param name="aGameNumber">Game Number</param>
        public void Set(List<VariationItem> aTheList, int aCurIdx, int aGameNumber)
        {
            // The list is replaced before the loop reads aTheList, so a null aTheList throws after
            // this object already holds an empty list.
            mTheList = new List<VariationItem>();
            // Each entry goes in as new VariationItem(v), not as v itself.
            foreach (VariationItem v in aTheList)
                mTheList.Add(new VariationItem(v));
            mCurIdx = aCurIdx;
            mGameNumber = aGameNumber;
        }//* Set()


        /// <summary>
        /// Copies supplied VariationList.
        /// </summary>
        /// <param name="aFrom">item to copy.</param>
        public void Set(VariationList aFrom)
        {
            // aFrom is read before the list is replaced, so a null aFrom throws and leaves this
            // object unchanged.
            mCurIdx = aFrom.mCurIdx;
            mGameNumber = aFrom.mGameNumber;
            // The new list is filled with new VariationItem objects built from aFrom's items.
            mTheList = new List<VariationItem>();
            foreach (VariationItem v in aFrom.mTheList)
                mTheList.Add(new VariationItem(v));
        }//* Set()

        /// <summary>
        /// Adds a copy of item to the list.
        /// </summary>
        public void AddItem(VariationItem item)
        {
            // The list stores a new VariationItem built from item, so the caller's object is not
            // the one held here.
            VariationItem add = new VariationItem(item);
            mTheList.Add(add);
        }//* AddItem()

        /// <summary>
        /// returns count of items in the list.
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return mTheList.Count;
        }//* GetCount()

        /// <summary>
        /// Returns Nth item from list, or null if out of bounds
        /// </summary>
        /// <param name="idx">index to retrieve</param>
        /// <returns></returns>
        public VariationItem GetItem(int idx)
        {
            // The returned object is the stored one, so edits made to it change this list.
            if (idx < 0 || idx >= mTheList.Count)
                return null;
            return mTheList[idx];
        }//* GetItem()

        /// <summary>
        /// Remove the item at aIdx, if valid idx.
        /// </summary>
        /// <param name="aIdx"></param>
        /// <returns>true if removed</returns>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;
            // Later items shift down one place and mCurIdx is left as is. Example: with 3 items
            // and mCurIdx 2, RemoveAt(0) leaves 2 items, and GetCurrentItem then returns null.
            mTheList.RemoveAt(aIdx);
            return true;
        }//* RemoveAt()

        /// <summary>
        /// Enable foreach.
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields untyped objects; a foreach that names VariationItem as its loop type casts
            // each one. Adding or removing items during the loop makes List throw
            // InvalidOperationException.
            foreach (object o in mTheList)
                yield return o;
        }//* GetEnumerator()

        /// <summary>
        /// Reurns index of item containing TypeValue==aValue, or -1 if not found.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public int FindType(VariationItem.VType aValue)
        {
            // Linear scan returning the first match, so with duplicate types the later ones are
            // never found.
            for (int i = 0; i < mTheList.Count; ++i)
                if (mTheList[i].TypeValue == aValue)
                    return i;
            return -1;
        }//* FindType()

        /// <summary>
        /// Reurns VariationItem containing TypeValue==aValue, or null if not found.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public VariationItem GetType(VariationItem.VType aValue)
        {
            // Same first-match scan as FindType, but it returns the stored item rather than its
            // index.
            foreach (VariationItem v in mTheList)
                if (v.TypeValue == aValue)
                    return v;
            return null;
        }//* GetType()

        /// <summary>
        /// Reurns index of item containing TbdValue==aValue, or -1 if not found.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public int FindTbd(string aValue)
        {
            // String == compares ordinally and case-sensitively; a null aValue matches an item
            // whose TbdValue is null.
            for (int i = 0; i < mTheList.Count; ++i)
                if (mTheList[i].TbdValue == aValue)
                    return i;
            return -1;
        }//* FindTbd()

        /// <summary>
        /// Reurns VariationItem containing TbdValue==aValue, or null if not found.
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public VariationItem GetTbd(string aValue)
        {
            // First item whose TbdValue equals aValue, by the same comparison as FindTbd.
            foreach (VariationItem v in mTheList)
                if (v.TbdValue == aValue)
                    return v;
            return null;
        }//* GetTbd()

        /// <summary>
        /// Returns current VariationItem, or null if idx out of bounds.
        /// </summary>
        /// <returns></returns>
        public VariationItem GetCurrentItem()
        {
            // Covers both the -1 reset value and an index left past the end by RemoveAt.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
                return null;
            return mTheList[mCurIdx];
        }//* GetCurItem()

        /// <summary>
        /// Returns "null" If value is null, otherwise as value.ToString().
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public static string ToStringP(VariationList aValue)
        {
            // Lets callers log a possibly null list without checking first.
            if (aValue == null)
                return "null";
            return aValue.ToString();
        }//* ToStringP()

        /// <summary>
        /// Minimal description.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reports only the item count, not item contents; mTheList can be null only after
            // TheListValue was set to null.
            return
                "mTheList= " + (mTheList == null ? "null" : "(Cnt=" + mTheList.Count.ToString() + ")")
                + ", mCurIdx=" + mCurIdx
                + ", mGameNumber=" + mGameNumber;
        }//* ToString


        /// <summary>
        /// Log in the list
        /// </summary>
        /// <param name="aLevel">log level to use</param>
        /// <param name="aIndent">indent for edges</param>
        /// <param name="aHeader">Section header</param>
        /// <param name="aDepth">depth in heirarchy to print</param>
        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // When the level is disabled the detail method returns "" at once, so no item text is
            // built.
            string debX = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, debX);
        }//* Logit

        /// <summary>
        /// Return Info to log, given log level and desired doc depth.
        /// </summary>
        /// <param name="aLevel">log level to use</param>
        /// <param name="aIndent">indent for edges</param>
        /// <param name="aHeader">Section header</param>
        /// <param name="aDepth">depth in heirarchy to print</param>
        /// <returns></returns>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            // Skips all formatting when the logger would drop this level.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";
            StringBuilder sb = new StringBuilder();
            // ONELINE stops at the header, with no items and no game number.
            if (aDepth == IdLibrary.LogDocDepth.ONELINE)
            {
                sb.Append(aIndent + aHeader + " VariationList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " VariationList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            string section;
            for (int i = 0; i < mTheList.Count; ++i)
            {
                // Items are printed on a fixed mapping: SHORT stays SHORT, MEDIUM asks items for
                // LONG and LONG asks for ONELINE; any other depth prints "unknown" per item.
                // Example: MEDIUM with 2 items gives the header, then [0]: and [1]: at LONG
                // detail, indented four more spaces, then the game number and the end line.
                switch (aDepth)
                {
                    case (IdLibrary.LogDocDepth.SHORT):
                        section = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.SHORT);
                        break;
                    case (IdLibrary.LogDocDepth.MEDIUM):
                        section = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.LONG);
                        break;
                    case (IdLibrary.LogDocDepth.LONG):
                        // Last level is OneLine
                        section = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", IdLibrary.LogDocDepth.ONELINE);
                        break;
                    default:
                        section = "unknown";
                        break;
                }
                sb.AppendLine(section);
            }
            sb.AppendLine(aIndent + "        mGameNumber=" + mGameNumber);
            sb.Append(aIndent + "    End of VariationList");
            return sb.ToString();
        }//* LogitDetailToString()

        /// <summary>
        /// Convert to XML file as string.
        /// </summary>
        /// <returns>xml stored in file</returns>
        public string ToXML()
        {
            // http://msdn.microsoft.com/en-us/library/vstudio/182eersk%28v=vs.100%29.aspx

            try
            {
                // XmlSerializer writes public read/write properties, so the XML carries
                // TheListValue, CurIdxValue and GameNumberValue.
                XmlSerializer serializer = new XmlSerializer(typeof(VariationList));
                using (System.IO.StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                // Logs, then wraps the error in a new Exception with message "ToXML" and the
                // original as InnerException; WriteFile catches this and returns false.
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        } // ToXML()


        /// <summary>
        /// Create from XML file as string.
        /// </summary>
        /// <returns>a new Variation if success, else null.</returns>
        public VariationList FromXML(string xml)
        {
            // http://msdn.microsoft.com/en-us/library/vstudio/exception-handling-statements-csharp

            VariationList ret = null;
            // Null or empty text skips parsing and returns null; ReadFile passes that to Set,
            // which throws, so ReadFile returns false.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(VariationList));
                    using (System.IO.StringReader reader =
                        new System.IO.StringReader(xml))
                    {
                        // The result is a new object, and this instance is not changed by FromXML.
                        ret = (VariationList)serializer.Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    // Malformed XML is logged and rethrown wrapped rather than turned into null.
                    throw new Exception("FromXML", ex);
                }
            }
            return ret;
        } // FromXML()

        /// <summary>
        /// Write to file as XML.
        /// </summary>
        /// <param name="fileName">file to write</param>
        /// <returns>success/failure</returns>
        public bool WriteFile(String fileName)
        {
            try
            {
                // Opens the file, emptying any existing one, before ToXML runs.
                System.IO.StreamWriter file = new System.IO.StreamWriter(fileName);
                file.Write(ToXML());
                file.Close();
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read file containing XML.
        /// </summary>
        /// <param name="fileName">file to read</param>
        /// <returns>success/failure</returns>
        public bool ReadFile(String fileName)
        {
            try
            {
                System.IO.StreamReader file1 = new System.IO.StreamReader(fileName);
                string xml = file1.ReadToEnd();
                file1.Close();
                // An unreadable file, an empty file or bad XML all end in the catch, and this
                // object keeps its old contents because Set throws before changing anything.
                VariationList vl = FromXML(xml);
                // On success all three values, mGameNumber included, come from the file.
                Set(vl);
            }
            catch (Exception ex)
            {
                logger.Info("ReadFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Test routine.
        /// </summary>
        /// <returns>success/failure</returns>
        public static bool Tester()
        {
            // Written and read back relative to the current working directory.
            string fn = "testVariation.xml";
            VariationItem v1, v2, v3;
            VariationList list1, list2;
            int testIdx;
            try
            {
                logger.Info("");
                // Index 2 and game 2 on an empty list, so mCurIdx points past the end until three
                // items exist.
                list1 = new VariationList(new List<VariationItem>(), 2, 2);

                v1 = VariationItem.BuildSample(1);
                list1.AddItem(v1);
                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");
                // list2 is a copy, so the items added to it next do not appear in list1.
                list2 = new VariationList(list1);

                v2 = VariationItem.BuildSample(2);
                list2.AddItem(v2);
                v3 = VariationItem.BuildSample(3);
                list2.AddItem(v3);
                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", IdLibrary.LogDocDepth.SHORT);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", IdLibrary.LogDocDepth.SHORT);
                // The test expects no sample item to have type NONE.
                testIdx = list2.FindType(VariationItem.VType.NONE);
                if (testIdx >= 0)
                {
                    logger.Info("Tester: FindType(-1) succeeded, returning false");
                    return false;
                }
                // Item 0 has this type itself and FindType returns the first match, so the result
                // is 0 whenever list2 has items.
                testIdx = list2.FindType(list2[0].TypeValue);
                if (testIdx < 0)
                {
                    logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false");
                    return false;
                }
                // Removes item 0, leaving two of the three items in list2.
                if (!list2.RemoveAt(testIdx))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + testIdx + ") failed, returning false");
                    return false;
                }
                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", IdLibrary.LogDocDepth.ONELINE);

            }
            catch (Exception ex)
            {
                logger.Error("Tester: Build list section got ex: " + ex);
                return false;
            }
            try
            {
                // Round trip: list2 is written, then read over list1, replacing list1's single
                // item, index and game number with list2's.
                if (!list2.WriteFile(fn))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + fn + ") failed, returning false");
                    return false;
                }
                if (!list1.ReadFile(fn))
                {
                    logger.Info("Tester:8: ReadFile(" + fn + ") failed, returning false");
                    return false;
                }
                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + fn + ":", IdLibrary.LogDocDepth.SHORT);
            }
            catch (Exception ex)
            {
                logger.Error("Tester: Read/Write list section got ex: " + ex);
                return false;
            }
            return true;
        }//* Tester()

        /// <summary>
        /// Build a one unit sample object.
        /// </summary>
        /// <param name="aValue">0 to return a new default object, 1 for an object with sample data, -1 for presets made for unit test</param>
        /// <returns>new sample object</returns>
        public static VariationList BuildSample(int aValue)
        {
            VariationItem v;
            // Every sample starts with index 1 and game 1.
            VariationList ret = new VariationList(new List<VariationItem>(), 1, 1);
            // Values 1, 2 and 3 give three items from VariationItem.BuildSample with that value;
            // any other value, 0 included, gives three items built with -1.
            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                v = VariationItem.BuildSample(aValue);
                ret.AddItem(v);
                v = VariationItem.BuildSample(aValue);
                ret.AddItem(v);
                v = VariationItem.BuildSample(aValue);
                ret.AddItem(v);
            }
            else
            {   // presets made for UnitTest
                v = VariationItem.BuildSample(-1);
                ret.AddItem(v);
                v = VariationItem.BuildSample(-1);
                ret.AddItem(v);
                v = VariationItem.BuildSample(-1);
                ret.AddItem(v);
            }
            return ret;
        } // BuildSample()

        /// <summary>
        /// Update any required sample variables.
        /// </summary>
        /// <returns></returns>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // Stops at the first item whose UpdateSample returns false, and later items are not
            // visited.
            foreach (VariationItem v in mTheList)
            {
                if (!v.UpdateSample())
                    return false;
            }
            return true;
        }//* UpdateSample()

        /// <summary>
        /// Get intro screen items for the current game number.
        /// </summary>
        /// <returns></returns>
        public List<String> GameIntroScreen()
        {
            // The game-number heading and a blank spacer lead the text for every game number.
            List<String> hs = new List<string>()
            {
                "Game #" + mGameNumber, ""
            };
            // Numbers 1 to 4 each have fixed text; the turn counts written in it are text only and
            // are not read from any setting.
            if (mGameNumber == 1)
            {
                hs.Add("This introductory game has things reduced to a minimum.");
                hs.Add("Your spies are in white, and the bad guys in black. Everyone is identified.");
                hs.Add("Objectives are to the right of locations, and earn you victory points.");
                hs.Add("");
                hs.Add("Set up mission teams by selecting one of your spies, selecting an Assassinate or");
                hs.Add("Seduce mission, and a target to do it on. Then click on another spy and do");
                hs.Add("a Support mission for the first. Enemy spies that aren't busy will attempt");
                hs.Add("to interfere, so assassinate them too.");
                hs.Add("");
                hs.Add("Missions take a few turns to plan. When the box around the team is green, click");
                hs.Add("on the team and then click the 'Commence' button. Spies attack at end of turn.");
                hs.Add("");
                hs.Add("You can scroll around the map by moving your mouse near the edges, but the Hot Spot");
                hs.Add("buttons at the top will take you directly to points of interest.");
                hs.Add("");
                hs.Add("After 10 turns, the game ends, and your score depends on how successful your");
                hs.Add("missions were vs losses. More features will be added next game.");
            }
            else if (mGameNumber == 2)
            {
                hs.Add("Some additional things have been added. It is no longer just you and the Soviets.");
                hs.Add("There are 5 sides: US, Soviets, NATO, Warsaw Pact, and Other. US spies are in white");
                hs.Add("or brown, and are controlled by you. NATO spies are in blue or green, and are your");
                hs.Add("computer-controlled allies. You can order 1 per turn directly, the rest use their best");
                hs.Add("judgment to help you.");
                hs.Add("");
                hs.Add("Warsaw Pact spies are in red or purple, and are the Soviet's computer-controlled allies,");
                hs.Add("and thus your enemies too. 'Other' spies are in gray or silver, and represent various");
                hs.Add("persons of interest not affiliated with the main factions. At this point, you can ignore them.");
                hs.Add("");
                hs.Add("Less information is available now on enemy spies, particularly you don't see their missions");
                hs.Add("any more. The fog of war is creeping in, and will get worse.");
                hs.Add("");
                hs.Add("The Kidnap mission has been added. It is a little harder than Assassinate but gives an extra");
                hs.Add("victory point. Some objectives need to be kidnapped. The Distraction mission is like");
                hs.Add("Assassination but is only 1 round of combat. It allows you to keep an enemy agent busy");
                hs.Add("while suffering fewer bullet holes.");
                hs.Add("");
                hs.Add("After 15 turns, the game ends, and your score depends on how successful your");
                hs.Add("missions were vs losses. More features will be added next game.");
            }
            else if (mGameNumber == 3)
            {
                hs.Add("Unidentified spies are marked with a ? figure. They could be Soviet, Warsaw Pact, or Other.");
                hs.Add("They will be revealed when they attack you.");
                hs.Add("");
                hs.Add("An alternative is the new Investigate mission, which if successful will reveal their identity.");
                hs.Add("Some objectives may require investigation as well.");
                hs.Add("");
                hs.Add("With the increasing number of hostiles and possible hostiles, you will need to get into the");
                hs.Add("enemy's head. The Communists need about 4 turns to set up a mission, just like you. They also");
                hs.Add("need 1 turn to realize your spies have left a location.");
                hs.Add("");
                hs.Add("This means you can move a spy to a location with enemies, sit a few turns while they set up");
                hs.Add("their hit, and dart off to another location before the shooting starts. Meanwhile your");
                hs.Add("other spies are setting up a hit on the KGB Leader... The art of timing pays off.");
                hs.Add("");
                hs.Add("Also, a spy that has just started a mission cannot commence it, and cannot interfere with");
                hs.Add("a mission until they have at least 21% readiness. Recent arrivals are marked with that on");
                hs.Add("the help message, and you can ignore them for the moment if needed.");
                hs.Add("");
                hs.Add("Not all 'Other' spies are neutral. Some have a specific objective, and they are marked with a");
                hs.Add("red tie. Depending on their objective, they may help or hurt you.");
                hs.Add("");
                hs.Add("After 25 turns, the game ends, and your score depends on how successful your");
                hs.Add("missions were vs losses.");
            }
            else if (mGameNumber == 4)
            {
                hs.Add("Locations now have owners. To the left of each location is the flag for the owning side.");
                hs.Add("");
                hs.Add("Missions at those locations are affected positively if the agents are of that side's faction,");
                hs.Add("negatively if they are of the opposing faction.");
                hs.Add("");
                hs.Add("Beware that missions at Washington and Moscow are doubly affected, making eliminating the");
                hs.Add("KGB Leader even more dangerous.");
                hs.Add("");
                hs.Add("The wreck mission has been added, allowing missions against buildings and other");
                hs.Add("inanimate objects. It works much like a kidnap mission.");
                hs.Add("");
                hs.Add("After 25 turns, the game ends, and your score depends on how successful your");
                hs.Add("missions were vs losses.");
            }
            else
            {
                // Any other number, including -1 and 0, gets one generic line built from
                // Utility.Work.mLastTurn.
                hs.Add("This is a " + Utility.Work.mLastTurn +
                 " turn game. Normal rules apply");
            }
            return hs;
        }//* GameIntroScreen()

        /// <summary>
        /// Create an object for the desired variations given the stored game number.
        /// </summary>
        /// <returns></returns>
        public static VariationList CreateVariationsByGameNumber()
        {
            // The game number comes from the settings file and defaults to 1.
            VariationList vl = new VariationList();
            vl.ReadGameSettings();
            // Each known game adds its own item types, and any other number returns an empty list.
            // Example: a file holding 2 gives NO_SPY_UNIDENTIFIED, NO_LOCATION_OWNER and TURN15.
            switch (vl.GameNumberValue)
            {
                case (1):
                    vl.AddItem(new VariationItem(VariationItem.VType.NO_REPAIR));
                    break;
                case (2):
                    vl.AddItem(new VariationItem(VariationItem.VType.NO_SPY_UNIDENTIFIED));
                    vl.AddItem(new VariationItem(VariationItem.VType.NO_LOCATION_OWNER));
                    vl.AddItem(new VariationItem(VariationItem.VType.TURN15));
                    break;
                case (3):
                    vl.AddItem(new VariationItem(VariationItem.VType.NO_LOCATION_OWNER));
                    vl.AddItem(new VariationItem(VariationItem.VType.TURN25));
                    break;
                case (4):
                    vl.AddItem(new VariationItem(VariationItem.VType.TURN25));
                    break;
                default:
                    break;
            }
            return vl;
        }//* CreateVariationsByGameNumber()

        /// <summary>
        /// Get VType or null.
        /// </summary>
        /// <param name="aVType"></param>
        /// <returns></returns>
        public VariationItem GetVType(VariationItem.VType aVType)
        {
            // Same result as GetType(aVType): the first stored item with that type, or null.
            return GetType(aVType);
        }//* GetVType()

        /// <summary>
        /// Read the game number.  If file not found or no number in it, use game 1.
        /// </summary>
        /// <returns></returns>
        public bool ReadGameSettings()
        {
            // A missing file and an empty file both give game 1; a read error throws out of this
            // method.
            string[] lines = File.Exists(SettingsFile) ? System.IO.File.ReadAllLines(SettingsFile) : null;
            if (lines == null || lines.Length < 1)
            {
                GameNumberValue = 1;
                return true;
            }
            // Copied into a List only so Find can be used.
            List<string> settings = new List<string>();
            foreach (string aStr in lines)
                settings.Add(aStr);
            int num;
            // Find returns the first line not starting with "#", or null when there is none, and
            // TryParse(null) fails. Example: "# Just delete file to restart sequence" then "3"
            // gives 3; if the first non-comment line is "three", the result is 1 even when a later
            // line holds a number.
            if (int.TryParse(settings.Find(x => !x.StartsWith("#")), out num))
                GameNumberValue = num;
            else
                GameNumberValue = 1;
            // Returns true whenever it returns; file errors escape only as exceptions.
            return true;
        }//* readGameSettings()

        /// <summary>
        /// Write the game number.  Return false on fail.
        /// </summary>
        /// <returns></returns>
        public bool WriteGameSettings()
        {
            // A comment line, then the number, in the form ReadGameSettings parses; writing 4
            // produces a file that reads back as 4.
            List<string> lines = new List<string>()
            {
                "# Just delete file to restart sequence", GameNumberValue.ToString()
            };
            try
            {
                // Overwrites the settings file in the working directory; failures are logged and
                // reported as false rather than thrown.
                File.WriteAllLines(SettingsFile, lines);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error("WriteGameSettings(settings.txt): got ex: " + ex);
                return false;
            }
        }//* WriteGameSettings()
    }//* class VariationList
}//* namespace TacticsLib
