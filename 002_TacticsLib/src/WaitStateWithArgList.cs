/*
 * Keeps an ordered queue of WaitStateWithArg items, front first, plus a list of the items already
 * taken off its front. A constructor builds the queue, and PrependList can push more items onto
 * the front. GetFirstItem reads the front item, and MoveFirstItemToCompleted advances the queue by
 * shifting that item into CompletedItems. Null arguments are skipped throughout, so these methods
 * never add nulls to either list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using NLog;
using WpfGameLib;

namespace TacticsLib
{
    public class WaitStateWithArgList 
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public List<WaitStateWithArg> CurrentItems;
        public List<WaitStateWithArg> CompletedItems;
        public WaitStateWithArgList()
        {
            Clear();
        }
        /// <summary>
        /// Items are queued in argument order, and a null aArg1 is simply skipped like the optional
        /// ones.
        /// </summary>
        public WaitStateWithArgList(WaitStateWithArg aArg1, WaitStateWithArg aArg2 = null, WaitStateWithArg aArg3 = null, WaitStateWithArg aArg4=null, WaitStateWithArg aArg5 = null, WaitStateWithArg aArg6 = null)
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();
            if (aArg1 != null ) CurrentItems.Add( aArg1);
            if (aArg2 != null ) CurrentItems.Add(aArg2);
            if (aArg3 != null ) CurrentItems.Add(aArg3);
            if (aArg4 != null ) CurrentItems.Add(aArg4);
            if (aArg5 != null ) CurrentItems.Add(aArg5);
            if (aArg6 != null ) CurrentItems.Add(aArg6);
            return;
        }
        /// <summary>
        /// A null aArgs list throws from the foreach, while null entries inside it are dropped.
        /// </summary>
        public WaitStateWithArgList(List<WaitStateWithArg> aArgs)
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();
            foreach ( var wswa in aArgs)
            {
                if (wswa != null) CurrentItems.Add(wswa);
            }
            return;
        }
        public void Logit(LogLevel aLevel, string aIndent, string aHeader)
        {
            string curr = "Current [" + CurrentItems.Count + "]";
            // Only the states of the first two queued items are written, and the completed list
            // adds just its count.
            if (CurrentItems.Count > 0) curr += ": [0]=" + CurrentItems[0].CurrentState;
            if (CurrentItems.Count > 1) curr += ", [1]=" + CurrentItems[1].CurrentState;
            string com = "Completed [" + CompletedItems.Count + "]";
            string str = aIndent + aHeader + ": " + curr + ", " + com;
            logger.Log(aLevel, str);
        }

        public override string ToString()
        {
            return "wswaL: CurrentItems=" + CurrentItems.Count + ", CompletedItems=" + CompletedItems.Count;
        }
        /// <summary>
        /// Inserting in reverse order at index 0 keeps the arguments in their given order ahead of
        /// the existing items, so queue [X] with A and B becomes [A, B, X].
        /// </summary>
        public void PrependList(WaitStateWithArg aArg1, WaitStateWithArg aArg2 = null, WaitStateWithArg aArg3 = null, WaitStateWithArg aArg4 = null, WaitStateWithArg aArg5 = null)
        {
            if (aArg5 != null) CurrentItems.Insert(0, aArg5);
            if (aArg4 != null) CurrentItems.Insert(0, aArg4);
            if (aArg3 != null) CurrentItems.Insert(0, aArg3);
            if (aArg2 != null) CurrentItems.Insert(0, aArg2);
            if (aArg1 != null) CurrentItems.Insert(0, aArg1);
            return;
        }
        /// <summary>
        /// On an empty queue this returns null and leaves both lists unchanged; otherwise the same
        /// item is returned and appended to CompletedItems.
        /// </summary>
        public WaitStateWithArg MoveFirstItemToCompleted()
        {
            if (CurrentItems.Count < 1) return null;
            WaitStateWithArg currItem = CurrentItems[0];
            CurrentItems.RemoveAt(0);
            CompletedItems.Add(currItem);
            return currItem;
        }
        public WaitStateWithArg GetFirstItem()
        {
            // The null check covers CurrentItems being set to null from outside, since the field
            // is public.
            if (CurrentItems == null || CurrentItems.Count < 1) return null;
            return CurrentItems[0];
        }
        public int GetCount()
        {
            if (CurrentItems == null) return 0;
            return CurrentItems.Count;
        }
        /// <summary>
        /// New lists are assigned rather than emptied, so references taken earlier to the old lists
        /// keep their contents.
        /// </summary>
        public void Clear()
        {
            CurrentItems = new List<WaitStateWithArg>();
            CompletedItems = new List<WaitStateWithArg>();
        }
    }
}
