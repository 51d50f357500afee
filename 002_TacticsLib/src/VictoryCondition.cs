/*
 * Tracks victory conditions as a list of VictoryConditionItem entries, matched by Name against
 * either the fixed condition names or a location name. The unit and army checks look up their
 * item, return when it is missing, already completed or the board from Utility.Work.Board falls
 * short, and otherwise call UpdateObjective. UpdateObjective sets a score of plus or minus 10, a
 * result and the completed flag. GetObjectiveScore sums the scores, and ReportChanges compares the
 * list with an earlier copy to show newly completed items. ToXML, FromXML, WriteFile and ReadFile
 * move the list through XML text and files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NLog;
using CommonLib;
using WpfGameLib;

namespace TacticsLib
{
    /// <summary>
    /// Actually a list of Objectives and Saveables.
    /// </summary>
    public class VictoryCondition
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// These strings must equal VictoryConditionItem.Name exactly for the checks below to find
        /// their item.
        /// </summary>
        public const string ENEMIES_CONDITION = "Destroy Enemies";
        public const string ARMY_SIZE_CONDITION = "Army Size";
        public const string REPAIR_CONDITION = "Repair Units";
        public const string MECHANIZED_INFANTRY_CONDITION = "Mechanized Infantry";
        public const string MOTORIZED_ARTILLERY_CONDITION = "Motorized Artillery";
        
        /// <summary>
        /// Public field, so XmlSerializer writes and reads it.
        /// </summary>
        public List<VictoryConditionItem> Items;

        //* ***************************
        //* ***  Methods  **************
        //* ***************************
        public VictoryCondition()
        {
            // XmlSerializer also uses this parameterless constructor in FromXML.
            Items = new List<VictoryConditionItem>();
        }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="aFrom"></param>
        public VictoryCondition(VictoryCondition aFrom) {
            // A null aFrom throws inside Set.
            Set(aFrom);
        }//* VictoryCondition()

        /// <summary>
        /// Copy VictoryCondition.  Copies Items.
        /// </summary>
        /// <param name="aFrom"></param>
        private void Set(VictoryCondition aFrom) {
            // Items is replaced before aFrom is read, so a null aFrom throws after this object
            // already holds an empty list; a failed ReadFile therefore empties Items.
            Items = new List<VictoryConditionItem>();
            foreach (VictoryConditionItem v in aFrom.Items)
                Items.Add(new VictoryConditionItem(v));
        }//* Set()


        //* ***************************
        //* ***  VictoryConditions    
        //* ***************************

        public void VictoryUpdateLoc(Utility.Side aLeaderSide, Location aLoc, List<ResultLine> aMessages)
        {
            // The location's Name is the item key, so only locations with a same-named item change
            // anything.
            UpdateObjectiveVictory(aLeaderSide, aLoc.Name, aMessages);
        }//* VictoryUpdateLoc()

        public void VictoryArmySize(List<ResultLine> aMessages)
        {
            VictoryConditionItem vci = Items.Find(x => (x.Name == ARMY_SIZE_CONDITION));
            if (vci == null || vci.IsCompleted)
                return;
            // Needs at least 11 WESTALLIES units: a count of 10 returns with no change, and 11
            // completes the item.
            if (Utility.Work.Board.GetFactionCount(Utility.Faction.WESTALLIES) < 11)
                return;
            // WHITE is passed as the leader, so the score is +10 when SideToFaction(WHITE) is
            // WESTALLIES and -10 otherwise.
            UpdateObjective(Utility.Side.WHITE, vci, Utility.Faction.WESTALLIES, 10);
            aMessages.Add(new ResultLine("Army size victory condition achieved.", ResultBox.CenterState.LEFT));
        }//* VictoryArmySize()

        public void VictoryRepair(List<ResultLine> aMessages)
        {
            VictoryConditionItem vci = Items.Find(x => (x.Name == REPAIR_CONDITION));
            if (vci == null || vci.IsCompleted)
                return;
            var units = Utility.Work.Board.GetSideUnits(Utility.Side.WHITE);
            // Needs at least 10 WHITE units, every one at strength 60 or more; twelve units with
            // one at 59 return here, and a later call checks again.
            if (units.Count < 10)
                return;
            foreach (var u in units)
            {
                if (u.Strength < 60)
                    return;
            }
            UpdateObjective(Utility.Side.WHITE, vci, Utility.Faction.WESTALLIES, 10);
            aMessages.Add(new ResultLine("Repair victory condition achieved.", ResultBox.CenterState.LEFT));
        }//* VictoryRepair()

        public void VictoryBuildUnit(List<ResultLine> aMessages, UnitImage.TopType aTt, UnitImage.BaseType aBt, string aCondition)
        {
            VictoryConditionItem vci = Items.Find(x => (x.Name == aCondition));
            if (vci == null || vci.IsCompleted)
                return;
            // Any one WHITE unit with this top and base type completes the condition.
            var unit = Utility.Work.Board.GetUnitByType(Utility.Side.WHITE, aTt, aBt);
            if (unit == null)
                return;
            UpdateObjective(Utility.Side.WHITE, vci, Utility.Faction.WESTALLIES, 10);
            aMessages.Add(new ResultLine(aCondition + " victory condition achieved.", ResultBox.CenterState.LEFT));
        }//* VictoryBuildUnit()

        public void VictoryUpdateUnit(UnitItem aUnit, List<ResultLine> aMessages)
        {
            VictoryConditionItem vci = Items.Find(x => (x.Name == ENEMIES_CONDITION));
            // Only an event for an AXIS unit triggers the check, and the item completes only once
            // no AXIS units remain on the board; no message is added here.
            if (vci == null || vci.IsCompleted || Utility.SideToFaction(aUnit.Owner) != Utility.Faction.AXIS)
                return;
            if (Utility.Work.Board.GetFactionCount(Utility.Faction.AXIS) > 0)
                return;
            UpdateObjective(Utility.Side.WHITE, vci, Utility.Faction.WESTALLIES, 10);
        }//* VictoryUpdateUnit()


        private void UpdateObjectiveVictory(Utility.Side aLeaderSide, string aName, List<ResultLine> aMessages)
        {
            // A completed item is not skipped here, so a later leader overwrites the earlier
            // result: a WESTALLIES leader and then a leader outside it at the same location change
            // a non-ALLIED_ONLY item from +10 to -10.
            VictoryConditionItem vci = Items.Find(x => (x.Name == aName));
            if (vci == null)
                return;

            // An ALLIED_ONLY item ignores a BLACK leader, so BLACK never changes its score.
            if (vci.VicType == VictoryConditionItem.VictoryType.ALLIED_ONLY
                && aLeaderSide == Utility.Side.BLACK)
            {
                return;
            }

            UpdateObjective(aLeaderSide, vci, Utility.Faction.WESTALLIES, 10);
        }//* UpdateObjectiveVictory()

        private void UpdateObjective(Utility.Side aLeaderSide, VictoryConditionItem vci, Utility.Faction aDesiredFac, int aScore)
        {
            // Success only when the leader's faction equals aDesiredFac; every other faction gets
            // the negative score.
            if (Utility.SideToFaction(aLeaderSide) == aDesiredFac)
            {
                vci.Score = aScore;
                vci.IsSuccess = Utility.TriState.SUCCESS;
            }
            else
            {
                vci.Score = -aScore;
                vci.IsSuccess = Utility.TriState.FAIL;
            }
            // Set in both branches, so a failed condition counts as completed in
            // AllConditionsFulFilled and ReportChanges.
            vci.IsCompleted = true;
        }

        /// <summary>
        /// Return total score for victory conditions fulfilled.
        /// </summary>
        /// <returns></returns>
        public int GetObjectiveScore()
        {
            // Adds every item's Score, completed or not; one +10 item and one -10 item total 0.
            int score = 0;
            foreach (VictoryConditionItem vci in Items)
            {
                score += vci.Score;
            }
            return score;
        }//* GetObjectiveScore()


        /// <summary>
        /// Mark any un-fulfilled objectives as timed-out.
        /// </summary>
        public void TimeOutAll()
        {
            foreach (var vci in Items)
            {
                // Called on every item, completed or not; MarkTimedOut decides what changes.
                vci.MarkTimedOut();
            }
        }//* TimeOutAll()

        /// <summary>
        /// Convert to XML file as string.
        /// </summary>
        /// <returns>xml stored in file</returns>
        public string ToXML()
        {
            // http://msdn.microsoft.com/en-us/library/vstudio/182eersk%28v=vs.100%29.aspx

            try
            {
                // Writes public fields and properties, here the Items list; the const strings are
                // not written.
                XmlSerializer serializer = new XmlSerializer(typeof(VictoryCondition));
                using (StringWriter writer = new IdLibrary.Utf8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("ToXML: Exception '" + ex + "'");
                throw new Exception("ToXML", ex);
            }
        } // ToXML()


        /// <summary>
        /// Create from XML file as string.
        /// </summary>
        /// <returns>a new VictoryCondition if success, else null.</returns>
        public VictoryCondition FromXML(string xml)
        {
            // http://msdn.microsoft.com/en-us/library/vstudio/exception-handling-statements-csharp

            VictoryCondition ret = null;
            // Null or empty text returns null, which makes Set throw inside ReadFile, so ReadFile
            // returns false.
            if (xml != null && xml.Length > 0)
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(VictoryCondition));
                    using (StringReader reader = new System.IO.StringReader(xml))
                    {
                        ret = (VictoryCondition)serializer.Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("FromXML: Got exception '" + ex + "'");
                    throw new Exception("FromXML", ex);
                }
            }
            return ret;
        } // FromXML()


        /// <summary>
        /// Write to file as string.
        /// </summary>
        /// <param name="fileName">file to write</param>
        /// <returns>success/failure</returns>
        public bool WriteFile(String fileName)
        {
            try
            {
                // The using block closes the file even when ToXML throws.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(fileName))
                {
                    file.Write(ToXML());
                }
            }
            catch (Exception ex)
            {
                logger.Info("WriteFile: Got exception '" + ex + "'");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read file containing string.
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
                // On success, Set replaces Items with new items built from the parsed ones.
                VictoryCondition vl = FromXML(xml);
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
        /// Run through the items looking for changes, report newly completed as results.
        /// </summary>
        /// <param name="saveVictory"></param>
        public void ReportChanges(VictoryCondition saveVictory)
        {
            List<ResultLine> aLines = new List<ResultLine>();
            foreach (var vci in Items)
            {
                // Items are paired by Name; one missing from saveVictory is never reported, and
                // with duplicate names the first saved match is used.
                var vcSav = saveVictory.Items.Find(x => x.Name == vci.Name);
                if (vcSav != null)
                {
                    if (!vcSav.IsCompleted && vci.IsCompleted)
                    {
                        aLines.Add(new ResultLine("Victory Condition   \"" + vci.Name + "\"  completed for " + vci.Score + " VP", ResultBox.CenterState.LEFT));
                    }
                }
            }
            if (aLines.Count > 0)
            {
                // The box appears only when at least one item went from not completed to
                // completed; failed items are listed too, with their negative score.
                ResultBox.Show("Victory Points Scored", aLines);
            }
        }//* ReportChanges()

        /// <summary>
        /// Returns true if all items are completed.
        /// </summary>
        /// <returns></returns>
        public bool AllConditionsFulFilled() {
            // True when no item is incomplete, including when Items is empty; a failed item counts
            // as fulfilled here.
            return (null == Items.Find(x => (!x.IsCompleted)));
        }//* AllConditionsFulFilled
    }//* class VictoryCondition
}//* namespace TacticsLib
