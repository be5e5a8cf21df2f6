/*
 * Stores a whole save slot: gold, gems, party, cards, chest contents, completed quests and the
 * portal-to-quest assignments, plus an optional in-progress QuestStatus. Load reads the JSON file
 * named by a SaveSlotInfo and returns null when it is absent. InitAfterLoad must then run to fill
 * missing lists, initialize heroes and cards, create portal assignments if none were saved, and
 * initialize the nested quest. Several read-only properties forward to QuestStatus and are left
 * out of the saved data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenvodor.Common.Common;

using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Zenvodor.XQuestRogueBase.Domain.QuestSystem;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    public class SaveSlotStatus
    {
        public const string PREF_NAME_PREFIX = "xqass";

        /// <summary>
        /// Excluded from serialization, so a loaded instance keeps the default value until code
        /// assigns it.
        /// </summary>
        [XmlIgnore()]
        [JsonIgnore()]
        public DateTime LoadTime;

        public bool IsNewSlot;

        public int SlotIndex;

        public int GameMode;
        
        public bool HasFoundCrystal;
        public bool HasSavedLevelStatus;
        public bool IsGameCompleted;
        public int PlayerGold;

        public List<GemStatus> GemStatuses;
        public List<PortalQuest> PortalsQuests;

        public List<Scenes.Game.Chars.LevelCharacter> Heroes;
        public List<GameCardEquipment> Equipments;
        public List<GameCardSpell> Spells;
        public List<GameCardItem> ChestItems;

        public List<string> CompletedQuestsFileNames;

        public QuestStatus QuestStatus;

        public SaveSlotStatus()
        {
            this.GemStatuses = new List<GemStatus>();
            
            this.Heroes = new List<Scenes.Game.Chars.LevelCharacter>();
            this.Equipments = new List<GameCardEquipment>();
            this.Spells = new List<GameCardSpell>();
            this.ChestItems = new List<GameCardItem>();
            this.CompletedQuestsFileNames = new List<string>();
        }

        public static SaveSlotStatus Load(SaveSlotInfo slotInfo)
        {
            SaveSlotStatus ss = null;
            if (Zenvodor.Common.Common.StorageEngine.FileExists("saves", slotInfo.FileName))
            {
                byte[] data = Zenvodor.Common.Common.StorageEngine.ReadFile("saves", slotInfo.FileName);
                ss = ObjectHelper<SaveSlotStatus>.JSonDeserialize(data);
            }
            // Load patches only this list; the other lists are filled in by InitAfterLoad.
            if (ss != null && ss.CompletedQuestsFileNames == null)
            {
                ss.CompletedQuestsFileNames = new List<string>();
            }
            return ss;
        }

        public virtual void Save(SaveSlotInfo slotInfo)
        {
            try
            {
                byte[] data = ObjectHelper<SaveSlotStatus>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile("saves", slotInfo.FileName, data);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Saving slot " + slotInfo.FileName + " failed: " + ex);
            }
        }

        public void InitAfterLoad()
        {
            if (this.Heroes == null) this.Heroes = new List<Scenes.Game.Chars.LevelCharacter>();
            if (this.GemStatuses == null) this.GemStatuses = new List<GemStatus>();
            if (this.Equipments == null) this.Equipments = new List<GameCardEquipment>();
            if (this.Spells == null) this.Spells = new List<GameCardSpell>();
            if (this.ChestItems == null) this.ChestItems = new List<GameCardItem>();

            foreach (Scenes.Game.Chars.LevelCharacter hero in this.Heroes)
            {
                if (hero is Scenes.Game.Chars.Hero)
                {
                    hero.Init();
                }
            }

            foreach (GameCardEquipment eq in this.Equipments)
            {
                eq.Init();
            }

            foreach (GameCardSpell spell in this.Spells)
            {
                spell.Init();
            }

            foreach (GameCardItem item in this.ChestItems)
            {
                item.Init();
            }

            // Portals are generated only when none were saved, so an existing random assignment
            // stays the same across loads.
            if (this.PortalsQuests == null || this.PortalsQuests.Count == 0)
            {
                InitPortals();
            }

            if (this.QuestStatus != null)
            {
                QuestStatus.InitAfterLoad();
            }
        }

        /// <summary>
        /// Builds one PortalQuest per outdoor quest in random order, gives each three side dungeons
        /// from a shuffled list, and sets its final dungeon by the portal's index. Any existing
        /// assignments are replaced.
        /// </summary>
        public void InitPortals()
        {
            System.Random rnd = new Random();
            this.PortalsQuests = new List<PortalQuest> { };
            List<string> questsFileNames = QuestsHelper.GetQuestOutdoor();
            // Sorting by a fresh random key for each element shuffles the list; a new Random on
            // each call gives a different order each time.
            questsFileNames = questsFileNames.OrderBy(x => rnd.Next()).ToList();

            for (int i = 0; i < questsFileNames.Count; i++)
            {
                this.PortalsQuests.Add(new PortalQuest { FileName = questsFileNames[i] });
            }

            int leftsideCounter = 0;
            if (true)
            {
                List<string> dungeonQuestsFileNames = QuestsHelper.GetQuestDungeonSide();
                dungeonQuestsFileNames = dungeonQuestsFileNames.OrderBy(x => rnd.Next()).ToList();
                for (int i = 0; i < this.PortalsQuests.Count; i++)
                {
                    // 3 dungeons for each quest
                    for (int j = 0; j < 3; j++)
                    {
                        // leftsideCounter wraps to 0 at the end of the shuffled list, so dungeons
                        // are reused when portals need more than there are; with 10 dungeons and 4
                        // portals, portal 3 receives indices 9, 0 and 1.
                        this.PortalsQuests[i].DungeonsFileNames.Add(dungeonQuestsFileNames[leftsideCounter]);
                        leftsideCounter++;
                        if (leftsideCounter >= dungeonQuestsFileNames.Count)
                        {
                            leftsideCounter = 0;
                        }
                    }

                    // The final dungeon comes from the portal's position i, not from the dungeon
                    // shuffle, so it follows the outdoor order chosen above.
                    this.PortalsQuests[i].DungeonFinalFileName = QuestsHelper.GetQuestDungeonPrimary(i);
                }
            }
        }

        /// <summary>
        /// Pass-through that is null when no quest is in progress; ignored by both serializers, so
        /// the value is stored only inside QuestStatus.
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public QuestSystemQuest Quest
        {
            get
            {
                if (this.QuestStatus != null) return this.QuestStatus.Quest;
                return null;
            }
        }

        [XmlIgnore()]
        [JsonIgnore()]
        public LevelStatus LevelStatus
        {
            get
            {
                if (this.QuestStatus != null) return this.QuestStatus.LevelStatus;
                return null;
            }
        }

        [JsonIgnore()]
        [XmlIgnore()]
        public EditorLevelInfo LevelInfo
        {
            get
            {
                if (this.QuestStatus != null) return this.QuestStatus.LevelInfo;
                return null;
            }
        }

        [JsonIgnore()]
        [XmlIgnore()]
        public EditorQuestInfo QuestInfo
        {
            get
            {
                // Also null until QuestStatus.InitAfterLoad has resolved Quest.
                if (this.QuestStatus != null && this.QuestStatus.Quest != null) return this.QuestStatus.Quest.QuestInfo;
                return null;
            }
        }
    }
}
