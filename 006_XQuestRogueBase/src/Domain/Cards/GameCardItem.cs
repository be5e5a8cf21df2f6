/*
 * Represents an item card and derives its gameplay values, display name and description from
 * ItemType. Construction or either Init overload first runs InitStats, which hands the card to
 * GameCardItemHelper to fill the effect fields. Only then are Name and Description built, because
 * several descriptions format those freshly set fields. Of the fields declared here, only
 * ItemType, IncreaseGold, PerkType and CardsQuantity are serialized to XML, so the XmlIgnore
 * effect fields must be rebuilt with Init() after loading. The crystal, key and perk checks sort
 * each type into a family, and the family decides the image path, the resource key prefix and
 * whether the card can be used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Cocos2D;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    public class GameCardItem : GameCard
    {
        /// <summary>
        /// Drives every derived value: the family checks, the image path, the resource keys and the
        /// effect fields that InitStats sets.
        /// </summary>
        public XQConsts.ItemCardTypes ItemType;
        /// <summary>
        /// Gold amount handed to InitStats; it is serialized, so Init() can replay the same amount,
        /// and the gold chest and purse descriptions print it.
        /// </summary>
        public int IncreaseGold;

        /// <summary>
        /// Perk type (IAP perks packs shown as stackable item cards).
        /// </summary>
        public int PerkType;

        /// <summary>
        /// Stacked quantity (perks packs); 0 for a single card.
        /// </summary>
        public int CardsQuantity;

        /// <summary>
        /// The effect fields from here on are XmlIgnore, so a card read back from XML holds their
        /// default values until Init() runs InitStats again.
        /// </summary>
        [XmlIgnore]
        public XQConsts.EnemiesTypes SpawnEnemyType;
        [XmlIgnore]
        public bool IsSpawnEnemy;
        [XmlIgnore]
        public bool IsDoubleAttacksActions;
        [XmlIgnore]
        public bool IsDoubleMovementDiceCount;
        /// <summary>
        /// Attack dice added for one turn; a non-empty list makes GetDiceParameter report Attack
        /// dice.
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.DiceColors> IncreaseAttackDiceOneTurn;
        /// <summary>
        /// Defense dice added for one turn; a non-empty list keeps the card past end of turn in
        /// IsRemovedEndOfTurn, and GetDiceParameter returns it when no attack dice are set.
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.DiceColors> IncreaseDefenseDiceOneTurn;
        [XmlIgnore]
        public int IncreaseLifePointsNotOverMax;
        [XmlIgnore]
        public int IncreaseMagicPointsNotOverMax;
        [XmlIgnore]
        public int IncreaseMaxLifePoints;
        [XmlIgnore]
        public int IncreaseMaxMagicPoints;
        [XmlIgnore]
        public bool IsOneSpellRecoveredOnePoint;
        [XmlIgnore]
        public bool IsOneSpellRecoveredComplete;
        [XmlIgnore]
        public int DiscoverTrapsByRange;
        [XmlIgnore]
        public bool IsTeleportToBase;
        [XmlIgnore]
        public bool IsUnkillableOneTurn;

        /// <summary>
        /// Parameterless constructor that XmlSerializer needs; the effect fields, Name and
        /// Description stay unset until Init() is called.
        /// </summary>
        public GameCardItem()
        {
        }

        /// <summary>
        /// ItemType is assigned before Init because InitStats, GetCardName and GetCardDescription
        /// all branch on it.
        /// </summary>
        public GameCardItem(XQConsts.ItemCardTypes itemType, int goldAmount)
            : base()
        {
            this.ItemType = itemType;
            this.Init(goldAmount);
        }

        /// <summary>
        /// Reinitialises with the stored IncreaseGold, so a deserialized card can rebuild its
        /// XmlIgnore fields and its texts from the serialized type and amount.
        /// </summary>
        public void Init()
        {
            this.Init(this.IncreaseGold);
        }

        /// <summary>
        /// Order matters: InitStats must run first so that GetCardDescription formats the amounts
        /// it sets rather than zeros.
        /// </summary>
        public void Init(int goldAmount)
        {
            this.InitStats(goldAmount);
            this.Name = this.GetCardName();
            this.Description = this.GetCardDescription();
        }

        /// <summary>
        /// Keys and crystals can't be used: they're held until a lock (or the portal) needs them.
        /// </summary>
        [XmlIgnore]
        public bool IsUnusable
        {
            // Perk cards are reported unusable here as well, not only keys and crystals.
            get
            {
                return this.IsKeyItem() || this.IsCrystalItem() || this.IsPerkItem();
            }
        }

        /// <summary>
        /// Crystal index (1-4) for crystal cards, 0 otherwise.
        /// </summary>
        [XmlIgnore]
        public int CrystalId
        {
            get
            {
                // Maps the four crystal types to 1 to 4; any other type yields 0, which
                // IsCrystalItem reads as "not a crystal".
                switch (this.ItemType)
                {
                    case XQConsts.ItemCardTypes.Crystal1: return 1;
                    case XQConsts.ItemCardTypes.Crystal2: return 2;
                    case XQConsts.ItemCardTypes.Crystal3: return 3;
                    case XQConsts.ItemCardTypes.Crystal4: return 4;
                }
                return 0;
            }
        }

        /// <summary>
        /// Key type (1-4) for key cards, 0 otherwise.
        /// </summary>
        [XmlIgnore]
        public int KeyType
        {
            get
            {
                // Same scheme as CrystalId; IsKeyItem relies on 0 meaning the card is not a key.
                switch (this.ItemType)
                {
                    case XQConsts.ItemCardTypes.Key1: return 1;
                    case XQConsts.ItemCardTypes.Key2: return 2;
                    case XQConsts.ItemCardTypes.Key3: return 3;
                    case XQConsts.ItemCardTypes.Key4: return 4;
                }
                return 0;
            }
        }

        public bool IsCrystalItem()
        {
            return this.CrystalId > 0;
        }

        public bool IsKeyItem()
        {
            return this.KeyType > 0;
        }

        public bool IsPerkItem()
        {
            switch (this.ItemType)
            {
                case XQConsts.ItemCardTypes.Perk1:
                case XQConsts.ItemCardTypes.Perk2:
                case XQConsts.ItemCardTypes.Perk3:
                case XQConsts.ItemCardTypes.Perk4:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Crystals and perks use lower-cased enum names under their own folders, while ordinary
        /// items and keys keep the enum's own casing, so a Key1 card maps to
        /// cards/items/card-it-Key1.
        /// </summary>
        public override string GetImageFileName()
        {
            if (this.IsCrystalItem())
            {
                return "cards/specials/card-sp-" + this.ItemType.ToString().ToLower();
            }
            else if (this.IsPerkItem())
            {
                return "cards/perks/card-pk-" + this.ItemType.ToString().ToLower();
            }
            else
            {
                return "cards/items/card-it-" + this.ItemType.ToString();
            }
        }

        /// <summary>
        /// Price the merchant pays for this card.
        /// </summary>
        public int GetSellCost()
        {
            // The float product is truncated toward zero and then rounded down to a multiple of 5.
            // For example, a product of 123.9 becomes 123, and removing 123 % 5 = 3 leaves 120.
            int sellCost = (int)((float)GoldCost * XQConsts.ITEM_SELL_FACTOR);
            sellCost -= (sellCost % 5);
            return sellCost;
        }

        private string GetCardName()
        {
            try
            {
                // The resource key is a family prefix plus the enum name, and keys use the item
                // prefix. A missing or empty string falls back to the raw enum name, and so does
                // any exception, after it is logged.
                string enumName = this.ItemType.ToString();
                string name;
                if (this.IsCrystalItem())
                {
                    name = XCardsRes.ResourceManager.GetString("special" + enumName, XCardsRes.Culture);
                }
                else if (this.IsPerkItem())
                {
                    name = XCardsRes.ResourceManager.GetString("perk" + enumName, XCardsRes.Culture);
                }
                else
                {
                    name = XCardsRes.ResourceManager.GetString("item" + enumName, XCardsRes.Culture);
                }

                if (string.IsNullOrEmpty(name))
                {
                    name = enumName;
                }

                return name;
            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting item name: " + ex);
            }

            return this.ItemType.ToString();
        }

        private string GetCardDescription()
        {
            try
            {
                // The crystal, key and perk checks run before the switch, so every type in each of
                // those families shares one description.
                if (this.IsCrystalItem())
                {
                    return XCardsRes.specialCrystalDesc;
                }
                if (this.IsKeyItem())
                {
                    return XCardsRes.itemKeyDesc;
                }
                if (this.IsPerkItem())
                {
                    return XCardsRes.perkDesc;
                }

                // Types not listed here, and any exception from a resource lookup or FormatString,
                // end with the raw enum name as the description.
                switch (this.ItemType)
                {
                    case XQConsts.ItemCardTypes.EmptyChest:
                        return XCardsRes.itemEmptyChestDesc;
                    case XQConsts.ItemCardTypes.GoldChest:
                        return this.FormatString(XCardsRes.itemGoldChestDesc, this.IncreaseGold);
                    case XQConsts.ItemCardTypes.GoldPurse:
                        return this.FormatString(XCardsRes.itemGoldPurseDesc, this.IncreaseGold);
                    case XQConsts.ItemCardTypes.AddLifePointsA:
                        return this.FormatString(XCardsRes.itemAddLifePointsADesc, this.IncreaseLifePointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddLifePointsB:
                        return this.FormatString(XCardsRes.itemAddLifePointsBDesc, this.IncreaseLifePointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddLifePointsC:
                        return this.FormatString(XCardsRes.itemAddLifePointsCDesc, this.IncreaseLifePointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddMagicPointsA:
                        return this.FormatString(XCardsRes.itemAddMagicPointsADesc, this.IncreaseMagicPointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddMagicPointsB:
                        return this.FormatString(XCardsRes.itemAddMagicPointsBDesc, this.IncreaseMagicPointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddMagicPointsC:
                        return this.FormatString(XCardsRes.itemAddMagicPointsCDesc, this.IncreaseMagicPointsNotOverMax);
                    case XQConsts.ItemCardTypes.AddMaxLifePoints:
                        return this.FormatString(XCardsRes.itemAddMaxLifePointsDesc, this.IncreaseMaxLifePoints);
                    case XQConsts.ItemCardTypes.AddMaxMagicPoints:
                        return this.FormatString(XCardsRes.itemAddMaxMagicPointsDesc, this.IncreaseMaxMagicPoints);
                    case XQConsts.ItemCardTypes.TrapDamage:
                        return XCardsRes.itemTrapDamageDesc;
                    case XQConsts.ItemCardTypes.SpawnMonster:
                        return XCardsRes.itemSpawnMonsterDesc;
                    case XQConsts.ItemCardTypes.DoubleAttack:
                        return XCardsRes.itemDoubleAttackDesc;
                    case XQConsts.ItemCardTypes.DoubleMovement:
                        return XCardsRes.itemDoubleMovementDesc;
                    case XQConsts.ItemCardTypes.IncreaseAttackTurnA:
                        return XCardsRes.itemIncreaseAttackTurnADesc;
                    case XQConsts.ItemCardTypes.IncreaseAttackTurnB:
                        return XCardsRes.itemIncreaseAttackTurnBDesc;
                    case XQConsts.ItemCardTypes.IncreaseDefenseTurnA:
                        return XCardsRes.itemIncreaseDefenseTurnADesc;
                    case XQConsts.ItemCardTypes.IncreaseDefenseTurnB:
                        return XCardsRes.itemIncreaseDefenseTurnBDesc;
                    case XQConsts.ItemCardTypes.RecoverMagicA:
                        return XCardsRes.itemRecoverMagicADesc;
                    case XQConsts.ItemCardTypes.RecoverMagicB:
                        return XCardsRes.itemRecoverMagicBDesc;
                    case XQConsts.ItemCardTypes.DiscoverTraps:
                        return this.FormatString(XCardsRes.itemDiscoverTrapsDesc, this.DiscoverTrapsByRange);
                    case XQConsts.ItemCardTypes.ScrollTeleport:
                        return XCardsRes.itemScrollTeleportDesc;
                    case XQConsts.ItemCardTypes.Unkillable:
                        return XCardsRes.itemUnkillableDesc;
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting item description: " + ex);
            }

            return this.ItemType.ToString();
        }

        protected void InitStats(int goldAmount)
        {
            GameCardItemHelper.InitItem(this, goldAmount);
        }

        /// <summary>
        /// Returns false when the card carries one-turn defense dice or one-turn invulnerability,
        /// so those cards stay past end of turn; every other card, attack dice items included,
        /// returns true.
        /// </summary>
        public bool IsRemovedEndOfTurn()
        {
            if ((this.IncreaseDefenseDiceOneTurn != null) && (this.IncreaseDefenseDiceOneTurn.Count > 0))
            {
                return false;
            }
            if (this.IsUnkillableOneTurn)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attack dice take priority when both lists are filled. When neither is set the method
        /// returns null and still has to assign the out parameter, so Attack carries no meaning
        /// then; callers should check for null first.
        /// </summary>
        public List<XQConsts.DiceColors> GetDiceParameter(out XQConsts.DiceTypes diceType)
        {
            if ((this.IncreaseAttackDiceOneTurn != null) && (this.IncreaseAttackDiceOneTurn.Count > 0))
            {
                diceType = XQConsts.DiceTypes.Attack;
                return this.IncreaseAttackDiceOneTurn;
            }

            if ((this.IncreaseDefenseDiceOneTurn != null) && (this.IncreaseDefenseDiceOneTurn.Count > 0))
            {
                diceType = XQConsts.DiceTypes.Defense;
                return this.IncreaseDefenseDiceOneTurn;
            }

            diceType = XQConsts.DiceTypes.Attack;
            return null;
        }
    }
}
