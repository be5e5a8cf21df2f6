/*
 * Shows a full-screen boss introduction over the game: a dimmed black backdrop, the boss's wrapped
 * text on the left, and a right-hand column with a heading, the boss icon and the boss name, plus
 * a tap-to-continue line at the bottom. The constructor sizes the panel and its inner node, then
 * CreateContents builds the children and fades them in. Closing is enabled only when that fade-in
 * ends. A tap then calls Close, which fades the panel out and ends in DoClose, which detaches the
 * panel and raises PanelClosed.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using System;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GameBossTextPanel : CCNodeRGBA
    {
        /// <summary>
        /// Raised by DoClose after the panel is detached, whether DoClose was reached through the
        /// fade-out sequence or through the fallback in Close.
        /// </summary>
        public event Action PanelClosed;

        /// <summary>
        /// Parent of every visible child; because cascading opacity is on, fading this one node
        /// fades the whole panel.
        /// </summary>
        CCNodeRGBA mainPanel;

        /// <summary>
        /// Set once by Close so that further taps during the fade-out cannot start a second closing
        /// sequence.
        /// </summary>
        bool isClosing;
        /// <summary>
        /// Stays false until the 0.6 second fade-in has finished, so taps during the fade-in are
        /// consumed without closing the panel.
        /// </summary>
        bool isCloseEnabed;

        public GameBossTextPanel(Chars.LevelCharacter bossEnemy, string bossText)
        {
            this.TouchEnabled = true;

            var winSize = CCDirector.SharedDirector.WinSize;
            float x = 0;
            float y = winSize.Height * 1f;
            float w = winSize.Width;
            float h = winSize.Height;
            this.ContentSize = winSize;
            this.Position = new CCPoint(0, winSize.Height * 1f);
            this.AnchorPoint = new CCPoint(0, 1);

            mainPanel = new CCNodeRGBA();
            mainPanel.ContentSize = new CCSize(w, h);
            mainPanel.Position = new CCPoint(x, y);
            mainPanel.AnchorPoint = new CCPoint(0, 1);
            mainPanel.CascadeOpacityEnabled = true;
            this.AddChild(mainPanel);

            CreateContents(bossEnemy, bossText);
        }

        private void CreateContents(Chars.LevelCharacter bossEnemy, string bossText)
        {
            var contentSize = mainPanel.ContentSize;

            var bgSprite = new CCSprite(UIHelper.CI("backgrounds/bg-black"));
            bgSprite.ScaleX = contentSize.Width / bgSprite.ContentSize.Width;
            bgSprite.ScaleY = contentSize.Height / bgSprite.ContentSize.Height;
            bgSprite.AnchorPoint = new CCPoint(0, 1);
            bgSprite.Position = new CCPoint(0, contentSize.Height);
            bgSprite.Opacity = 220;
            mainPanel.AddChild(bgSprite);

            bossText = UIHelper.FormatLongText(bossText);

            var bossPanelW = contentSize.Width * 0.18f;
            var xBossMargin = contentSize.Width * 0.02f;
            var xTextMargin = contentSize.Width * 0.05f;
            // Text column width is what remains after the boss column, two boss margins and the
            // text margin; for a 1000-wide panel: 1000 - 180 - 2*20 - 50 = 730.
            var textW = contentSize.Width - bossPanelW - xBossMargin * 2 - xTextMargin;
            var textH = contentSize.Height * 0.95f;
            var textX = xBossMargin;
            var textY = contentSize.Height * 0.97f;

            // The label's scale comes from a reference line of 8 capitals, 45 lowercase letters
            // and 10 spaces: the scale that makes that line exactly textW wide is applied to the
            // boss text.
            var tfFormat = new string('A', 8) + new string('a', 45) + new string(' ', 10);
            var tfLabel = new CCLabelBMFont(tfFormat, "fonts/std-spaced-font-export.fnt");
            var scaleFactor2 = textW / tfLabel.ContentSize.Width;

            var ccLabel = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", textW);
            ccLabel.Scale = scaleFactor2;
            ccLabel.SetString(bossText, true);
            ccLabel.AnchorPoint = new CCPoint(0, 1);
            ccLabel.Color = new CCColor3B(255, 255, 255);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);
            // Shrinks the text in steps of 0.015 until its pixel height fits within 95% of the
            // panel height. The check runs before each step, so after 15 steps the label keeps the
            // scale it reached even if it is still too tall. From a starting scale of 0.8, the
            // smallest possible scale is 0.8 - 0.225 = 0.575.
            for (var i = 0; i < 15; i++)
            {
                if (ccLabel.ContentSizeInPixels.Height <= textH)
                {
                    break;
                }
                ccLabel.Scale -= 0.015f;
                ccLabel.SetString(bossText, true);
            }

            // Centre of the right-hand column; with the 1000-wide example: 20 + 730 + 50 + 90 =
            // 890. The heading, icon and name are centred on this x.
            textX = xBossMargin + textW + xTextMargin + bossPanelW / 2f;
            textH = contentSize.Height * 0.08f;

            ccLabel = new Zenvodor.Common.Cocos2d.Controls.CCLabelBMFontFit(
                 Res.Strings.XRes.gameLevelBoss,
                "fonts/std-main-font-export.fnt",
                bossPanelW, textH);
            ccLabel.AnchorPoint = new CCPoint(0.5f, 1);
            ccLabel.Color = new CCColor3B(255, 225, 90);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);

            // The right-column items stack downward from the same top y. Each item moves the next
            // one down by the previous item's pixel height.
            textY -= ccLabel.ContentSizeInPixels.Height;

            var bossSprite = new CCSprite(UIHelper.CI(bossEnemy.GetIconFile()));
            // Scales the icon uniformly so its width matches the column width, which keeps its
            // aspect ratio.
            bossSprite.Scale = bossPanelW / bossSprite.ContentSize.Width;
            bossSprite.AnchorPoint = new CCPoint(0.5f, 1);
            bossSprite.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(bossSprite);

            textH = contentSize.Height * 0.09f;

            textY -= bossSprite.ContentSizeInPixels.Height;
            ccLabel = new Zenvodor.Common.Cocos2d.Controls.CCLabelBMFontFit(
                bossEnemy.Name,
                "fonts/std-main-font-export.fnt",
                bossPanelW, textH);
            ccLabel.AnchorPoint = new CCPoint(0.5f, 1);
            ccLabel.Color = new CCColor3B(255, 225, 90);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);

            textX = contentSize.Width / 2f;

            textW = contentSize.Width * 0.90f;
            textH = contentSize.Height * 0.045f;
            textY = contentSize.Height * 0.07f;

            ccLabel = new Zenvodor.Common.Cocos2d.Controls.CCLabelBMFontFit(
                 Res.Strings.XRes.stdTapContinue,
                "fonts/std-main-font-export.fnt",
                textW, textH);
            ccLabel.AnchorPoint = new CCPoint(0.5f, 1);
            ccLabel.Color = new CCColor3B(255, 225, 50);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);

            // Opacity starts at zero. When the fade-in completes, the sequence calls EnableClose.
            mainPanel.Opacity = 0;
            var action1 = new CCFadeIn(0.6f);
            var action2 = new CCCallFunc(EnableClose);

            var action = new CCSequence(action1, action2);
            mainPanel.RunAction(action);
        }

        private void EnableClose()
        {
            isCloseEnabed = true;
        }

        /// <summary>
        /// Returns true for every touch, so the panel claims all touches while it is shown; it
        /// closes only once closing is enabled.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            if (isCloseEnabed)
            {
                Close();
            }
            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher touchDispatchet = CCDirector.SharedDirector.TouchDispatcher;
            // The last argument makes the dispatcher swallow claimed touches, so controls beneath
            // the panel do not receive them.
            touchDispatchet.AddTargetedDelegate(this, (int)CTouchPriority.StdPanels, true);
        }

        public void Close()
        {
            try
            {
                if (!isClosing)
                {
                    isClosing = true;
                    this.StopAllActions();
                    var winSize = CCDirector.SharedDirector.WinSize;
                    var fadeOutAction = new CCFadeOut(0.7f);
                    var delayAction = new CCDelayTime(0.15f);
                    var setPositionAction = new CCCallFunc(DoClose);
                    var action = new CCSequence(fadeOutAction, delayAction, setPositionAction);

                    mainPanel.RunAction(action);
                }
            }
            catch
            {
                // If building or running the fade-out sequence throws, the panel is removed
                // immediately so PanelClosed is still raised.
                DoClose();
            }
        }

        /// <summary>
        /// Exceptions from removal are ignored so that listeners on PanelClosed are always
        /// notified.
        /// </summary>
        public virtual void DoClose()
        {
            try
            {
                this.RemoveFromParentAndCleanup(true);
            }
            catch
            {
            }
            if (PanelClosed != null)
            {
                PanelClosed();
            }
        }
    }
}
