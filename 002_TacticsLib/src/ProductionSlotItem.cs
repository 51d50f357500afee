/*
 * Holds one entry of production supply: a type string, an amount, points saved and a production
 * cost. It carries the same copy, logging, XML string, file round-trip and self-test paths as
 * MiniProductionSlotItem. Saving runs WriteFile → ToXML over the four public properties; loading
 * runs ReadFile → FromXML into a separate instance, then Set copies it into this one. Static
 * helpers price a unit from its top and base types, give a base type's movement rate, and map a
 * type string to one of the three category constants declared here. ProductionSlotList stores
 * copies of these items and uses TypeToCategory to filter them.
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
    /// ProductionSlotItem represents one instance of an entry in the production supply gui.
    /// </summary>
    [Serializable()]
    public class ProductionSlotItem
    {
        /// <summary>
        /// Static, so XmlSerializer leaves it out, as it does the logger and every const below.
        /// </summary>
        public static string CLASS_NAME = typeof(ProductionSlotItem).ToString();
        private static Logger logger = LogManager.GetCurrentClassLogger();


        // Category name
        public const string CAT_MOVE = "Movement";
        /// <summary>
        /// TypeToCategory returns one of these three names or null.
        /// ProductionSlotList.GetCategoryList compares with ==, so a category string must match one
        /// of them exactly to select anything.
        /// </summary>
        public const string CAT_COMBAT = "Combat";
        public const string CAT_OTHER = "Other";

        // Movement costs
        public const int MOVE_STATIC_COST = 1;      // cost to keep one static unit ready to go.
        /// <summary>
        /// Base-type half of GetSupplyPerSp; it is added to one of the combat costs below.
        /// </summary>
        public const int MOVE_FOOT_COST = 2;
        public const int MOVE_HORSE_COST = 3;
        public const int MOVE_WHEEL_COST = 4;
        public const int MOVE_TRACK_COST = 5;

        // Movement rates
        public const int MOVE_STATIC_RATE = 1;      // rate offered per movement step.
        /// <summary>
        /// GetMovementRate returns these one-to-one for the matching base type, from 1 for static
        /// up to 5 for track.
        /// </summary>
        public const int MOVE_FOOT_RATE = 2;
        public const int MOVE_HORSE_RATE = 3;
        public const int MOVE_WHEEL_RATE = 4;
        public const int MOVE_TRACK_RATE = 5;

        // Combat costs
        public const int COMBAT_INF_COST = 2;
        /// <summary>
        /// Top-type half of GetSupplyPerSp.
        /// </summary>
        public const int COMBAT_ARTY_COST = 3;
        public const int COMBAT_TANK_COST = 4;


        // Members
        private string mType;
        /// <summary>
        /// Reset sets this to -1 and the type to unused. ProductionSlotList.Tester relies on no
        /// sample item having the type unused.
        /// </summary>
        private int mAmount;
        private int mPointsSaved;
        /// <summary>
        /// Carried through copies, ToString and XML, but left out of the multi-line log block in
        /// LogitDetailToString.
        /// </summary>
        private int mProductionCost;

        // Manual accessors
        public string TypeValue
        {
            // All four properties are public read/write, which is what XmlSerializer writes and
            // reads; renaming one changes the XML element name.
            get { return mType; }
            set { mType = value; }
        }
        public int AmountValue
        {
            get { return mAmount; }
            set { mAmount = value; }
        }
        public int PointsSaved
        {
            get { return mPointsSaved; }
            set { mPointsSaved = value; }
        }
        public int ProductionCost
        {
            get { return mProductionCost; }
            set { mProductionCost = value; }
        }

        //
        // Constructors, initialization
        //

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProductionSlotItem()
        {
            // Parameterless constructor required by XmlSerializer. Reset gives type unused, amount
            // -1, points saved 0 and cost 0 before XML values are applied.
            Reset();
        }

        /// <summary>
        /// Constructor, given the required values
        /// </summary>
        public ProductionSlotItem(string aType, int aAmount, int aPointsSaved, int aProductionCost)
        {
            Set(aType, aAmount, aPointsSaved, aProductionCost);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public ProductionSlotItem(ProductionSlotItem aItem)
        {
            // aItem must not be null. ProductionSlotList uses this constructor to store
            // independent copies of the items it is given.
            Set(aItem);
        }

        /// <summary>
        /// Reset to defaults
        /// </summary>
        public void Reset()
        {
            mType = "unused";
            mAmount = -1;
            mPointsSaved = 0;
            mProductionCost = 0;
        }

        /// <summary>
        /// Set all values
        /// </summary>
        public void Set(string aType, int aAmount, int aPointsSaved, int aProductionCost)
        {
            mType = aType;
            mAmount = aAmount;
            mPointsSaved = aPointsSaved;
            mProductionCost = aProductionCost;
        }

        /// <summary>
        /// Set, given a ProductionSlotItem object
        /// </summary>
        public void Set(ProductionSlotItem aFrom)
        {
            // A null aFrom throws NullReferenceException, which ReadFile turns into false when
            // FromXML gets an empty file.
            mType = aFrom.mType;
            mAmount = aFrom.mAmount;
            mPointsSaved = aFrom.mPointsSaved;
            mProductionCost = aFrom.mProductionCost;
        }

        /// <summary>
        /// Handle the null case nicely
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public static String ToStringP(ProductionSlotItem aValue)
        {
            // Null gives the text null; otherwise the four-field ToString form.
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
            // Lists all four fields, so COMPACT log lines, which use this, show the production
            // cost too.
            return "mType='" + mType + "', mAmount=" + mAmount + ", mPointsSaved=" + mPointsSaved +
        ", mProductionCost=" + mProductionCost;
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
        /// Returns the text without logging it, so ProductionSlotList can nest each item's block
        /// inside its own message.
        /// </summary>
        public String LogitDetailToString(LogLevel aLevel, string aIndent, String aHeader, LogDocDepth aDepth)
        {
            // When IdLibrary.WithinLoggerLevel reports aLevel as outside this class logger's
            // range, nothing is built and the result is empty.
            if (!IdLibrary.WithinLoggerLevel(logger, aLevel))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            // COMPACT is a single line with no trailing newline; ProductionSlotList asks for it
            // under its own SUMMARY depth. Other depths give three newline-terminated lines.
            if (aDepth == LogDocDepth.COMPACT)
            {
                sb.Append(aIndent + aHeader + " " + ToString());
                return sb.ToString();
            }

            sb.AppendLine(aIndent + aHeader + " ProductionSlotItem (" + aDepth + "):");
            sb.AppendLine(aIndent + "    mType='" + mType + "', mAmount=" + mAmount + ", mPointsSaved=" + mPointsSaved);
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
                // Failures are logged and rethrown wrapped with message ToXML, which WriteFile
                // catches and reports as false.
                XmlSerializer serializer = new XmlSerializer(typeof(ProductionSlotItem));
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
        public ProductionSlotItem FromXML(String xml)
        {
            // Leaves this object unchanged and returns a new one. Null or empty input returns
            // null, and malformed XML throws a wrapped Exception.
            ProductionSlotItem theObj = null;

            if (xml != null && xml.Length > 0)
            {

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ProductionSlotItem));
                    StringReader rdr = new StringReader(xml);
                    theObj = (ProductionSlotItem)serializer.Deserialize(rdr);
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

                // The loaded instance is copied into this by Set. An empty file gives null here,
                // making Set throw, and the catch then returns false.
                ProductionSlotItem fi = FromXML(xml);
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
        /// Test the ProductionSlotItem class.
        /// Return true if successful.
        /// </summary>
        public static bool Tester()
        {
            // Same relative file name as the other two testers, so each run overwrites the
            // previous test's file.
            string file1 = "testProductionSlot.xml";

            logger.Info("");
            logger.Info("Tester:1:");

            ProductionSlotItem fi0;
            ProductionSlotItem fi1;
            ProductionSlotItem fi2;

            try
            {
                // fi1 is sample 1 (aaa, amount 1, points 2, cost 100). fi2 copies it and changes
                // only its type to bbb, leaving fi1 unchanged.
                fi0 = new ProductionSlotItem();

                fi1 = ProductionSlotItem.BuildSample(1);
                fi2 = new ProductionSlotItem(fi1);

                fi2.TypeValue = "bbb";
            }
            catch (Exception e)
            {
                logger.Error("Tester: Constructor test got ex: " + e);
                return false;
            }

            try
            {
                logger.Info("Tester: ToStringP(fi2)=[" + ProductionSlotItem.ToStringP(fi1) + "]");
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

                // fi1 is written and read back into fi0, which should then match fi1's four
                // values.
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
        public static ProductionSlotItem BuildSample(int aValue)
        {
            logger.Info("BuildSample: aValue='" + aValue + "'");

            ProductionSlotItem fi;

            // 1, 2 and 3 give types aaa/bbb/ccc with amount n, points saved n+1 and cost n*100;
            // for example, 2 gives bbb, 2, 3, 200. Any other value gives Reset defaults.
            if (aValue == 1)
            {
                string t = "aaa"; int a = 1; int p = 2;
                fi = new ProductionSlotItem(t, a, p, 100);
            }
            else if (aValue == 2)
            {
                string t = "bbb"; int a = 2; int p = 3;
                fi = new ProductionSlotItem(t, a, p, 200);
            }
            else if (aValue == 3)
            {
                string t = "ccc"; int a = 3; int p = 4;
                fi = new ProductionSlotItem(t, a, p, 300);
            }
            else
            {
                fi = new ProductionSlotItem();
            }
            return fi;
        }

        /// <summary>
        /// Update this to have predictable changes in its content
        /// </summary>
        public bool UpdateSample()
        {
            logger.Info("UpdateSample:1: mType = bbb");
            // Only the type changes, and the result is always true;
            // ProductionSlotList.UpdateSample relies on that return value.
            this.mType = "bbb";
            return true;
        }

        /// <summary>
        /// Given a type, return the points required per SP of this type.
        /// </summary>
        public static int GetSupplyPerSp(UnitImage.TopType aTt, UnitImage.BaseType aBt)
        {
            // Sums a combat cost for the top type and a movement cost for the base type: INF on
            // FOOT gives 2 + 2 = 4, and TANK on TRACK gives 4 + 5 = 9. Any value not listed in a
            // switch adds 999 for that half, so a result of 999 or more means at least one type
            // was not recognized.
            int ps = 0;
            switch (aTt)
            {
                case UnitImage.TopType.INF: ps += ProductionSlotItem.COMBAT_INF_COST; break;
                case UnitImage.TopType.ARTY: ps += ProductionSlotItem.COMBAT_ARTY_COST; break;
                case UnitImage.TopType.TANK: ps += ProductionSlotItem.COMBAT_TANK_COST; break;
                default: ps += 999; break;      // unrecognized
            }

            switch (aBt)
            {
                case UnitImage.BaseType.STA: ps += ProductionSlotItem.MOVE_STATIC_COST; break;
                case UnitImage.BaseType.FOOT: ps += ProductionSlotItem.MOVE_FOOT_COST; break;
                case UnitImage.BaseType.HORSE: ps += ProductionSlotItem.MOVE_HORSE_COST; break;
                case UnitImage.BaseType.WHEEL: ps += ProductionSlotItem.MOVE_WHEEL_COST; break;
                case UnitImage.BaseType.TRACK: ps += ProductionSlotItem.MOVE_TRACK_COST; break;
                default: ps += 999; break;      // unrecognized
            }

            return ps;
        }

        /// <summary>
        /// Given a base type, return the movement rate.
        /// </summary>
        public static int GetMovementRate(UnitImage.BaseType aBt)
        {
            // Returns the matching MOVE_*_RATE (for example, WHEEL gives 4); any base type not
            // listed falls through to 0.
            switch (aBt)
            {
                case UnitImage.BaseType.STA: return ProductionSlotItem.MOVE_STATIC_RATE;
                case UnitImage.BaseType.FOOT: return ProductionSlotItem.MOVE_FOOT_RATE;
                case UnitImage.BaseType.HORSE: return ProductionSlotItem.MOVE_HORSE_RATE;
                case UnitImage.BaseType.WHEEL: return ProductionSlotItem.MOVE_WHEEL_RATE;
                case UnitImage.BaseType.TRACK: return ProductionSlotItem.MOVE_TRACK_RATE;

                default: break;
            }

            return 0;
        }

        /// <summary>
        /// Given a type, return its category name
        /// </summary>
        public static string TypeToCategory(string aType)
        {
            UnitImage.BaseType bt;
            UnitImage.TopType tt;
            UnitImage.OtherType ot;
            // StringToImageType fills all three out values. They are tested in the order base,
            // top, other, so the first one that is not ERROR picks the category, and null is
            // returned when all three are ERROR.
            UnitImage.StringToImageType(aType, out bt, out tt, out ot);

            if (bt != UnitImage.BaseType.ERROR)
            {
                return CAT_MOVE;
            }
            if (tt != UnitImage.TopType.ERROR)
            {
                return CAT_COMBAT;
            }
            if (ot != UnitImage.OtherType.ERROR)
            {
                return CAT_OTHER;
            }
            return null;
        }
    }
}
