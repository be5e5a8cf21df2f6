/*
 * Keeps the list of online save slot records in memory and persists it as one XML file in the
 * online saves folder. Load starts from an empty list and replaces it with the file's contents, so
 * a missing file or a read or parse error leaves the caller with that empty list. Save writes the
 * whole list back. CheckMaxCountByQuestId trims one quest's slots to the newest five: it removes
 * each extra record through DeleteSlotById, tries to delete that slot's file, and saves once at
 * the end if anything was removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Domain
{
    /// <summary>
    /// Class for saving ONLINE game slots
    /// </summary>
    public class OnlineGameSlots
    {
        /// <summary>
        /// Folder shared with OnlineSaveSlotStatus, which stores each slot's own file here beside
        /// the slot list file.
        /// </summary>
        public const string PREF_FOLDER = "onlinesaves";
        public const string PREF_NAME = "gmonlineslots";
        /// <summary>
        /// Per-quest cap enforced by CheckMaxCountByQuestId, which removes the older slots beyond
        /// it.
        /// </summary>
        public const int MAX_SLOTS_PER_QUEST = 5;

        /// <summary>
        /// All player's saved game slots
        /// </summary>
        public List<SaveSlotInfo> SavedSlotsInfos { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public OnlineGameSlots()
        {
            // Starting empty means a new instance, or the Load fallback, has a usable list rather
            // than null.
            this.SavedSlotsInfos = new List<SaveSlotInfo>();
        }

        /// <summary>
        /// Get SaveSlotInfo by slotId
        /// </summary>
        public SaveSlotInfo GetSlotById(string slotId)
        {
            // Returns null when no slot matches; if ids repeat, the first one in list order wins.
            return SavedSlotsInfos.FirstOrDefault(x => x.SlotId == slotId);
        }

        /// <summary>
        /// Delete SaveSlotInfo by slotId
        /// </summary>
        public void DeleteSlotById(string slotId)
        {
            // Removes only the first match and then stops, so duplicate ids need one call each.
            for (int i = 0; i < SavedSlotsInfos.Count; i++)
            {
                if (SavedSlotsInfos[i].SlotId == slotId)
                {
                    SavedSlotsInfos.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Load data from file
        /// </summary>
        public static OnlineGameSlots Load()
        {
            // Kept as the result when the file is missing or deserialization throws.
            OnlineGameSlots slots = new OnlineGameSlots();
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    var data = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    slots = ObjectSerializer<OnlineGameSlots>.XmlDeserialize(data);
                }
            }
            catch (Exception e)
            {
                // The error is logged, not rethrown, and the caller gets the empty list.
                CCLog.Log("Error loading slots: " + e);
            }

            return slots;
        }

        /// <summary>
        /// Save data to file
        /// </summary>
        public virtual void Save()
        {
            try
            {
                // Serializes the whole object, so the slots of every quest are rewritten together.
                var data = ObjectSerializer<OnlineGameSlots>.XmlSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch (Exception e)
            {
                CCLog.Log("Error saving slots: " + e);
            }
        }

        /// <summary>
        /// Checks max count of saved games by questId
        /// </summary>
        public void CheckMaxCountByQuestId(string questId)
        {
            try
            {
                bool hasChanges = false;
                // Sorted newest first, so indexes 0 to 4 are the slots kept; for example, seven
                // saves of one quest lose the entries at indexes 5 and 6.
                var saves = this.SavedSlotsInfos
                    .Where(xx => xx.OnlineQuestId == questId)
                    .OrderByDescending(x => x.SaveTime)
                    .ToList();

                //remove items after first N items
                for (int i = MAX_SLOTS_PER_QUEST; i < saves.Count; i++)
                {
                    this.DeleteSlotById(saves[i].SlotId);
                    hasChanges = true;
                    // A failure to delete the slot file is ignored, so the remaining extras are
                    // still removed and the list is still saved.
                    try
                    {
                        //remove local .sav file
                        StorageEngine.DeleteFile(PREF_FOLDER, saves[i].FileName);
                    }
                    catch { }
                }

                // Writing only on change avoids rewriting the file when the quest is at or under
                // the cap.
                if (hasChanges)
                {
                    this.Save();
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
        }

    }
}
