/*
 * Holds one production entry as a type string and an integer production amount. It can copy
 * itself, format itself for logs, and round-trip through XML strings and files. Saving goes
 * WriteFile → ToXML, which runs XmlSerializer over the public TypeValue and ProductionValue
 * properties. Loading goes ReadFile → FromXML, which deserializes a separate instance; Set then
 * copies its two fields into this one. Tester and the BuildSample/UpdateSample helpers exercise
 * these paths against a fixed file name.
 */
using NLog;
using System;
using System.IO;
using System.Text;
using System.Xml;                   // for XmlDocument
using System.Xml.Serialization;     // for XmlSerializer
using WpfGameLib;
using static WpfGameLib.IdLibrary;


namespace TacticsLib
{
    /// <summary>
    /// MiniProductionSlotItem represents one production type, with the number of production points.
    /// </summary>
    [Serializable()]
    public class MiniProductionSlotItem
    {
        /// <summary>
        /// Static, so XmlSerializer leaves it out of the XML along with the logger below; only
        /// public instance read/write members are written.
        /// </summary>
        public static string CLASS_NAME = typeof(MiniProductionSlotItem).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Members
        private string mType;
        private int mProduction;

        // Manual accessors
        public string TypeValue
        {
            // TypeValue and ProductionValue are the members XmlSerializer round-trips. Renaming
            // either changes the element names that WriteFile emits, and earlier files would then
            // load that value at the Reset default.
            get { return mType; }
            set { mType = value; }
        }
        public int ProductionValue
        {
            get { return mProduction; }
            set { mProduction = value; }
        }

        //
        // Constructors, initialization
        //

        /// <summary>
        /// Default constructor
        /// </summary>
        public MiniProductionSlotItem()
        {
            // XmlSerializer needs this public parameterless constructor. Reset gives an empty type
            // and 0 before any XML values are applied.
            Reset();
        }

        /// <summary>
        /// Constructor, given the required values
        /// </summary>
        public MiniProductionSlotItem(string aType, int aProductionValue)
        {
            Set(aType, aProductionValue);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public MiniProductionSlotItem(MiniProductionSlotItem aItem)
        {
            Set(aItem);
        }

        /// <summary>
        /// Reset to defaults
        /// </summary>
        public void Reset()
        {
            mType = "";
            mProduction = 0;
        }

        /// <summary>
        /// Set all values
        /// </summary>
        public void Set(string aType, int aProduction)
        {
            mType = aType;
            mProduction = aProduction;
        }

        /// <summary>
        /// Set, given a MiniProductionSlotItem object
        /// </summary>
        public void Set(MiniProductionSlotItem aFrom)
        {
            // Reads aFrom's fields directly, so a null aFrom throws NullReferenceException;
            // ReadFile relies on its catch to turn that case into false.
            mType = aFrom.mType;
            mProduction = aFrom.mProduction;
        }

        /// <summary>
        /// Handle the null case nicely
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public static String ToStringP(MiniProductionSlotItem aValue)
        {
            // Lets callers log a possibly null reference without their own check: null gives the
            // text null, otherwise the ToString form, e.g. mType='aaa', mProduction=1.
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
            return "mType='" + mType + "', mProduction=" + mProduction;
        }

        //
        // Logit
        //

        /// <summary>
        /// This logs the contents of this object, via a StringBuilder, and using the specified Logger.
        /// </summary>
        public void Logit(LogLevel aLevel, string aIndent, String aHeader, LogDocDepth aDepth)
        {
            // The text is built first and then logged at aLevel; when the level is filtered out,
            // an empty message is what reaches the logger.
            String msg = LogitDetailToString(aLevel, aIndent, aHeader, aDepth);
            logger.Log(aLevel, msg);
        }

        public String LogitDetailToString(LogLevel aLevel, string aIndent, String aHeader, LogDocDepth aDepth)
        {
            // Skips building any text when IdLibrary.WithinLoggerLevel reports aLevel as outside
            // this class logger's enabled range.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // COMPACT gives one line with no trailing newline, header followed by ToString. Every
            // other depth gives the three newline-terminated lines below.
            if (aDepth == LogDocDepth.COMPACT)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }

            sb.AppendLine(aIndent + aHeader + " ProductionSlotItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mType='" + mType + "', mProduction=" + mProduction);
            sb.AppendLine(aIndent + "    End of ProductionSlotItem");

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
                // Any serializer failure is logged and rethrown wrapped in an Exception with
                // message ToXML, so WriteFile's catch sees it and returns false.
                XmlSerializer serializer = new XmlSerializer(typeof(MiniProductionSlotItem));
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
        public MiniProductionSlotItem FromXML(String xml)
        {
            // Returns a new object and leaves this one unchanged. Null or empty xml returns null
            // without parsing, and malformed XML throws an Exception wrapping the serializer
            // error.
            MiniProductionSlotItem theObj = null;

            if (xml != null && xml.Length > 0)
            {

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MiniProductionSlotItem));
                    StringReader rdr = new StringReader(xml);
                    theObj = (MiniProductionSlotItem)serializer.Deserialize(rdr);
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
                // A failure from opening the file or from ToXML is logged at Info and reported
                // only as false.
                StreamWriter outFile = new StreamWriter(fileName);
                outFile.Write(ToXML());
                outFile.Close();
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

                // An empty file makes FromXML return null, the following Set throws, and the catch
                // reports false; otherwise both fields of this object are replaced.
                MiniProductionSlotItem fi = FromXML(xml);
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
        /// Test the MiniProductionSlotItem class.
        /// Return true if successful.
        /// </summary>
        public static bool Tester()
        {
            // A relative name resolved against the working directory. ProductionSlotItem.Tester
            // and ProductionSlotList.Tester write the same name, so each run overwrites the
            // previous test's file.
            string file1 = "testProductionSlot.xml";

            logger.Info("");
            logger.Info("Tester:1:");

            MiniProductionSlotItem fi0;
            MiniProductionSlotItem fi1;
            MiniProductionSlotItem fi2;

            try
            {
                // fi0 starts at the Reset defaults and is filled from file later. fi1 is sample 1
                // (aaa, 1), and fi2 is a copy of it whose type then becomes bbb while fi1 stays
                // aaa.
                fi0 = new MiniProductionSlotItem();

                fi1 = MiniProductionSlotItem.BuildSample(1);
                fi2 = new MiniProductionSlotItem(fi1);

                fi2.TypeValue = "bbb";
            }
            catch (Exception e)
            {
                logger.Error("Tester: Constructor test got ex: " + e);
                return false;
            }

            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + MiniProductionSlotItem.ToStringP(fi1) + "]");
                logger.Info("");

                fi1.Logit(LogLevel.Info, "", "Tester: Logit without indent:", LogDocDepth.NORMAL);
                fi2.Logit(LogLevel.Info, "   ", "Tester: Logit with indent:", LogDocDepth.COMPACT);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Logit test got ex: " + e);
                return false;
            }

            try
            {
                logger.Info("");

                // Round trip: fi1 is saved and read back into fi0, so fi0 should then log as type
                // aaa with production 1.
                if (!fi1.WriteFile(file1))
                {
                    logger.Info("Tester: WriteFile(" + file1 + ") failed, returning false");
                    return false;
                }

                if (!fi0.ReadFile(file1))
                {
                    logger.Info("Tester: Read " + file1 + " failed, returning false");
                    return false;
                }

                fi0.Logit(LogLevel.Info, "", "Tester: Read " + file1 + ":", LogDocDepth.NORMAL);
            }
            catch (Exception e)
            {
                logger.Error("Tester: Read/Write test got ex: " + e);
                return false;
            }

            logger.Info("Tester: tests completed successfully");
            return true;
        }

        /// <summary>
        /// Build sample item with empty or sample content
        /// </summary>
        public static MiniProductionSlotItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");

            MiniProductionSlotItem fi;

            // Values 1, 2 and 3 give types aaa, bbb, ccc with production 1, 2, 3; any other value
            // gives the Reset defaults.
            if (aValue == 1)
            {
                string t = "aaa"; int p = 1;
                fi = new MiniProductionSlotItem(t, p);
            }
            else if (aValue == 2)
            {
                string t = "bbb"; int p = 2;
                fi = new MiniProductionSlotItem(t, p);
            }
            else if (aValue == 3)
            {
                string t = "ccc"; int p = 3;
                fi = new MiniProductionSlotItem(t, p);
            }
            else
            {
                fi = new MiniProductionSlotItem();
            }
            return fi;
        }

        /// <summary>
        /// Update this to have predictable changes in its content
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mType = bbb");
            // Only the type changes; the production amount keeps its value, and the method always
            // returns true.
            this.mType = "bbb";
            return true;
        }

    }
}
