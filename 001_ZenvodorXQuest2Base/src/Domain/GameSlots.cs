/*
 * Keeps the list of save slot summaries and stores it as one XML file in the saves folder through
 * StorageEngine and ObjectSerializer. Load rebuilds the list from that file. Changes made by
 * DeleteSlotByIndex stay in memory until Save writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Zenvodor.Common.Common;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Domain
{
    public class GameSlots
	{
		public List<SaveSlotInfo> SavedSlotsInfos { get; set; }

        public GameSlots()
		{
            this.SavedSlotsInfos = new List<SaveSlotInfo>();
		}

		/// <summary>
		/// Matches the SlotIndex value, not the list position, and returns null when no entry has
		/// that index.
		/// </summary>
		public SaveSlotInfo GetSlotByIndex(int slotIndex)
		{
			return this.SavedSlotsInfos.FirstOrDefault(x => x.SlotIndex == slotIndex);
		}

        /// <summary>
        /// Removes only the first entry with that index and then stops; an index with no match
        /// leaves the list unchanged.
        /// </summary>
        public void DeleteSlotByIndex(int slotIndex)
        {
            for (int i = 0; i < this.SavedSlotsInfos.Count; i++)
            {
                if (this.SavedSlotsInfos[i].SlotIndex == slotIndex)
                {
                    this.SavedSlotsInfos.RemoveAt(i);
                    break;
                }
            }
        }

		public const string PREF_FOLDER = "saves";
        public const string PREF_NAME = "gmslots";

		public static GameSlots Load()
		{
            // A missing file, or an error while reading or parsing it, yields this empty instance;
            // errors are only logged, never thrown.
            GameSlots slots = new GameSlots();

            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] bytes = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    slots = ObjectSerializer<GameSlots>.XmlDeserialize(bytes);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error loading slots: " + ex.ToString());
            }

			return slots;
        }

        /// <summary>
        /// Write failures are logged and swallowed, so callers get no signal that the save did not
        /// happen.
        /// </summary>
        public virtual void Save()
		{
            try
            {
                byte[] bytes = ObjectSerializer<GameSlots>.XmlSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, bytes);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error saving slots: " + ex.ToString());
            }
		}
    }
}
