/*
 * Models a spell or hero ability card whose numbers and effect all come from SpellType. Init
 * resets the defaults and lets GameCardSpellHelper.InitSpell fill costs, limits, allowed heroes
 * and a GameCardSpellEffect. It then builds the name, and a description assembled from the effect
 * fields that hold a value. Of this class's own fields, only SpellType and CurrentCastCount are
 * serialized, so the XmlIgnore data must be rebuilt with Init after loading, and InitForNewGame
 * refills the cast counter. IsCastableInGame and IsHeroAllowed combine these values into play
 * rules, and type names carry a one-character level suffix that image paths, resource keys and
 * group names strip off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{

    public class GameCardSpell : GameCard
    {
        /// <summary>
        /// The last character is treated as a level suffix and dropped when the image path, the
        /// resource key and the group name are built.
        /// </summary>
        public XQConsts.SpellCardTypes SpellType;

        /// <summary>
        /// Remaining casts; it is serialized so it survives saving. IsCastableInGame ignores it
        /// when CastMaxCount is 0 or less.
        /// </summary>
        public int CurrentCastCount;

        [XmlIgnore]
        public int SpellLevel;
        [XmlIgnore]
        public int MagicCost;
        /// <summary>
        /// Casts allowed per game. A value of 0 or less means no limit in IsCastableInGame, and the
        /// hero abilities with no limit use -1.
        /// </summary>
        [XmlIgnore]
        public int CastMaxCount;
        [XmlIgnore]
        public int MinHeroLevel;

        [XmlIgnore]
        public bool IsAllowedCastOnAlly;
        [XmlIgnore]
        public bool IsAllowedCastOnEnemy;
        [XmlIgnore]
        public bool IsSelfCastableOnly;
        /// <summary>
        /// A passive ability can never be cast: IsCastableInGame returns false for it whatever the
        /// other flags say.
        /// </summary>
        [XmlIgnore]
        public bool IsPassiveAbility;
        [XmlIgnore]
        public bool IsUnique;
        [XmlIgnore]
        public bool IsSellable;
        [XmlIgnore]
        public bool IsPurchasable;
        [XmlIgnore]
        public bool IsHeroAbility;
        /// <summary>
        /// An empty list places no restriction on heroes; see IsHeroAllowed.
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.HeroesTypes> AllowedCharTypes;

        [XmlIgnore]
        public bool HasSpecialEffect;
        [XmlIgnore]
        public GameCardSpellEffect Effect;

        /// <summary>
        /// XmlSerializer needs this constructor; Effect stays null until Init runs.
        /// </summary>
        public GameCardSpell()
            : base()
        {
        }

        public GameCardSpell(XQConsts.SpellCardTypes spellType)
            : base()
        {
            this.SpellType = spellType;
            this.Init();
        }

        /// <summary>
        /// AssignedCardId is set before Init, and Init does not change it.
        /// </summary>
        public GameCardSpell(XQConsts.SpellCardTypes spellType, string assignedCardId)
            : base()
        {
            this.SpellType = spellType;
            this.AssignedCardId = assignedCardId;
            this.Init();
        }

        /// <summary>
        /// InitStatsAndEffect must come before GetCardDescription, which reads Effect. If Effect
        /// were still null, the caught exception would leave the enum name as the description.
        /// </summary>
        public void Init()
        {
            this.InitStatsAndEffect();
            this.Name = this.GetCardName();
            this.Description = this.GetCardDescription();
        }

        /// <summary>
        /// Refills the casts to the maximum. For unlimited abilities this copies -1, which
        /// IsCastableInGame ignores because CastMaxCount itself is not positive.
        /// </summary>
        public void InitForNewGame()
        {
            this.CurrentCastCount = this.CastMaxCount;
        }

        /// <summary>
        /// Every level of a spell shares one image: Fireball2 loses its last character and maps to
        /// cards/spells/card-sp-Fireball.
        /// </summary>
        public override string GetImageFileName()
        {
            string enumName = this.SpellType.ToString();
            enumName = enumName.Substring(0, enumName.Length-1);

            return "cards/spells/card-sp-" + enumName;
        }

        private string GetCardName()
        {
            try
            {
                // Uses the same stripped name, so Healing12 looks up spellHealing1. A missing or
                // empty text falls back to the full enum name, and so does any exception.
                string enumName = this.SpellType.ToString();
                enumName = enumName.Substring(0, enumName.Length-1);
                string name = XCardsRes.ResourceManager.GetString("spell" + enumName, XCardsRes.Culture);

                if (string.IsNullOrEmpty(name))
                {
                    name = this.SpellType.ToString();
                }

                return name;
            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting spell name: " + ex);
            }

            return this.SpellType.ToString();
        }
      
        private string GetCardDescription()
        {
            try
            {
             
                // Fragments are appended in this fixed order, one for each effect field that holds
                // a value, so a spell with several effects gets their texts joined together. List
                // effects add fixed text, and numeric effects are formatted with their value.
                string name = "";

                if ((this.Effect.DirectDamageDices != null) && (this.Effect.DirectDamageDices.Count > 0))
                {
                    name += XCardsRes.spellEffectDirectDamageDices;
                }
                
                if (this.Effect.DirectDamageNoDefenseOnePerTurn > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectDirectDamageNoDefenseOnePerTurn, this.Effect.DirectDamageNoDefenseOnePerTurn);
                }

                if ((this.Effect.IncreaseLifePointsDices != null) && (this.Effect.IncreaseLifePointsDices.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseLifePointsDices;
                }

                if (this.Effect.IncreaseLifePointsOnePerTurn > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseLifePointsOnePerTurn, this.Effect.IncreaseLifePointsOnePerTurn);
                }

                if (this.Effect.IncreaseLifePointsDirect > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseLifePointsDirect, this.Effect.IncreaseLifePointsDirect);
                }

                if (this.Effect.IsTargetSkippingTurn)
                {
                    name += XCardsRes.spellEffectIsTargetSkippingTurn;
                }

                if (this.Effect.CharsSkippingTurnAtDistance > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectCharsSkippingTurnAtDistance, this.Effect.CharsSkippingTurnAtDistance);
                }

                if (this.Effect.IncreaseAttackActionsImmediate > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseAttackActionsImmediate, this.Effect.IncreaseAttackActionsImmediate);
                }

                if (this.Effect.IncreaseAttackActionsNextTurn > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseAttackActionsNextTurn, this.Effect.IncreaseAttackActionsNextTurn);
                }

                if ((this.Effect.IncreaseDefenseDicesOneTurn != null) && (this.Effect.IncreaseDefenseDicesOneTurn.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseDefenseDicesOneTurn;
                }

                if ((this.Effect.IncreaseAttackDicesOneTurn != null) && (this.Effect.IncreaseAttackDicesOneTurn.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseAttackDicesOneTurn;
                }

                if ((this.Effect.AbsoluteDefenseDicesUntilHurtDices != null) && (this.Effect.AbsoluteDefenseDicesUntilHurtDices.Count > 0))
                {
                    name += XCardsRes.spellEffectAbsoluteDefenseDicesUntilHurtDices;
                }

                if ((this.Effect.AbsoluteAttackDicesUntilHurtDices != null) && (this.Effect.AbsoluteAttackDicesUntilHurtDices.Count > 0))
                {
                    name += XCardsRes.spellEffectAbsoluteAttackDicesUntilHurtDices;
                }

                if ((this.Effect.IncreaseDefenseDicesUntilHurtDices != null) && (this.Effect.IncreaseDefenseDicesUntilHurtDices.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseDefenseDicesUntilHurtDices;
                }

                if ((this.Effect.IncreaseAttackDicesUntilHurtDices != null) && (this.Effect.IncreaseAttackDicesUntilHurtDices.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseAttackDicesUntilHurtDices;
                }

                if ((this.Effect.IncreaseDefenseDicesUntilEnemyVisible != null) && (this.Effect.IncreaseDefenseDicesUntilEnemyVisible.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseDefenseDicesUntilEnemyVisible;
                }

                if ((this.Effect.IncreaseAttackDicesUntilEnemyVisible != null) && (this.Effect.IncreaseAttackDicesUntilEnemyVisible.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseAttackDicesUntilEnemyVisible;
                }

                if ((this.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt != null) && (this.Effect.CharsAt5DistanceIncreaseAttackDicesUntilHurt.Count > 0))
                {
                    name += XCardsRes.spellEffectCharsSameRoomIncreaseAttackDicesUntilHurt;
                }


                if (this.Effect.AbsoluteBaseDefenseUntilHurt > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectAbsoluteBaseDefenseUntilHurt, this.Effect.AbsoluteBaseDefenseUntilHurt);
                }

                if (this.Effect.RevealAndDisarmTrapsDistance > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectRevealAndDisarmTrapsDistance, this.Effect.RevealAndDisarmTrapsDistance);
                }

                if (this.Effect.DoubleGoldTurns > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectDoubleGoldTurns, this.Effect.DoubleGoldTurns);
                }

                if (this.Effect.IsDefenseSameAttackUntilEnemyVisible)
                {
                    name += XCardsRes.spellEffectIsDefenseSameAttackUntilEnemyVisible;
                }

                if (this.Effect.IsDoubleMovementSteps)
                {
                    name += XCardsRes.spellEffectIsDoubleMovementSteps;
                }

                if (this.Effect.EvokeCreaturesCount > 0)
                {
                    // Formats three values: the creature count, the enemy name from
                    // EnemyStatsHelper and the evoked creature's HP.
                    name += this.FormatString(XCardsRes.spellEffectEvokeCreaturesCount, this.Effect.EvokeCreaturesCount, EnemyStatsHelper.GetEnemyName(this.Effect.EvokeEnemyType), this.Effect.EvokedCreatureHP);
                }

                if ((this.Effect.IncreaseAttackDiceUnder30PctHP != null) && (this.Effect.IncreaseAttackDiceUnder30PctHP.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseAttackDiceUnder30PctHP;
                }

                if ((this.Effect.IncreaseDefenseAttackDicesNearEvoked != null) && (this.Effect.IncreaseDefenseAttackDicesNearEvoked.Count > 0))
                {
                    name += XCardsRes.spellEffectIncreaseDefenseAttackDicesNearEvoked;
                }

                if (this.Effect.IncreaseDisarmTrapDiceCount > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseDisarmTrapDiceCount, this.Effect.IncreaseDisarmTrapDiceCount);
                }

                if (this.Effect.PassOverTrapsTurns > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectPassOverTrapsTurns, this.Effect.PassOverTrapsTurns);
                }

                if (this.Effect.IncreaseMovementStepsCount > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseMovementStepsCount, this.Effect.IncreaseMovementStepsCount);
                }

                if (this.Effect.IncreaseLifePointsDirectSelfAndNear > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectIncreaseLifePointsDirectSelfAndNear, this.Effect.IncreaseLifePointsDirectSelfAndNear);
                }

                if (this.Effect.PassAndDamageEnemies > 0)
                {
                    name += this.FormatString(XCardsRes.spellEffectPassAndDamageEnemies, this.Effect.PassAndDamageEnemies);
                }

                if (this.Effect.IsTeleportToBase)
                {
                    name += XCardsRes.spellEffectTeleportToBase;
                }

                // When no effect field holds a value the text stays empty, so the full enum name
                // is used instead.
                if (string.IsNullOrEmpty(name))
                {
                    name = this.SpellType.ToString();
                }

                return name;
            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting spell description: " + ex);
            }

            return this.SpellType.ToString();
        }

        protected void InitStatsAndEffect()
        {
            // Fresh Effect and AllowedCharTypes objects stop repeated Init calls from piling up
            // entries, because InitSpell only ever appends to them with AddRange.
            this.Effect = new GameCardSpellEffect();
            this.AllowedCharTypes = new List<XQConsts.HeroesTypes>();

            // Defaults applied before InitSpell runs; the helper overrides only what each type
            // sets, so every other field keeps these values.
            this.IsPurchasable = true;
            this.IsSellable = true;
            this.IsUnique = true;
            this.IsHeroAbility = false;
            this.MinHeroLevel = 0;
            this.GoldCost = 0;
            this.MagicCost = 0;

            GameCardSpellHelper.InitSpell(this);
        }

        public bool IsCastableInGame(LevelCharacter caster)
        {
            // A spell needs some target mode and must not be passive. It then needs an unlimited
            // or remaining cast, and enough magic. Example: Fireball1 has MagicCost 2 and
            // CastMaxCount -1, so a caster with 1 magic point gets false and one with 2 gets true,
            // with no cast counter involved. WallOfFire1 with CurrentCastCount 0 is refused. The
            // caster is only read when MagicCost is positive.
            if ((this.IsAllowedCastOnAlly || this.IsAllowedCastOnEnemy || this.IsSelfCastableOnly) && !this.IsPassiveAbility)
            {
                if ((this.CastMaxCount <= 0) || (this.CurrentCastCount > 0))
                {
                    return (this.MagicCost <= 0) || (caster.CurrentMagicPoints >= this.MagicCost);
                }
            }

            return false;
        }
       
        public bool IsHeroAllowed(XQConsts.HeroesTypes heroType)
        {
            // Types that add no hero types, such as the Enemy and Merc abilities, pass for every
            // hero.
            if ((this.AllowedCharTypes != null) && (this.AllowedCharTypes.Count > 0))
            {
                if (!this.AllowedCharTypes.Contains(heroType))
                {
                    return false;
                }
            }

            return true;
        }
        
        public override bool Equals(Object o)
        {
            // Equality compares only SpellType; cast count, AssignedCardId and all other state are
            // ignored.
            return (o != null) && (o is GameCardSpell) && ((GameCardSpell)o).SpellType == this.SpellType;
        }

        public int GetSellCost()
        {
            // Fixed 75% rate. For GoldCost 850: 637.5 truncates to 637, and removing 637 % 5 = 2
            // gives 635. Hero abilities with GoldCost 0 sell for 0.
            int rebuy = (int)((float)this.GoldCost * 0.75f);

            rebuy -= (rebuy % 5);

            return rebuy;
        }

        public string GetSpellTypeGroup()
        {
            string groupName = this.SpellType.ToString();
            // Drops the level suffix, so Healing11, Healing12 and Healing13 all return Healing1,
            // while Healing21 returns Healing2.
            groupName = groupName.Substring(0, groupName.Length - 1);

            return groupName;
        }

    }
}
