/*
 * Full game state of one save slot: mode, index, gold, completed quests, current location and
 * quest, and the party with its cards and runes. Load and Save read and write it as XML in the
 * saves folder, under the FileName of the slot's SaveSlotInfo. After Load, InitAfterLoad fills
 * null members and initializes each hero, each card and the runes. It then passes on to the
 * current QuestStatus, which in turn sets up its playing dungeon.
 */
using System;
using System.Xml.Serialization;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System.Collections.Generic;

namespace Zenvodor.XQuest2Base.Domain.Status
{
	public class SaveSlotStatus
	{
        public const string PREF_NAME_PREFIX = "xqss";

        /// <summary>
        /// IsNewSlot and LoadTime are not saved; after Load they hold false and the default
        /// DateTime.
        /// </summary>
        [XmlIgnore]
        public bool IsNewSlot;
        [XmlIgnore]
        public DateTime LoadTime;

        public int GameMode;
        public int SlotIndex;
        public int PlayerGold;

        public List<CompletedQuestStatus> CompletedQuestStatuses;
        public string CurrentLocationId;
        public QuestStatus CurrentQuestStatus;

        public List<Hero> Heroes;
        public List<GameCardEquipment> Equipments;
        public List<GameCardSpell> Spells;
        public RuneStatus Runes;

		public SaveSlotStatus()
		{
            this.CompletedQuestStatuses = new List<CompletedQuestStatus>();
            this.Heroes = new List<Hero>();
            this.Equipments = new List<GameCardEquipment>();
            this.Spells = new List<GameCardSpell>();
            this.Runes = new RuneStatus();
		}

		/// <summary>
		/// Virtual so that a subclass can mark itself as online; this class returns false.
		/// </summary>
		public virtual bool IsOnlineSlot
		{
			get
			{
                return false;
			}
		}

        /// <summary>
        /// Returns null when the file is missing. Unlike GameSlots.Load, read and parse errors are
        /// not caught here and reach the caller.
        /// </summary>
        public static SaveSlotStatus Load(SaveSlotInfo slotInfo)
		{
            SaveSlotStatus saveStatus = null;

            if (StorageEngine.FileExists(GameSlots.PREF_FOLDER, slotInfo.FileName))
            {
                byte[] bytes = StorageEngine.ReadFile(GameSlots.PREF_FOLDER, slotInfo.FileName);
                saveStatus = ObjectSerializer<SaveSlotStatus>.XmlDeserialize(bytes);
            }
            return saveStatus;
        }

        /// <summary>
        /// Errors go only to the debug output and are swallowed, so a failed save is silent to the
        /// caller.
        /// </summary>
        public virtual void Save(SaveSlotInfo slotInfo)
		{
            try
            {
                byte[] bytes = ObjectSerializer<SaveSlotStatus>.XmlSerialize(this);
                StorageEngine.WriteFile(GameSlots.PREF_FOLDER, slotInfo.FileName, bytes);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Saving slot " + slotInfo.FileName + " failed: " + ex);
            }
        }

		public void InitAfterLoad()
		{
            if (this.Heroes == null)
                this.Heroes = new List<Hero>();
            if (this.Equipments == null)
                this.Equipments = new List<GameCardEquipment>();
            if (this.Spells == null)
                this.Spells = new List<GameCardSpell>();
            if (this.Runes == null)
                this.Runes = new RuneStatus();

            foreach (Hero hero in this.Heroes)
            {
               hero.Init();
            }
            foreach (var eqp in this.Equipments)
			{
				eqp.Init();
			}
			foreach (var spl in this.Spells)
			{
                spl.Init();
			}
            this.Runes.InitAfterLoad();

            // Runs after the slot's own lists are ready, and only when a quest status exists.
            if (this.CurrentQuestStatus != null)
            {
                this.CurrentQuestStatus.InitAfterLoad();
            }
		}

        /// <summary>
        /// Calls InitIAP on each hero; unlike InitAfterLoad, a null Heroes list is skipped rather
        /// than replaced.
        /// </summary>
        public void RefreshHeroesIAP()
        {
            if (this.Heroes != null)
            {
                foreach (var hero in this.Heroes)
                {
                    hero.InitIAP();
                }
            }
        }
	}
}
