using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Common;
using System.Xml.Serialization;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    /// <summary>
    /// Game equipment card class.
    /// </summary>
    public class GameCardEquipment : GameCard, IComparable<GameCardEquipment>
    {
        /// <summary>
        /// Equipment type.
        /// </summary>
        public XQConsts.EquipCardTypes EquipmentType;

        /// <summary>
        /// Equipment category.
        /// </summary>
        [XmlIgnore]
        public XQConsts.EquipCategories EquipmentCategory;

        /// <summary>
        /// Minimum level required to use this equipment card.
        /// </summary>
        [XmlIgnore]
        public int MinHeroLevel;

        /// <summary>
        /// True if the equipment is unique. False if not.
        /// If it's unique, you can only have one of this type.
        /// </summary>
        [XmlIgnore]
        public bool IsUnique;

        /// <summary>
        /// True if you can sell this equipment. False if not.
        /// </summary>
        [XmlIgnore]
        public bool IsSellable;

        /// <summary>
        /// True if you can purchase this equipment. False if not.
        /// </summary>
        [XmlIgnore]
        public bool IsPurchasable;

        /// <summary>
        /// True if this equipment is default for a specific hero type. False otherwise.
        /// </summary>
        [XmlIgnore]
        public bool IsHeroDefault;

        /// <summary>
        /// Allowed hero/char types. If empty, it can be used by any character.
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.HeroesTypes> AllowedCharTypes;

        /// <summary>
        /// True if this equipment has an effect. False if not.
        /// </summary>
        [XmlIgnore]
        public bool HasSpecialEffect;
        
        /// <summary>
        /// Equipment effect configuration.
        /// </summary>
        [XmlIgnore]
        public GameCardEquipmentEffect Effect;

        /// <summary>
        /// Special effect configuration.
        /// </summary>
        [XmlIgnore]
        public GameCardEquipmentSpecial Special;

        /// <summary>
        /// True for the base version of a found equipment (no special effect).
        /// </summary>
        public bool IsBaseVersion;

        /// <summary>
        /// Init a game equipment instance.
        /// </summary>
        public GameCardEquipment()
            : base()
        { 
        }

        /// <summary>
        /// Init a game equipment instance.
        /// </summary>
        /// <param name="equipType">Equipment type.</param>
        public GameCardEquipment(XQConsts.EquipCardTypes equipType)
            : base()
        {
            this.EquipmentType = equipType;
            // EquipmentType must be set before Init, since the stats, name and description are all
            // derived from it.
            Init();
        }

        /// <summary>
        /// Init a game equipment instance.
        /// </summary>
        /// <param name="equipType">Equipment type.</param>
        /// <param name="isBaseVersion">True for the base version (no special effect).</param>
        public GameCardEquipment(XQConsts.EquipCardTypes equipType, bool isBaseVersion)
            : base()
        {
            this.EquipmentType = equipType;
            // Set before Init, because InitStatsAndEffect reads IsBaseVersion after the helper has
            // configured the card.
            this.IsBaseVersion = isBaseVersion;
            Init();
        }

        /// <summary>
        /// Init a game equipment instance.
        /// </summary>
        /// <param name="equipType">Equipment type.</param>
        /// <param name="assignedCardId">Assigned card id (GUID).</param>
        public GameCardEquipment(XQConsts.EquipCardTypes equipType, string assignedCardId)
            : base()
        {
            this.EquipmentType = equipType;
            // Overwrites the GUID the base constructor generated, so the card keeps the identity
            // given by the caller.
            this.AssignedCardId = assignedCardId;
            Init();
        }

        /// <summary>
        /// Init the instance.
        /// </summary>
        public void Init()
        {
            // Order matters: the description reads Effect, which only exists after
            // InitStatsAndEffect. Only EquipmentType, IsBaseVersion and AssignedCardId are
            // serialized. After XML deserialization through the parameterless constructor, Init
            // must be called to rebuild the rest.
            InitStatsAndEffect();
            this.Name = GetCardName();
            this.Description = GetCardDescription();
        }

        /// <summary>
        /// Return the image file name (resource).
        /// </summary>
        /// <returns>Image file name.</returns>
        public override string GetImageFileName()
        {
            // Builds "cards/equipment/{category}/card-eq-{category}-{type}" from the enum names in
            // lower case, so renaming an enum member changes the resource path.
            return "cards/equipment/" + ((XQConsts.EquipCategories)this.EquipmentCategory).ToString().ToLower()
                + "/card-eq-" + ((XQConsts.EquipCategories)this.EquipmentCategory).ToString().ToLower()
                + "-" + ((XQConsts.EquipCardTypes)this.EquipmentType).ToString().ToLower();
        }

        /// <summary>
        /// Return the equipment sell cost.
        /// </summary>
        /// <returns>Equipment sell cost.</returns>
        public int GetSellCost()
        {
            // Truncates toward zero, e.g. with a factor of 0.5 a GoldCost of 125 gives 62.
            int sellCost = (int)((float)GoldCost * XQConsts.EQUIP_SELL_FACTOR);
            // Rounds down to a multiple of 5 for non-negative values, so 62 becomes 60.
            sellCost -= (sellCost % 5);
            return sellCost;
        }

        /// <summary>
        /// Return the card name (based on the card type).
        /// </summary>
        /// <returns>Card name.</returns>
        private string GetCardName()
        {
            try
            {
                string cardTypeName = this.EquipmentType.ToString();
                // The resource key is "equipName" plus the enum name. A missing or empty entry
                // falls back to the enum name itself.
                string cardName = XCardsRes.ResourceManager.GetString("equipName" + cardTypeName, XCardsRes.Culture);
                if (string.IsNullOrEmpty(cardName))
                {
                    cardName = cardTypeName;
                }
                return cardName;
            }
            catch (Exception ex)
            {
                Cocos2D.CCLog.Log("Error getting item name: " + ex);
            }
            // Reached only after an exception, and the enum name is again the fallback.
            return this.EquipmentType.ToString();
        }

        /// <summary>
        /// Return the card description.
        /// </summary>
        /// <returns>Card description</returns>
        private string GetCardDescription()
        {
            try
            {
                string cardDescription = "";

                // Effect must already be set by InitStatsAndEffect. Any exception here, including
                // a null Effect, is logged and yields " ".
                if (Effect.DefenseFixedValueIncrease > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipDefenseFixedValueIncrease, Effect.DefenseFixedValueIncrease) + "\n";
                }

                if (Effect.DecreaseMovementCount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectDecreaseMovementCount, Effect.DecreaseMovementCount) + "\n";
                }

                if (Effect.IncreaseMovementCount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMovementCount, Effect.IncreaseMovementCount) + "\n";
                }

                if (Effect.IncreaseMaxLifeAmount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMaxLifeAmount, Effect.IncreaseMaxLifeAmount) + "\n";
                }

                if (Effect.IncreaseMaxMagicAmount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMaxMagicAmount, Effect.IncreaseMaxMagicAmount) + "\n";
                }

                if (Effect.IncreaseLifeOnAttack > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseLifeOnAttack, Effect.IncreaseLifeOnAttack) + "\n";
                }

                if (Effect.IncreaseMagicOnAttack > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMagicOnAttack, Effect.IncreaseMagicOnAttack) + "\n";
                }

                if (Effect.IncreaseLifeOnSpell > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseLifeOnSpell, Effect.IncreaseLifeOnSpell) + "\n";
                }

                if (Effect.IncreaseMagicOnSpell > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMagicOnSpell, Effect.IncreaseMagicOnSpell) + "\n";
                }

                if (Effect.IsAllowDiagonalAttack == true)
                {
                    cardDescription += XCardsRes.equipEffectIsAllowDiagonalAttack + "\n";
                }

                if (Effect.IsAllowRangedAttack == true)
                {
                    cardDescription += XCardsRes.equipEffectIsAllowRangedAttack + "\n";
                }

                if (Effect.IsForbidShield == true)
                {
                    cardDescription += XCardsRes.equipEffectIsForbidShield + "\n";
                }

                if (Effect.IncreaseLuckFactor > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseLuckFactor, Effect.IncreaseLuckFactor) + "\n";
                }

                if (Effect.IncreaseGoldFactor > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseGoldFactor, Effect.IncreaseGoldFactor) + "\n";
                }

                if (Effect.IncreaseSpellSlotsClount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseSpellSlotsClount, Effect.IncreaseSpellSlotsClount) + "\n";
                }

                if (Effect.IncreaseMaxItemsCount > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseMaxItemsCount, Effect.IncreaseMaxItemsCount) + "\n";
                }

                if (Effect.TargetSkipTurnPct > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectTargetSkipTurnPct, Effect.TargetSkipTurnPct) + "\n";
                }

                // Collections are listed only when non-null and non-empty.
                if (Effect.BackstabAttackDiceIncrease != null && Effect.BackstabAttackDiceIncrease.Count > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectBackstabAttackDiceIncrease, CardsHelper.GetDiceDescription(Effect.BackstabAttackDiceIncrease)) + "\n";
                }

                if (Effect.IncreaseAttackVersusCharTypes != null && Effect.IncreaseAttackVersusCharTypes.Count > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseAttackVersusCharTypes, CardsHelper.GetEnemiesDescription(Effect.IncreaseAttackVersusCharTypes), CardsHelper.GetDiceDescription(Effect.IncreaseAttackVersusDice)) + "\n";
                }

                if (Effect.IncreaseDefenseVersusCharTypes != null && Effect.IncreaseDefenseVersusCharTypes.Count > 0)
                {
                    cardDescription += FormatString(XCardsRes.equipEffectIncreaseDefenseVersusCharTypes, CardsHelper.GetEnemiesDescription(Effect.IncreaseDefenseVersusCharTypes), CardsHelper.GetDiceDescription(Effect.IncreaseDefenseVersusDice)) + "\n";
                }

                // Never empty: a card with no listed effect, or a failed build, gets a single
                // space. Non-empty descriptions end with a trailing "\n".
                if (string.IsNullOrEmpty(cardDescription))
                {
                    cardDescription = " ";
                }

                return cardDescription;
            }
            catch(Exception ex)
            {
                Cocos2D.CCLog.Log("Error getting equip description: " + ex);
            }
            return " ";
        }


        /// <summary>
        /// Init equipment's stats and effect parameters.
        /// </summary>
        protected void InitStatsAndEffect()
        {
            // Resets every field before the helper runs, so a repeated Init keeps no values from
            // an earlier type. The helper only has to set what differs from these defaults.
            this.Effect = new GameCardEquipmentEffect();
            this.Special = new GameCardEquipmentSpecial();
            this.AllowedCharTypes = new List<XQConsts.HeroesTypes>();
            this.IsPurchasable = true;
            this.IsSellable = true;
            this.IsUnique = true;
            this.MinHeroLevel = 0;
            this.GoldCost = 0;

            // now configures card equipment according to the card type
            GameCardEquipmentHelper.InitEquipment(this);

            // A base version drops the special effect and a quarter of the price, rounded down to
            // a multiple of 5, e.g. 130 - 32 = 98, then 95.
            if (this.IsBaseVersion && this.HasSpecialEffect)
            {
                this.HasSpecialEffect = false;
                // Replaces any Special the helper configured with a default instance.
                this.Special = new GameCardEquipmentSpecial();
                this.GoldCost -= (int)(this.GoldCost * 0.25f);
                this.GoldCost -= (this.GoldCost % 5);
            }
        }

        /// <summary>
        /// Determines if a hero character type can use this equipment.
        /// </summary>
        /// <param name="heroType">Character type.</param>
        /// <returns>True if it's allowed. False if not.</returns>
        public bool IsHeroAllowed(XQConsts.HeroesTypes heroType)
        {
            // A null or empty list means every hero type is allowed.
            if (this.AllowedCharTypes != null && this.AllowedCharTypes.Count > 0)
            {
                if (this.AllowedCharTypes.Contains(heroType) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether the specified object has the same value as the current object. 
        /// </summary>
        /// <param name="o">Object to determine if it has the same value.</param>
        /// <returns>True if it has the same value. False if not.</returns>
        public override bool Equals(object o)
        {
            if (o != null && o is GameCardEquipment)
            {
                GameCardEquipment tmpEquip = (GameCardEquipment)o;
                // Unique cards are equal by EquipmentType regardless of id, and non-unique ones by
                // AssignedCardId. A unique card never equals a non-unique one, and list lookups
                // such as Contains and Remove follow this rule.
                if (this.IsUnique == tmpEquip.IsUnique)
                {
                    if (tmpEquip.IsUnique == true)
                    {
                        return (tmpEquip.EquipmentType == this.EquipmentType);
                    }
                    else
                    {
                        return (tmpEquip.AssignedCardId == this.AssignedCardId);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compare this card to another and return the order to sort.
        /// </summary>
        /// <param name="other">The other card.</param>
        /// <returns>-1, 0 or 1, depending on which one should be firt in the order.</returns>
        public int CompareTo(GameCardEquipment other)
        {
            // Orders by category sort index only. Cards in one category compare as 0, and a null
            // other also returns 0.
            if (other != null)
            {
                int sortIndex1 = CardsHelper.GetEquipmentCategorySortIndex(this.EquipmentCategory);
                int sortIndex2 = CardsHelper.GetEquipmentCategorySortIndex(other.EquipmentCategory);

                return sortIndex1.CompareTo(sortIndex2);
            }
            return 0;	
        }
    }
}
