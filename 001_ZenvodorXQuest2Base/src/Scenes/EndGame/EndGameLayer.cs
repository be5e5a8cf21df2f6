/*
 * Plays the end-of-game sequence. Two seconds after construction, the layer shows four full-screen
 * backgrounds one after another and scrolls a clipped column of the end text upward. When the
 * fourth background appears, the text fades out and three title images fade in; the last title
 * plays a sound and reveals the back button. All timing is driven by chained cocos2d actions on
 * the layer, on the current background and on each title. Until the contents are created,
 * BackButtonPressed tells the surrounding scene to swallow back presses.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Microsoft.Xna.Framework;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using System;

namespace Zenvodor.XQuest2Base.Scenes.EndGame
{
    public class EndGameLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Background timing in seconds: each background fades in, stays for TIME_SHOW, then fades
        /// out. One cycle is 0.7 + 6.8 + 1 = 8.5 s, so the fourth background starts 25.5 s after
        /// CreateContents.
        /// </summary>
        private const float TIME_FADE_IN = 0.7f;
        private const float TIME_FADE_OUT = 1f;
        private const float TIME_SHOW = 6.8f;
        /// <summary>
        /// Used by HideEndText to fade the whole text container.
        /// </summary>
        private const float TIME_TEXT_FADE_OUT = 0.5f;

        /// <summary>
        /// Title i (1 to 3) starts fading in after 0.6 + i × 0.8 s, that is at 1.4, 2.2 and 3.0 s,
        /// and each fade takes 0.4 s.
        /// </summary>
        private const float TIME_INITIAL_DELAY_TITLE = 0.6f;
        private const float TIME_DELAY_TITLE = 0.8f;
        private const float TIME_FADE_IN_TITLE = 0.4f;

        /// <summary>
        /// Background on screen now. NextArt fades out and removes this node before CreateGameArt
        /// replaces the reference.
        /// </summary>
        private Background currentBg = null;
        /// <summary>
        /// Runs from 0 to 3 and is part of the file name. NextArt raises it to 4 after the last
        /// background, and nothing reads it after that.
        /// </summary>
        private int currentBgIndex = 0;

        private CCScrollView scrollView = null;
        private CCNodeRGBA textContainer = null;

        /// <summary>
        /// False until CreateContents runs; while false, BackButtonPressed reports every press as
        /// handled.
        /// </summary>
        private bool isBackEnabled = false;

        public EndGameLayer()
            : base()
        {
            this.LayerMusicFile = @"sounds/music/music_menu";

            this.CreateStdTitleBar(true);
            btnBackTitlebar.Visible = false;
            // The contents appear only after this 2 s delay. The title bar's back button stays
            // hidden until the last title has faded in.
            this.RunAction(new CCSequence(new CCDelayTime(2f), new CCCallFunc(CreateContents)));
        }

        private void CreateContents()
        {
            this.isBackEnabled = true;
            this.currentBgIndex = 0;
            CreateGameArt();
            CreateTextPanel();
        }

        private void CreateGameArt()
        {
            try
            {
                // Loads endgame-bg0 to endgame-bg3, adding a -43 suffix on 4:3 displays.
                string fileName = @"backgrounds/endgame-bg" + currentBgIndex;
                if (XQContext.IsDisplay43)
                {
                    fileName = fileName + "-43";
                }

                currentBg = new Background(fileName);
                currentBg.Tag = 100;
                currentBg.Opacity = 0;
                AddChild(currentBg, 0);

                CCFadeIn fadeIn = new CCFadeIn(TIME_FADE_IN);
                CCDelayTime wait = new CCDelayTime(TIME_SHOW);
                CCCallFunc nextArt = new CCCallFunc(NextArt);
                CCSequence artSeq = new CCSequence(fadeIn, wait, nextArt);
                currentBg.RunAction(artSeq);

                // The last background starts the ending: the scrolling text is stopped and faded
                // out, and the titles begin to appear.
                if (currentBgIndex == 3)
                {
                    HideEndText();
                    CreateTitles();
                }
            }
            catch
            {
            }
        }

        private void NextArt()
        {
            try
            {
                // After index 3 the index becomes 4 and nothing more is scheduled, so the last
                // background stays on screen.
                currentBgIndex++;
                if (currentBgIndex < 4)
                {
                    CCFadeOut fadeOut = new CCFadeOut(TIME_FADE_OUT);
                    CCRemoveSelf remove = new CCRemoveSelf(true);
                    CCCallFunc nextArt = new CCCallFunc(CreateGameArt);
                    CCSequence artSeq = new CCSequence(fadeOut, remove, nextArt);
                    currentBg.RunAction(artSeq);
                }
            }
            catch
            {
            }
        }

        private void CreateTextPanel()
        {
            try
            {
                CCSize winSize = CCDirector.SharedDirector.WinSize;

                float w = winSize.Width * 0.6f;
                float h = winSize.Height;
                float x = 0;
                // This y is 3% of the width; it becomes the scroll view's horizontal position
                // through CCPoint(y, x) further down.
                float y = winSize.Width * 0.03f;
                this.scrollView = new CCScrollView(new CCSize(w, h));
                this.scrollView.TouchEnabled = false;
                this.scrollView.Direction = CCScrollViewDirection.Vertical;

                // A 39-character sample line. Its rendered width sets the label scale, so that
                // many characters of this font fill the column width w.
                CCLabelBMFont testText = new CCLabelBMFont(new string('A', 7) + new string('a', 26) + new string(' ', 6), "fonts/std-spaced-font-export.fnt");
                float scale = w / testText.ContentSize.Width;

                this.textContainer = new CCNodeRGBA();
                this.textContainer.CascadeOpacityEnabled = true;

                float lineSpacing = winSize.Height * 0.1f;
                float labelX = 0;
                // Labels are stacked from the bottom, starting three line spacings above the
                // container's base. The container height is four spacings plus each label's height
                // and spacing.
                float labelY = lineSpacing * 3;
                float totalHeight = lineSpacing * 4;

                string strEnd = UIHelper.FormatStringForUI(XRes.endGameText);
                // Empty entries are kept, so blank lines in the text still take up a line of
                // space.
                string[] lines = strEnd.Split(new string[] { "\n", System.Environment.NewLine }, StringSplitOptions.None);
                // Walking the lines backwards puts the first line at the top of the stack.
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    CCLabelBMFont label = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", w);
                    label.Scale = scale;
                    label.SetString(lines[i], true);
                    label.AnchorPoint = new CCPoint(0, 0);
                    label.Position = new CCPoint(labelX, labelY);
                    this.textContainer.AddChild(label);

                    labelY += label.ContentSizeInPixels.Height;
                    labelY += lineSpacing;
                    totalHeight += label.ContentSizeInPixels.Height;
                    totalHeight += lineSpacing;
                }

                this.textContainer.AnchorPoint = new CCPoint(0, 0);
                this.textContainer.Position = new CCPoint(0, 0);
                this.textContainer.ContentSize = new CCSize(w, totalHeight);

                this.scrollView.Bounceable = false;
                this.scrollView.ClippingToBounds = true;
                // Our own max and min scale is 1.0f and we don't want to scale the container anyway.
                this.scrollView.MinScale = this.scrollView.MaxScale = this.scrollView.ZoomScale = 1f;
                this.scrollView.AddChild(this.textContainer, 0, 0);
                this.scrollView.AnchorPoint = new CCPoint(0, 0);
                this.scrollView.Position = new CCPoint(y, x);
                this.scrollView.ContentSize = new CCSize(w, Math.Max(h, this.textContainer.ContentSizeInPixels.Height));
                // Aligns the top of the container with the top of the view. A 1000-high container
                // in a 600-high view gives an offset of -400; text that fits gives 0.
                this.scrollView.SetContentOffset(new CCPoint(0f, Math.Min(0, this.scrollView.BoundingBox.Size.Height - this.scrollView.Container.ContentSize.Height)), false);
                this.AddChild(this.scrollView, 1);

                // When the text is shorter than the view, the view is raised by the difference.
                if (this.textContainer.ContentSizeInPixels.Height < this.scrollView.BoundingBox.Size.Height)
                {
                    this.scrollView.Position = new CCPoint(y, x + (this.scrollView.BoundingBox.Size.Height - this.textContainer.ContentSizeInPixels.Height));
                }

                // Scrolling starts 4.5 s after the panel is built and then steps every 0.062 s.
                // Tag 50 lets ScrollText and HideEndText stop the loop.
                CCDelayTime wait = new CCDelayTime(4.5f);
                CCCallFunc scrollText = new CCCallFunc(ScrollText);
                CCDelayTime waitFrame = new CCDelayTime(0.062f);
                CCSequence textWaitSeq = new CCSequence(scrollText, waitFrame);
                CCRepeatForever textLoop = new CCRepeatForever(textWaitSeq);
                CCSequence textSeq = new CCSequence(wait, textLoop);
                textSeq.Tag = 50;
                this.RunAction(textSeq);
            }
            catch
            {
            }
        }

        private void ScrollText()
        {
            try
            {
                CCPoint offset = this.scrollView.GetContentOffset();
                CCSize winSize = CCDirector.SharedDirector.WinSize;
                // Each step raises the offset by 0.34% of the window height, moving the text up.
                // The loop is stopped once the offset reaches 0, which is when the bottom of the
                // text is in view.
                offset.Y = offset.Y + winSize.Height * 0.0034f;

                this.scrollView.SetContentOffset(offset, false);
                if (offset.Y < 0)
                {
                    return;
                }
            }
            catch
            {
            }

            try
            {
                this.StopActionByTag(50);
            }
            catch
            {
            }
        }

        private void HideEndText()
        {
            try
            {
                // The scroll loop is stopped before the fade so it no longer moves the text.
                this.StopActionByTag(50);
            }
            catch
            {
            }

            try
            {
                CCFadeOut fadeOut = new CCFadeOut(TIME_TEXT_FADE_OUT);
                // Fading the container fades every label, because cascade opacity is enabled on
                // it.
                this.textContainer.RunAction(fadeOut);
            }
            catch
            {
            }
        }

        private void CreateTitles()
        {
            try
            {
                CCSize winSize = CCDirector.SharedDirector.WinSize;

                float w = winSize.Width * 0.9f;
                float h = winSize.Height * 0.15f;

                // Titles are centred horizontally and anchored at their top edge. Title 1 starts
                // at 97% of the height and title 2 at 0.55 × 15% lower (88.75%). The end title's
                // top is at 24%, so its 20%-high box ends at 4%.
                float x = winSize.Width / 2;
                float y = winSize.Height * 0.97f;

                CreateTitle(@"controls/game-title1", w, h, x, y, 1);

                y -= h * 0.55f;

                h = winSize.Height * 0.28f;

                CreateTitle(@"controls/game-title2", w, h, x, y, 2);

                w = winSize.Width * 0.7f;
                h = winSize.Height * 0.2f;
                y = winSize.Height * 0.04f + h;

                CreateTitle(@"endgame/game-title-end", w, h, x, y, 3);
            }
            catch
            {
            }
        }

        private void CreateTitle(string fileName, float w, float h, float x, float y, int idx)
        {
            CCSprite title = new CCSprite(fileName);
            // Uniform scale that fits the image inside the w × h box while keeping its aspect
            // ratio.
            title.Scale = Math.Min(w / title.ContentSize.Width, h / title.ContentSize.Height);
            title.AnchorPoint = new CCPoint(0.5f, 1f);
            title.Position = new CCPoint(x, y);
            title.Opacity = 0;

            // Z order 100 keeps the titles above the backgrounds (0) and the text (1).
            this.AddChild(title, 100);

            CCDelayTime wait = new CCDelayTime(TIME_INITIAL_DELAY_TITLE + idx * TIME_DELAY_TITLE);
            CCFadeIn fadeIn = new CCFadeIn(TIME_FADE_IN_TITLE);

            // Only the end title finishes the sequence. The back button appears when its fade
            // ends, at 3.4 s, and the sound is scheduled separately 2.2 s after this call.
            if (idx == 3)
            {
                CCCallFunc enableBackButton = new CCCallFunc(EnableBackButton);
                CCSequence txtSeq = new CCSequence(wait, fadeIn, enableBackButton);
                title.RunAction(txtSeq);

                CCCallFunc playSfx = new CCCallFunc(PlaySfx);
                CCSequence booSeq = new CCSequence(new CCDelayTime(2.2f), playSfx);
                this.RunAction(booSeq);
            }
            else
            {
                CCSequence txtSeq = new CCSequence(wait, fadeIn);
                title.RunAction(txtSeq);
            }
        }

        private void PlaySfx()
        {
            try
            {
                UIHelper.PlayEffect("sounds/sfx/sfx_level_end");
            }
            catch
            {
            }
        }

        private void EnableBackButton()
        {
            try
            {
                btnBackTitlebar.Visible = true;
            }
            catch
            {
            }
        }

        public override void OnBackButtonTap(object sender)
        {
            // The base handler runs only after the contents exist, because BackButtonPressed
            // returns true until then.
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed()
        {
            // True means the press is swallowed, so back is ignored until CreateContents has run.
            return !isBackEnabled;
        }
    }
}
