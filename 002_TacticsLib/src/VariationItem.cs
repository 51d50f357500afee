using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using CommonLib;
using WpfGameLib;
using NLog;

namespace TacticsLib
{
  [Serializable]
  public class VariationItem
  {
    public static string CLASS_NAME;
    static VariationItem()
    {
      CLASS_NAME = typeof(VariationItem).ToString();
    }
    private static Logger logger = LogManager.GetCurrentClassLogger();

    ///<summary>
    ///  builds a VariationItem with default values in all of the members.
    ///</summary>
    public VariationItem()
    {
      Reset();
    }

    ///<summary>
    ///  Constructor save input parameters to the corresponding members.
    ///</summary>
    ///<param name="aType"> .
    ///</param>
    ///<param name="aTbd"> .
    ///</param>
    public VariationItem(VType aType, string aTbd)
    {
      Set(aType, aTbd);
    }

    ///<summary>
    ///  Constructor save input parameters to the corresponding members.
    ///</summary>
    ///<param name="aType"> .
    ///</param>
    public VariationItem(VType aType)
    {
      Set(aType, "");
    }

    ///<summary>
    ///  Copy constructor, sets to aItem's values.
    ///</summary>
    ///<param name="aItem"> .
    ///</param>
    public VariationItem(VariationItem aItem)
    {
      Set(aItem);
    }

    #region Public methods

    /// <summary>
    /// The explicit numbers fix each member's integer value.
    /// </summary>
    public enum VType
    {
      NO_REPAIR = 0,
      NO_SPY_UNIDENTIFIED = 1,
      NO_LOCATION_OWNER = 2,
      TURN10 = 3,
      TURN15 = 4,
      TURN20 = 5,
      TURN25 = 6,
      NONE = 7
    }

    private VType mType;
    private string mTbd;

    public VType TypeValue
    {
      set { mType = value; }
      get { return mType; }
    }
    public string TbdValue
    {
      set { mTbd = value; }
      get { return mTbd; }
    }

    ///<summary>
    ///  Reset sets all member variables to default values.
    ///</summary>
    public void Reset()
    {
      // This is set explicitly because default(VType) is NO_REPAIR (0), not NONE.
      mType = VType.NONE;
      mTbd = "";
    }

    ///<summary>
    ///  Set sets all member variables to the values of the input parameters.
    ///</summary>
    ///<param name="aType"> .
    ///</param>
    ///<param name="aTbd"> .
    ///</param>
    public void Set(VType aType, string aTbd)
    {
      mType = aType;
      mTbd = aTbd;
    }

    ///<summary>
    ///  Set sets all member variables to the values of the corresponding member variables in the input instance.
    ///</summary>
    ///<param name="aFrom"> The instance to copy from.
    ///</param>
    public void Set(VariationItem aFrom)
    {
      // A null aFrom throws a NullReferenceException. Strings are immutable, so sharing mTbd with
      // the source is fine.
      mType = aFrom.mType;
      mTbd = aFrom.mTbd;
    }

    ///<summary>
    ///  Returns a string that represents the specified instance.
    ///</summary>
    ///<param name="aValue"> .
    ///</param>
    public static string ToStringP(VariationItem aValue)
    {
      if (aValue == null)
      {
        return "null";
      }
      return aValue.ToString();
    }

    ///<summary>
    ///  Converts to string.
    ///</summary>
    public override string ToString()
    {
      string rst = ("mType=" + mType + ", mTbd='" + mTbd + "'");
      return rst;
    }

    ///<summary>
    ///  Conditionally logs all of the variables.
    ///</summary>
    ///<param name="aLevel"> .
    ///</param>
    ///<param name="aIndent"> .
    ///</param>
    ///<param name="aHeader"> .
    ///</param>
    ///<param name="aDepth"> .
    ///</param>
    public void Logit(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
      string s = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
      logger.Log(aLevel, s);
    }

    ///<summary>
    ///  LogitDetailToString conditionally logs all of the variables.
    ///</summary>
    ///<param name="aLevel"> .
    ///</param>
    ///<param name="aIndent"> .
    ///</param>
    ///<param name="aHeader"> .
    ///</param>
    ///<param name="aDepth"> .
    ///</param>
    public string LogitDetailToString(LogLevel aLevel, string aIndent, string aHeader, IdLibrary.LogDocDepth aDepth)
    {
      // When aLevel is filtered out this returns "". Logit then passes the empty text on to NLog,
      // which drops it at that level.
      if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
      {
        //Nothing we say will get logged anyway, so say nothing.
        return "";
      }

      var rst = new StringBuilder();

      // LIST depth gives a single line with no trailing newline, in the same format as ToString.
      // Every other depth gives a multi-line block.
      if (IdLibrary.LogDocDepth.LIST == aDepth)
      {
        rst.Append(aIndent + aHeader + " " + ToString());
        return rst.ToString();
      }

      rst.AppendLine(aIndent + aHeader + " VariationItem (" + aDepth + "):");
      rst.AppendLine(aIndent + "    mType=" + mType + ", mTbd='" + mTbd + "'");
      rst.AppendLine(aIndent + "    End of VariationItem");
      return rst.ToString();
    }

    ///<summary>
    ///  converts to XML the members that are usually persisted.
    ///</summary>
    public string ToXML()
    {
      try
      {
        // XmlSerializer writes the public read/write properties TypeValue and TbdValue. It writes
        // the enum by member name, so renaming a VType member breaks files that are already saved.
        XmlSerializer ser = new XmlSerializer(typeof(VariationItem));
        using (StringWriter textWriter = new IdLibrary.Utf8StringWriter())
        {
          ser.Serialize(textWriter, this);
          string rst = textWriter.ToString();
          return rst;
        }
      }
      catch (Exception e)
      {
        logger.Error("ToXML: Exception '" + e + "'");
        // The original exception is kept as InnerException so the caller sees the serializer's
        // error.
        throw new Exception("ToXML", e);
      }
    }

    ///<summary>
    ///  sets values of a new instance from an XML serialized string.
    ///</summary>
    public VariationItem FromXML(string xml)
    {
      VariationItem rv = null;

      // A null or empty string returns null without touching the serializer; this method returns a
      // new instance and leaves this one unchanged.
      if (xml != null && xml.Length > 0)
      {
        try
        {
          // Deserialize builds the object through the public parameterless constructor, which
          // calls Reset. Any element missing from the XML therefore stays at NONE or "".
          XmlSerializer ser = new XmlSerializer(typeof(VariationItem));
          rv = (VariationItem)ser.Deserialize(new StringReader(xml));
        }
        catch (Exception e)
        {
          logger.Error("FromXML: Got exception '" + e + "'");
          throw new Exception("FromXML", e);
        }
      }
      return rv;
    }

    ///<summary>
    ///  Writes the instance data to an XML serialized file.
    ///</summary>
    public bool WriteFile(string fileName)
    {
      try
      {
        StreamWriter sw;
        sw = new StreamWriter(fileName);
        sw.Write(ToXML());
        sw.Close();
      }
      catch (Exception e)
      {
        // Failures are reported only through the false return value and an Info-level log entry,
        // not through an exception.
        logger.Info("WriteFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }

    ///<summary>
    ///  Sets the instance variables from persisted data in an XML file.
    ///</summary>
    public bool ReadFile(string fileName)
    {
      try
      {
        // The file is read fully and parsed before Set, so this instance changes only after a
        // successful parse. An empty file makes FromXML return null, and Set(t) then throws, so
        // ReadFile returns false.
        StreamReader sr;
        sr = new StreamReader(fileName);
        String xi = sr.ReadToEnd();
        sr.Close();
        var t = FromXML(xi);
        Set(t);
      }
      catch (Exception e)
      {
        logger.Info("ReadFile: Got exception '" + e + "'");
        return false;
      }
      return true;
    }

    ///<summary>
    ///  Tests all of the methods in class VariationItem, returns true if all tests pass.
    ///</summary>
    public static bool Tester()
    {
      // The path is relative, so the file is created in, or overwrites a file in, the current
      // working directory.
      String fileName = "testVariation.xml";
      logger.Info("");
      logger.Info("Tester:1:");
      VariationItem fi0, fi1, fi2;
      try
      {
        fi0 = new VariationItem();
        fi1 = BuildSample(1);
        fi2 = new VariationItem(fi1);
        fi2.TypeValue = VType.NO_LOCATION_OWNER;
      }
      catch (Exception e)
      {
        logger.Error("Tester: Constructor test got ex: " + e);
        return false;
      }
      try
      {
        logger.Info("Tester: ToStringP(fi2)=[" + ToStringP(fi1) + "]");
        logger.Info("");
        fi1.Logit(LogLevel.Info, "", "Tester: Logit without indent:", IdLibrary.LogDocDepth.JSON);
        fi2.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", IdLibrary.LogDocDepth.LIST);
      }
      catch (Exception e)
      {
        logger.Error("Tester: Logit test got ex: " + e);
        return false;
      }
      try
      {
        logger.Info("");
        if (!fi1.WriteFile(fileName))
        {
          logger.Info("Tester: WriteFile(" + fileName + ") failed, returning false");
          return false;
        }
        // fi0 starts with default values, so a successful read must replace them with fi1's saved
        // values.
        if (!fi0.ReadFile(fileName))
        {
          logger.Info("Tester: Read " + fileName + " failed, returning false");
          return false;
        }
        fi0.Logit(LogLevel.Info, "", "Tester: Read " + fileName + ":", IdLibrary.LogDocDepth.JSON);
      }
      catch (Exception e)
      {
        logger.Error("Tester: Read/Write test got ex: " + e);
        return false;
      }
      logger.Info("Tester: tests completed successfully");
      return true;
    }

    ///<summary>
    ///  builds a new instance with fixed sample values selected by aValue, so that it doesn't appear blank.
    ///</summary>
    public static VariationItem BuildSample(int aValue)
    {
      logger.Info("BuildSample: aValue='" + aValue + "'");
      VariationItem rst;

      // Any aValue other than 1, 2 or 3 yields a default instance (NONE, "").
      if (1 == aValue)
      {
        var typeValue = VariationItem.VType.NO_LOCATION_OWNER;
        var tbdValue = "aaa";
        rst = new VariationItem(typeValue, tbdValue);
      }
      else if (2 == aValue)
      {
        var typeValue = VariationItem.VType.NO_REPAIR;
        var tbdValue = "bbb";
        rst = new VariationItem(typeValue, tbdValue);
      }
      else if (3 == aValue)
      {
        var typeValue = VariationItem.VType.NONE;
        var tbdValue = "ccc";
        rst = new VariationItem(typeValue, tbdValue);
      }
      else
      {
        rst = new VariationItem();
      }
      return rst;
    }

    ///<summary>
    ///  makes a predictable change in the contents of this object so that it is distinguishable from one initialized with the BuildSample method.
    ///</summary>
    public bool UpdateSample()
    {
      // This always returns true.
      logger.Info("UpdateSample:1: mType = NO_REPAIR");
      mType = VariationItem.VType.NO_REPAIR;
      return true;
    }


    #endregion Public methods
  }
}
