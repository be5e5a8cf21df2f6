/*
 * Holds the state of one level in progress (level number, gold, party, carried cards, save count
 * and portal) and restores it after deserialization. InitAfterLoad first replaces any missing list
 * with an empty one so the loops that follow never meet null, then initializes the heroes and
 * cards.
 */
using System.Collections.Generic;

using Zenvodor.Common.Common;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    public class LevelStatus
    {
        public int LevelNumber;
        public int PlayerGold;
        public List<Scenes.Game.Chars.LevelCharacter> Heroes;
        public List<GameCardEquipment> Equipments;
        public List<GameCardSpell> Spells;
        public int SavesCount;
        public int PortalId;

        // Runtime
        public Scenes.Game.Items.Level Level;
        public XQConsts.GameStatuses GameStatus;

        /// <summary>
        /// Excluded from JSON and XML, so a loaded instance has this flag false until code sets it
        /// again; the same holds for IsSkipRestoreStats below.
        /// </summary>
        [JsonIgnore()]
        [XmlIgnore()]
        public bool IsReturnToOutdoor;

        [JsonIgnore()]
        [XmlIgnore()]
        public bool IsSkipRestoreStats;

        public LevelStatus()
        {
            this.Heroes = new List<Scenes.Game.Chars.LevelCharacter>();
            this.Equipments = new List<GameCardEquipment>();
            this.Spells = new List<GameCardSpell>();
        }

        public void InitAfterLoad()
        {
            if (this.Heroes == null) this.Heroes = new List<Scenes.Game.Chars.LevelCharacter>();
            if (this.Equipments == null) this.Equipments = new List<GameCardEquipment>();
            if (this.Spells == null) this.Spells = new List<GameCardSpell>();

            foreach (Scenes.Game.Chars.LevelCharacter hero in this.Heroes)
            {
                // Only entries that are Hero instances get Init; other LevelCharacter entries stay
                // as they were deserialized.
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
        }
    }
}
