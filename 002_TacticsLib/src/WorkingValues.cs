/*
 * Holds the game's working state (board, variations, victory condition, events, players, offsets
 * and turn counters) and moves it to and from XML text and files. WriteFile writes the output of
 * ToXML to a file. ReadFile reads a whole file, FromXML turns it into a new instance, and Set
 * copies that instance into this one. The move path, moving unit and destination hex are marked
 * XmlIgnore, so they are left out of the XML and are not copied by Set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NLog;

namespace TacticsLib
{
    public class WorkingValues
    {
        // Class (instance) variables //
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public GameBoard Board;
        public VariationList Variations;
        public VictoryCondition Victory;
        public EventList Events;
        public PlayerList Players;
        public Offsets Offset;
        public int mTurn;
        public int mLastTurn;
        [XmlIgnore]
        public List<GameHex> mHexPath;
        [XmlIgnore]
        public UnitItem mMovingUnit;
        [XmlIgnore]
        public GameHex mDestinationHex;


        // Constructors //
        public WorkingValues()
        {
        }

        /// <summary>
        /// A null source gives the defaults from SetInitialValues, with both turn counters at -1;
        /// any other source is copied through Set.
        /// </summary>
        public WorkingValues(WorkingValues aWv)
        {
            if (aWv == null)
            {
                SetInitialValues();
                return;
            }
            Set(aWv);
        }

        /// <summary>
        /// Board starts as a new GameBoard, the other arguments are stored as given, and the three
        /// move fields stay null.
        /// </summary>
        public WorkingValues(VictoryCondition aVictory, EventList aEvents, int aTurn, int aLastTurn,
            VariationList aVariations, PlayerList aPlayers, Offsets aOffsets)
        {
            Board = new GameBoard();
            Victory = aVictory;
            Events = aEvents;
            mTurn = aTurn;
            mLastTurn = aLastTurn;
            Variations = aVariations;
            Players = aPlayers;
            Offset = aOffsets;
        }

        // Methods //
        private void SetInitialValues()
        {
            // Every member that Set and ToXML use gets a new empty object here, so none of them is
            // left null.
            Board = new GameBoard();
            Victory = new VictoryCondition();
            Events = new EventList();
            Variations = new VariationList();
            Players = new PlayerList();
            Offset = new Offsets();
            mTurn = -1;
            mLastTurn = -1;
        }

        public void Set(WorkingValues aFrom)
        {
            // Board and Victory go to their constructors without a null check, so a null aFrom
            // throws here; the other four members fall back to new empty objects when null.
            Board = new GameBoard(aFrom.Board);
            Victory = new VictoryCondition(aFrom.Victory);
            Events = aFrom.Events != null ? new EventList(aFrom.Events) : new EventList();
            Variations = aFrom.Variations != null ? new VariationList(aFrom.Variations) : new VariationList();
            Players = aFrom.Players != null ? new PlayerList(aFrom.Players) : new PlayerList();
            Offset = aFrom.Offset != null ? new Offsets(aFrom.Offset) : new Offsets();
            mTurn = aFrom.mTurn;
            mLastTurn = aFrom.mLastTurn;
        }

        // XML related methods
        public string ToXML()
        {
            string buf;
            try
            {
                // XmlSerializer writes the public fields, skips the ones marked XmlIgnore, and
                // needs the parameterless constructor to read them back.
                var xs = new XmlSerializer(typeof(WorkingValues));
                using (var sw = new WpfGameLib.IdLibrary.Utf8StringWriter())
                {
                    xs.Serialize(sw, this);
                    buf = sw.ToString();
                }
            }
            catch (Exception e)
            {
                logger.Error("ToXML: Exception '" + e + "'");
                // The error is logged and then rethrown wrapped, so WriteFile catches it in its
                // own handler.
                throw new Exception("ToXML", e);
            }
            return buf;
        }

        public bool DestinationPathIsEmpty()
        {
            // Reads the shared Utility.Work instance, not this one; it is true when there is no
            // destination hex, no path, or a path with zero points.
            return Utility.Work.mDestinationHex == null || Utility.Work.mDestinationHex.MovePath == null || Utility.Work.mDestinationHex.MovePath.Points.Count < 1;
        }
        public WorkingValues FromXML(string xml)
        {
            WorkingValues res = null;
            // A null or empty string skips deserializing and returns null.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    var xs = new XmlSerializer(typeof(WorkingValues));
                    res = (WorkingValues)xs.Deserialize(new StringReader(xml));
                }
                catch (Exception e)
                {
                    logger.Error("FromXML: Got exception '" + e + "'");
                    throw new Exception("FromXML", e);
                }
            }
            return res;
        }

        public bool WriteFile(string fileName)
        {
            try
            {
                using (var sw = new StreamWriter(fileName))
                {
                    sw.Write(ToXML());
                }
            }
            catch (Exception e)
            {
                // The error is logged at Info level and reported to the caller only through the
                // false result.
                logger.Info("WriteFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        public bool ReadFile(string fileName, bool aRandomizeGame)
        {
            try
            {
                string buf;
                using (var sw = new StreamReader(fileName))
                {
                    buf = sw.ReadToEnd();
                }
                // An empty file gives null here, Set then throws on it, and ReadFile returns
                // false.
                var workValues = FromXML(buf);

                Set(workValues);
            }
            catch (Exception e)
            {
                logger.Info("ReadFile: Got exception '" + e + "'");
                return false;
            }
            return true;
        }

        // Utility
        public VariationItem GetVType(VariationItem.VType aVType)
        {
            // Gives null when Variations is null.
            return Variations?.GetType(aVType);
        }
    }
}
