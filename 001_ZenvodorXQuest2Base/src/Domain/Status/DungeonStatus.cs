/*
 * Saved state of a dungeon in progress: level number, completion flag, gold, level, game status,
 * save count, party heroes, equipment and spell cards, runes and statistics. The constructor
 * creates every collection. After deserialization InitAfterLoad must run before the object is
 * used: it replaces any null collection, Runes or Stats with a new one. It then calls Init on each
 * hero, equipment card and spell card, and InitAfterLoad on the runes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Scenes;

namespace Zenvodor.XQuest2Base.Domain.Status
{
    public class DungeonStatus
    {
        #region ---- Variables ----

        public int LevelNumber;
        public bool IsCompleted;
        public int PlayerGold;

        public Level Level;

        public XQConsts.GameStatuses GameStatus;

        public int SavesCount;

        public List<Hero> Heroes;
        public List<GameCardEquipment> Equipments;
        public List<GameCardSpell> Spells;

        public RuneStatus Runes;
        #endregion

        #region ---- Statistics ----
        public QuestStats Stats;
        /// <summary>
        /// Excluded from the XML, so it is zero after a reload; it holds a value only in memory,
        /// for example while a CompletedDungeonStatus copies it.
        /// </summary>
        [XmlIgnore]
        public int ResultBonusGold;
        #endregion

        public DungeonStatus()
        {
            this.Heroes = new List<Hero>();
            this.Equipments = new List<GameCardEquipment>();
            this.Spells = new List<GameCardSpell>();
            this.Runes = new RuneStatus();
            this.Stats = new QuestStats();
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
			if (this.Stats == null)
				this.Stats = new QuestStats();

            // These loops run only after every list is guaranteed to exist, so an empty or missing
            // list simply skips its loop.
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
		}
	}
}
