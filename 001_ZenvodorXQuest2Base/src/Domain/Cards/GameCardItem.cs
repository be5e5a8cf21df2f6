/*
 * Represents an item card, such as treasure, a rune or a quest item, with its display name,
 * description, image path and one-turn effects. Only ItemType and IncreaseGold are serialized, and
 * the fields marked XmlIgnore are not restored from XML. The typed constructors call Init, which
 * runs InitStats through GameCardItemHelper.InitItem and only then builds Name and Description,
 * because several descriptions format the amounts that step sets. IsRune and IsQuestItem pick the
 * image folder, resource key prefix and naming rule. GetDiceParameter and IsRemovedEndOfTurn read
 * the one-turn dice lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Cocos2D;

namespace Zenvodor.XQuest2Base.Domain.Cards
{
    public class GameCardItem : GameCard
    {
        /// <summary>
        /// Serialized, together with IncreaseGold, so a saved card can be rebuilt by calling Init
        /// after loading.
        /// </summary>
        public XQConsts.ItemCardTypes ItemType;
        public int IncreaseGold;

        /// <summary>
        /// XmlSerializer neither writes nor reads the XmlIgnore fields below, so after
        /// deserialization they keep their defaults until something assigns them.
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
        /// Read by GetDiceParameter. A null list and an empty list both count as "no attack bonus".
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.DiceColors> IncreaseAttackDiceOneTurn;
        /// <summary>
        /// Read by GetDiceParameter and IsRemovedEndOfTurn. A non-empty list keeps the card from
        /// being removed at end of turn.
        /// </summary>
        [XmlIgnore]
        public List<XQConsts.DiceColors> IncreaseDefenseDiceOneTurn;
        [XmlIgnore]
        public int IncreaseLifePointsNotOverMax;
        [XmlIgnore]
        public int IncreaseMagicPointsNotOverMax;
        [XmlIgnore]
        public bool IsOneSpellRecoveredOnePoint;
        [XmlIgnore]
        public bool IsOneSpellRecoveredComplete;

        /// <summary>
        /// Parameterless constructor for XmlSerializer. It does not call Init, so Name, Description
        /// and the stats stay unset until Init is called.
        /// </summary>
        public GameCardItem()
        {
        }

        public GameCardItem(XQConsts.ItemCardTypes itemType, int goldAmount)
            : base()
        {
            this.ItemType = itemType;
            this.Init(goldAmount);
        }

        public GameCardItem(XQConsts.ItemCardTypes itemType, int goldAmount, string assignedCardId)
            : base()
        {
            this.ItemType = itemType;
            this.AssignedCardId = assignedCardId;
            this.Init(goldAmount);
        }

        /// <summary>
        /// Same as Init(0): rebuilds stats, name and description with a gold amount of zero.
        /// </summary>
        public void Init()
        {
            this.Init(0);
        }

        public void Init(int goldAmount)
        {
            // Must run before the name and description are built, because GetCardDescription
            // formats IncreaseGold, IncreaseLifePointsNotOverMax and
            // IncreaseMagicPointsNotOverMax.
            this.InitStats(goldAmount);
            this.Name = this.GetCardName();
            this.Description = this.GetCardDescription();
        }

        /// <summary>
        /// Builds a path without a file extension. Runes and quest items use the lowercased enum
        /// name, while regular items keep the enum's original casing. For example, Rune3 gives
        /// "cards/runes/card-rn-rune3".
        /// </summary>
        public override string GetImageFileName()
        {
            if (this.IsRune())
            {
                return "cards/runes/card-rn-" + this.ItemType.ToString().ToLower();
            }
            else if (this.IsQuestItem())
            {
                return "cards/specials/card-sp-" + this.ItemType.ToString().ToLower();
            }
            else
            {
                return "cards/items/card-it-" + this.ItemType.ToString();
            }

        }

        /// <summary>
        /// Runes get the shared rune name plus their index, for example "&lt;runeName&gt; #12" for
        /// Rune12. Quest items and other items look up the resource key "special" or "item"
        /// followed by the enum name, such as "specialSpecialKey". A null or empty lookup falls
        /// back to the enum name.
        /// </summary>
        private string GetCardName()
        {
            try
            {
                string name = "";

                if (this.IsRune())
                {
                    name = XCardsRes.runeName;
                    name += " #" + this.GetRuneIndex();
                }
                else
                    if (this.IsQuestItem())
                    {
                        string enumName = this.ItemType.ToString();
                        name = XCardsRes.ResourceManager.GetString("special" + enumName, XCardsRes.Culture);
                    }
                    else
                    {
                        string enumName = this.ItemType.ToString();
                        name = XCardsRes.ResourceManager.GetString("item" + enumName, XCardsRes.Culture);
                    }

                if (string.IsNullOrEmpty(name))
                {
                    name = this.ItemType.ToString();
                }

                return name;

            }
            catch (Exception ex)
            {
                // A failed resource lookup is logged, and the enum name is returned as the display
                // name.
                CCLog.Log("Error getting item name: " + ex);
            }

            return this.ItemType.ToString();
        }

        private string GetCardDescription()
        {
            try
            {

                // Every rune shares one description, whatever its index.
                if (this.IsRune())
                {
                    return XCardsRes.runeDescription;
                }

                // Types that match no case fall out of the switch and get the enum name as their
                // description.
                switch (this.ItemType)
                {
                    case XQConsts.ItemCardTypes.EmptyChest:
                        return XCardsRes.itemEmptyChestDesc;
                    case XQConsts.ItemCardTypes.GoldChest:
                        // Formats the value InitStats produced. If Init has not run, this shows 0.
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

                    case XQConsts.ItemCardTypes.SpecialEnvelope:
                        return XCardsRes.specialSpecialEnvelopeDesc;
                    case XQConsts.ItemCardTypes.SpecialJournal:
                        return XCardsRes.specialSpecialJournalDesc;
                    case XQConsts.ItemCardTypes.SpecialKey:
                        return XCardsRes.specialSpecialKeyDesc;
                }


            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting item description: " + ex);
            }

            return this.ItemType.ToString();
        }

        /// <summary>
        /// Drops the first four characters of the enum name and parses the rest, so Rune12 gives
        /// "12" and then 12. For a type whose name is too short or has no number after those
        /// characters, Substring or Parse throws; the exception is logged and 0 is returned.
        /// </summary>
        public int GetRuneIndex()
        {
            try
            {
                string indexText = this.ItemType.ToString().Substring(4);
                return int.Parse(indexText);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error getting item description: " + ex);
            }

            return 0;
        }

        /// <summary>
        /// True only for SpecialEnvelope, SpecialJournal and SpecialKey. These use the "special"
        /// resource prefix and the specials image folder.
        /// </summary>
        public bool IsQuestItem()
        {
            switch (this.ItemType)
            {
                case XQConsts.ItemCardTypes.SpecialEnvelope:
                case XQConsts.ItemCardTypes.SpecialJournal:
                case XQConsts.ItemCardTypes.SpecialKey:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True for Rune1 through Rune15. This list decides which types GetRuneIndex and the rune
        /// naming are applied to.
        /// </summary>
        public bool IsRune()
        {
            switch (this.ItemType)
            {
                case XQConsts.ItemCardTypes.Rune1:
                case XQConsts.ItemCardTypes.Rune2:
                case XQConsts.ItemCardTypes.Rune3:
                case XQConsts.ItemCardTypes.Rune4:
                case XQConsts.ItemCardTypes.Rune5:
                case XQConsts.ItemCardTypes.Rune6:
                case XQConsts.ItemCardTypes.Rune7:
                case XQConsts.ItemCardTypes.Rune8:
                case XQConsts.ItemCardTypes.Rune9:
                case XQConsts.ItemCardTypes.Rune10:
                case XQConsts.ItemCardTypes.Rune11:
                case XQConsts.ItemCardTypes.Rune12:
                case XQConsts.ItemCardTypes.Rune13:
                case XQConsts.ItemCardTypes.Rune14:
                case XQConsts.ItemCardTypes.Rune15:
                    return true;
            }

            return false;
        }

        protected void InitStats(int goldAmount)
        {
            GameCardItemHelper.InitItem(this, goldAmount);
        }

        /// <summary>
        /// Returns false only when the defense dice list for this turn has at least one entry.
        /// Every other card, including one with only attack dice, reports true.
        /// </summary>
        public bool IsRemovedEndOfTurn()
        {
            if ((this.IncreaseDefenseDiceOneTurn != null) && (this.IncreaseDefenseDiceOneTurn.Count > 0))
            {
                return false;
            }

            return true;              
        }

        /// <summary>
        /// Attack dice are checked first, so a card with both lists filled reports only its attack
        /// dice. When neither list has entries, it returns null and sets diceType to Attack only
        /// because an out value must be assigned, so callers have to test the result for null.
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
