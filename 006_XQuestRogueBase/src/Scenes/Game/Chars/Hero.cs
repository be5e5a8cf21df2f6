/*
 * Models a player character: its type, cumulative experience, skin, level-up flag and druid-style
 * transformation into a creature. The typed constructor runs Init, which sets IsHero, calls the
 * base setup and then InitStats (level floor, store flag, stats, hero abilities). After
 * AddFixedSpells the Spells list holds the hero abilities first and learnt spells after them, and
 * the spell slots limit only the learnt ones. Equipment changes keep one item per category and
 * re-sort the list, and gaining experience can raise several levels at once, rerunning InitStats
 * each time. Transforming swaps the whole equipment list out and back in.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Domain.Cards;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Chars
{
    public class Hero : LevelCharacter, IComparable
    {
        public XQConsts.HeroesTypes HeroType;

        /// <summary>
        /// Cumulative total: a level-up compares it with NextLevelRequiredXP and never subtracts
        /// from it.
        /// </summary>
        public long CurrentXP;

        /// <summary>
        /// Chosen skin (1 or 2).
        /// </summary>
        public int SkinIndex = 1;

        /// <summary>
        /// Set when the hero gained a level (level-up dialog pending).
        /// </summary>
        public bool HasIncreasedLevel { get; set; }

        /// <summary>
        /// Exit used to leave the level (outdoor exit index) and whether it leads to the primary dungeon.
        /// </summary>
        public int ExitedExitIndex;
        public bool ExitedExitIsPrimary;

        /// <summary>
        /// Creature the hero is transformed into (druid shapes), and the hero's own equipment meanwhile.
        /// </summary>
        public XQConsts.EnemiesTypes TransformedType;
        /// <summary>
        /// Holds the hero's own equipment list while transformed and is null otherwise; it is saved
        /// with the hero, so a transformed hero can be restored after loading.
        /// </summary>
        public List<GameCardEquipment> TransformSavedEquipments;

        /// <summary>
        /// Runtime-only values, left out of XML and JSON saves: IsEnabled picks the -icon-disabled
        /// image in GetIconFile, and SortIndex orders heroes in CompareTo.
        /// </summary>
        [XmlIgnore][JsonIgnore] public bool IsIAP;
        [XmlIgnore][JsonIgnore] public bool IsEnabled;
        [XmlIgnore][JsonIgnore] public int SortIndex;

        /// <summary>
        /// Also left out of saves; IncreaseCurrentXP compares CurrentXP with NextLevelRequiredXP,
        /// so it gives sensible level-ups only once this holds the threshold for the current level.
        /// </summary>
        [XmlIgnore][JsonIgnore] public long StartLevelRequiredXP;
        [XmlIgnore][JsonIgnore] public long NextLevelRequiredXP;

        /// <summary>
        /// Leaves fields at their defaults for deserialization; Init is not run here.
        /// </summary>
        public Hero()
        {
        }

        public Hero(XQConsts.HeroesTypes heroType)
        {
            HeroType = heroType;

            // Current health and magic start at BaseHealthPoints and BaseMagicPoints once Init has
            // set the stats.
            Init();
            CurrentHealthPoints = BaseHealthPoints;
            CurrentMagicPoints = BaseMagicPoints;
        }

        public override void Init()
        {
            // Set before base.Init, so it is already true during that call.
            IsHero = true;

            base.Init();
            InitStats();
        }

        public override string GetIconFile()
        {
            // A transformed hero shows the creature's icon; otherwise the hero type name is used
            // as is, not lowercased, e.g. a disabled witch gives heroes/char-witch-icon-disabled.
            if (IsTransformed)
                return "monsters/char-enemy-" + TransformedType.ToString().ToLower() + "-icon";
            return IsEnabled ? "heroes/char-" + HeroType.ToString() + "-icon" : "heroes/char-" + HeroType.ToString() + "-icon-disabled";
        }

        public override string GetImageFile()
        {
            return "heroes/char-" + HeroType.ToString() + "-full";
        }

        public override string GetWalkAnimationFile()
        {
            if (IsTransformed)
                return "monsters/char-enemy-" + TransformedType.ToString().ToLower() + "-walk";
            // Skin 1 adds no suffix and skin 2 adds "2", e.g. animations/char-witch-walk2.
            return "animations/char-" + HeroType.ToString() + "-walk" + (SkinIndex > 1 ? SkinIndex.ToString() : "");
        }

        /// <summary>
        /// Top view image of the hero with the given skin.
        /// </summary>
        public string GetTopViewFile(int skin)
        {
            // Same suffix rule as the walk animation: any skin of 1 or below gives the plain -top
            // file.
            return "heroes/char-" + HeroType.ToString() + "-top" + (skin > 1 ? skin.ToString() : "");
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
            // While transformed, the weapon comes from the creature type at an equipment level
            // computed from the hero's CharLevel; otherwise each hero type has its own default
            // card, and any unlisted type falls back to the warrior one.
            if (IsTransformed)
                return EnemyStatsHelper.GetEnemyWeapon(TransformedType, EnemyStatsHelper.GetEnemyEquipmentLevel(false, false, CharLevel));

            switch (HeroType)
            {
                case XQConsts.HeroesTypes.fighter: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior);
                case XQConsts.HeroesTypes.knight: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefDwarf);
                case XQConsts.HeroesTypes.witch: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefElf);
                case XQConsts.HeroesTypes.wizard: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWizard);
                case XQConsts.HeroesTypes.berserker: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefAssassin);
                case XQConsts.HeroesTypes.evoker: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefEvoker);
                case XQConsts.HeroesTypes.cleric: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefCleric);
                default: return new GameCardEquipment(XQConsts.EquipCardTypes.WeaponDefWarrior);
            }
        }

        protected override GameCardEquipment GetDefaultDefenseArmor()
        {
            // Mirrors GetDefaultAttackWeapon: creature armor while transformed, otherwise a
            // default per hero type with the warrior armor as fallback.
            if (IsTransformed)
                return EnemyStatsHelper.GetEnemyArmor(TransformedType, EnemyStatsHelper.GetEnemyEquipmentLevel(false, false, CharLevel));

            switch (HeroType)
            {
                case XQConsts.HeroesTypes.fighter: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWarrior);
                case XQConsts.HeroesTypes.knight: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefDwarf);
                case XQConsts.HeroesTypes.witch: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefElf);
                case XQConsts.HeroesTypes.wizard: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWizard);
                case XQConsts.HeroesTypes.berserker: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefAssassin);
                case XQConsts.HeroesTypes.evoker: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefEvoker);
                case XQConsts.HeroesTypes.cleric: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefCleric);
                default: return new GameCardEquipment(XQConsts.EquipCardTypes.ArmorDefWarrior);
            }
        }

        protected override string GetSoundFile(bool isHurt)
        {
            switch (HeroType)
            {
                // Witch and evoker use the female hero sounds; all other types use the male ones.
                case XQConsts.HeroesTypes.witch:
                case XQConsts.HeroesTypes.evoker:
                    return isHurt ? "sounds/sfx/sfx_char_hero_female_hurt" : "sounds/sfx/sfx_char_hero_female_die";

                default:
                    return isHurt ? "sounds/sfx/sfx_char_hero_male_hurt" : "sounds/sfx/sfx_char_hero_male_die";
            }
        }

        /// <summary>
        /// Runs from Init and again after every level gained, so stats and abilities are rebuilt
        /// for the current CharLevel each time; BaseMaxItemsCount is reset to 4 on every call.
        /// </summary>
        public void InitStats()
        {
            BaseMaxItemsCount = 4;

            // A level of zero or below is raised to 1 before the helpers read it.
            if (CharLevel <= 0)
                CharLevel = 1;

            HeroStatsHelper.InitHeroIAP(this);
            HeroStatsHelper.InitHeroStats(this);
            AddFixedSpells();
        }

        /// <summary>
        /// Replaces the hero abilities with the set for the current level while keeping learnt
        /// spells and the cast counts already used. For example, [AbilityA with 2 casts, SpellX]
        /// becomes [new AbilityA with 2 casts, SpellX]. If the helper returns no abilities, the old
        /// ones are removed and nothing takes their place.
        /// </summary>
        protected override void AddFixedSpells()
        {
            if (Spells == null)
                Spells = new List<GameCardSpell>();

            List<GameCardSpell> oldAbilities = new List<GameCardSpell>();

            // Walking backwards lets RemoveAt delete entries without shifting the ones still to be
            // checked.
            for (var i = Spells.Count - 1; i >= 0; i--)
            {
                if (Spells[i].IsHeroAbility)
                {
                    oldAbilities.Add(Spells[i]);
                    Spells.RemoveAt(i);
                }
            }

            List<GameCardSpell> heroSpells = HeroStatsHelper.GetHeroAbilities(this);

            if (heroSpells.Count > 0)
            {
                // Inserted at index 0, so abilities always precede learnt spells and EquipSpell's
                // last entry is a learnt spell.
                Spells.InsertRange(0, heroSpells);

                foreach (var spell in heroSpells)
                {
                    // oldAbilities was filled in reverse, so if two old abilities share a
                    // SpellType the one later in the original list is used.
                    GameCardSpell oldAbility = oldAbilities.Where(x => x.SpellType == spell.SpellType).FirstOrDefault();

                    if (oldAbility != null)
                        spell.CurrentCastCount = oldAbility.CurrentCastCount;
                }
            }
        }

        #region Spells
        /// <summary>
        /// Spells (not abilities) the hero carries.
        /// </summary>
        public int GetLearntSpellsCount()
        {
            // Counts only non-ability spells, so abilities never use up spell slots; a null list
            // counts as 0.
            return Spells == null ? 0 : Spells.Count(x => !x.IsHeroAbility);
        }

        /// <summary>
        /// Put a spell in a free slot (the last learnt spell leaves when all slots are taken). Returns its index, -1 if none.
        /// </summary>
        public int EquipSpell(GameCardSpell spell)
        {
            // With no slots at all nothing is equipped and -1 is returned.
            if (GetMaxSpellSlots() > 0)
            {
                // When every slot is taken the last entry of Spells is dropped first, e.g. with 2
                // slots, [Ability, S1, S2] plus S3 gives [Ability, S1, S3] and returns 2.
                if (GetLearntSpellsCount() >= GetMaxSpellSlots())
                {
                    if (!UnequipSpell(Spells[Spells.Count - 1]))
                        return -1;
                }

                // The spell is reset for a new game before it is appended, so cast counts never
                // carry over from an earlier owner.
                spell.InitForNewGame();
                Spells.Add(spell);
                return Spells.Count - 1;
            }

            return -1;
        }

        public bool UnequipSpell(GameCardSpell spell)
        {
            // Hero abilities cannot be removed this way and return false; other spells are removed
            // through List.Remove, which reports whether a match was found.
            if (!spell.IsHeroAbility)
            {
                return Spells.Remove(spell);
            }

            return false;
        }

        /// <summary>
        /// True if the hero has a free spell slot for this spell (and doesn't have it yet).
        /// </summary>
        public bool HasSpellSlotsAvailable(GameCardSpell spell)
        {
            // A spell the hero already carries gets false; a null spell only checks the free slot
            // count.
            if (spell != null && Spells != null && Spells.Contains(spell))
                return false;

            return GetLearntSpellsCount() < GetMaxSpellSlots();
        }
        #endregion

        #region Equipment
        public bool IsEquipped(GameCardEquipment item)
        {
            // Matches by AssignedCardId rather than by reference, so a separate card object with
            // the same id counts as equipped.
            return item != null && Equipments != null && Equipments.Any(x => x.AssignedCardId == item.AssignedCardId);
        }

        /// <summary>
        /// Equip an item, replacing the one of the same category.
        /// </summary>
        /// <param name="item">The equipment.</param>
        /// <param name="updateStats">Keep current health/magic within the new maximums and refresh the health bar.</param>
        public void EquipItem(GameCardEquipment item, bool updateStats)
        {
            // Every item of the same category is removed first, keeping one item per category;
            // backwards loops keep RemoveAt from skipping entries. Equipments must not be null
            // here.
            for (var i = Equipments.Count - 1; i >= 0; i--)
            {
                if (Equipments[i].EquipmentCategory == item.EquipmentCategory)
                    Equipments.RemoveAt(i);
            }

            // An item that forbids shields also removes any shield, e.g. equipping such a weapon
            // drops both the old weapon and the shield.
            if (item.Effect != null && item.Effect.IsForbidShield)
            {
                for (var i = Equipments.Count - 1; i >= 0; i--)
                {
                    if (Equipments[i].EquipmentCategory == XQConsts.EquipCategories.Shield)
                        Equipments.RemoveAt(i);
                }
            }

            // AddDefaultEquipment and the sort run after the new item is in the list.
            Equipments.Add(item);
            AddDefaultEquipment(Equipments);
            Equipments.Sort();

            if (updateStats)
                UpdateStatsAfterEquipmentChange();
        }

        public void UnequipItem(GameCardEquipment item)
        {
            if (Equipments != null)
            {
                for (var i = Equipments.Count - 1; i >= 0; i--)
                {
                    // Removes every entry carrying the item's AssignedCardId, then re-adds
                    // defaults and sorts; stats are updated even when Equipments is null.
                    if (Equipments[i].AssignedCardId == item.AssignedCardId)
                        Equipments.RemoveAt(i);
                }
                AddDefaultEquipment(Equipments);
                Equipments.Sort();
            }

            UpdateStatsAfterEquipmentChange();
        }

        private void UpdateStatsAfterEquipmentChange()
        {
            // Only lowers values: e.g. current health 30 with a new maximum of 25 becomes 25,
            // while a higher maximum leaves current points unchanged.
            if (CurrentHealthPoints > GetMaxHealthPoints())
                CurrentHealthPoints = GetMaxHealthPoints();
            if (CurrentMagicPoints > GetMaxMagicPoints())
                CurrentMagicPoints = GetMaxMagicPoints();
            UpdateHpBarMax();
            UpdateHpBar();
        }

        public bool IsShieldForbidden()
        {
            if (Equipments != null)
            {
                foreach (GameCardEquipment equip in Equipments)
                {
                    if (equip.Effect != null && equip.Effect.IsForbidShield)
                        return true;
                }
            }

            return false;
        }
        #endregion

        #region Experience and level
        public void IncreaseCurrentXP(int xp)
        {
            // At MAX_HERO_LEVEL gained experience is discarded, not stored.
            if (CharLevel >= HeroStatsHelper.MAX_HERO_LEVEL)
                return;

            CurrentXP += xp;

            // A single large gain can raise several levels, one loop pass each. The loop depends
            // on NextLevelRequiredXP being refreshed for the new level during the pass; otherwise
            // it keeps going until MAX_HERO_LEVEL.
            while (CurrentXP >= NextLevelRequiredXP && CharLevel < HeroStatsHelper.MAX_HERO_LEVEL)
            {
                // The old maxima are taken before CharLevel and InitStats change them, to measure
                // how much each maximum grew.
                int prevMaxHp = GetMaxHealthPoints();
                int prevMaxMp = GetMaxMagicPoints();

                CharLevel++;
                InitStats();
                HasIncreasedLevel = true;

                // level up restores the gained points
                CurrentHealthPoints = Math.Min(GetMaxHealthPoints(), CurrentHealthPoints + Math.Max(0, GetMaxHealthPoints() - prevMaxHp));
                // Health 20 of 40 with a new maximum of 50 becomes 30 of 50; if a maximum shrinks,
                // Math.Max keeps the gain at 0 and Math.Min clamps current points to the new
                // maximum.
                CurrentMagicPoints = Math.Min(GetMaxMagicPoints(), CurrentMagicPoints + Math.Max(0, GetMaxMagicPoints() - prevMaxMp));
                UpdateHpBarMax();
                CreateEffectLevelUp();
                // Achievements are told about every level gained, not just the final one.
                Engine.Achievements.AchievementContext.HeroLevelIncreased(this);
            }
        }

        public bool IsLevelUpgradeHP()
        {
            // Compares the table value at this level with the previous one; at level 1 it is
            // always false. The MP and slot checks below follow the same rule.
            return CharLevel > 1 && HeroStatsHelper.GetHeroHealthPoints(HeroType, CharLevel) > HeroStatsHelper.GetHeroHealthPoints(HeroType, CharLevel - 1);
        }

        public bool IsLevelUpgradeMP()
        {
            return CharLevel > 1 && HeroStatsHelper.GetHeroMagicPoints(HeroType, CharLevel) > HeroStatsHelper.GetHeroMagicPoints(HeroType, CharLevel - 1);
        }

        public bool IsLevelUpgradeSlots()
        {
            return CharLevel > 1 && HeroStatsHelper.GetHeroSpellSlots(HeroType, CharLevel) > HeroStatsHelper.GetHeroSpellSlots(HeroType, CharLevel - 1);
        }

        /// <summary>
        /// True if the ability (by index) was unlocked or improved by the last level gained.
        /// </summary>
        public bool IsLevelUpgradeAbility(int abilityIndex, out bool isNew)
        {
            isNew = false;
            if (CharLevel <= 1)
                return false;

            int prevLevel = HeroStatsHelper.GetAbilityLevel(HeroType, abilityIndex, CharLevel - 1);
            int currLevel = HeroStatsHelper.GetAbilityLevel(HeroType, abilityIndex, CharLevel);
            // For example, ability level 0 before and 1 now returns true with isNew true; 1 before
            // and 2 now returns true with isNew false.
            isNew = prevLevel == 0 && currLevel > 0;
            return currLevel > prevLevel;
        }
        #endregion

        #region Transformations
        /// <summary>
        /// Transform the hero into a creature (druid shapes): the creature's weapon and armor replace the hero's equipment.
        /// </summary>
        public void TransformToCreature(XQConsts.EnemiesTypes creatureType)
        {
            // An existing transformation is undone first, so the saved list stays the hero's own
            // gear and is not overwritten with the creature's.
            if (IsTransformed)
                TransformToNormal();

            // TransformedType and IsTransformed are set before the new list is built, because the
            // default weapon and armor overrides and the icon and walk file getters read them.
            TransformedType = creatureType;
            IsTransformed = true;

            // The hero's list is kept as it is and a new list takes its place, so the hero's items
            // stay out of reach until TransformToNormal.
            TransformSavedEquipments = Equipments;
            Equipments = new List<GameCardEquipment>();
            AddDefaultEquipment(Equipments);

            RefreshWalkSprite();
            CreateEffectSpell();
        }

        public void TransformToNormal()
        {
            // Does nothing unless transformed; the saved list comes back, or an empty one if none
            // was kept, and an empty list gets the defaults.
            if (!IsTransformed)
                return;

            IsTransformed = false;
            Equipments = TransformSavedEquipments ?? new List<GameCardEquipment>();
            TransformSavedEquipments = null;
            if (Equipments.Count == 0)
                AddDefaultEquipment(Equipments);

            RefreshWalkSprite();
            CreateEffectSpell();
        }
        #endregion

        public int CompareTo(object obj)
        {
            // Heroes are ordered by SortIndex; null or a non-Hero compares as equal (0).
            if (obj != null && obj is Hero)
                return SortIndex.CompareTo(((Hero)obj).SortIndex);

            return 0;
        }
    }
}
