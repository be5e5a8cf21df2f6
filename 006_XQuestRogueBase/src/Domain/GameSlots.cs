/*
 * Indexes the saved adventures through a list of SaveSlotInfo records, kept as JSON in the saves
 * folder apart from the adventure files those records name. Load always returns an instance with a
 * non-null list, using an empty one when the file is missing, unreadable or holds no list, and
 * logging any exception. FirstSlot picks the entry with the lowest SlotIndex. HasLoadableSlot
 * accepts that entry only when its FileName is set and that file still exists in the same folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Status;

namespace Zenvodor.XQuestRogueBase.Domain
{
    public class GameSlots
    {
        public const string PREF_FOLDER = "saves";
        public const string PREF_NAME = "gmslots";

        public List<SaveSlotInfo> SavedSlotsInfos { get; set; }

        public GameSlots()
        {
            this.SavedSlotsInfos = new List<SaveSlotInfo>();
        }

        /// <summary>
        /// The adventure slot (Rogue keeps one adventure at a time).
        /// </summary>
        public SaveSlotInfo FirstSlot
        {
            // Null when the list is null or empty. Sorting by SlotIndex makes the choice
            // independent of list order: entries with indexes 2 and 0 give the one with 0.
            get { return this.SavedSlotsInfos == null ? null : this.SavedSlotsInfos.OrderBy(x => x.SlotIndex).FirstOrDefault(); }
        }

        /// <summary>
        /// There is a saved adventure that can be continued.
        /// </summary>
        public bool HasLoadableSlot
        {
            get
            {
                SaveSlotInfo si = FirstSlot;
                // A record whose file has been deleted or was never written counts as not
                // loadable, so the answer depends on storage, not only on the index.
                return si != null && !string.IsNullOrEmpty(si.FileName) && Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, si.FileName);
            }
        }

        public SaveSlotInfo GetSlotByIndex(int slotIndex)
        {
            // Returns null when no entry matches; if several share the index, the first in list
            // order wins.
            return this.SavedSlotsInfos.FirstOrDefault(x => x.SlotIndex == slotIndex);
        }

        public static GameSlots Load()
        {
            GameSlots slots = null;

            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] bytes = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    slots = ObjectHelper<GameSlots>.JSonDeserialize(bytes);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error loading slots: " + ex.ToString());
            }

            if (slots == null)
            {
                slots = new GameSlots();
            }
            if (slots.SavedSlotsInfos == null)
            {
                slots.SavedSlotsInfos = new List<SaveSlotInfo>();
            }
            return slots;
        }

        /// <summary>
        /// Virtual, so a subclass can replace how the index is written; here errors are only
        /// logged.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                byte[] bytes = ObjectHelper<GameSlots>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, bytes);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error saving slots: " + ex.ToString());
            }
        }
    }
}
