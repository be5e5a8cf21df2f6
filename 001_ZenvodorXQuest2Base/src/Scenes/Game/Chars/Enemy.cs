/*
 * Builds a level enemy either from an explicit type and level or from a map asset, then fills in
 * its stats, gear, spell and visibility. Both building constructors set position, level and
 * rotation first, then call Init, which creates the AI engine, loads stats and default equipment
 * through EnemyStatsHelper, calls InitAsset and reapplies visibility. Only after Init do they fill
 * health and magic from the base values and add a spell. The visibility property pushes each new
 * value to the display container. Asset paths are built from the lowercased enemy type name.
 */
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;

namespace Zenvodor.XQuest2Base.Scenes.Game.Chars
{
    public class Enemy : LevelCharacter
    {
        public XQConsts.EnemiesTypes EnemyType;
        public bool IsInPlay;

        /// <summary>
        /// Backing field for IsVisibleToHeroes; the property setter mirrors it onto Container.
        /// </summary>
        private bool _isVisibleToHeroes;
        public bool IsVisibleToHeroes
        {
            get { return _isVisibleToHeroes; }
            // When Container is still null, the value is only stored, and Init applies it later
            // through UpdateVisibleToHeroes.
            set { _isVisibleToHeroes = value; UpdateVisibleToHeroes(); }
        }

        /// <summary>
        /// Not written to XML; after loading it stays null until Init runs and builds a new engine
        /// for this enemy.
        /// </summary>
        [XmlIgnore]
        public AIEngine AI;

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; it runs no Init, so a loaded enemy
        /// has no AI, stats or gear until Init is called.
        /// </summary>
        public Enemy()
        {
        }

        public Enemy(XQConsts.EnemiesTypes enemyType, int row, int col, int charLevel, 
                     bool isHeroCreature)
        {
            EnemyType = enemyType;
            Row = row;
            Col = col;
            CharLevel = charLevel;
            IsHeroCreature = isHeroCreature;
            SpriteRotation = LevelHelper.GetRandomCharacterRotation();

            // Health and magic are filled from the base values only after Init has run the stats
            // setup, so this order matters.
            Init();
            CurrentHealthPoints = BaseHealthPoints;
            CurrentMagicPoints = BaseMagicPoints;
            AddFixedSpells(); 
        }

        public Enemy(MapItem assetChar, int row, int col, int charLevel)
        {
            // The enemy type comes from the asset item's name rather than being passed in.
            EnemyType = LevelHelper.GetEnemyTypeByImagePath(assetChar.Item.Name);
            Row = row;
            Col = col;
            CharLevel = charLevel;
            SpriteRotation = LevelHelper.GetRandomCharacterRotation(); 

            IsBoss = assetChar.IsSpecial;

            // A special name is used only when it is not blank; otherwise the name from the base
            // setup is kept.
            if(assetChar.SpecialCharName != null && assetChar.SpecialCharName.Trim().Length > 0)
                Name = assetChar.SpecialCharName;

            // Only a positive prize is copied, and InitStats keeps it over the helper's default.
            if(assetChar.PrizeGold > 0)
                GoldPerKill = assetChar.PrizeGold;

            Init();
            CurrentHealthPoints = BaseHealthPoints;
            CurrentMagicPoints = BaseMagicPoints;
            AddFixedSpells(); 
        }

        public override void Init()
        {
            base.Init();
            AI = new AIEngine(this);
            InitStats();
            InitAsset();
            UpdateVisibleToHeroes();
        }

        public override string GetIconFile()
        {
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
            return EnemyStatsHelper.GetEnemyWeapon(EnemyType, CharLevel);
        }

        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            return EnemyStatsHelper.GetEnemyArmor(EnemyType, CharLevel);
        }

        protected override string GetSoundFile(bool isHurt)
        {
            switch (EnemyType)
            {
                case XQConsts.EnemiesTypes.vampire:
                    return isHurt ? "sounds/sfx/sfx_char_hero_female_hurt" : "sounds/sfx/sfx_char_hero_female_die";

                default:
                    return isHurt ? "sounds/sfx/sfx_char_enemy_hurt" : "sounds/sfx/sfx_char_enemy_die";
            }
        }

        private void InitStats()
        {
            // A level of zero or below becomes 1 before the level-based stats, weapon and armor
            // are looked up.
            if(CharLevel <= 0)
                CharLevel = 1;

            // We keep gold prize set in the asset if part of a special assets group
            var specialGold = GoldPerKill;

            // Init stats
            EnemyStatsHelper.InitEnemyStats(this);

            // Example: an asset prize of 50 is saved, the helper resets GoldPerKill, and it is set
            // back to 50; with 0 saved, the helper's value stays.
            if(specialGold > 0)
                GoldPerKill = specialGold;

            // Add default equipment based in type and level
            Equipments = new System.Collections.Generic.List<GameCardEquipment>();
            // The list is replaced on every Init, so running Init again does not stack default
            // gear.
            AddDefaultEquipment(Equipments);
        }

        protected override void AddFixedSpells()
        {
            if(Spells == null)
                Spells = new System.Collections.Generic.List<GameCardSpell>();

            // A spell is added only to an empty list, so spells already present, such as ones
            // loaded from a save, are neither replaced nor duplicated.
            if(Spells.Count == 0)
            {
                GameCardSpell spell = EnemyStatsHelper.GetEnemySpell(EnemyType, CharLevel);

                if(spell != null)
                {
                    spell.InitForNewGame();
                    Spells.Add(spell);
                }
            }
        }

        /// <summary>
        /// True only for skeleton warriors, skeleton bosses and zombies.
        /// </summary>
        public bool IsUndead
        {
            get
            {
                return (EnemyType == XQConsts.EnemiesTypes.skeleton_warrior || 
                        EnemyType == XQConsts.EnemiesTypes.boss_skeleton || 
                        EnemyType == XQConsts.EnemiesTypes.zombie);
            }
        }

        private void UpdateVisibleToHeroes()
        {
            if(Container != null)
                Container.Visible = _isVisibleToHeroes;
        }
    }
}
