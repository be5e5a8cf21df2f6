using System;
using System.Collections.Generic;
using System.Linq;

using Cocos2D;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.Common.Cocos2d.Controls;
using Microsoft.Xna.Framework.Input.Touch;

#if MONOANDROID
using Android.Util;
using Newtonsoft.Json;
#endif


namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    public class StatsDicePanel : CCNodeRGBA
    {
        //- constructor -----------------------
        public StatsDicePanel(float w, float h, float x, float y, 
            bool showSymbol, bool showSpecialEffect, string relativeSymbol,
            XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices,
            GameCardEquipmentSpecial specialEffect) : 
                this(w, h, x, y, showSymbol, showSpecialEffect, relativeSymbol,
                    diceType, dices, specialEffect, false, 0)
        {
        }

        public StatsDicePanel(float w, float h, float x, float y, 
            bool showSymbol, bool showSpecialEffect, string relativeSymbol,
            XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices,
            GameCardEquipmentSpecial specialEffect, 
                bool alwaysFixedDefense, int fixedDefenseValue)
            : base()
        {
            ContentSize = new CCSize(w, h);
            Position = new CCPoint(x, y);

            AnchorPoint = new CCPoint(0.0f, 1.0f);
            CascadeOpacityEnabled = true;

            CreateContents(showSymbol, showSpecialEffect, relativeSymbol, diceType, dices, specialEffect, 
                alwaysFixedDefense, fixedDefenseValue);
        }
        
        //- create contents ------------------
        private void CreateContents(bool showSymbol, bool showSpecialEffect, string relativeSymbol,
            XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> dices, GameCardEquipmentSpecial specialEffect,
            bool alwaysFixedDefense, int fixedDefenseValue)
        {
            float diceResultHeight = ContentSize.Height * 0.7f;
            float specialEffectSpacing = ContentSize.Height * 0.02f;
            float specialEffectHeight = ContentSize.Height - specialEffectSpacing - diceResultHeight;
            
            float symbolSize = Math.Min(ContentSize.Width * 0.22f, ContentSize.Height * 0.8f);
            float symbolSpacing = ContentSize.Width * 0.01f;

            var numOfDices = dices.Count;
            float itemHeight = diceResultHeight;
            float itemWidth = (ContentSize.Width - symbolSize - symbolSpacing) / numOfDices;
            float itemFinalSize = Math.Min(itemWidth, itemHeight);

            if (!showSpecialEffect || specialEffect == null)
            {
                //- adjust only height for dices panel -----
                ContentSize = new CCSize(ContentSize.Width, itemHeight);
            }

            
            //- draw symbol if required ---------------
            float itemX = 0;
            float itemY = ContentSize.Height;
            if (showSymbol)
            {
                string symbolName = null;
                switch (diceType)
                {
                    case XQConsts.DiceTypes.Attack:
                        symbolName = "controls/stats-attack";
                        break;
                    case XQConsts.DiceTypes.Defense:
                        symbolName = "controls/stats-defense";
                        break;
                }

                if (symbolName != null)
                {
                    var symbol = new CCSprite(UIHelper.CI(symbolName));
                    symbol.Scale = Math.Min(symbolSize / symbol.ContentSize.Width, symbolSize / symbol.ContentSize.Height);
                    symbol.AnchorPoint = new CCPoint(0.0f, 1.0f);
                    symbol.Position = new CCPoint(itemX, itemY);
                    AddChild(symbol);

                    if (diceType == XQConsts.DiceTypes.Defense)
                    {
                        if (alwaysFixedDefense || fixedDefenseValue > 0)
                        {
                            var itemValue = new CCLabelBMFontFit(fixedDefenseValue.ToString(),
                                "fonts/std-main-font-export.fnt",
                                symbolSize * 0.5f, symbolSize * 0.5f);
                            itemValue.AnchorPoint = new CCPoint(0.5f, 0.5f);
                            itemValue.Position = new CCPoint(itemX + symbolSize / 2, itemY - symbolSize / 2);
                            itemValue.Color = new CCColor3B(250, 200, 60);
                            AddChild(itemValue);
                        }
                    }

                    //- adjust X for next item -------
                    itemX += symbolSize;
                    itemX += symbolSpacing;
                }
            }


            //- optional relative symbol ---------------
            if (String.IsNullOrEmpty(relativeSymbol) == false)
            {
                var descWidth = ContentSize.Width * 0.18f;
                var descHeight = ContentSize.Height * 0.8f;
                var descSpacing = ContentSize.Width * 0.01f;
                var itemDesc = new CCLabelBMFontFit(relativeSymbol, "fonts/std-main-font-export.fnt", descWidth, descHeight);
                itemDesc.AnchorPoint = new CCPoint(0.0f, 0.5f);
                itemDesc.Position = new CCPoint(itemX, itemY - symbolSize / 2);
                itemDesc.Color = new CCColor3B(0, 0, 0);
                AddChild(itemDesc);

                //- adjust X for next item ---------
                itemX += itemDesc.ContentSizeInPixels.Width;
                itemX += descSpacing;
            }

            var firstItemX = itemX;
            var lastItemX = itemX;

            //- dice sprites ---------------------
            float diceSpacing = ContentSize.Width * 0.005f;
            itemY = ContentSize.Height - itemFinalSize / 2;
            for (int idx = 0; idx < numOfDices; idx++)
            {
                var diceSprite = GetDiceResultSprite(diceType, dices[idx]);
                if (diceSprite != null)
                {
                    var img = new CCSprite(UIHelper.CI(diceSprite));
                    img.Scale = itemFinalSize / img.ContentSize.Width;
                    img.AnchorPoint = new CCPoint(0.0f, 0.5f);
                    img.Position = new CCPoint(itemX, itemY);
                    AddChild(img);

                    //- adjust X for next item -----
                    itemX += img.ContentSizeInPixels.Width + diceSpacing;
                    lastItemX += img.ContentSizeInPixels.Width + diceSpacing;
                }
            }


            //- specific effect only if required -------
            itemY -= (itemFinalSize / 2);
            itemY -= specialEffectSpacing;

            itemX = firstItemX;
            if (showSpecialEffect && specialEffect != null)
            {
                itemFinalSize = specialEffectHeight;
                itemY -= itemFinalSize;

                var img = new CCSprite(UIHelper.CI("controls/stats-special"));
                img.Scale = itemFinalSize / img.ContentSize.Width;   
                img.AnchorPoint = new CCPoint(0f, 0f);
                img.Position = new CCPoint(itemX, itemY);
                AddChild(img);

                //- special description text -------
                var specialDescription = CardsHelper.GetEquipmentSpecialDescription(specialEffect);
                var labelSpecialWidth = ContentSize.Width - firstItemX - itemFinalSize - symbolSpacing;
                var labelSpecialHeight = specialEffectHeight * 0.8f;

                itemX = ContentSize.Width - labelSpecialWidth;
                var lblDescription = new CCLabelBMFontFit(specialDescription, "fonts/std-main-font-export.fnt", labelSpecialWidth, labelSpecialHeight);
                lblDescription.AnchorPoint = new CCPoint(0, 0);
                lblDescription.Position = new CCPoint(itemX, itemY);
                lblDescription.Color = new CCColor3B(0, 0, 0);
                AddChild(lblDescription);

                var lastSpecialItemX = firstItemX + itemFinalSize + symbolSpacing + lblDescription.ContentSizeInPixels.Width;
                if (lastSpecialItemX > lastItemX)
                {
                    lastItemX = lastSpecialItemX;
                }
            }

            //- adjust width to the longest item we have -----
            ContentSize = new CCSize(lastItemX, ContentSize.Height);
        }

        private string GetDiceResultSprite(XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor)
        {
            string prefix = null;
            string suffix = null;

            switch(diceType)
            {
                case XQConsts.DiceTypes.Attack:
                case XQConsts.DiceTypes.Spell:
                    prefix = "atk";
                    break;
                case XQConsts.DiceTypes.Defense:
                    prefix = "def";
                    break;
            }

            switch(diceColor)
            {
                case XQConsts.DiceColors.Yellow:
                    suffix = "a1";
                    break;
                case XQConsts.DiceColors.Green:
                    suffix = "b1";
                    break;
                case XQConsts.DiceColors.Red:
                    suffix = "c2";
                    break;
                case XQConsts.DiceColors.Violet:
                    suffix = "d3";
                    break;
            }

            if (prefix != null && suffix != null)
            {
                return "game/dice/dice-" + prefix + "-" + suffix;
            }
            return null;
        }
    }
}
