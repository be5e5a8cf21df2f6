/*
 * Lays out one line of dice results for a stat: an optional attack or defense symbol with an
 * optional fixed defense number, an optional relative text symbol, and one die image per color in
 * the list. An equipment special icon with its description can follow in a row beneath the dice.
 * Everything is built once in the constructor, with positions advancing left to right through a
 * running x offset. The final ContentSize width is set to the widest extent actually drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class StatsDicePanel : CCNodeRGBA
    {
        #region default constructor

        /// <summary>
        /// Delegates with alwaysFixedDefense false and a fixed value of 0, so no fixed defense
        /// number is shown.
        /// </summary>
        public StatsDicePanel(float w, float h, float x, float y, bool showSymbol, bool showSpecialEffect, string relativeSymbol, XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices, GameCardEquipmentSpecial specialEffect)
            : this(w, h, x, y, showSymbol, showSpecialEffect, relativeSymbol, diceType, dices, specialEffect, false, 0) { }

        public StatsDicePanel(float w, float h, float x, float y, bool showSymbol, bool showSpecialEffect, string relativeSymbol, XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices, GameCardEquipmentSpecial specialEffect, bool alwaysFixedDefense, int fixedDefenseValue)
        {
            this.ContentSize = new CCSize(w, h);
            this.Position = new CCPoint(x, y);
            // Anchored at its top-left corner, so the layout works downward from the top edge.
            this.AnchorPoint = new CCPoint(0f, 1f);
            this.CascadeOpacityEnabled = true;
            CreateContents(showSymbol, showSpecialEffect, relativeSymbol, diceType, dices, specialEffect, alwaysFixedDefense, fixedDefenseValue);
        }

        #endregion

        #region main methods

        private void CreateContents(bool showSymbol, bool showSpecialEffect, string relativeSymbol, XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices, GameCardEquipmentSpecial specialEffect, bool alwaysFixedDefense, int fixedDefenseValue)
        {
            // The height splits into 70% for the dice row, a 2% gap and the rest for the special
            // row. For w 400 and h 100, baseMaxW is min(88, 80) = 80 and baseGapW is 4. With four
            // dice, diceW is (400 - 80 - 4) / 4 = 79, so diceSize is min(79, 70) = 70.
            float specialMaxH = this.ContentSize.Height * 0.7f;
            float specialGapH = this.ContentSize.Height * 0.02f;
            float stdMaxH = this.ContentSize.Height - specialGapH - specialMaxH;

            float baseMaxW = Math.Min(this.ContentSize.Width * 0.22f, this.ContentSize.Height * 0.8f);
            float baseGapW = this.ContentSize.Width * 0.01f;

            // properties

            int dicesCount = dices.Count;

            float itemH = specialMaxH;
            float diceW = (this.ContentSize.Width - baseMaxW - baseGapW) / dicesCount;
            float diceSize = Math.Min(diceW, itemH);

            // Without a shown special effect, the panel shrinks to the dice row height, and later
            // size-relative values use this new height.
            if (!showSpecialEffect || specialEffect == null)
                this.ContentSize = new CCSize(this.ContentSize.Width, itemH);

            // stats symbol

            float itemY = 0f;
            // itemY is the running x offset, and mainDY starts at the top edge.
            float mainDY = this.ContentSize.Height;

            // Spell dice get no symbol, and the offset advances only when a symbol is actually
            // drawn.
            if (showSymbol)
            {
                string symbolImg = null;
                if (diceType == XQConsts.DiceTypes.Attack)
                    symbolImg = "controls/stats-attack";
                else if (diceType == XQConsts.DiceTypes.Defense)
                    symbolImg = "controls/stats-defense";
                if (symbolImg != null)
                {
                    var stdStatsSymbol = new CCSprite(UIHelper.CI(symbolImg));
                    stdStatsSymbol.Scale = Math.Min(baseMaxW / stdStatsSymbol.ContentSize.Width, baseMaxW / stdStatsSymbol.ContentSize.Height);
                    stdStatsSymbol.AnchorPoint = new CCPoint(0f, 1f);
                    stdStatsSymbol.Position = new CCPoint(itemY, mainDY);
                    this.AddChild(stdStatsSymbol);

                    if (diceType == XQConsts.DiceTypes.Defense)
                    {
                        // A fixed value of 0 is drawn only when alwaysFixedDefense is set, while
                        // positive values always show, centered on the symbol.
                        if (alwaysFixedDefense || fixedDefenseValue > 0)
                        {
                            var valueLabel = new CCLabelBMFontFit(fixedDefenseValue.ToString(), "fonts/std-main-font-export.fnt", baseMaxW * 0.5f, baseMaxW * 0.5f);
                            valueLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
                            valueLabel.Position = new CCPoint(itemY + baseMaxW / 2f, mainDY - baseMaxW / 2f);
                            valueLabel.Color = new CCColor3B(250, 200, 60);
                            this.AddChild(valueLabel);
                        }
                    }

                    itemY += baseMaxW;
                    itemY += baseGapW;
                }
            }

            // relative symbol

            if (!string.IsNullOrEmpty(relativeSymbol))
            {
                float relSymbolW = this.ContentSize.Width * 0.18f;
                float relSymbolH = this.ContentSize.Height * 0.8f;
                float relSymbolG = this.ContentSize.Width * 0.01f;

                var relSymbol = new CCLabelBMFontFit(relativeSymbol, "fonts/std-main-font-export.fnt", relSymbolW, relSymbolH);
                relSymbol.AnchorPoint = new CCPoint(0f, 0.5f);
                relSymbol.Position = new CCPoint(itemY, mainDY - baseMaxW / 2f);
                this.AddChild(relSymbol);

                // The offset advances by the label's measured pixel width plus a 1% gap.
                itemY += relSymbol.ContentSizeInPixels.Width;
                itemY += relSymbolG;
            }

            // all dices

            float maxDelta = itemY;

            // maxDelta marks where the dice start and later aligns the special row; realMaxDelta
            // tracks the rightmost extent for the final width.
            float realMaxDelta = itemY;
            float divY = this.ContentSize.Width * 0.005f;

            // Dice are vertically centered half a die below the top edge.
            mainDY = this.ContentSize.Height - (diceSize / 2f);
            for (int di = 0; di < dicesCount; di++)
            {
                string diceImg = GetDiceResultSprite(diceType, dices[di]);
                // A die whose type or color has no sprite is skipped without leaving a gap.
                if (diceImg != null)
                {
                    var stdDiceResult = new CCSprite(UIHelper.CI(diceImg));
                    stdDiceResult.Scale = diceSize / stdDiceResult.ContentSize.Width;
                    stdDiceResult.AnchorPoint = new CCPoint(0f, 0.5f);
                    stdDiceResult.Position = new CCPoint(itemY, mainDY);
                    this.AddChild(stdDiceResult);
                    // Advances by the sprite's ContentSizeInPixels width plus divY, which is half
                    // a percent of the panel width.
                    itemY += stdDiceResult.ContentSizeInPixels.Width + divY;

                    realMaxDelta += stdDiceResult.ContentSizeInPixels.Width + divY;
                }
            }

            // special

            mainDY -= diceSize / 2f;
            // mainDY now sits below the dice row and the gap, at the top of the special row.
            mainDY -= specialGapH;

            itemY = maxDelta;
            if (showSpecialEffect && specialEffect != null)
            {
                // The special icon is square with side stdMaxH and is bottom-anchored under the
                // first die.
                diceSize = stdMaxH;
                mainDY -= diceSize;

                var statsSpInfo = new CCSprite(UIHelper.CI("controls/stats-special"));
                statsSpInfo.Scale = diceSize / statsSpInfo.ContentSize.Width;
                statsSpInfo.AnchorPoint = new CCPoint(0f, 0f);
                statsSpInfo.Position = new CCPoint(itemY, mainDY);
                this.AddChild(statsSpInfo);

                string descr = CardsHelper.GetEquipmentSpecialDescription(specialEffect);

                float textMaxW = this.ContentSize.Width - maxDelta - diceSize - baseGapW;
                float textMaxH = stdMaxH * 0.8f;

                // This equals maxDelta + diceSize + baseGapW, so the description starts just right
                // of the special icon and is fitted to the remaining width and 80% of the row
                // height.
                itemY = this.ContentSize.Width - textMaxW;

                var descrLabel = new CCLabelBMFontFit(descr, "fonts/std-main-font-export.fnt", textMaxW, textMaxH);
                descrLabel.AnchorPoint = new CCPoint(0f, 0f);
                descrLabel.Position = new CCPoint(itemY, mainDY);
                this.AddChild(descrLabel);

                // If the description reaches farther right than the dice, it sets the final width.
                float itemX = maxDelta + diceSize + baseGapW + descrLabel.ContentSizeInPixels.Width;
                if (itemX > realMaxDelta)
                    realMaxDelta = itemX;
            }

            // The width becomes the used extent rather than the requested w, while the height
            // keeps its current value.
            this.ContentSize = new CCSize(realMaxDelta, this.ContentSize.Height);
        }

        #endregion

        #region dices info

        /// <summary>
        /// Builds game/dice/dice- plus a type code, a dash and a color code, with Attack and Spell
        /// sharing atk. Defense with Green gives game/dice/dice-def-b1, and any unmapped type or
        /// color returns null.
        /// </summary>
        private string GetDiceResultSprite(XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor)
        {
            string dtStr = null;
            string dcStr = null;
            if (diceType == XQConsts.DiceTypes.Attack || diceType == XQConsts.DiceTypes.Spell)
                dtStr = "atk";
            else if (diceType == XQConsts.DiceTypes.Defense)
                dtStr = "def";
            if (diceColor == XQConsts.DiceColors.Blue)
                dcStr = "a1";
            else if (diceColor == XQConsts.DiceColors.Green)
                dcStr = "b1";
            else if (diceColor == XQConsts.DiceColors.Red)
                dcStr = "c2";
            else if (diceColor == XQConsts.DiceColors.Violet)
                dcStr = "d3";
            if (dtStr != null && dcStr != null)
                return "game/dice/dice-" + dtStr + "-" + dcStr;
            return null;
        }

        #endregion
    }
}
