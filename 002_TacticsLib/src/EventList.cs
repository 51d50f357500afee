/*
 * Keeps an ordered list of EventItem with a current index, offers first-match lookups by field,
 * and persists to XML the same way EventItem does. CheckEvents runs the scenario's events for the
 * current turn. It skips completed items and items whose turn differs from Utility.Work.mTurn,
 * dispatches each remaining item by type, and marks it completed when its handler returns true.
 * The handlers read and change the shared game state in Utility.Work (the board and the victory
 * conditions) and append ResultLine messages to the caller's list. Every handler path returns
 * true, even on bad input, so each due event is attempted once. Set and the copy constructor share
 * the EventItem objects with their source, whereas AddItem stores a copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Drawing;

using System.Xml.Serialization;
using System.IO;

using CommonLib;

using NLog;

using WpfGameLib;

namespace TacticsLib
{
    [Serializable()]
    public class EventList
    {
        public static string CLASS_NAME = typeof(EventList).ToString();

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private List<EventItem> mTheList;
        /// <summary>
        /// -1 after Reset; no method here moves it, callers set it through CurIdxValue or Set, and
        /// GetCurrentItem returns null while it is out of range.
        /// </summary>
        private int mCurIdx;

        /// <summary>
        /// Exposes the live list, not a copy, and is the member XmlSerializer writes and reads for
        /// the items.
        /// </summary>
        public List<EventItem> TheListValue
        {
            get
            {
                return mTheList;
            }
            set
            {
                mTheList = value;
            }
        }
        public int CurIdxValue
        {
            get
            {
                return mCurIdx;
            }
            set
            {
                mCurIdx = value;
            }
        }

        /// <summary>
        /// Excluded from XML; an out-of-range get returns null and an out-of-range set is silently
        /// ignored.
        /// </summary>
        [XmlIgnore]
        public EventItem this[int index]
        {
            get
            {
                if (index < 0 || index >= mTheList.Count)
                    return null;
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                    return;
                mTheList[index] = value;
            }
        }

        public EventList()
        {
            Reset();
        }
        public EventList(List<EventItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }
        public EventList(EventList aItem)
        {
            Set(aItem);
        }

        public void Reset()
        {
            mTheList = new List<EventItem>();
            mCurIdx = -1;
        }
        public void Set(List<EventItem> aTheList, int aCurIdx)
        {
            // Copies the list container only, so both lists hold the same EventItem objects;
            // List's constructor throws if aTheList is null.
            mTheList = new List<EventItem>(aTheList);
            mCurIdx = aCurIdx;
        }
        public void Set(EventList aFrom)
        {
            // Shallow copy as in the other Set: a change to an item through either list shows in
            // both.
            mTheList = new List<EventItem>(aFrom.mTheList);
            mCurIdx = aFrom.mCurIdx;
        }

        /// <summary>
        /// Stores a new EventItem built from the argument, so later changes to the caller's item do
        /// not reach the list.
        /// </summary>
        public void AddItem(EventItem item)
        {
            EventItem newItem = new EventItem(item);

            mTheList.Add(newItem);
        }
        public int GetCount()
        {
            return mTheList.Count;
        }
        public EventItem GetItem(int idx)
        {
            // An index at or past the end yields null instead of an exception.
            if (idx >= mTheList.Count)
                return (null);

            return (mTheList[idx]);
        }
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
                return false;

            mTheList.RemoveAt(aIdx);

            return true;
        }

        /// <summary>
        /// Non-generic enumerator so foreach can walk the events; elements come back typed as
        /// object.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            foreach (object elem in mTheList)
                yield return elem;
        }

        /// <summary>
        /// Each Find method returns the index of the first item whose field equals the value, or
        /// -1; the matching Get method returns that item itself, or null.
        /// </summary>
        public int FindEType(EventItem.EType aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].ETypeValue == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetEType(EventItem.EType aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.ETypeValue == aValue) return theItem;
            }

            return null;
        }
        public int FindESide(Utility.Side aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].ESideValue == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetESide(Utility.Side aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.ESideValue == aValue) return theItem;
            }

            return null;
        }
        public int FindCompleted(bool aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].CompletedValue == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetCompleted(bool aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.CompletedValue == aValue) return theItem;
            }

            return null;
        }
        public int FindTurn(int aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].TurnValue == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetTurn(int aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.TurnValue == aValue) return theItem;
            }

            return null;
        }
        /// <summary>
        /// String == compares values, so two null strings also match.
        /// </summary>
        public int FindStringArg1(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].StringArg1Value == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetStringArg1(string aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.StringArg1Value == aValue) return theItem;
            }

            return null;
        }
        public int FindText(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].TextValue == aValue)
                    return i;
            }

            return -1;
        }
        public EventItem GetText(string aValue)
        {
            foreach (EventItem theItem in mTheList)
            {
                if (theItem.TextValue == aValue) return theItem;
            }

            return null;
        }

        /// <summary>
        /// Returns null for the -1 default or any index outside the list.
        /// </summary>
        public EventItem GetCurrentItem()
        {
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
                return null;

            return mTheList[mCurIdx];
        }


        public static string ToStringP(EventList aValue)
        {
            if (aValue == null)
                return "null";
            else
                return aValue.ToString();
        }
        public override string ToString()
        {
            // Reports only the item count, not the items, and tolerates a null list.
            return "mTheList= " + ((mTheList == null) ? "null" : "(Cnt=" + mTheList.Count + ")") +
                   ", mCurIdx=" + mCurIdx;
        }

        public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            string outs = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, outs);
        }
        /// <summary>
        /// In the multi-line form, each item writes its own block indented four more spaces under a
        /// header such as "[2]:".
        /// </summary>
        public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
                return "";

            StringBuilder sb = new StringBuilder();

            if (aDepth == IdLibrary.LogDocDepth.SINGLE_LINE)
            {
                sb.Append(aIndent + aHeader +
                          " EventList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }


            // The leading blank line makes the block start on its own line in the log output.
            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " EventList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            for (int i = 0; i < mTheList.Count; i++)
                sb.AppendLine(mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth));

            sb.Append(aIndent + "    End of EventList");

            return sb.ToString();
        }

        public string ToXML()
        {
            try
            {
                Type theType = typeof(EventList);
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

        public EventList FromXML(String xml)
        {
            EventList theItem = null;

            if (xml != null && xml.Length > 0)
            {
                try
                {
                    System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(EventList));
                    theItem = (EventList)x.Deserialize(new System.IO.StringReader(xml));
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
        /// The using block closes the file even when the write throws.
        /// </summary>
        public bool WriteFile(string fileName)
        {
            try
            {
                using (StreamWriter xmlOut = new StreamWriter(fileName))
                {
                    xmlOut.Write(ToXML());
                }
            }
            catch (Exception e)
            {
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }
        /// <summary>
        /// As in EventItem, an empty file leads to Set(null), which throws, and the method returns
        /// false.
        /// </summary>
        public bool ReadFile(string fileName)
        {
            try
            {
                StreamReader xmlIn = new StreamReader(fileName);
                String xml = xmlIn.ReadToEnd();
                xmlIn.Close();
                EventList theItem = FromXML(xml);
                Set(theItem);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The count is read once before the loop, so items added while it runs are not visited.
        /// Example: on turn 3, an uncompleted item with TurnValue 3 is processed and marked
        /// completed, so a second call during turn 3 skips it.
        /// </summary>
        public void CheckEvents(RectCanvas aCanvas, List<ResultLine> aMessages, Window aWindow)
        {
            int count = mTheList.Count;
            for (int i = 0; i < count; i++)
            {
                EventItem theItem = mTheList[i];
                if (theItem.CompletedValue)
                    continue;

                // An item whose turn has passed without running is never picked up later, since
                // the match must be exact.
                if (Utility.Work.mTurn != theItem.TurnValue)
                    continue;

                // A true result is what marks the item completed and keeps it from running again.
                bool result = ProcessGameEvent(theItem, aCanvas, aWindow, aMessages, Utility.Work.mTurn);

                if (result)
                    theItem.CompletedValue = true;
            }
        }

        private bool ProcessGameEvent(EventItem ei, RectCanvas aCanvas, Window aWindow, List<ResultLine> aSummaryMsgs, int aCurTurn)
        {
            switch (ei.ETypeValue)
            {
                case EventItem.EType.ADDUNIT:
                    return HandleAddUnitEvent(ei, aCanvas, aSummaryMsgs);

                case EventItem.EType.ADDOBJECTIVE:
                    return HandleAddObjectiveEvent(ei, aCanvas, aSummaryMsgs);

                // ADDCONDITIONAL, REMOVE_OBJECTIVE, REPLACE_OTHER and UNKNOWN land here; returning
                // true marks them completed, so the error box is shown only once for each item.
                default:
                    ResultBox.ShowError("ProcessGameEvent: Type " + ei.ETypeValue + " unrecognized");
                    return true;
            }
        }

        private bool HandleAddObjectiveEvent(EventItem ei, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            GameHex theHex;
            // The lookup is by the name held in StringArg1; a null result is reported in red and
            // the event still counts as done.
            Location city = Utility.Work.Board.GetLocation(ei.StringArg1Value, out theHex);
            if (city == null)
            {
                aSummaryMsgs.Add(new ResultLine("HandleAddObjectiveEvent: Unable to find location '" + ei.StringArg1Value + "'", Brushes.Red, ResultBox.CenterState.LEFT));
                return true;
            }

            // Builds the image identifier for the large figure of the found location's name.
            string baseImgIdent = LocationImage.GetIdentBaseT(UnitImage.FigureSize.LARGE, city.Name);

            // The new victory condition is appended to the shared list in Utility.Work.Victory,
            // carrying the event's side, IntArg2, StringArg2 and VicType, and the state starts as
            // UNDECIDED.
            Utility.Work.Victory.Items.Add(new VictoryConditionItem(city.Name, Utility.TriState.UNDECIDED, false, baseImgIdent, ei.ESideValue, ei.IntArg2Value, ei.StringArg2Value, ei.VicType));

            // The event's text goes into the summary in dark red.
            aSummaryMsgs.Add(new ResultLine(ei.TextValue, Brushes.DarkRed, ResultBox.CenterState.LEFT));
            return true;
        }

        /// <summary>
        /// StringArg1 holds the column and StringArg2 the row; for example "5" and "7" become
        /// GetHex(7, 5), since GetHex takes the row first.
        /// </summary>
        private bool HandleAddUnitEvent(EventItem ei, RectCanvas aCanvas, List<ResultLine> aSummaryMsgs)
        {
            Brush badBrush = Brushes.DarkRed;
            EventItem.EType eType = ei.ETypeValue;

            int col;
            int row;

            // Must be completely specified or we ignore it
            if (!Int32.TryParse(ei.StringArg1Value, out col) || !Int32.TryParse(ei.StringArg2Value, out row))
            {
                // Any unparsable coordinate, including Reset's "unused" text, ends up here.
                aSummaryMsgs.Add(new ResultLine("Invalid coordinate for reinforcement Type '" + eType + "', skipping", badBrush, ResultBox.CenterState.LEFT));
                return true;
            }

            GameHex theHex = Utility.Work.Board.GetHex(row, col);
            // The coordinates parsed as numbers but the board has no hex there.
            if (theHex == null)
            {
                aSummaryMsgs.Add(new ResultLine("Invalid Reinforcement hex (" + col + "," + row + "), skipping", badBrush, ResultBox.CenterState.LEFT));
                return true;
            }

            // The event's own unit object is placed, so the placed unit and the event's unit are
            // the same object.
            UnitItem unitToAdd = ei.SpyValue;

            // Add unit and move it to canvas
            theHex.AddUnit(unitToAdd, Utility.FigSize);
            // After the unit is added, the hex replaces its contents on the given canvas.
            theHex.ReplaceCanvasContents(aCanvas);

            aSummaryMsgs.Add(new ResultLine(ei.TextValue, ResultBox.CenterState.LEFT));
            // The turn number in this message is Utility.Work.mTurn plus one.
            logger.Info("HandleRandomSpyEvent: Added '" + ei.TextValue + "' on turn " + (Utility.Work.mTurn + 1));
            return true;
        }
    }
}
