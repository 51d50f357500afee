using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using NLog;
using static WpfGameLib.IdLibrary;

namespace TacticsLib {
  [Serializable]
  public class MiniProductionSlotList {
    // ========================================================
    // mTheList: Main list of slots. It shows build order, and if built, what is entering production.
    private List<MiniProductionSlotItem> mTheList;
    public List<MiniProductionSlotItem> TheListValue { get { return mTheList; } set { mTheList = value; } }
    // mCurIdx: Index of item in mTheList that is in production. -1 indicates all slots are new (not built).
    private int mCurIdx;
    public int CurIdxValue { get { return mCurIdx; } set { mCurIdx = value; } }
    /// <summary>
    /// Hidden from XML so that only TheListValue and CurIdxValue carry state. Out-of-range reads
    /// return null, and out-of-range writes are dropped without error.
    /// </summary>
    [XmlIgnore]
    public MiniProductionSlotItem this[int index] {
      get {
        if (index < 0 || index >= mTheList.Count) {
          return null;
        }
        return mTheList[index];
      }
      set {
        if (index < 0 || index >= mTheList.Count) {
          return;
        }
        mTheList[index] = value;
      }
    }

    // ========================================================
    public MiniProductionSlotList() {
      // Starts empty with mCurIdx -1, the "nothing built yet" state.
      Reset();
    }
    public MiniProductionSlotList(List<MiniProductionSlotItem> aTheList, int aCurIdx) {
      Set(aTheList, aCurIdx);
    }

    // ========================================================
    public MiniProductionSlotList(MiniProductionSlotList aItem) {
      Set(aItem);
    }

    public void Reset() {
      mTheList = new List<MiniProductionSlotItem>();
      mCurIdx = -1;
    }
    /// <summary>
    /// Builds a fresh list and a new MiniProductionSlotItem for each entry, so the caller's list
    /// object is not shared. aCurIdx is stored unchecked and may lie outside the list.
    /// </summary>
    public void Set(List<MiniProductionSlotItem> aTheList, int aCurIdx) {
      mTheList = new List<MiniProductionSlotItem>();
      foreach (MiniProductionSlotItem aItem in aTheList) {
        mTheList.Add(new MiniProductionSlotItem(aItem));
      }
      mCurIdx = aCurIdx;
    }
    /// <summary>
    /// aFrom must not be null. ReadFile relies on the exception this throws to report an empty file
    /// as a failure.
    /// </summary>
    public void Set(MiniProductionSlotList aFrom) {
      mCurIdx = aFrom.mCurIdx;
      mTheList = new List<MiniProductionSlotItem>();
      foreach (MiniProductionSlotItem aItem in aFrom.mTheList) {
        mTheList.Add(new MiniProductionSlotItem(aItem));
      }
    }
    /// <summary>
    /// Stores a new item built from the argument, not the argument itself.
    /// </summary>
    public void AddItem(MiniProductionSlotItem item) {
      MiniProductionSlotItem copy = new MiniProductionSlotItem(item);
      mTheList.Add(copy);
    }
    public int GetCount() { return mTheList.Count; }
    public MiniProductionSlotItem GetItem(int idx) {
      if (idx < 0 || idx >= mTheList.Count) {
        return null;
      }
      return mTheList[idx];
    }
    /// <summary>
    /// Later items shift down by one. mCurIdx is left as is.
    /// </summary>
    public bool RemoveAt(int aIdx) {
      if (aIdx < 0 || aIdx >= mTheList.Count) { return false; }
      mTheList.RemoveAt(aIdx);
      return true;
    }
    /// <summary>
    /// Non-generic, so foreach yields items typed as object.
    /// </summary>
    public IEnumerator GetEnumerator() {
      foreach (Object item in mTheList) {
        yield return item;
      }
      yield break;
    }
    /// <summary>
    /// Returns the index of the first match, or -1 if there is none. String == compares by value.
    /// </summary>
    public int FindType(string aValue) {
      for (int i = 0; i < mTheList.Count; i++) {
        if (mTheList[i].TypeValue == aValue) { return i; }
      }
      return -1;
    }
    public MiniProductionSlotItem GetType(string aValue) {
      foreach (MiniProductionSlotItem item in mTheList) {
        if (item.TypeValue == aValue) { return item; }
      }
      return null;
    }
    public int FindProduction(int aValue) {
      for (int i = 0; i < mTheList.Count; i++) {
        if (mTheList[i].ProductionValue == aValue) { return i; }
      }
      return -1;
    }
    public MiniProductionSlotItem GetProduction(int aValue) {
      foreach (MiniProductionSlotItem item in mTheList) {
        if (item.ProductionValue == aValue) { return item; }
      }
      return null;
    }
    /// <summary>
    /// Returns null both for -1 (nothing built) and for an index past the end.
    /// </summary>
    public MiniProductionSlotItem GetCurrentItem() {
      if (mCurIdx < 0 || mCurIdx >= mTheList.Count) { return null; }
      return mTheList[mCurIdx];
    }

    // ========================================================
    public static String ToStringP(MiniProductionSlotList aValue) {
      if (aValue == null) {
        return "null";
      }
      return aValue.ToString();
    }
    /// <summary>
    /// Writes a compact summary (item count and current index) to string.
    /// Does not add a <see cref="Environment.NewLine"/> at end.
    /// </summary>
    /// <returns>Returns the summary string.</returns>
    public override string ToString() {
      String str = "mTheList= "+((mTheList==null) ? "null" : "(Cnt="+mTheList.Count+")");
      str += ", mCurIdx="+mCurIdx;
      return str;
    }
    /// <summary>
    /// Logs each MiniProductionSlotItem in the list.
    /// </summary>
    public void Logit(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
      String result = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, result);
    }
    /// <summary>
    /// Writes item contents to a string.
    /// </summary>
    /// <param name="aLevel">Is the log level to use; if the logger does not log at this level an empty string is returned.</param>
    /// <param name="aIndent">Defines the indenting to prepend to aHeader.</param>
    /// <param name="aHeader">Defines the prelude message to make clear what function you are in.</param>
    /// <returns>A string is returned, which should be passed back to a log statement.</returns>
    public string LogitDetailToString(LogLevel aLevel, String aIndent, String aHeader, LogDocDepth aDepth) {
      // Returns early when the level is off, so no string is built for a message that would be
      // dropped.
      if (!WithinLoggerLevel(logger, aLevel)) { return ""; }
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // Compact gives only the header line, with no items and no trailing newline.
      if (aDepth == LogDocDepth.Compact) {
        sb.Append(aIndent + aHeader + " MiniProductionSlotList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + ":");
        return sb.ToString();
      }
      sb.AppendLine();
      sb.AppendLine(aIndent + aHeader + " MiniProductionSlotList. CurIdx=" + mCurIdx + ", item count=" + mTheList.Count + " (" + aDepth + "):");
      for (int i = 0; i < mTheList.Count; i++) {
        string result;
        // Each item is logged one depth lower than the list: Full stays Full, Normal becomes
        // Simple, Simple becomes Compact.
        switch (aDepth) {
        case LogDocDepth.Full:
          result = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", aDepth);
          break;
        case LogDocDepth.Normal:
          result = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.Simple);
          break;
        case LogDocDepth.Simple:
          result = mTheList[i].LogitDetailToString(aLevel, aIndent + "    ", "[" + i + "]:", LogDocDepth.Compact);
          break;
        default:
          result = "unknown";
          break;
        }
        sb.AppendLine(result);
      }
      sb.Append(aIndent + "    End of MiniProductionSlotList");
      return sb.ToString();
    }

    // ========================================================
    /// <summary>
    /// Create an XML string containing this item.
    /// </summary>
    /// <returns>Returns the resulting string.</returns>
    public string ToXML() {
      // Any serializer failure is logged and then rethrown wrapped, so callers must catch it.
      try {
        XmlSerializer serializer = new XmlSerializer(typeof(MiniProductionSlotList));
        using (StringWriter str = new Utf8StringWriter()) {
          serializer.Serialize(str, this);
          return str.ToString();
        }
      } catch (Exception ex) {
        logger.Error("ToXML: Exception '" + ex.ToString() + "'");
        throw new Exception("ToXML", ex);
      }
    }
    /// <summary>
    /// Creates an instance from a xml string.
    /// </summary>
    /// <param name="xml">Xml string containing this item.</param>
    public MiniProductionSlotList FromXML(string xml) {
      MiniProductionSlotList product = null;
      if (xml!=null && xml.Length>0) {
        try {
          XmlSerializer serializer = new XmlSerializer(typeof(MiniProductionSlotList));
          product = (MiniProductionSlotList)serializer.Deserialize(new StringReader(xml));
        } catch (Exception ex) {
          logger.Error("FromXML: Got exception '" + ex.ToString() + "'");
          throw new Exception("FromXML", ex);
        }
      }
      return product;
    }
    /// <summary>
    /// Writes the xml string contents of this instance, to file.
    /// </summary>
    /// <param name="fileName">The name of the file that is to be written.</param>
    /// <returns>Returns true if writing succeeded.</returns>
    public bool WriteFile(String fileName) {
      try {
        using (StreamWriter file = new StreamWriter(fileName)) {
          file.Write(ToXML());
        }
      } catch (Exception ex) {
        // Any failure, including one thrown by ToXML, is turned into a false return here.
        logger.Info("WriteFile: Got exception '" + ex.ToString() + "'");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Reads the xml string contents from file, and populates this instance.
    /// </summary>
    /// <param name="fileName">The name of the file to read.</param>
    /// <returns>Returns true if the reading was successful.</returns>
    public bool ReadFile(String fileName) {
      try {
        string xml;
        using (StreamReader file = new StreamReader(fileName)) {
          xml = file.ReadToEnd();
        }
        // An empty file gives a null list, and Set then throws, which ends in false.
        MiniProductionSlotList aList = FromXML(xml);
        Set(aList);
      } catch (Exception ex) {
        logger.Info("ReadFile: Got exception '" + ex.ToString() + "'");
        return false;
      }
      return true;
    }
    // ========================================================
    /// <summary>
    /// Tests the lists serialization, and logging.
    /// </summary>
    public static bool Tester() {
      String saveFile = "testProductionSlot.xml";
      MiniProductionSlotList list1, list2;

      try {
        logger.Info("");
        // Create list for reading file to (no logging).
        list1 = new MiniProductionSlotList(new List<MiniProductionSlotItem>(), 2);
        MiniProductionSlotItem item1 = MiniProductionSlotItem.BuildSample(1);
        list1.AddItem(item1);
        logger.Info("Tester:2: 1 item list string=["+list1.ToString()+"]");

        // Create list with 2 items, and log it.
        list2 = new MiniProductionSlotList(list1);
        MiniProductionSlotItem item2 = MiniProductionSlotItem.BuildSample(2);
        list2.AddItem(item2);
        MiniProductionSlotItem item3 = MiniProductionSlotItem.BuildSample(3);
        list2.AddItem(item3);
        list2.Logit(LogLevel.Info, "", "Tester:3: List2:", LogDocDepth.Full);
      } catch (Exception ex) {
        logger.Error("Tester: Build list section got ex: " + ex.ToString());
        return false;
      }

      try {
        // List should have 3 items, log.
        list2.Logit(LogLevel.Info, "", "Tester:4: created list:", LogDocDepth.Full);
        // Test find and remove.
        int idxFound = list2.FindType("unused");
        // Passes only if no sample item has TypeValue "unused".
        if (idxFound>=0) { logger.Info("Tester: FindType(unused) succeeded, returning false"); return false; }
        idxFound = list2.FindType(list2[0].TypeValue);
        if (idxFound < 0) { logger.Info("Tester:5: FindType(list2[0].TypeValue) failed, returning false"); return false; }
        // Removes the first match, leaving two items.
        if (!list2.RemoveAt(idxFound)) { logger.Info("Tester:6: list2.RemoveAt("+idxFound+") failed, returning false"); return false; }
        list2.Logit(LogLevel.Info, "", "Tester: After remove, list2:", LogDocDepth.Compact);
      } catch (Exception ex) {
        logger.Error("Tester: Build list section got ex: " + ex.ToString());
        return false;
      }

      try {
        // Write file for reading.
        if (!list2.WriteFile(saveFile)) { logger.Info("Tester:7: list2 WriteFile(" + saveFile + ") failed, returning false"); return false; }

        // Read from file and log.
        if (!list1.ReadFile(saveFile)) { logger.Info("Tester:8: ReadFile(" + saveFile + ") failed, returning false"); return false; }
        list1.Logit(LogLevel.Info, "", "Tester:9: Read " + saveFile + ":", LogDocDepth.Full);
      } catch (Exception ex) {
        logger.Error("Tester: Read/Write list section got ex: " + ex.ToString());
        return false;
      }

      return true;
    }

    public static MiniProductionSlotList BuildSample(int aValue) {
      MiniProductionSlotItem item;
      // Index 1 marks the second of the three items as current.
      MiniProductionSlotList product = new MiniProductionSlotList(new List<MiniProductionSlotItem>(), 1);
      // All three items come from the same seed. Any value other than 1 to 3 uses seed -1.
      if (aValue == 1 || aValue == 2 || aValue == 3) {
        item = MiniProductionSlotItem.BuildSample(aValue);
        product.AddItem(item);
        item = MiniProductionSlotItem.BuildSample(aValue);
        product.AddItem(item);
        item = MiniProductionSlotItem.BuildSample(aValue);
        product.AddItem(item);
      } else {
        item = MiniProductionSlotItem.BuildSample(-1);
        product.AddItem(item);
        item = MiniProductionSlotItem.BuildSample(-1);
        product.AddItem(item);
        item = MiniProductionSlotItem.BuildSample(-1);
        product.AddItem(item);
      }
      return product;
    }

    public bool UpdateSample() {
      logger.Trace("UpdateSample:1:");
      // Stops at the first item that fails. Items before it keep their updates.
      foreach (MiniProductionSlotItem item in mTheList) {
        if (!item.UpdateSample()) { return false; }
      }
      return true;
    }

    // ========================================================
    public static String CLASS_NAME = typeof(MiniProductionSlotList).ToString();
    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
  } // end class MiniProductionSlotList
} // end namespace TacticsLib
