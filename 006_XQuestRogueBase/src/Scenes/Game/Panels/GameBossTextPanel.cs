/*
 * Shows a full-screen overlay that introduces a boss: a dimmed background, the boss text wrapped
 * on the left, and a right-hand column with a heading, the boss image and the boss name, plus a
 * tap prompt at the bottom. If there is no boss text, the right-hand column is centred on the
 * screen instead. The constructor sizes the node to the window and builds everything inside one
 * child container whose opacity cascades, so one fade on that container fades all of its contents.
 * Touches are swallowed at info-popup priority, but a tap closes the panel only once the
 * 0.6-second fade-in has finished. Close fades the container out, and DoClose then removes the
 * panel and raises PanelClosed.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    /// <summary>
    /// Panel for displaying Boss text.
    /// </summary>
    public class GameBossTextPanel : CCNodeRGBA
    {
        #region events

        /// <summary>
        /// Raised when the panel has been closed.
        /// </summary>
        public event Action PanelClosed;

        #endregion

        #region fields

        /// <summary>
        /// Holds all visible content; CascadeOpacityEnabled lets the fade-in and fade-out actions
        /// run on it reach every child.
        /// </summary>
        private CCNodeRGBA mainPanel;
        /// <summary>
        /// Set by the first Close call so that later taps don't start a second fade-out sequence.
        /// </summary>
        private bool isClosing;
        /// <summary>
        /// Stays false until the fade-in sequence calls EnableClose, so taps during the fade-in are
        /// ignored.
        /// </summary>
        private bool isCloseEnabed;

        #endregion

        #region ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameBossTextPanel(LevelCharacter bossEnemy, string bossText)
        {
            // Enables touch handling; the touch registration itself goes through the
            // RegisterWithTouchDispatcher override below.
            TouchEnabled = true;

            CCSize sdw = CCDirector.SharedDirector.WinSize;
            float width = sdw.Width;
            float height = sdw.Height;

            float x = 0;
            float y = height;

            width = sdw.Width;
            height = sdw.Height;
            // The panel covers the whole window, and its top-left anchor at (0, window height)
            // puts it flush with the top-left of the screen.
            this.ContentSize = new CCSize(width, height);
            this.Position = new CCPoint(0, sdw.Height);
            this.AnchorPoint = new CCPoint(0, 1);

            mainPanel = new CCNodeRGBA();
            mainPanel.ContentSize = new CCSize(width, height);
            // (0, height) with a top-left anchor is the top-left corner of this panel's own
            // content area, so the container covers the panel exactly.
            mainPanel.Position = new CCPoint(x, y);
            mainPanel.AnchorPoint = new CCPoint(0, 1);
            mainPanel.CascadeOpacityEnabled = true;

            this.AddChild(mainPanel);

            CreateContents(bossEnemy, bossText);
        }

        private void CreateContents(LevelCharacter bossEnemy, string bossText)
        {
            CCSize containerContentSize = mainPanel.ContentSize;

            // Background
            CCSprite bg = new CCSprite(UIHelper.CI("backgrounds/bg-black"));
            // The black background is stretched separately on each axis to fill the container;
            // opacity 220 of 255 leaves the scene behind faintly visible.
            bg.ScaleX = containerContentSize.Width / bg.ContentSize.Width;
            bg.ScaleY = containerContentSize.Height / bg.ContentSize.Height;
            bg.AnchorPoint = new CCPoint(0, 1);
            bg.Position = new CCPoint(0, containerContentSize.Height);
            bg.Opacity = 220;
            mainPanel.AddChild(bg);

            // These are layout fractions of the container: the right column is 40% wide, its image
            // may take up to 70% of the height, and the paddings are 2% and 3% of the width.
            float slotWidth = containerContentSize.Width * 0.4f;
            float slotHeight = containerContentSize.Height * 0.7f;
            float slotPadding = containerContentSize.Width * 0.02f;
            float charSlotPadding = containerContentSize.Width * 0.03f;

            // Boss text
            float innerBossStringWidth = (containerContentSize.Width - slotWidth - slotPadding * 2 - charSlotPadding);
            // The text column width above is what remains after the right column, both outer
            // paddings and the gap between columns; for an 800-wide container that is 800 − 320 −
            // 2×16 − 24 = 424. The text height is capped here at 95% of the container.
            float bossStringMaxHeight = containerContentSize.Height * 0.95f;

            // Both columns start 3% below the top edge, and the text column starts at the left
            // padding.
            float btx = slotPadding;
            float bty = containerContentSize.Height * 0.97f;

            if (!string.IsNullOrWhiteSpace(bossText))
            {
                bossText = UIHelper.FormatLongText(bossText);

                // No change string used to calculate inner slot height
                CCLabelBMFont labelWidth = new CCLabelBMFont(
                    new string('A', 5) + new string('a', 25) + new string(' ', 6), "fonts/std-spaced-font-export.fnt");

                // The scale makes a fixed 36-character reference string (5 capitals, 25 lowercase,
                // 6 spaces) span exactly the column width, so the text size does not depend on how
                // long the boss text is.
                float scale = innerBossStringWidth / labelWidth.ContentSize.Width;

                CCLabelBMFont labelBossString = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", innerBossStringWidth);
                labelBossString.Scale = scale;
                labelBossString.SetString(bossText, true);
                labelBossString.AnchorPoint = new CCPoint(0, 1);
                labelBossString.Color = new CCColor3B(255, 255, 255);
                labelBossString.Position = new CCPoint(btx, bty);
                mainPanel.AddChild(labelBossString);

                // While the rendered text is taller than the 95% cap, the scale shrinks by 0.015
                // and the string is set again; this happens at most 15 times (0.225 in total). The
                // loop stops as soon as the text fits, and if it still overflows after 15 steps it
                // is left that way.
                for (int i = 0; i < 15; i++)
                {
                    if (labelBossString.ContentSizeInPixels.Height > bossStringMaxHeight)
                    {
                        labelBossString.Scale -= 0.015f;
                        labelBossString.SetString(bossText, true);
                    }
                    else
                        break;
                }

                // With text present, the right column is centred at the end of the text column
                // plus the gap plus half the column width; in the 800-wide example that is 16 +
                // 424 + 24 + 160 = 624.
                btx = slotPadding + innerBossStringWidth + charSlotPadding + slotWidth / 2;
            }
            else
                btx = containerContentSize.Width / 2;

            float labelClassNameMaxHeight = containerContentSize.Height * 0.05f;
            // The heading is fitted within the column width and 5% of the height; bty then drops
            // by its rendered height so the image sits directly under it.
            CCLabelBMFontFit labelClassName = new CCLabelBMFontFit(XRes.gameLevelBoss, "fonts/std-main-font-export.fnt", slotWidth, labelClassNameMaxHeight);
            labelClassName.AnchorPoint = new CCPoint(0.5f, 1);
            labelClassName.Color = new CCColor3B(255, 225, 90);
            labelClassName.Position = new CCPoint(btx, bty);
            mainPanel.AddChild(labelClassName);
            bty -= labelClassName.ContentSizeInPixels.Height;

            // character
            CCSprite charSprite = new CCSprite(UIHelper.CI(bossEnemy.GetImageFile()));
            float scaleX = slotWidth / charSprite.ContentSize.Width;
            float scaleY = slotHeight / charSprite.ContentSize.Height;
            // Taking the smaller of the two ratios keeps the image's aspect ratio while it fits
            // inside the 40% × 70% slot.
            charSprite.Scale = Math.Min(scaleX, scaleY);
            charSprite.AnchorPoint = new CCPoint(0.5f, 1);
            charSprite.Position = new CCPoint(btx, bty);
            mainPanel.AddChild(charSprite);

            labelClassNameMaxHeight = containerContentSize.Height * 0.06f;
            // bty moves below the scaled image for the name label, which may take up to 6% of the
            // height.
            bty -= charSprite.ContentSizeInPixels.Height;

            CCLabelBMFontFit labelEnemyName = new CCLabelBMFontFit(bossEnemy.Name, "fonts/std-main-font-export.fnt", slotWidth, labelClassNameMaxHeight);
            labelEnemyName.AnchorPoint = new CCPoint(0.5f, 1);
            labelEnemyName.Color = new CCColor3B(255, 225, 90);
            labelEnemyName.Position = new CCPoint(btx, bty);
            mainPanel.AddChild(labelEnemyName);

            // OK to Tap
            btx = containerContentSize.Width / 2;
            // The tap prompt ignores the columns: it is centred horizontally, up to 90% of the
            // width, with its top edge at 7% of the height.
            slotWidth = containerContentSize.Width * 0.9f;
            bty = containerContentSize.Height * 0.07f;
            labelClassNameMaxHeight = containerContentSize.Height * 0.045f;

            CCLabelBMFontFit labelTapOK = new CCLabelBMFontFit(XRes.stdTapContinue, "fonts/std-main-font-export.fnt", slotWidth, labelClassNameMaxHeight);
            labelTapOK.AnchorPoint = new CCPoint(0.5f, 1);
            labelTapOK.Color = new CCColor3B(255, 225, 50);
            labelTapOK.Position = new CCPoint(btx, bty);
            mainPanel.AddChild(labelTapOK);

            // Opacity starts at 0 so the fade-in is visible; the CCCallFunc runs only after the
            // 0.6-second fade completes, and that is when taps start closing the panel.
            mainPanel.Opacity = 0;
            CCFadeIn actionFadeIn = new CCFadeIn(0.6f);
            CCCallFunc finishedFadeIn = new CCCallFunc(EnableClose);
            mainPanel.RunAction(new CCSequence(actionFadeIn, finishedFadeIn));
        }

        private void EnableClose()
        {
            isCloseEnabed = true;
        }

        /// <summary>
        /// Touch began event.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            // Returns true in every case, so the touch is claimed even before closing is enabled.
            if (isCloseEnabed)
            {
                Close();
            }

            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registered as a targeted delegate at INFO_POPUP priority with touch swallowing, so
            // touches claimed here are not passed on to other targeted handlers.
            touchDispatcher.AddTargetedDelegate(this, (int)Priority.INFO_POPUP, true);
        }

        #endregion

        #region fade actions

        /// <summary>
        /// Close using fade out.
        /// </summary>
        public void Close()
        {
            // If setting up the fade-out throws, the catch closes immediately so that PanelClosed
            // is still raised.
            try
            {
                // Calls after the first one do nothing.
                if (!isClosing)
                {
                    isClosing = true;

                    StopAllActions();

                    CCSize sdw = CCDirector.SharedDirector.WinSize;

                    // Execute the three actions in sequence
                    CCFadeOut actionFadeOut = new CCFadeOut(0.7f);
                    CCDelayTime delay = new CCDelayTime(0.15f);
                    CCCallFunc transitionFinished = new CCCallFunc(DoClose);
                    // Fades out over 0.7 seconds, waits 0.15 seconds, then calls DoClose, so
                    // removal and the PanelClosed event come about 0.85 seconds after Close.
                    CCSequence sequence = new CCSequence(actionFadeOut, delay, transitionFinished);

                    mainPanel.RunAction(sequence);
                }
            }
            catch { DoClose(); }
        }

        /// <summary>
        /// Removes the panel and raises PanelClosed.
        /// </summary>
        public virtual void DoClose()
        {
            try
            {
                // Errors during removal are ignored so that PanelClosed is raised regardless.
                this.RemoveFromParentAndCleanup(true);
            }
            catch { }

            // The null check covers the case where no handler is subscribed.
            if (PanelClosed != null)
                PanelClosed();
        }

        #endregion
    }
}
