/*
 * Displays the details of one spell card inside a fixed-size panel and offers an action button
 * that depends on the mode. The constructor builds a stretched background and an empty contents
 * node once. Each SetCurrentItem call records the card and mode, rebuilds everything inside the
 * contents node from scratch, and fades it in. The layout runs top-down with a shared ypos cursor:
 * name, icon with magic cost, gold price, description and dice parameters, with the button near
 * the bottom. A tap raises ActionTapped with the card and mode, and the subscriber performs the
 * actual purchase, sale or confirmation.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class GameSpellDetailsPanel : CCNodeRGBA
    {
        /// <summary>
        /// Setting these public fields directly does not rebuild the display; only SetCurrentItem
        /// does.
        /// </summary>
        public GameCardSpell CurrentItem = null;
        public SpellDetailsModes DetailMode = SpellDetailsModes.InventoryItem;
        CCNodeRGBA contentsPanel = null;
        CDControlButton btnAction = null;

        /// <summary>
        /// The handler also receives the mode, so one subscriber can tell a buy tap from a sell or
        /// display tap.
        /// </summary>
        public delegate void ActionTappedDelegate(GameCardSpell item, SpellDetailsModes detailMode);
        public event ActionTappedDelegate ActionTapped;

        /// <summary>
        /// InventoryItem shows no action button. BuyShopItem and SellShopItem show one only when
        /// the card allows it. DisplayItem always shows an OK button.
        /// </summary>
        public enum SpellDetailsModes
        {
            InventoryItem,
            BuyShopItem,
            SellShopItem,
            DisplayItem,
        }

        public GameSpellDetailsPanel(float width, float height, float x, float y)
        {
            ContentSize = new CCSize(width, height);
            AnchorPoint = new CCPoint(0f, 1f);
            Position = new CCPoint(x, y);
            // Opacity cascades to children, so the fade-in in CreateContents reaches every
            // element.
            CascadeOpacityEnabled = true;

            CreatePanels();
        }

        /// <summary>
        /// Only an enabled action button counts as a hit. With no button, or if the hit test
        /// throws, the result is false.
        /// </summary>
        public bool IsTouchInside(CCTouch touch)
        {
            try
            {
                if (btnAction != null && btnAction.Enabled && btnAction.IsTouchInside(touch))
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public void SetCurrentItem(GameCardSpell item, SpellDetailsModes detailMode)
        {
            CurrentItem = item;
            DetailMode = detailMode;
            // Rebuilds the whole contents node. Passing null clears it and leaves only the
            // background.
            CreateContents();
        }

        void CreatePanels()
        {
            CCSprite panel = new CCSprite(UIHelper.CI("controls/pnl-large"));
            // Non-uniform scaling stretches the background texture to exactly the panel's size.
            panel.ScaleX = ContentSize.Width / panel.ContentSize.Width;
            panel.ScaleY = ContentSize.Height / panel.ContentSize.Height;
            panel.AnchorPoint = new CCPoint(0f, 0f);
            AddChild(panel);

            contentsPanel = new CCNodeRGBA();
            contentsPanel.ContentSize = ContentSize;
            contentsPanel.AnchorPoint = new CCPoint(0f, 0f);
            // Card elements go into this child node rather than the panel itself, so one
            // RemoveAllChildrenWithCleanup clears them and leaves the background alone.
            contentsPanel.CascadeOpacityEnabled = true;
            AddChild(contentsPanel);
        }

        void CreateContents()
        {
            // Removes the previous card's nodes, and their running actions, before the new layout.
            contentsPanel.RemoveAllChildrenWithCleanup(true);

            if (CurrentItem != null)
            {
                CCSize size = ContentSize;
                float hspace, xpos, ypos, width, height;

                // имя предмета
                hspace = ContentSize.Width * 0.13f;
                xpos = ContentSize.Width / 2;
                ypos = ContentSize.Height * 0.94f;
                // The name, icon and price share a margin of 13% of the width on each side, which
                // leaves 74% for the title.
                width = ContentSize.Width - hspace * 2;
                height = ContentSize.Height * 0.06f;

                CCLabelBMFontFit label = new CCLabelBMFontFit(
                    CurrentItem.Name + " " + CurrentItem.SpellLevel,
                    "fonts/std-main-font-export.fnt", width, height,
                    CCTextAlignment.Center);
                label.AnchorPoint = new CCPoint(0.5f, 1f);
                label.Position = new CCPoint(xpos, ypos);
                label.Color = new CCColor3B(243, 213, 50);
                contentsPanel.AddChild(label);

                // Moves the cursor below the name row with a 2% gap.
                ypos -= (height + ContentSize.Height * 0.02f);

                // иконка
                xpos = hspace;
                // The icon is square and takes the smaller limit: a 400×600 panel gives min(100,
                // 120) = 100.
                float sizeicon = Math.Min(ContentSize.Width * 0.25f, ContentSize.Height * 0.2f);

                CCSprite sic = new CCSprite(UIHelper.CI(CurrentItem.GetImageFileName()));
                // A sprite whose texture has zero width is skipped, which also avoids dividing by
                // zero in the scale. The holder frame is still drawn.
                if (sic.ContentSize.Width > 0f)
                {
                    sic.Scale = sizeicon / sic.ContentSize.Width;
                    sic.AnchorPoint = new CCPoint(0f, 1f);
                    sic.Position = new CCPoint(xpos, ypos);
                    contentsPanel.AddChild(sic);
                }

                // Added after the icon at the same spot, so the frame draws on top of it.
                CCSprite picon = new CCSprite("controls/icon-holder");
                picon.Scale = sizeicon / picon.ContentSize.Width;
                picon.AnchorPoint = new CCPoint(0f, 1f);
                picon.Position = new CCPoint(xpos, ypos);
                contentsPanel.AddChild(picon);

                // The magic cost sits to the right of the icon, 5% of the width away, as an mp
                // sprite followed by the number. A zero or negative cost shows nothing.
                if (CurrentItem.MagicCost > 0)
                {
                    float xtop = ypos;
                    float sizemp = Math.Min(ContentSize.Width * 0.09f, ContentSize.Height * 0.08f);
                    xpos += sizeicon + ContentSize.Width * 0.05f;
                    CCSprite pmp = new CCSprite(UIHelper.CI("controls/stats-mp"));
                    pmp.Scale = sizemp / pmp.ContentSize.Height;
                    pmp.AnchorPoint = new CCPoint(0f, 1f);
                    pmp.Position = new CCPoint(xpos, xtop);
                    contentsPanel.AddChild(pmp);
                    xpos += pmp.ContentSizeInPixels.Width + ContentSize.Width * 0.001f;

                    // The cost number is vertically centred on a point half the mp sprite's height
                    // below the icon's top.
                    xtop -= pmp.ContentSizeInPixels.Height / 2f;
                    float mpwidth = ContentSize.Width * 0.04f;
                    float mpheight = pmp.ContentSizeInPixels.Height * 0.75f;

                    CCLabelBMFontFit label2 = new CCLabelBMFontFit(
                        CurrentItem.MagicCost.ToString(),
                        "fonts/std-main-font-export.fnt", mpwidth, mpheight);
                    label2.AnchorPoint = new CCPoint(0f, 0.5f);
                    label2.Position = new CCPoint(xpos, xtop);
                    contentsPanel.AddChild(label2);
                }

                // The cursor moves to the icon's bottom edge; the magic-cost row sits beside the
                // icon and adds no height.
                ypos -= sizeicon;

                // цена
                if (!CurrentItem.IsHeroAbility && CurrentItem.GoldCost > 0)
                {
                    // The price row is right-aligned at the right margin, with its bottom on the
                    // cursor. The gold icon is sized to 60% of the spell icon.
                    float hsizeicon, hheight, hwidth;

                    hsizeicon = sizeicon * 0.6f;
                    hheight = sizeicon * 0.45f;
                    hwidth = ContentSize.Width * 0.32f;

                    xpos = ContentSize.Width - hspace;
                    CCLabelBMFontFit label2 = new CCLabelBMFontFit(
                        GetItemAmount(),
                        "fonts/std-main-font-export.fnt", hwidth, hheight);
                    label2.AnchorPoint = new CCPoint(1f, 0f);
                    label2.Position = new CCPoint(xpos, ypos);
                    contentsPanel.AddChild(label2);

                    // The gold icon is placed left of the amount, 1% of the width away, measured
                    // from the label's actual width.
                    xpos -= label2.ContentSizeInPixels.Width + ContentSize.Width * 0.01f;
                    CCSprite picon2 = new CCSprite(UIHelper.CI("controls/icon-gold"));
                    picon2.Scale = hsizeicon / picon2.ContentSize.Width;
                    picon2.AnchorPoint = new CCPoint(1f, 0f);
                    picon2.Position = new CCPoint(xpos, ypos);
                    contentsPanel.AddChild(picon2);

                    // This extra 2% gap is added only when a price row exists.
                    ypos -= ContentSize.Height * 0.02f;
                }

                ypos -= (ContentSize.Height * 0.02f);

                XQConsts.DiceTypes diceType;
                bool isDiceAdd;
                // A null list means the spell has no dice parameters. It decides both the
                // description's font scale and whether the dice panel appears.
                List<XQConsts.DiceColors> diceParams = CurrentItem.Effect.GetDiceParameter(out diceType, out isDiceAdd);

                // описание
                if (!string.IsNullOrWhiteSpace(CurrentItem.Description))
                {
                    xpos = size.Width * 0.5f;
                    // The font scale makes this 17-character sample exactly fill the title width.
                    // When dice are shown, the 23-character sample gives a smaller scale, so the
                    // description text is smaller.
                    string schk = new string('A', 3) + new string('a', 14);
                    if (diceParams != null)
                    {
                        schk = new string('A', 5) + new string('a', 18);
                    }
                    CCLabelBMFont labelchk = new CCLabelBMFont(schk, "fonts/std-spaced-font-export.fnt");

                    // width still holds the name row's value (74% of the panel), since nothing
                    // after it changes that variable.
                    float scalefont = width / labelchk.ContentSize.Width;
                    CCLabelBMFont label2 = new CCLabelBMFont(
                        UIHelper.FormatStringForUI(CurrentItem.Description),
                        "fonts/std-spaced-font-export.fnt",
                        width, CCTextAlignment.Center);
                    label2.AnchorPoint = new CCPoint(0.5f, 1f);
                    label2.Scale = scalefont;
                    label2.Position = new CCPoint(xpos, ypos);
                    contentsPanel.AddChild(label2);
                }

                // заклинание - параметры заклинания
                if (diceParams != null)
                {
                    // The dice panel sits at a fixed spot: its top is at 42% of the panel's height
                    // and it is 18% tall, whatever the cursor holds.
                    width = size.Width - hspace * 2;
                    height = size.Height * 0.18f;
                    xpos = size.Width * 0.5f;
                    ypos = size.Height * 0.42f;

                    StatsDicePanel sdPanel = new StatsDicePanel(width, height, xpos, ypos,
                        false, false, isDiceAdd ? "+" : null, diceType, diceParams, null);
                    // A uniform scale picks the tighter ratio so both limits hold. For example, a
                    // 300×90 box and a 600×120 panel give min(0.5, 0.75) = 0.5.
                    sdPanel.Scale = Math.Min(width / sdPanel.ContentSize.Width, height / sdPanel.ContentSize.Height);
                    sdPanel.AnchorPoint = new CCPoint(0.5f, 1f);
                    contentsPanel.AddChild(sdPanel);
                }

                // действие
                if (IsActionEnabled())
                {
                    // Each mode that shows a button replaces this blank text: Buy gets purchase,
                    // Sell gets sell, Display gets OK.
                    string btext = @" ";
                    if (DetailMode == SpellDetailsModes.BuyShopItem)
                    {
                        btext = Res.Strings.XRes.itemPurchase;
                    }

                    if (DetailMode == SpellDetailsModes.SellShopItem)
                    {
                        btext = Res.Strings.XRes.itemSell;
                    }

                    if (DetailMode == SpellDetailsModes.DisplayItem)
                    {
                        btext = Res.Strings.XRes.stdOK;
                    }

                    width = ContentSize.Width * 0.7f;
                    height = ContentSize.Height * 0.15f;
                    xpos = ContentSize.Width / 2;
                    // The button's y is half its height above 6% of the panel height. If the
                    // button is positioned by its centre, its bottom edge sits at that 6% mark.
                    ypos = ContentSize.Height * 0.06f + height / 2;

                    btnAction = UIHelper.CreateFixedSizeButton("controls/button-std",
                        width, height, xpos, ypos, btext);
                    btnAction.OnButtonTap += new CCButtonTapDelegate(btnAction_OnButtonTap);
                    contentsPanel.AddChild(btnAction);
                }

                // Contents start fully transparent and fade in over 0.6 s; cascading opacity
                // carries the fade to every child.
                contentsPanel.Opacity = 0;
                CCFadeIn faction = new CCFadeIn(0.6f);
                contentsPanel.RunAction(faction);
            }
        }

        /// <summary>
        /// Sell mode requires IsSellable and buy mode IsPurchasable. Inventory mode never shows a
        /// button, and DisplayItem falls through to true.
        /// </summary>
        bool IsActionEnabled()
        {
            if (DetailMode == SpellDetailsModes.SellShopItem)
            {
                return CurrentItem.IsSellable;
            }

            if (DetailMode == SpellDetailsModes.BuyShopItem)
            {
                return CurrentItem.IsPurchasable;
            }

            if (DetailMode == SpellDetailsModes.InventoryItem)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sell mode shows GetSellCost instead of GoldCost. The format groups thousands with the
        /// current culture's separator, so 12500 becomes "12,500" under an English culture.
        /// </summary>
        string GetItemAmount()
        {
            int amount = 0;
            if (DetailMode == SpellDetailsModes.SellShopItem)
            {
                amount = CurrentItem.GetSellCost();
            }
            else
            {
                amount = CurrentItem.GoldCost;
            }

            return amount.ToString(@"#,##0");
        }

		private void btnAction_OnButtonTap(object sender)
        {
            // Raises the event only when there is a subscriber and a card, passing the mode set by
            // the last SetCurrentItem.
            if (ActionTapped != null && CurrentItem != null)
            {
                ActionTapped(CurrentItem, DetailMode);
            }
		}
	}
}
