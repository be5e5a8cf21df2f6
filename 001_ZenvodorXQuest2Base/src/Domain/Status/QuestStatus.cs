/*
 * Tracks progress through one quest: gold, completed dungeon records and the last completed
 * number, the party with its cards and runes, statistics, and the dungeon being played. The quest
 * definition and the current level are not serialized. InitAfterLoad fetches them by quest system
 * file name, from the online context for online quests and from the local helpers otherwise, for
 * the dungeon after the last completed one. It then rebuilds null members and initializes the
 * heroes, cards, runes and the playing dungeon.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Online;

namespace Zenvodor.XQuest2Base.Domain.Status
{
    public class QuestStatus
    {
        public string QuestSystemFileName;
        public bool IsOnlineQuest;

        public int PlayerGold;

        public List<CompletedDungeonStatus> CompletedDungeonStatuses;
        /// <summary>
        /// With the default 0, GetNextDungeonNumber gives 1.
        /// </summary>
        public int LastCompletedDungeonNumber;

        public List<Hero> Heroes;
        public List<GameCardEquipment> Equipments;
        public List<GameCardSpell> Spells;
        public RuneStatus Runes;
        public DungeonStatus PlayingDungeonStatus;

        #region ---- Statistics ----

        public QuestStats Stats;

        #endregion

        #region -------- ITransient Copy --------

        /// <summary>
        /// Quest and CurrentLevelInfo are not saved; InitAfterLoad looks them up again after each
        /// load.
        /// </summary>
        [XmlIgnore]
        public QuestSystemQuest Quest;
        [XmlIgnore]
        public EditorLevelInfo CurrentLevelInfo;

        #endregion

        public QuestStatus()
        {
            this.CompletedDungeonStatuses = new List<CompletedDungeonStatus>();
            this.Heroes = new List<Hero>();
            this.Equipments = new List<GameCardEquipment>();
            this.Spells = new List<GameCardSpell>();
            this.Runes = new RuneStatus();
            this.Stats = new QuestStats();
        }

        /// <summary>
        /// Example: a LastCompletedDungeonNumber of 3 gives 4, which is the level InitAfterLoad
        /// opens.
        /// </summary>
        public int GetNextDungeonNumber()
        {
            return this.LastCompletedDungeonNumber + 1;
        }

        public void InitAfterLoad()
        {
            if (this.IsOnlineQuest)
            {
                this.Quest = MPContext.GetQuestSystemQuest(this.QuestSystemFileName);
                // Uses the Quest fetched on the line above, so that lookup has to succeed first or
                // this line throws.
                this.CurrentLevelInfo = MPContext.OpenLevelFile(this.Quest.FileName, this.GetNextDungeonNumber());
            }
            else
            {
                this.Quest = QuestsHelper.GetQuest(this.QuestSystemFileName);
                // Local level files are looked up with every space removed from the file name, so
                // "Dark Keep" becomes "DarkKeep".
                this.CurrentLevelInfo = LevelHelper.LoadLevel(this.QuestSystemFileName.Replace(" ", ""), this.GetNextDungeonNumber());
            }

            if (this.Heroes == null)
                this.Heroes = new List<Hero>();
            if (this.Equipments == null)
                this.Equipments = new List<GameCardEquipment>();
            if (this.Spells == null)
                this.Spells = new List<GameCardSpell>();
            if (this.Runes == null)
                this.Runes = new RuneStatus();
            if (this.Stats == null)
                this.Stats = new QuestStats();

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

            // The playing dungeon may be null and is then skipped; when it is present it is set up
            // last, after the quest-level lists.
            if (this.PlayingDungeonStatus != null)
            {
                this.PlayingDungeonStatus.InitAfterLoad();
            }
        }
    }
}
