/*
 * Builds a hero's level-up summary once, in the constructor. It lays out a centred title with the
 * new level, the hero portrait on the left and a framed column on the right listing what this
 * level grants. The column walks seven gain positions in order (HP, MP, spell slots, then
 * abilities) and stacks only the available ones from top to bottom, each as an icon above a
 * caption.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class LevelUpPanel : CCNodeRGBA
    {
        /// <summary>
        /// Supplies the level, the portrait file and the upgrade checks; the panel keeps no other
        /// state.
        /// </summary>
        private Hero hero;


        public LevelUpPanel (Hero hero, float width, float height, float x, float y) : base ()
        {
            this.hero = hero;
            this.ContentSize = new CCSize (width, height);
            this.Position = new CCPoint (x, y);
            this.CascadeOpacityEnabled = true;

            this.CreateContents ();
        }

        private void CreateContents() {
            // actions
            float w = this.ContentSize.Width * 0.8f;
            float h = this.ContentSize.Height * 0.09f;
            float x = this.ContentSize.Width * 0.5f;
            float y = this.ContentSize.Height;
            // The title spans 0.8 of the width and the top 9% of the height, centred, with the
            // hero's level formatted into the gameLevelUp string.
            CCLabelBMFontFit lblAction = new CCLabelBMFontFit (UIHelper.FormatString (XRes.gameLevelUp, this.hero.CharLevel), "fonts/std-main-font-export.fnt", w, h, CCTextAlignment.Center);
            lblAction.AnchorPoint = new CCPoint (0.5f, 1.0f);
            lblAction.Position = new CCPoint (x, y);
            this.AddChild (lblAction);

            // header icon
            w = this.ContentSize.Width * 0.54f;
            h = this.ContentSize.Height * 0.92f;
            x = 0.0f;
            y = this.ContentSize.Height * 0.48f;
            CCSprite iconHeader = new CCSprite (UIHelper.CI (this.hero.GetImageFile ()));
            // The portrait is scaled uniformly to fit a 0.54w by 0.92h box and is anchored at its
            // left middle, 0.48h up.
            iconHeader.Scale = Math.Min (w / iconHeader.ContentSize.Width, h / iconHeader.ContentSize.Height);
            iconHeader.AnchorPoint = new CCPoint (0.0f, 0.5f);
            iconHeader.Position = new CCPoint (x, y);
            this.AddChild (iconHeader);
            // When the portrait's pixel width is narrower than the box, it shifts right by 30% of
            // the spare width, e.g. a 540 box and a 400 portrait give an offset of 42.
            if (w > iconHeader.ContentSizeInPixels.Width) {
                float dw = w - iconHeader.ContentSizeInPixels.Width;
                dw *= 0.3f;
                iconHeader.Position = new CCPoint (x + dw, y);
            }

            // upgrades
            x = this.ContentSize.Width * 0.97f;
            y = this.ContentSize.Height * 0.89f;
            w = this.ContentSize.Width * 0.44f;
            h = this.ContentSize.Height * 0.84f;
            // The gains column hangs from its top-right corner at (0.97w, 0.89h) and measures
            // 0.44w by 0.84h, with its background stretched per axis to that size.
            CCNodeRGBA pnlGains = new CCNodeRGBA ();
            pnlGains.ContentSize = new CCSize (w, h);
            pnlGains.Position = new CCPoint (x, y);
            pnlGains.AnchorPoint = new CCPoint (1.0f, 1.0f);
            this.AddChild (pnlGains);

            // panel background
            CCSprite spritePanel = new CCSprite ("controls/pnl-small");
            spritePanel.ScaleX = w / spritePanel.ContentSize.Width;
            spritePanel.ScaleY = h / spritePanel.ContentSize.Height;
            spritePanel.AnchorPoint = new CCPoint (0.0f, 0.0f);
            pnlGains.AddChild (spritePanel);

            // panel contents
            float iwh = Math.Min (w * 0.25f, h * 0.2f);
            float tw = w * 0.8f;
            float th = h * 0.07f;
            y = h * 0.88f;
            x = w * 0.5f;
            // Indexes 0 to 2 check HP, MP and slots. When that check fails, or for indexes 3 to 6,
            // the ability branch runs with spellIdx = i - 3, e.g. i = 5 checks ability 2.
            for (int i = 0; i < 7; i++) {
                bool isGainAvailable = false;
                bool isGainSpell = false;
                string iconFile = null;
                string upgradeText = null;
                if (i == 0 && this.hero.IsLevelUpgradeHP ()) {
                    isGainAvailable = true;
                    iconFile = "controls/stats-hp";
                    upgradeText = XRes.gameUpgradeHP;
                } else if (i == 1 && this.hero.IsLevelUpgradeMP ()) {
                    isGainAvailable = true;
                    iconFile = "controls/stats-mp";
                    upgradeText = XRes.gameUpgradeMP;
                } else if (i == 2 && this.hero.IsLevelUpgradeSlots ()) {
                    isGainAvailable = true;
                    iconFile = "controls/stats-slots";
                    upgradeText = XRes.gameUpgradeSlots;
                } else {
                    int spellIdx = i - 3;
                    bool isNew;
                    // isNew picks the new-ability caption over the improved-ability one; a null
                    // ability lookup leaves the gain hidden.
                    if (this.hero.IsLevelUpgradeAbility (spellIdx, out isNew)) {
                        GameCardSpell heroSpell = Zenvodor.XQuestRogueBase.Engine.HeroStatsHelper.GetHeroAbilityByIndex (this.hero, spellIdx);
                        if (heroSpell != null) {
                            isGainAvailable = true;
                            isGainSpell = true;
                            iconFile = heroSpell.GetImageFileName ();
                            if (isNew) {
                                upgradeText = XRes.gameUpgradeAbilityNew;
                            } else {
                                upgradeText = XRes.gameUpgradeAbility;
                            }
                        }
                    }
                }

                // An unavailable gain draws nothing and takes no height, so the shown rows stay
                // packed.
                if (isGainAvailable) {
                    // icon
                    CCSprite iconGain = new CCSprite (iconFile);
                    // Skips an icon whose texture has zero width, which would otherwise divide by
                    // zero.
                    if (iconGain.ContentSize.Width > 0.0f) {
                        iconGain.Scale = iwh / iconGain.ContentSize.Width;
                        iconGain.AnchorPoint = new CCPoint (0.5f, 1.0f);
                        iconGain.Position = new CCPoint (x, y);
                        pnlGains.AddChild (iconGain);
                    }

                    // spell icon holder
                    if (isGainSpell) {
                        CCSprite iconHolder = new CCSprite ("controls/icon-holder");
                        iconHolder.Scale = iwh / iconHolder.ContentSize.Width;
                        iconHolder.AnchorPoint = new CCPoint (0.5f, 1.0f);
                        iconHolder.Position = new CCPoint (x, y);
                        pnlGains.AddChild (iconHolder);
                    }

                    // text
                    y -= iwh + h * 0.02f;
                    CCLabelBMFontFit lblGain = new CCLabelBMFontFit (upgradeText, "fonts/std-main-font-export.fnt", tw, th, CCTextAlignment.Center);
                    lblGain.AnchorPoint = new CCPoint (0.5f, 1.0f);
                    lblGain.Position = new CCPoint (x, y);
                    pnlGains.AddChild (lblGain);
                    y -= th + h * 0.06f;
                }
            }

        }
    }
}
