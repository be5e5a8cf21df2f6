/*
 * Shows one hero's end-of-game result: the hero icon, with a death overlay when dead, then kill,
 * assist and XP counters, and an XP bar whose fill animates from the previous XP to the current
 * one. The constructor stores the hero and the result of XmlClone on its game stats, then
 * CreateContents lays everything out and finally starts CreateXPAnimation. When the hero gained a
 * level and is below level 10, the bar fills to 100% and then refills to the new level's progress.
 * After ANIM_DURATION_SEC the level label switches to the new level with a sound, and any
 * new-level description appears.
 */
using System;

using Cocos2D;

using Zenvodor.XQuest2Base.Common;

using Zenvodor.XQuest2Base.Scenes.Controls;

using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.Common.Cocos2d.Controls;
using XRes = Zenvodor.XQuest2Base.Res.Strings.XRes;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GameResultHeroPanel : CCNode
    {
        /// <summary>
        /// Length of each bar stage and of the delay before the level label updates.
        /// </summary>
        private const float ANIM_DURATION_SEC = 2f;

        private Hero hero;

        private GameHeroStats gameStats;

        /// <summary>
        /// Kept as a field because UpdateHeroLevel rewrites its text after the fill animation.
        /// </summary>
        private CCLabelBMFontFit labelHeroLevel;

        public GameResultHeroPanel(Hero hero, float x, float y, float w, float h)
        {
            this.hero = hero;
            // Every label and percentage reads from this result rather than from hero.GameStats
            // directly.
            this.gameStats = ObjectHelper<GameHeroStats>.XmlClone(hero.GameStats);

            this.ContentSize = new CCSize(w, h);
            this.AnchorPoint = new CCPoint(0, 1);
            this.Position = new CCPoint(x, y);

            this.CreateContents();
        }

        private void CreateContents()
        {
            //Hero icon
            float posX = 0;
            float posY = this.ContentSize.Height * 1.0f;
            // The icon is a square as tall as the panel, anchored at the top-left corner.
            float itemSize = this.ContentSize.Height * 1.0f;

            float labelY = 0;

            CCSprite iconSp = new CCSprite(UIHelper.CI(hero.GetIconFile()));
            iconSp.Scale = itemSize / iconSp.ContentSize.Width;
            iconSp.AnchorPoint = new CCPoint(0f, 1f);
            iconSp.Position = new CCPoint(posX, posY);
            this.AddChild(iconSp);

            if (hero.Status == LevelCharacter.CharStatuses.Dead)
            {
                CCSprite deathSp = new CCSprite(UIHelper.CI("game/controls/game-effect-death"));
                deathSp.Scale = itemSize * 0.8f / deathSp.ContentSize.Width;
                deathSp.AnchorPoint = new CCPoint(0.5f, 0.5f);
                // Centred over the icon at 80% of its size.
                deathSp.Position = new CCPoint(posX + (itemSize/2), posY - (itemSize/2));
                deathSp.Opacity = 210;
                this.AddChild(deathSp);
            }

            //Hero stats

            float boxSize = this.ContentSize.Width * 0.03f;
            float spaceSize = this.ContentSize.Width * 0.02f;
            // Splits what remains after the left margin box, the icon width and three gaps into
            // four equal columns; for a width of 800 and an icon 100 pixels wide: (800 - 24 - 100
            // - 48) / 4 = 157.
            itemSize = (this.ContentSize.Width - boxSize - iconSp.ContentSizeInPixels.Width - (3*spaceSize)) / 4;

            labelY = this.ContentSize.Height * 0.25f;

            posX = boxSize + iconSp.ContentSizeInPixels.Width;

            // The three counters share the top row, each one column wide and a quarter of the
            // panel tall, stepping right by one column plus a gap.
            CCLabelBMFontFit label1 = new CCLabelBMFontFit(XRes.gameResultKills + ": " + this.gameStats.KilledEnemies.Count,
                @"fonts/std-main-font-export.fnt",
                itemSize, labelY);
            label1.AnchorPoint = new CCPoint(0, 1);
            label1.Position = new CCPoint(posX, posY);
            label1.Color = new CCColor3B(50, 0, 0);
            this.AddChild(label1);

            posX += itemSize + spaceSize;

            CCLabelBMFontFit label2 = new CCLabelBMFontFit(XRes.gameResultAssists + ": " + this.gameStats.HurtEnemies.Count,
                @"fonts/std-main-font-export.fnt",
                itemSize, labelY);
            label2.AnchorPoint = new CCPoint(0, 1);
            label2.Position = new CCPoint(posX, posY);
            label2.Color = label1.Color;
            this.AddChild(label2);

            posX += itemSize + spaceSize;

            CCLabelBMFontFit label3 = new CCLabelBMFontFit(XRes.gameResultXP + ": +" + this.gameStats.XPEarned,
                @"fonts/std-main-font-export.fnt",
                itemSize, labelY);
            label3.AnchorPoint = new CCPoint(0, 1);
            label3.Position = new CCPoint(posX, posY);
            label3.Color = label1.Color;
            this.AddChild(label3);

            posY = this.ContentSize.Height * 0.6f;
            posX = boxSize + iconSp.ContentSizeInPixels.Width;
            // The XP bar spans two columns and sits below the counters, from 60% down to 20% of
            // the panel height.
            itemSize *= 2;
            labelY = this.ContentSize.Height * 0.4f;

            CCSprite xpPanel = new CCSprite(UIHelper.CI(@"game/controls/game-xp-bar"));
            xpPanel.ScaleX = itemSize / xpPanel.ContentSize.Width;
            xpPanel.ScaleY = labelY / xpPanel.ContentSize.Height;
            xpPanel.AnchorPoint = new CCPoint(0, 1);
            xpPanel.Position = new CCPoint(posX, posY);
            this.AddChild(xpPanel);

            // The fill is 88% by 68% of the frame and centred on it; with a horizontal change rate
            // and the midpoint at the left edge it grows left to right.
            var prgBarW = itemSize*0.88f;
            var prgBarH = labelY*0.68f;
            CCSprite prgFillSp = new CCSprite(UIHelper.CI(@"game/controls/game-xp-bar-fill"));
            var progress = new CCProgressTimer(prgFillSp);
            progress.Type = CCProgressTimerType.Bar;
            progress.BarChangeRate = new CCPoint(1, 0);
            progress.Midpoint = new CCPoint(0, 0.5f);
            progress.ScaleX = prgBarW / prgFillSp.ContentSize.Width;
            progress.ScaleY = prgBarH / prgFillSp.ContentSize.Height;
            progress.AnchorPoint = new CCPoint(0.5f, 0.5f);
            progress.Position = new CCPoint(posX + (itemSize/2), posY - (labelY/2));
            this.AddChild(progress);

            // Starts at the previous level; UpdateHeroLevel switches it to CharLevelNext.
            this.labelHeroLevel = new CCLabelBMFontFit(XRes.gameResultLevel + " " + this.gameStats.CharLevelPrevious,
                @"fonts/std-main-font-export.fnt",
                itemSize, labelY*0.5f);
            this.labelHeroLevel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.labelHeroLevel.Position = new CCPoint(posX + (itemSize/2), posY - (labelY/2));
            this.labelHeroLevel.Color = new CCColor3B(240, 220, 20);
            this.AddChild(labelHeroLevel);

            CCLabelBMFontFit labelNewLevel = null;

            // Only built for a level gain that has a description; placed right of the bar,
            // vertically centred on it, and hidden until the animation reveals it.
            if (this.gameStats.CharLevelNext > this.gameStats.CharLevelPrevious && !string.IsNullOrEmpty(this.gameStats.NewLevelDescription)) 
            {
                posX += itemSize + (2 * spaceSize);
                posY -= labelY / 2;
                labelY = this.ContentSize.Height * 0.26f;

                labelNewLevel = new CCLabelBMFontFit(this.gameStats.NewLevelDescription,
                    @"fonts/std-main-font-export.fnt",
                    itemSize, labelY);
                labelNewLevel.AnchorPoint = new CCPoint(0, 0.5f);
                labelNewLevel.Position = new CCPoint(posX, posY);
                labelNewLevel.Color = new CCColor3B(0,60,0);
                labelNewLevel.Visible = false;
                this.AddChild(labelNewLevel);
            }

            // labelNewLevel is null when no description label was created, and CreateXPAnimation
            // checks for that.
            CreateXPAnimation(progress, labelNewLevel);
        }

        private void CreateXPAnimation(CCProgressTimer prgBar, CCLabelBMFontFit labelNewLevel)
        {
            try
            {
                if (this.gameStats.CharLevelNext > this.gameStats.CharLevelPrevious)
                {
                    // Percent of the previous level already earned: with XPStartPrevLevel 100,
                    // XPNeededPrevLevel 200 and XPPrevious 150 the bar starts at 50.
                    float startPerc = (this.gameStats.XPPrevious - this.gameStats.XPStartPrevLevel) * 100f
                        / (this.gameStats.XPNeededPrevLevel - this.gameStats.XPStartPrevLevel);
                    float finishPerc = 100f;
                    CCProgressFromTo prgTrans = new CCProgressFromTo(ANIM_DURATION_SEC, startPerc, finishPerc);

                    // Below level 10 a second stage restarts the bar from 0 up to the new level's
                    // progress, and the level label and description change when the first stage
                    // ends; otherwise the bar only fills to 100.
                    if (this.hero.CharLevel < 10)
                    {
                        startPerc = 0;
                        finishPerc = (this.gameStats.XPCurrent - this.gameStats.XPStartCurrLevel) * 100f
                            / (this.gameStats.XPNeededCurrLevel - this.gameStats.XPStartCurrLevel);
                        CCProgressFromTo prgTrans2 = new CCProgressFromTo(ANIM_DURATION_SEC, startPerc, finishPerc);

                        prgBar.RunAction(new CCSequence(prgTrans, prgTrans2));

                        this.labelHeroLevel.RunAction(new CCSequence(new CCDelayTime(ANIM_DURATION_SEC), 
                            new CCCallFunc(UpdateHeroLevel)));

                        if (labelNewLevel != null)
                        {
                            labelNewLevel.RunAction(new CCSequence(new CCDelayTime(ANIM_DURATION_SEC), new CCShow()));
                        }
                    }
                    else
                    {
                        prgBar.RunAction(prgTrans);
                    }
                }
                else
                { 
                    // Without a level gain a single stage moves from the previous to the current
                    // percentage within the level.
                    float startPerc = (this.gameStats.XPPrevious - this.gameStats.XPStartPrevLevel) * 100f
                        / (this.gameStats.XPNeededPrevLevel - this.gameStats.XPStartPrevLevel);
                    float finishPerc = (this.gameStats.XPCurrent - this.gameStats.XPStartCurrLevel) * 100f
                        / (this.gameStats.XPNeededCurrLevel - this.gameStats.XPStartCurrLevel);

                    CCProgressFromTo prgTrans = new CCProgressFromTo(ANIM_DURATION_SEC, startPerc, finishPerc);

                    prgBar.RunAction(prgTrans);
                }
            }
            catch (Exception ex)
            {
                // Any error is only logged, leaving the bar as it was created.
                CCLog.Log("Error creating XP animation: " + ex);
            }
        }

        private void UpdateHeroLevel()
        { 
            try
            {
                // Errors setting the text are ignored so the level-up sound still plays.
                this.labelHeroLevel.Text = XRes.gameResultLevel + " " + this.gameStats.CharLevelNext;
            }
            catch
            {}

            UIHelper.PlayEffect(@"sounds/sfx/sfx_level_increase");
        }
    }
}
