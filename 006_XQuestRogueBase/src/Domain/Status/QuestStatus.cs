/*
 * Persists the player's current quest progress as a single JSON file in the "saves" storage area
 * and rebuilds its runtime-only links after loading. Load returns null when no file exists. After
 * a successful load the caller must run InitAfterLoad, which resolves the quest and the next level
 * from QuestSystemFileName and then initializes the nested LevelStatus. Save and Delete catch and
 * discard any exception, so callers get no report of failure.
 */
using System;

using Zenvodor.Common.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    public class QuestStatus
    {
        public const string SAVED_FILE_NAME = "outdsts.xss";

        public string QuestSystemFileName;
        public XQConsts.QuestTypes QuestType;
        public int LastCompletedLevelNumber;
        public int PortalId;

        public SlotStats Stats;

        public LevelStatus LevelStatus;

        // Runtime
        [JsonIgnore()]
        [XmlIgnore()]
        public QuestSystem.QuestSystemQuest Quest;

        [JsonIgnore()]
        [XmlIgnore()]
        public Zenvodor.XQuestRogueBase.Domain.Quest.EditorLevelInfo LevelInfo;

        public QuestStatus()
        {
            this.Stats = new SlotStats();
        }

        /// <summary>
        /// The next level is the one after the last completed, e.g. LastCompletedLevelNumber 3
        /// gives level 4.
        /// </summary>
        public int GetNextLevelNumber()
        {
            return this.LastCompletedLevelNumber + 1;
        }

        public void InitAfterLoad()
        {
            this.Quest = Engine.QuestsHelper.GetQuest(this.QuestSystemFileName);
            // Spaces are stripped from the quest file name for the level lookup only; Replace
            // needs QuestSystemFileName to be non-null.
            this.LevelInfo = Engine.LevelHelper.LoadLevel(this.QuestSystemFileName.Replace(" ", ""), this.GetNextLevelNumber());
            // A save deserialized without Stats gets a fresh zeroed instance, so callers can rely
            // on Stats being non-null.
            if (this.Stats == null) this.Stats = new SlotStats();
            if (this.LevelStatus != null)
            {
                this.LevelStatus.InitAfterLoad();
            }
        }

        public static QuestStatus Load()
        {
            QuestStatus ss = null;
            if (Zenvodor.Common.Common.StorageEngine.FileExists("saves", QuestStatus.SAVED_FILE_NAME))
            {
                byte[] data = Zenvodor.Common.Common.StorageEngine.ReadFile("saves", QuestStatus.SAVED_FILE_NAME);
                ss = ObjectHelper<QuestStatus>.JSonDeserialize(data);
            }
            return ss;
        }

        public static void Delete()
        {
            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists("saves", QuestStatus.SAVED_FILE_NAME))
                {
                    Zenvodor.Common.Common.StorageEngine.DeleteFile("saves", QuestStatus.SAVED_FILE_NAME);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectHelper<QuestStatus>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile("saves", QuestStatus.SAVED_FILE_NAME, data);
            }
            catch (Exception)
            {
            }
        }
    }
}
