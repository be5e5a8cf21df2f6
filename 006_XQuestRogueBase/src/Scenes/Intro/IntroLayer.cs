/*
 * Shows the intro story as vertically scrolling text that starts moving on its own after a delay,
 * then reveals a button that starts the game. CreateQuestDetailsPanel builds the text, keeps the
 * scroll view and play button in fields, and schedules ScrollText on a repeating action.
 * ScrollText stops that action and shows the button once the text has scrolled to its end. The
 * play button and the back button both lead to StartGame, which opens a new GameScene unless a
 * transition is already under way.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Intro
{
    public class IntroLayer : BaseTitleBarLayer
    {
        #region Constructor, destructor
        public IntroLayer()
        {
            //Create background
            this.CreateBackground();

            //Create title
            this.CreateStdTitleLabel(XRes.introTitle);

            //Create contents
            CreateContents();
        }
        #endregion

        #region Public Helpers
        /// <summary>
        /// Returns true so the scene treats the back press as handled: pressing back skips the
        /// intro and starts the game.
        /// </summary>
        public bool BackButtonPressed()
        {
            //Just start the game
            StartGame();
            return true;
        }
        #endregion

        #region Private Helpers
        private CCScrollView scrollView;
        private CDControlButton playButton;
        private void CreateContents()
        {
            CreateQuestDetailsPanel();
        }
        private void CreateQuestDetailsPanel()
        {
            CCSize wsize = CCDirector.SharedDirector.WinSize;

            float panelW = wsize.Width * 0.8f;
            float panelH = this.GetUsableHeight();
            float panelY = 0;
            // The left edge is at 10% of the width, which centres a panel that is 80% wide.
            float panelX2 = wsize.Width / 100.0f * 10;

            //Create scrollable panel
            scrollView = new CCScrollView(new CCSize(panelW, panelH));
            scrollView.Direction = CCScrollViewDirection.Vertical;

            //Get default text size
            CCLabelBMFont lblDummy = new CCLabelBMFont(new string('A',8) + new string('a',40)+ new string(' ',6), "fonts/std-spaced-font-export.fnt");
            // The dummy string is 54 characters (8 capitals, 40 lowercase, 6 spaces). Scaling its
            // width to panelW sets the text scale for every line label.
            float textScale = panelW / lblDummy.ContentSize.Width;

            //Create 'container
            CCNode container = new CCNode();

            //Add questdetails (paragraphs)
            float x = 0;
            // y is the gap between paragraphs, 10% of the window height. The stack starts three
            // gaps up from the bottom of the container.
            float y = wsize.Height * 0.1f;
            float totalH = y * 3;    //Top margin (and pre-text margin)
            float totalH2 = y * 3;

            string sText = UIHelper.FormatStringForUI(XRes.introText);
            var lines = sText.Split(new string[] { "\n", System.Environment.NewLine }, StringSplitOptions.None);
            // Lines are laid out from last to first, each bottom-anchored at the running height,
            // so the first line ends up on top. On a 480-high window y = 48, so the last line
            // starts at 144; if it is 30 high, the line above starts at 144 + 30 + 48 = 222. Empty
            // lines still get a label and a gap.
            for (int i = lines.Length - 1; i >= 0; i--)
            {
                CCLabelBMFont lbl = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", panelW);
                lbl.Scale = textScale;
                lbl.SetString(lines[i], true);
                lbl.AnchorPoint = new CCPoint(0, 0);
                lbl.Position = new CCPoint(x, totalH);
                container.AddChild(lbl);
                totalH += lbl.ContentSizeInPixels.Height;
                totalH += y;

                // totalH2 grows by the same amount as totalH and becomes the container height, so
                // it reaches the top of the first line plus one more gap.
                totalH2 += lbl.ContentSizeInPixels.Height + y;
            }
            container.AnchorPoint = new CCPoint(0, 0);
            container.Position = new CCPoint(0, 0);
            container.ContentSize = new CCSize(panelW, totalH2);

            scrollView.Bounceable = false;
            scrollView.ClippingToBounds = true;
            scrollView.MinScale = scrollView.MaxScale = scrollView.ZoomScale = 1.0f;
            scrollView.AddChild(container, 0, 0);
            scrollView.AnchorPoint = new CCPoint(0, 0);
            scrollView.Position = new CCPoint(panelX2, panelY);
            scrollView.ContentSize = new CCSize(panelW, System.Math.Max(panelH,container.ContentSizeInPixels.Height));
            // Starts the view at the top of the text. For content taller than the view the offset
            // is negative, and ScrollText raises it toward zero.
            scrollView.SetContentOffset(new CCPoint(0,
                                                    Math.Min(0,scrollView.BoundingBox.Size.Height - scrollView.Container.ContentSize.Height)), false);
            AddChild(scrollView);

            if (container.ContentSizeInPixels.Height < scrollView.BoundingBox.Size.Height)
            {
                //Move it to top
                scrollView.Position = new CCPoint(panelX2, 
                                                    panelY + 
                                                    (scrollView.BoundingBox.Size.Height - container.ContentSizeInPixels.Height));
            }

            //Play button
            panelW = wsize.Width * 0.35f;
            panelH = wsize.Height * 0.16f;
            panelY = wsize.Height * 0.06f + panelH/2;
            panelX2 = wsize.Width * 0.62f + panelW / 2;

            playButton = UIHelper.CreateFixedSizeButton("controls/button-std", panelW, panelH, panelX2, panelY, XRes.introBegin);
            // Hidden and disabled until ScrollText reaches the end of the text.
            playButton.Visible = playButton.Enabled = false;

            //Delay button enabling
            playButton.OnButtonTap += new CCButtonTapDelegate(playButton_OnButtonTap);
            AddChild(playButton);

            //Start the text scrolling...
            var delay = new CCDelayTime(4.5f);
            // After 4.5 s, ScrollText runs, then waits 0.055 s, and this repeats until ScrollText
            // stops all actions itself.
            var scrol = new CCCallFunc(ScrollText);
            var dl = new CCDelayTime(0.055f);
            var seq = new CCSequence(scrol, dl);
            var rep = new CCRepeatForever(seq);
            var doit = new CCSequence(delay, rep);
            RunAction(doit);
        }
        private void ScrollText()
        {
            try
            {
                var ofs = scrollView.GetContentOffset();
                CCSize wsize = CCDirector.SharedDirector.WinSize;
                // Moves the text by 0.34% of the window height per tick. On a 480-high window that
                // is about 1.63 per tick, roughly 30 per second.
                ofs.Y += wsize.Height * 0.0034f;
                scrollView.SetContentOffset(ofs, false);

                // Once the offset reaches zero or above, the end of the text is in view. An
                // exception also falls through to the lines below, so either way the scrolling
                // stops and the button appears.
                if (ofs.Y < 0)
                    return;
            }
            catch
            {
            }

            StopAllActions();
            playButton.Visible = playButton.Enabled = true;
        }
        private void playButton_OnButtonTap(object sender)
        {
            StartGame();
        }
        private void StartGame()
        {
            try
            {
                // Stops the repeating scroll action so ScrollText no longer fires once the game is
                // starting.
                StopAllActions();
            }
            catch
            {
            }

            try
            {
                //We need to start the game...
                if (!IsInTransition)
                {
                    // The IsInTransition check stops a back press and a play tap in quick
                    // succession from opening two game scenes.
                    GameScene scn = new GameScene();
                    NavigateTo(scn, false);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        #endregion
    }
}
