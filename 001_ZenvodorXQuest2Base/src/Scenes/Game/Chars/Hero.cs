/*
 * Models a player hero: its type, experience, per-quest kill records, spells and equipment, with
 * the rules for equipping and levelling. Init marks the character as a hero, keeps or creates
 * GameStats, runs the base setup and then InitStats, which resets fixed base counts, loads
 * purchase state, sort index and stats through HeroStatsHelper, and rebuilds the ability spells.
 * Equipping replaces items of the same category. Spells fill a limited number of slots, and
 * ability spells can never be removed. Gaining XP raises the level up to 10 and reruns InitStats
 * at each new level, and heroes sort by SortIndex.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;

using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Scenes.Game.Chars
{
    public class Hero : LevelCharacter, IComparable
    {
        public XQConsts.HeroesTypes HeroType;

        /// <summary>
        /// Experience total that IncreaseCurrentXP compares against NextLevelRequiredXP.
        /// </summary>
        public long CurrentXP;
        public GameHeroStats GameStats;

        /// <summary>
        /// The fields marked XmlIgnore here are runtime values that are not saved; they must be set
        /// again after loading.
        /// </summary>
        [XmlIgnore] public bool IsIAP; 
        [XmlIgnore] public bool IsEnabled; 
        [XmlIgnore] public int SortIndex;

        [XmlIgnore] public long StartLevelRequiredXP; 
        [XmlIgnore] public long NextLevelRequiredXP;  
        [XmlIgnore] public string NextLevelDescription;  

        [XmlIgnore] public int Ability1Level; 
        [XmlIgnore] public int Ability2Level; 
        
        public Hero()
        {
        }

        public Hero(XQConsts.HeroesTypes heroType)
        {
            HeroType = heroType;

            // Init runs before health and magic are filled, so the base values come from the stats
            // setup.
            Init();
            CurrentHealthPoints = BaseHealthPoints;
            CurrentMagicPoints = BaseMagicPoints;
        }

        public override void Init()
        {
            IsHero = true;

            // A GameStats object loaded with the hero is kept; a new one is created only when it
            // is missing.
            if(GameStats == null)
                GameStats = new GameHeroStats();

            base.Init();
            InitStats(); 
        }

        public void InitAsset(MapItem assetChar, int row, int col)
        {
            Row = row;
            Col = col;
            InitAsset();
        }

        public override void InitForNewGame() 
        {
            base.InitForNewGame();

            // Kill and hurt records start empty for each new game.
            GameStats = new GameHeroStats();
        }

        public override void PrepareForSave(bool isQuestCompleted)
        {
            base.PrepareForSave(isQuestCompleted);
           
            // The saved hero always carries an empty GameStats, so per-quest kill records are not
            // written out.
            GameStats = new GameHeroStats();
        }

        public override string GetIconFile()
        {
            // Heroes that are not enabled get the "-disabled" icon variant; unlike enemy paths,
            // the type name is not lowercased.
            return IsEnabled ? "heroes/char-" + HeroType.ToString() + "-icon" : "heroes/char-" + HeroType.ToString() + "-icon-disabled";
        }

        public override string GetImageFile()
        {
            return "heroes/char-" + HeroType.ToString() + "-full";
        }

        public override string GetWalkAnimationFile()
        {
            return "animations/char-" + HeroType.ToString() + "-walk";
        }

        protected override string GetCharacterName()
        {
            return HeroStatsHelper.GetHeroName(HeroType);
        }

        protected override string GetCharacterDescription()
        {
            return " ";
        }

        protected override GameCardEquipment GetDefaultAttackWeapon()
        {
            switch (HeroType)
            {
                case XQConsts.HeroesTypes.warrior: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior);
                case XQConsts.HeroesTypes.dwarf: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefDwarf);
                case XQConsts.HeroesTypes.elf: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefElf);
                case XQConsts.HeroesTypes.wizard: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWizard);
                case XQConsts.HeroesTypes.assassin: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefAssassin);
                case XQConsts.HeroesTypes.evoker: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefEvoker);
                case XQConsts.HeroesTypes.ranger: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefRanger);
                case XQConsts.HeroesTypes.cleric: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefCleric);
                // Any type not listed falls back to the warrior weapon.
                default: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior);
            }
        }

        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            switch (HeroType)
            {
                case XQConsts.HeroesTypes.warrior: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWarrior);
                case XQConsts.HeroesTypes.dwarf: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefDwarf);
                case XQConsts.HeroesTypes.elf: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefElf);
                case XQConsts.HeroesTypes.wizard: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWizard);
                case XQConsts.HeroesTypes.assassin: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefAssassin);
                case XQConsts.HeroesTypes.evoker: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefEvoker);
                case XQConsts.HeroesTypes.ranger: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefRanger);
                case XQConsts.HeroesTypes.cleric: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefCleric);
                // Any type not listed falls back to the warrior armor.
                default: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWarrior);
            }
        }

        protected override string GetSoundFile(bool isHurt)
        {
            switch (HeroType)
            {
                // Assassin, evoker and ranger share the female sounds; every other type uses the
                // male ones.
                case XQConsts.HeroesTypes.assassin:
                case XQConsts.HeroesTypes.evoker:
                case XQConsts.HeroesTypes.ranger:
                    return isHurt ? "sounds/sfx/sfx_char_hero_female_hurt" : "sounds/sfx/sfx_char_hero_female_die";

                default:
                    return isHurt ? "sounds/sfx/sfx_char_hero_male_hurt" : "sounds/sfx/sfx_char_hero_male_die";
            }
        }

        public void InitStats()
        {
            // These fixed values are reset on every InitStats call, including each level-up.
            BaseDisarmTrapsDiceCount = 2;
            BaseMaxItemsCount = 3;

            if(CharLevel <= 0)
                CharLevel = 1;

            // Purchase state is loaded before the sort index and stats, then abilities are rebuilt
            // for the current level.
            InitIAP();
            HeroStatsHelper.InitHeroSortIndex(this);
            HeroStatsHelper.InitHeroStats(this);
            AddFixedSpells();
        }

        public void InitIAP()
        {
            HeroStatsHelper.InitHeroIAP(this); 
        }

        protected override void AddFixedSpells()
        {
            if(Spells == null)
                Spells = new List<GameCardSpell>();

            List<GameCardSpell> notAbilitySpells = new List<GameCardSpell>();

            // Walks backwards so that RemoveAt does not skip the entry after a removed one.
            // Despite its name, notAbilitySpells collects the old ability spells.
            for(var i = Spells.Count - 1; i >= 0; i--)
            {
                if(Spells[i].IsHeroAbility)
                {
                    notAbilitySpells.Add(Spells[i]);
                    Spells.RemoveAt(i);
                }
            }

            List<GameCardSpell> heroSpells = HeroStatsHelper.GetHeroAbilities(this);

            // If the helper returns no abilities, the old ones stay removed and nothing is
            // inserted.
            if(heroSpells.Count > 0)
            {
                // New abilities go to the front of the list, ahead of the spells the player
                // equipped.
                Spells.InsertRange(0, heroSpells);

                // Cast counts carry over by SpellType: an old ability with CurrentCastCount 2
                // passes 2 to the new spell of the same type. The loop runs over every spell in
                // the list, not only the inserted ones.
                foreach (var spell in Spells)
                {
                    GameCardSpell notAbilitySpell = 
                        notAbilitySpells.Where(x => x.SpellType == spell.SpellType).FirstOrDefault();

                    if(notAbilitySpell != null)
                        spell.CurrentCastCount = notAbilitySpell.CurrentCastCount;
                }
            }
        }

        /// <summary>
        /// Returns the new spell's index, or -1 when the hero has no slots or the last spell cannot
        /// be freed.
        /// </summary>
        public int EquipSpell(GameCardSpell spell)
        {
            if(GetMaxSpellSlots() > 0)
            {
                // Example: with 3 slots all used, the last spell is removed and the new one goes
                // in at index 2. If that last spell is an ability, nothing changes and -1 is
                // returned.
                if(Spells.Count >= GetMaxSpellSlots())
                {
                    if(!UnequipSpell(Spells[Spells.Count - 1]))
                        return -1;
                }

                Spells.Add(spell);
                return Spells.Count - 1;
            }

            return -1;
        }

        public bool UnequipSpell(GameCardSpell spell)
        {
            // Ability spells can never be removed; the return value tells the caller whether
            // anything was taken off.
            if(!spell.IsHeroAbility)
            {
                Spells.Remove(spell);
                return true;
            }

            return false;
        }

        public void EquipItem(GameCardEquipment item)
        {
            // Every item of the same category is removed first, so at most one per category stays.
            for(var i = Equipments.Count - 1; i >= 0; i--)
            {
                if(Equipments[i].EquipmentCategory == item.EquipmentCategory)
                    Equipments.RemoveAt(i);
            }

            // An item that forbids shields also removes any shield already worn.
            if(item.Effect != null && item.Effect.IsForbidShield)
            {
                for(var i = Equipments.Count - 1; i >= 0; i--)
                {
                    if(Equipments[i].EquipmentCategory == XQConsts.EquipCategories.Shield)
                        Equipments.RemoveAt(i);
                }
            }

            Equipments.Add(item);
            // The list is kept sorted by GameCardEquipment's own ordering.
            Equipments.Sort();
        }

        public void UnequipItem(GameCardEquipment item)
        {
            if(Equipments != null)
            {
                for(var i = Equipments.Count - 1; i >= 0; i--)
                {
                    // Matches by AssignedCardId, so all entries for that card are removed,
                    // including copies that are different objects.
                    if(Equipments[i].AssignedCardId == item.AssignedCardId)
                        Equipments.RemoveAt(i);  
                }
            }
        }

        public void StoreEnemyKilled(Enemy enemy)
        {
            if(GameStats == null)
                GameStats = new GameHeroStats();

            var existingEnemy = 
                GameStats.HurtEnemies.FirstOrDefault(x => x.CharId == enemy.CharId);

            // A killed enemy moves from the hurt list to the killed list, so it is not counted in
            // both.
            if(existingEnemy != null)
                GameStats.HurtEnemies.Remove(existingEnemy);

            // The killed list is not checked for duplicates.
            GameStats.KilledEnemies.Add(new GameHeroStatsEnemy(enemy));
        }

        public void StoreEnemyHurt(Enemy enemy)
        {
            if(GameStats == null)
                GameStats = new GameHeroStats();

            var existingEnemy = 
                GameStats.HurtEnemies.FirstOrDefault(x => x.CharId == enemy.CharId);

            // Each enemy, by CharId, is recorded as hurt only once.
            if(existingEnemy == null)
                GameStats.HurtEnemies.Add(new GameHeroStatsEnemy(enemy));
        }

        public void IncreaseCurrentXP(int xp)
        {
            // At level 10 no more XP is added.
            if(CharLevel >= 10)
                return;
            
            CurrentXP += xp;

            // Can rise several levels at once. Example: level 3, 90 XP, gain 50 gives 140; if
            // NextLevelRequiredXP is 100, the hero reaches level 4 and InitStats runs, then the
            // loop checks again with the value of NextLevelRequiredXP at that point.
            while(CurrentXP >= NextLevelRequiredXP && CharLevel < 10) 
            {
                CharLevel++;
                InitStats();
                Engine.Achievements.AchievementContext.HeroLevelIncreased(this);
            }
        }

        public bool IsShieldForbidden()
        {
            if(Equipments != null)
            {
                foreach(GameCardEquipment equip in Equipments)
                {
                    if(equip.Effect != null && equip.Effect.IsForbidShield)
                        return true;
                }
            }

            return false;
        }

        public int CompareTo(object obj)
        {
            // Null or non-hero objects compare as equal, so only heroes are ordered, by SortIndex.
            if(obj != null && obj is Hero)
                return SortIndex.CompareTo(((Hero)obj).SortIndex);

            return 0;
        }
    }
}
