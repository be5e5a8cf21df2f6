/*
 * Shows the intro prologue as text that scrolls upward on its own, then reveals a button that
 * starts the first quest. The constructor builds the background, the title and a clipped scroll
 * view whose lines are stacked from the bottom up. After a 3-second delay, a repeating action
 * calls ScrollText every 0.045 s. ScrollText moves the content until its offset reaches zero, then
 * stops all actions and shows the button. Both the button and the back key call StartGame, which
 * builds a quest status for the first quest of the first location with the first two enabled
 * heroes, saves the slot and moves to the quest hub.
 */
using System;
using System.Collections.Generic;

using Cocos2D;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Intro
{
    public class IntroLayer : BaseTitleBarLayer
    {
        private CCScrollView scrollView;
        private CDControlButton playButton;

        public IntroLayer() : base()
        {
            CreateCustomBackground();
            CreateStdTitleLabel(XRes.introTitle);
            CreateContents();
        }

        private void CreateCustomBackground()
        {
            CreateBackground();

            Background blackBackground = new Background("backgrounds/bg-black");
            // Cocos2D opacity runs from 0 to 255, so 50 gives a light black overlay over the
            // standard background.
            blackBackground.Opacity = 50;
            AddChild(blackBackground);  
        }

        /// <summary>
        /// The back key skips the intro and starts the game; returning true marks the key as
        /// handled.
        /// </summary>
        public bool BackButtonPressed()
        {
            StartGame(); 
            return true;
        }

        private void CreateContents()
        {
            CreateQuestDetailsPanel();
        }

        private void CreateQuestDetailsPanel()
        {
            var winSize = CCDirector.SharedDirector.WinSize;
            var containerWidth = winSize.Width * 0.8f;
            var containerHeight = GetUsableHeight(); 
            var containerVerticalPosition = 0.0f;
            // A left margin of 10% of the width centres the 80%-wide panel.
            var containerHorizontalPosition = winSize.Width / 100 * 10; 

            scrollView = new CCScrollView(new CCSize(containerWidth, containerHeight));
            scrollView.Direction = CCScrollViewDirection.Vertical;

            // The sample string of 54 characters is measured to get a scale at which a line of
            // that length fills the panel. Example: a test width of 1000 with an 800-wide panel
            // gives a scale of 0.8.
            var test = new CCLabelBMFont(new string('A', 8) + new string('a', 40) + new string(' ', 6), "fonts/std-spaced-font-export.fnt");
            float scaleFactor = containerWidth / test.ContentSize.Width;

            var contentPanel = new CCNode();

            // Despite its name, contentWidth is 10% of the screen height and is used as the
            // vertical gap; the text starts three gaps from the bottom.
            var contentWidth = winSize.Height * 0.1f;
            var contentX = 0.0f;
            var contentY = contentWidth * 3f;
            var contentHeight = contentWidth * 3f;

            var text = UIHelper.FormatStringForUI(XRes.introPrologue);
            var lines = text.Split(new[] { "\n", Environment.NewLine }, StringSplitOptions.None);
            // Lines are placed from the last to the first because Cocos2D y grows upward, so the
            // first line ends up on top.
            for (var i = lines.Length - 1; i >= 0; i--)
            {
                var label = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", containerWidth);
                label.Scale = scaleFactor;
                label.SetString(lines[i], true);
                label.AnchorPoint = new CCPoint(0.0f, 0.0f);
                label.Position = new CCPoint(contentX, contentY);
                contentPanel.AddChild(label);

                // Each label moves the next line up by its height plus one gap, and the panel
                // height grows by the same amount.
                contentY += (label.ContentSizeInPixels.Height);
                contentY += contentWidth;

                contentHeight += label.ContentSizeInPixels.Height + contentWidth;
            }

            contentPanel.AnchorPoint = new CCPoint(0.0f, 0.0f);
            contentPanel.Position = new CCPoint(0.0f, 0.0f);
            contentPanel.ContentSize = new CCSize(containerWidth, contentHeight);
            scrollView.Bounceable = false;
            scrollView.ClippingToBounds = true;
            scrollView.MinScale = scrollView.MaxScale = scrollView.ZoomScale = 1.0f;
            scrollView.AddChild(contentPanel, 0, 0);
            scrollView.AnchorPoint = new CCPoint(0, 0); 
            scrollView.Position = new CCPoint(containerHorizontalPosition, containerVerticalPosition); 
            // The scrolled area is never shorter than the visible panel.
            scrollView.ContentSize = new CCSize(containerWidth, Math.Max(containerHeight, contentPanel.ContentSizeInPixels.Height)); 
            // Starts at the offset of view height minus content height, clamped to 0. Example: a
            // 600 view with 1500 of content starts at -900, and ScrollText raises this toward 0.
            scrollView.SetContentOffset(new CCPoint(0.0f, Math.Min(0.0f, scrollView.BoundingBox.Size.Height - scrollView.Container.ContentSize.Height)), false);
            AddChild(scrollView);

            // When the text is shorter than the view, the view is moved up by the difference so
            // the text sits at the top.
            if(contentPanel.ContentSizeInPixels.Height < scrollView.BoundingBox.Size.Height)
                scrollView.Position = new CCPoint(containerHorizontalPosition, 
                                                  containerVerticalPosition + (scrollView.BoundingBox.Size.Height - contentPanel.ContentSizeInPixels.Height)); 

            containerWidth = winSize.Width * 0.35f;
            containerHeight = winSize.Height * 0.17f;
            containerVerticalPosition = winSize.Height * 0.17f + (containerHeight / 2);
            containerHorizontalPosition = winSize.Width * 0.62f + (containerWidth / 2);

            playButton = UIHelper.CreateFixedSizeButton("controls/button-std",
                                                        containerWidth, 
                                                        containerHeight, 
                                                        containerHorizontalPosition, 
                                                        containerVerticalPosition, 
                                                        XRes.introBegin); 

            // Kept hidden and disabled until scrolling finishes.
            playButton.Visible = playButton.Enabled = false; 
            playButton.OnButtonTap += playButton_OnButtonTap;  
            AddChild(playButton); 

            CCDelayTime delayTime = new CCDelayTime(3.0f);
            CCCallFunc callFunc = new CCCallFunc(ScrollText);
            CCDelayTime delayTime2 = new CCDelayTime(0.045f);

            // Calls ScrollText, waits 0.045 s, and repeats until StopAllActions runs.
            CCRepeatForever scrollTextForever = new CCRepeatForever(new CCSequence(callFunc, delayTime2));

            CCSequence scrollTextSequence = new CCSequence(delayTime, scrollTextForever);
            RunAction(scrollTextSequence);
        }

        private void ScrollText()
        {
            try
            {
                CCPoint point = scrollView.GetContentOffset();
                CCSize size = CCDirector.SharedDirector.WinSize;
                // Each tick moves 0.34% of the screen height, about 7.6% per second. Example: at
                // 720 high, -900 needs about 368 ticks, roughly 16.5 s.
                point.Y += (size.Height * 0.0034f); 
                scrollView.SetContentOffset(point, false);

                // Scrolling continues while the offset is below zero; otherwise, or after any
                // exception, the code below stops the actions and shows the button.
                if(point.Y < 0.0f)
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
                // Stops the scrolling action so ScrollText no longer fires once the game starts.
                StopAllActions();
            }
            catch
            {
            }

            try
            {
                // Ignores repeated taps or back presses while a scene transition is running.
                if(IsInTransition)
                    return;
                
                var enabledHeroes = XQContext.GetSlotEnabledHeroes();
                var selectedHeroes = new List<Hero>();
                // Needs at least two enabled heroes; with fewer, the error goes to
                // HandleCommonError and no quest is created.
                selectedHeroes.Add(enabledHeroes[0]);
                selectedHeroes.Add(enabledHeroes[1]);

                // First quest, we set location / quest to the 1st quest of the 1st location
                var location = QuestsHelper.GetLocations()[0];
                // The location is set before the quest status is created, and the slot is saved
                // only after that, so the save holds both.
                XQContext.Slot.CurrentLocationId = location.LocationId;

                var quest = QuestsHelper.GetQuestsByLocation(location)[0];

                XQContext.CreateNewQuestStatus(quest, selectedHeroes); 
                XQContext.SaveCurrentSlot();

                QuestHubScene hubScene = new QuestHubScene();
                NavigateTo(hubScene, false); 
            }
            catch(Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);  
            }
        }
    }
}
