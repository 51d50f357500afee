/*
 * Holds an ordered list of ProductionSlotItem entries plus a current index. It offers lookups by
 * each item field, category filtering, logging, XML string and file round trip, and a self-test.
 * The list owns copies: the constructors, both Set overloads and AddItem copy each item. GetItem,
 * the indexer getter, the Get* lookups and GetCurrentItem hand back references into the list, so
 * edits through them change the stored items. mCurIdx is stored, copied and serialized, but
 * AddItem and RemoveAt leave it as it is, and GetCurrentItem treats any value outside the list as
 * no current item.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;                   // for XmlDocument
using System.Xml.Serialization;     // for XmlSerializer
using WpfGameLib;
using static WpfGameLib.IdLibrary;

namespace TacticsLib
{
    /// <summary>
    /// ProductionSlotList represents a list of production categories, with the number of production points at each.
    /// </summary>
    [Serializable()]
    public class ProductionSlotList
    {
        /// <summary>
        /// Static, so XmlSerializer writes only TheListValue and CurIdxValue for this class.
        /// </summary>
        public static string CLASS_NAME = typeof(ProductionSlotList).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Members
        private List<ProductionSlotItem> mTheList;
        /// <summary>
        /// -1 after Reset. The constructors and Set accept any value without checking it against
        /// the list size.
        /// </summary>
        private int mCurIdx;

        // Manual accessors
        public List<ProductionSlotItem> TheListValue
        {
            // Get and set hand over the list object itself, not a copy. XmlSerializer uses this
            // property to write and read the items.
            get { return mTheList; }
            set { mTheList = value; }
        }
        public int CurIdxValue
        {
            get { return mCurIdx; }
            set { mCurIdx = value; }
        }

        /// <summary>
        /// Make it a little easier to get and set via an indexer
        /// </summary>
        [XmlIgnore]
        public ProductionSlotItem this[int index]
        {
            get
            {
                // An index that is negative or past the end returns null instead of throwing.
                if (index < 0 || index >= mTheList.Count)
                {
                    return null;
                }
                return mTheList[index];
            }
            set
            {
                if (index < 0 || index >= mTheList.Count)
                {
                    return;
                }
                // Stores the given reference as is, without copying as AddItem does; an
                // out-of-range index is ignored silently above.
                mTheList[index] = value;
            }
        }


        //
        // Constructors, initialization
        //

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProductionSlotList()
        {
            // Required by XmlSerializer; starts with an empty list and index -1.
            Reset();
        }

        /// <summary>
        /// Constructor, given the required values
        /// </summary>
        public ProductionSlotList(List<ProductionSlotItem> aTheList, int aCurIdx)
        {
            Set(aTheList, aCurIdx);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public ProductionSlotList(ProductionSlotList aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Reset to defaults
        /// </summary>
        public void Reset()
        {
            mTheList = new List<ProductionSlotItem>();
            mCurIdx = -1;
        }

        /// <summary>
        /// Set all values
        /// </summary>
        public void Set(List<ProductionSlotItem> aTheList, int aCurIdx)
        {
            // Builds a fresh list of copies, so later changes to aTheList or its items do not
            // reach this object. A null aTheList throws at the foreach, and a null element throws
            // in the copy constructor.
            mTheList = new List<ProductionSlotItem>();
            foreach (ProductionSlotItem i in aTheList)
            {
                mTheList.Add(new ProductionSlotItem(i));
            }
            mCurIdx = aCurIdx;
        }

        /// <summary>
        /// Set, given a ProductionSlotList object
        /// </summary>
        public void Set(ProductionSlotList aFrom)
        {
            // Replaces both the index and the items with copies. ReadFile relies on this, and a
            // null aFrom throws, which ReadFile reports as false.
            mCurIdx = aFrom.mCurIdx;
            mTheList = new List<ProductionSlotItem>();
            foreach (ProductionSlotItem i in aFrom.mTheList)
            {
                mTheList.Add(new ProductionSlotItem(i));
            }
        }

        //
        // Queries
        //

        /// <summary>
        /// Add a copy of the specified item.
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(ProductionSlotItem item)
        {
            // Appends a copy, so the caller can keep changing item without affecting the list.
            // Duplicates are allowed, and mCurIdx is not touched.
            ProductionSlotItem item2 = new ProductionSlotItem(item);
            mTheList.Add(item2);
        }

        /// <summary>
        /// Return the number of items.
        /// </summary>
        public int GetCount()
        {
            return mTheList.Count;
        }

        /// <summary>
        /// Return the item at the specified index, or null if too high.
        /// </summary>
        public ProductionSlotItem GetItem(int idx)
        {
            // Only the upper bound is checked: a negative idx reaches the List indexer, which
            // throws ArgumentOutOfRangeException. A valid idx returns the stored reference.
            if (idx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[idx];
        }

        /// <summary>
        /// Remove the item at the specified index.
        /// </summary>
        public bool RemoveAt(int aIdx)
        {
            if (aIdx < 0 || aIdx >= mTheList.Count)
            {
                return false;
            }
            // Later items shift down by one while mCurIdx stays the same, so it may now name the
            // following item or fall outside the list.
            mTheList.RemoveAt(aIdx);
            return true;
        }

        /// <summary>
        /// Get an enumerator to walk through this thing
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields each item typed as object; foreach over a ProductionSlotList finds this
            // method and can cast to ProductionSlotItem in its loop variable. Removing items
            // during such a loop makes the underlying List enumerator throw
            // InvalidOperationException.
            foreach (object o in mTheList)
            {
                yield return o;
            }
        }

        /// <summary>
        /// Scan the list until the intended type is found.
        /// </summary>
        public int FindType(string aValue)
        {
            for (int i = 0; i < mTheList.Count; i++)
            {
                // Linear scan returning the first matching index, or -1. String == is ordinal and
                // case-sensitive, so aaa does not match AAA.
                if (mTheList[i].TypeValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scan the list until the intended type is found.
        /// </summary>
        public ProductionSlotItem GetType(string aValue)
        {
            // Same first-match scan, but returns the stored item itself or null.
            foreach (ProductionSlotItem o in mTheList)
            {
                if (o.TypeValue == aValue)
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Scan the list until the intended Amount is found.
        /// </summary>
        public int FindAmount(int aValue)
        {
            // First index whose amount equals aValue, or -1. Reset-default items all have amount
            // -1, so FindAmount(-1) finds the first such slot.
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].AmountValue == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scan the list until the intended Amount is found.
        /// </summary>
        public ProductionSlotItem GetAmount(int aValue)
        {
            foreach (ProductionSlotItem o in mTheList)
            {
                if (o.AmountValue == aValue)
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Scan the list until the intended PointsSaved is found.
        /// </summary>
        public int FindPointsSaved(int aValue)
        {
            // First index whose PointsSaved equals aValue, or -1.
            for (int i = 0; i < mTheList.Count; i++)
            {
                if (mTheList[i].PointsSaved == aValue)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scan the list until the intended PointsSaved is found.
        /// </summary>
        public ProductionSlotItem GetPointsSaved(int aValue)
        {
            foreach (ProductionSlotItem o in mTheList)
            {
                if (o.PointsSaved == aValue)
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Get ref to current item.
        /// </summary>
        public ProductionSlotItem GetCurrentItem()
        {
            // Null when mCurIdx is -1 after Reset, negative, or past the end, for example after
            // RemoveAt shortened the list.
            if (mCurIdx < 0 || mCurIdx >= mTheList.Count)
            {
                return null;
            }
            return mTheList[mCurIdx];
        }

        /// <summary>
        /// Handle the null case nicely
        /// </summary>
        public static String ToStringP(ProductionSlotList aValue)
        {
            if (aValue == null)
            {
                return "null";
            }
            return aValue.ToString();
        }

        /// <summary>
        /// A version of ToString() that we like.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the item count, not the items, and prints null when the TheListValue
            // setter has stored a null list.
            return "mTheList= " + ((mTheList == null) ? "null" : "(Cnt=" + mTheList.Count + ")") + ", mCurIdx=" + mCurIdx;
        }

        //
        // Logit
        //

        /// <summary>
        /// This logs the contents of this object, via a StringBuilder, and using the specified Logger.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, String aHeader, LogDocDepth aDepth)
        {
            String msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }

        /// <summary>
        /// Each item's text comes from its own LogitDetailToString, which checks
        /// ProductionSlotItem's logger level; that level can differ from this class's.
        /// </summary>
        public String LogitDetailToString(LogLevel aLevel, string aIndent, String aHeader, LogDocDepth aDepth)
        {
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // COMPACT prints the index and count only, none of the items.
            if (aDepth == LogDocDepth.COMPACT)
            {
                sb.Append(aIndent + aHeader + " ProductionSlotList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
                return sb.ToString();
            }

            sb.AppendLine();
            sb.AppendLine(aIndent + aHeader + " ProductionSlotList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
            // Each item is printed one level shallower, indented four more spaces under the header
            // [i]:. NORMAL stays NORMAL (a three-line block per item), GENERIC becomes SUMMARY,
            // SUMMARY becomes COMPACT (one line per item), and any other depth prints unknown for
            // each item.
            for (int i = 0; i < mTheList.Count; i++)
            {
                String line;
                switch (aDepth)
                {
                    case LogDocDepth.NORMAL: line = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth); break;
                    case LogDocDepth.GENERIC: line = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.SUMMARY); break;
                    case LogDocDepth.SUMMARY: line = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.COMPACT); break;
                    default: line = "unknown"; break;
                }
                sb.AppendLine(line);
            }
            // No trailing newline is added, so the log message ends on this closing line.
            sb.Append(aIndent + "    End of ProductionSlotList");

            return sb.ToString();
        }

        //
        // XML
        //

        /// <summary>
        /// Return this object as XML
        /// </summary>
        public String ToXML()
        {
            try
            {
                // Writes each item's four properties under TheListValue plus CurIdxValue; the
                // indexer is excluded by XmlIgnore.
                XmlSerializer serializer = new XmlSerializer(typeof(ProductionSlotList));
                using (StringWriter textWriter = new Utf8StringWriter())
                {
                    serializer.Serialize(textWriter, this);
                    return textWriter.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                throw new Exception("ToXML", e);
            }
        }

        /// <summary>
        /// Build an object from the specified XML.
        /// </summary>
        /// <param name="xml"></param>
        public ProductionSlotList FromXML(String xml)
        {
            // Leaves this list unchanged and returns a new one. Null or empty input returns null,
            // and malformed XML throws a wrapped Exception.
            ProductionSlotList theObj = null;

            if (xml != null && xml.Length > 0)
            {

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ProductionSlotList));
                    StringReader rdr = new StringReader(xml);
                    theObj = (ProductionSlotList)serializer.Deserialize(rdr);
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }

            return theObj;
        }

        /// <summary>
        /// Save this object, to the specified file.
        /// </summary>
        public bool WriteFile(String fileName)
        {
            try
            {
                // The using block closes the file even when ToXML throws; any failure is logged at
                // Info and returned as false.
                using (StreamWriter outFile = new StreamWriter(fileName))
                {
                    outFile.Write(ToXML());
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
        /// Init this object, based on the specified file.
        /// </summary>
        public bool ReadFile(String fileName)
        {
            try
            {
                StreamReader inFile = new StreamReader(fileName);
                String xml = inFile.ReadToEnd();
                inFile.Close();

                // Set then replaces this list's items with copies of those read and takes over
                // their current index.
                ProductionSlotList fi = FromXML(xml);
                this.Set(fi);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        //
        // Tester
        //

        /// <summary>
        /// Test the ProductionSlotList class.
        /// Return true if successful.
        /// </summary>
        public static bool Tester()
        {
            // Same relative file name as both item testers, so running them overwrites one
            // another's file.
            string file1 = "testProductionSlot.xml";

            ProductionSlotItem fi1;
            ProductionSlotItem fi2;
            ProductionSlotItem fi3;
            ProductionSlotList list1;
            ProductionSlotList list2;
            int i;

            try
            {
                logger.Info("");

                // list1 starts with index 2 and one item, aaa. list2 copies it and adds bbb and
                // ccc, giving aaa, bbb, ccc.
                list1 = new ProductionSlotList(new List<ProductionSlotItem>(), 2);
                fi1 = ProductionSlotItem.BuildSample(1);
                list1.AddItem(fi1);

                logger.Info("Tester:2: 1 item list string=[" + list1.ToString() + "]");

                list2 = new ProductionSlotList(list1);
                fi2 = ProductionSlotItem.BuildSample(2);
                list2.AddItem(fi2);

                fi3 = ProductionSlotItem.BuildSample(3);
                list2.AddItem(fi3);

                list2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.NORMAL);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Build list section got ex: " + e);
                return false;
            }

            try
            {
                list2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.NORMAL);

                // No sample item uses the Reset type unused, so any hit here fails the test.
                i = list2.FindType("unused");
                if (i >= 0)
                {
                    logger.Info("Tester: FindType(unused) succeeded, returning false");
                    return false;
                }

                // list2[0] is aaa, found at 0, and RemoveAt(0) leaves bbb, ccc.
                i = list2.FindType(list2[0].TypeValue);
                if (i < 0)
                {
                    logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false");
                    return false;
                }

                if (!list2.RemoveAt(i))
                {
                    logger.Info("Tester:6: list2.RemoveAt(" + i + ") failed, returning false");
                    return false;
                }

                list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.COMPACT);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Build list section got ex: " + e);
                return false;
            }

            try
            {
                // The two-item list2 is written and read into list1, which then has index 2 with
                // two items, so its GetCurrentItem would return null.
                if (!list2.WriteFile(file1))
                {
                    logger.Info("Tester:7: list2 WriteFile(" + file1 + ") failed, returning false");
                    return false;
                }

                if (!list1.ReadFile(file1))
                {
                    logger.Info("Tester:8: ReadFile(" + file1 + ") failed, returning false");
                    return false;
                }

                list1.Logit(LogLevel.Info, "", "Tester:9: Read " + file1 + ":", LogDocDepth.NORMAL);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Read/Write list section got ex: " + e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Build sample list with empty or sample content.
        /// </summary>
        public static ProductionSlotList BuildSample(int aValue)
        {
            ProductionSlotItem item;
            // Always three items with current index 1. For 1 to 3 they are identical copies of
            // item sample aValue; otherwise they are three Reset-default items (type unused,
            // amount -1).
            ProductionSlotList theList = new ProductionSlotList(new List<ProductionSlotItem>(), 1);

            if (aValue == 1 || aValue == 2 || aValue == 3)
            {
                item = ProductionSlotItem.BuildSample(aValue);
                theList.AddItem(item);
                item = ProductionSlotItem.BuildSample(aValue);
                theList.AddItem(item);
                item = ProductionSlotItem.BuildSample(aValue);
                theList.AddItem(item);
            }
            else
            {
                item = ProductionSlotItem.BuildSample(-1);
                theList.AddItem(item);
                item = ProductionSlotItem.BuildSample(-1);
                theList.AddItem(item);
                item = ProductionSlotItem.BuildSample(-1);
                theList.AddItem(item);
            }
            return theList;
        }

        /// <summary>
        /// Update all items in list, so that changes occur.
        /// </summary>
        public bool UpdateSample()
        {
            logger.Trace("UpdateSample:1:");
            // Stops at the first item reporting false. ProductionSlotItem.UpdateSample always
            // returns true, so every item's type becomes bbb and the result is true.
            foreach (ProductionSlotItem pp in mTheList)
            {
                if (!pp.UpdateSample())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Given a category, return a ProductionSlotList of all the types within that category.
        /// </summary>
        public ProductionSlotList GetCategoryList(string aCat)
        {
            // The result starts empty with index -1, and kept items are added as copies, so it is
            // independent of this list.
            ProductionSlotList list = new ProductionSlotList();

            foreach (ProductionSlotItem pp in mTheList)
            {
                // Each type is classed through ProductionSlotItem.TypeToCategory. A type with no
                // category yields null and is kept only when aCat is also null.
                string cat = ProductionSlotItem.TypeToCategory(pp.TypeValue);
                if (cat == aCat)
                {
                    list.AddItem(pp);
                }
            }
            return list;
        }
    }
}
