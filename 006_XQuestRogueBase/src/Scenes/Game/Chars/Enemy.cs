/*
 * Builds a computer-controlled character from its enemy type, character level and equipment level.
 * The typed constructor sets position and flags, runs Init (base setup, a new AIEngine, stats from
 * EnemyStatsHelper and fresh equipment), then fills health and magic to their maxima and adds the
 * type's spells. The enemy type also picks the asset paths, name, sounds and undead status.
 * Visibility to heroes is pushed to the sprite container whenever the flag changes or the asset is
 * created.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Chars
{
    public class Enemy : LevelCharacter
    {
        public XQConsts.EnemiesTypes EnemyType;

        /// <summary>
        /// Equipment level (0-4) for the weapon, armor and spells of the enemy.
        /// </summary>
        public int EquipmentLevel;

        /// <summary>
        /// The setter applies the value to the container at once; before InitAsset there is no
        /// container, and InitAsset applies it later.
        /// </summary>
        private bool _isVisibleToHeroes;
        public bool IsVisibleToHeroes
        {
            get { return _isVisibleToHeroes; }
            set { _isVisibleToHeroes = value; UpdateVisibleToHeroes(); }
        }

        /// <summary>
        /// Excluded from XML and JSON saves; Init creates a new one, so a loaded enemy gets its AI
        /// back when Init runs.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public AIEngine AI;

        /// <summary>
        /// Leaves every field at its default, as XmlSerializer needs; nothing is set up until Init
        /// is called.
        /// </summary>
        public Enemy()
        {
        }

        public Enemy(XQConsts.EnemiesTypes enemyType, int row, int col, int charLevel, int equipmentLevel,
                     bool isBoss, bool isMercenary, bool isEnemyCaptain)
        {
            EnemyType = enemyType;
            Row = row;
            Col = col;
            CharLevel = charLevel;
            EquipmentLevel = equipmentLevel;
            IsBoss = isBoss;
            IsMercenary = isMercenary;
            IsHeroCreature = isMercenary;
            IsEnemyCaptain = isEnemyCaptain;
            SpriteRotation = LevelHelper.GetRandomCharacterRotation();

            // Health and magic are filled only after Init, once stats and equipment are in place;
            // spells come last and each is reset for a new game.
            Init();
            CurrentHealthPoints = GetMaxHealthPoints();
            CurrentMagicPoints = GetMaxMagicPoints();
            AddFixedSpells();
            foreach (GameCardSpell spell in Spells)
            {
                spell.InitForNewGame();
            }
        }

        public override void Init()
        {
            base.Init();
            AI = new AIEngine(this);
            InitStats();
        }

        public override string GetIconFile()
        {
            // For example, EnemyType skeleton_warrior gives
            // monsters/char-enemy-skeleton_warrior-icon, the enum name being lowercased.
            return "monsters/char-enemy-" + EnemyType.ToString().ToLower() + "-icon";
        }

        public override string GetImageFile()
        {
            return "monsters/char-enemy-" + EnemyType.ToString().ToLower();
        }

        public override string GetWalkAnimationFile()
        {
            return "monsters/char-enemy-" + EnemyType.ToString().ToLower() + "-walk";
        }

        /// <summary>
        /// Top view image (mercenaries list).
        /// </summary>
        public string GetTopViewFile()
        {
            return "monsters/char-enemy-" + EnemyType.ToString().ToLower() + "-top";
        }

        protected override string GetCharacterName()
        {
            return EnemyStatsHelper.GetEnemyName(EnemyType);
        }

        protected override string GetCharacterDescription()
        {
            return " ";
        }

        protected override GameCardEquipment GetDefaultAttackWeapon()
        {
            return EnemyStatsHelper.GetEnemyWeapon(EnemyType, EquipmentLevel);
        }

        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            return EnemyStatsHelper.GetEnemyArmor(EnemyType, EquipmentLevel);
        }

        protected override string GetSoundFile(bool isHurt)
        {
            switch (EnemyType)
            {
                // Vampire and arpy reuse the female hero sounds; every other type uses the enemy
                // sounds.
                case XQConsts.EnemiesTypes.vampire:
                case XQConsts.EnemiesTypes.arpy:
                    return isHurt ? "sounds/sfx/sfx_char_hero_female_hurt" : "sounds/sfx/sfx_char_hero_female_die";

                default:
                    return isHurt ? "sounds/sfx/sfx_char_enemy_hurt" : "sounds/sfx/sfx_char_enemy_die";
            }
        }

        private void InitStats()
        {
            // A level of zero or below is raised to 1 before stats are set.
            if (CharLevel <= 0)
                CharLevel = 1;

            // Init stats (only the values not set yet: a kept gold prize stays)
            EnemyStatsHelper.InitEnemyStats(this, EnemyType);
            // Copied after the stats are set, so it records the slot count they produce.
            BaseSpellSlotsCount = SpellSlotsCount;

            // Add default equipment based in type and level
            Equipments = new System.Collections.Generic.List<GameCardEquipment>();
            AddDefaultEquipment(Equipments);
        }

        protected override void AddFixedSpells()
        {
            if (Spells == null)
                Spells = new System.Collections.Generic.List<GameCardSpell>();

            // Spells are only added to an empty list, so a loaded enemy keeps its own and repeated
            // calls add no duplicates.
            if (Spells.Count == 0)
            {
                Spells.AddRange(EnemyStatsHelper.GetEnemySpells(EnemyType, EquipmentLevel));
            }
        }

        /// <summary>
        /// True for five types: skeleton_warrior, boss_skeleton, zombie, mummy and vampire.
        /// </summary>
        public bool IsUndead
        {
            get
            {
                return (EnemyType == XQConsts.EnemiesTypes.skeleton_warrior ||
                        EnemyType == XQConsts.EnemiesTypes.boss_skeleton ||
                        EnemyType == XQConsts.EnemiesTypes.zombie ||
                        EnemyType == XQConsts.EnemiesTypes.mummy ||
                        EnemyType == XQConsts.EnemiesTypes.vampire);
            }
        }

        private void UpdateVisibleToHeroes()
        {
            // An enemy that is not a monster stays shown even when hidden from heroes; with no
            // container nothing happens.
            if (Container != null)
                Container.Visible = _isVisibleToHeroes || !IsMonster;
        }

        public override void InitAsset()
        {
            base.InitAsset();
            UpdateVisibleToHeroes();
        }
    }
}
