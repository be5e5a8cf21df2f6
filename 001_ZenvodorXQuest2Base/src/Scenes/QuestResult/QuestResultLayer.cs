/*
 * Builds the screen shown after a quest is finished and decides where the player goes next. The
 * constructor takes the completed quest and its stats from the XQContext temporary slots, which
 * must be filled before construction. It draws a dimmed background and a title bar, then a
 * scrolling end-of-quest text and, for leaderboard quests, the submitted score with a button that
 * opens leaderboards. The back button routes through BackToCity, and OnExit clears both the fields
 * and the context slots.
 */
namespace Zenvodor.XQuest2Base.Scenes.QuestResult {
    using Res = Zenvodor.XQuest2Base.Res.Strings;
    using Cocos2D;
    using Zenvodor.Common.Cocos2d.Controls;
    using Zenvodor.Common.Services.Logging;
    using Zenvodor.XQuest2Base.Common;
    using Zenvodor.XQuest2Base.Domain.Quest;
    using Zenvodor.XQuest2Base.Domain.QuestSystem;
    using Zenvodor.XQuest2Base.Domain.Status;
    using Zenvodor.XQuest2Base.Engine;
    using Zenvodor.XQuest2Base.Scenes.City;
    using Zenvodor.XQuest2Base.Scenes.Common;
    using Zenvodor.XQuest2Base.Scenes.Controls;
    using Zenvodor.XQuest2Base.Scenes.EndGame;
    using Zenvodor.XQuest2Base.Scenes.Map;
    using System;
    using System.Linq;

    public class QuestResultLayer : BaseTitleBarLayer {
        private QuestSystemQuest completedQuest;
        private QuestStats questStats;



        public QuestResultLayer() {
            this.LayerMusicFile = "sounds/music/music_quest_end";

            // These two reads must come before CreateContents, which dereferences completedQuest.
            this.completedQuest = XQContext.TmpCompletedQuest;
            this.questStats = XQContext.TmpQuestStats;

            this.CreateCustomBackground();
            this.CreateStdTitleBar(true);

            this.CreateContents();

            try {
                LogHelper.LogEvent("QUEST_COMPLETED", this.completedQuest.FileName);
            } catch {
                // does not matter if logging fails
            }
        }

        private void CreateCustomBackground() {
            // std background (with audio controls if needed)
            this.CreateBackground();

            // dim background
            Background backgroundDim = new Background("backgrounds/bg-black");
            // Opacity runs from 0 to 255, so 30 dims the standard background only slightly.
            backgroundDim.Opacity = (byte)30;
            this.AddChild(backgroundDim);
        }



        /// <summary>
        /// BackButtonPressed always returns true, so the base handler is never reached from here.
        /// </summary>
        public override void OnBackButtonTap(object sender) {
            if (!this.BackButtonPressed()) {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed() {
            this.BackToCity();
            return true;
        }

        public override void OnExit() {
            this.completedQuest = null;
            this.questStats = null;

            XQContext.TmpCompletedQuest = null;
            XQContext.TmpQuestStats = null;

            base.OnExit();
        }



        private void CreateContents() {
            this.CreateDetailsPanel();
        }

        private void CreateDetailsPanel() {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            // The title falls back to "???" and the description to the generic result text when
            // the quest has no translated data or those strings are blank.
            string title = "???";
            string gameEndDescription = Res.XRes.questResultTitle;

            EditorQuestInfo questInfo = this.completedQuest.QuestInfo;
            if (questInfo != null) {
                EditorQuestTranslatedData trData = questInfo.GetCurrentTranslatedData();
                if ((trData != null) && !string.IsNullOrWhiteSpace(trData.Title)) {
                    title = trData.Title;
                }
                if ((trData != null) && !string.IsNullOrWhiteSpace(trData.GameEndDescription)) {
                    gameEndDescription = trData.GameEndDescription;
                }
            }
            CreateStdTitleLabel(title);
            if (string.IsNullOrEmpty(gameEndDescription)) {
                gameEndDescription = Res.XRes.questResultTitle;
            }

            // The sample string sets the font scale, because it is scaled to fill the panel width
            // exactly. Descriptions of 200 or more characters use the 62-character sample and get
            // smaller text than shorter ones, which use the 47-character sample. For a panel 704
            // wide and a sample 940 wide, the scale is about 0.75.
            string textForWidth = (new string('A', 7)) +
                                  (new string('a', 50)) +
                                  (new string(' ', 5));
            if (gameEndDescription.Length < 200) {
                textForWidth = (new string('A', 7)) +
                               (new string('a', 35)) +
                               (new string(' ', 5));
            }
            float x = winSize.Width * 0.06f;
            float width = winSize.Width * 0.88f; // NOTE: be careful here!
            float height = this.GetUsableHeight() * 0.92f;
            float y = this.GetUsableHeight() * 0.98f - height;
            CCScrollView scrollView = new CCScrollView(new CCSize(width, height));
            scrollView.Direction = CCScrollViewDirection.Vertical;
            CCLabelBMFont labelForWidth = new CCLabelBMFont(textForWidth, "fonts/std-spaced-font-export.fnt");
            float labelForWidthScale = width / labelForWidth.ContentSize.Width;
            CCLabelBMFont label = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", width, CCTextAlignment.Center);
            label.Scale = labelForWidthScale;
            // The label is built with a blank string and the panel width, so wrapping follows that
            // width, and is then given the formatted description. The bottom-centre anchor at
            // (width/2, 0) pins it to the bottom of the container.
            label.SetString(UIHelper.FormatLongText(gameEndDescription), true);
            label.AnchorPoint = new CCPoint(0.5f, 0);
            label.Color = new CCColor3B(255, 255, 255);
            label.Position = new CCPoint(width / 2, 0);
            scrollView.Bounceable = false;
            scrollView.ClippingToBounds = true;
            scrollView.MinScale = scrollView.MaxScale = scrollView.ZoomScale = 1;
            scrollView.AddChild(label, 0, 0);
            scrollView.AnchorPoint = new CCPoint(0, 0);
            scrollView.Position = new CCPoint(x, y);
            // The container is at least as tall as the view, so short text never leaves a
            // container smaller than the visible area.
            scrollView.ContentSize = new CCSize(width, Math.Max(height, label.ContentSizeInPixels.Height));
            // The offset is measured from the bottom, so view height minus content height shows
            // the top of the text first. A 500-high view over 800 of text gets -300; shorter text
            // gets 0.
            scrollView.SetContentOffset(new CCPoint(0, Math.Min(0, scrollView.BoundingBox.Size.Height - scrollView.Container.ContentSize.Height)), false);
            this.AddChild(scrollView);

            // When the text is shorter than the view, the whole scroll view is raised by the gap
            // so the text sits at the top of the panel; a 500-high view with 200 of text moves up
            // by 300.
            if (label.ContentSizeInPixels.Height < scrollView.BoundingBox.Size.Height) {
                scrollView.Position = new CCPoint(x, y + (scrollView.BoundingBox.Size.Height - label.ContentSizeInPixels.Height));
            }

            // leaderboard
            if (this.completedQuest.HasLeaderboard) {
                // The score is computed and submitted each time this panel is built, which happens
                // once per QuestResultLayer construction.
                int score = XQContext.CalculateAndSubmitLeaderboardScore(this.completedQuest, this.questStats);

                y = this.GetUsableHeight() * 0.65f;
                width = winSize.Width * 0.6f;
                height = this.GetUsableHeight() * 0.07f;
                float centerX = winSize.Width / 2;

                // score title
                CCLabelBMFontFit messageLabel = new CCLabelBMFontFit(Res.XRes.resultScore+":", "fonts/std-main-font-export.fnt", width, height, CCTextAlignment.Center);
                messageLabel.AnchorPoint = new CCPoint(0.5f, 1f);
                messageLabel.Position = new CCPoint(centerX, y);
                messageLabel.Color = new CCColor3B(255, 255, 255);
                this.AddChild(messageLabel);

                // score
                y -= messageLabel.ContentSizeInPixels.Height + winSize.Height * 0.02f;
                height = this.GetUsableHeight() * 0.09f;
                // The "#,##0" format adds group separators from the current culture, so 12345
                // becomes "12,345" where that separator is a comma.
                CCLabelBMFontFit scoreLabel = new CCLabelBMFontFit(score.ToString("#,##0"), "fonts/std-main-font-export.fnt", width, height, CCTextAlignment.Center);
                scoreLabel.AnchorPoint = new CCPoint(0.5f, 1f);
                scoreLabel.Position = new CCPoint(centerX, y);
                scoreLabel.Color = new CCColor3B(250, 238, 60);
                this.AddChild(scoreLabel);

                width = winSize.Width * 0.4f;
                height = GetUsableHeight() * 0.17f;
                y -= (scoreLabel.ContentSizeInPixels.Height + winSize.Height * 0.03f + height/2);

                // leaderboard button
                CDControlButton leaderboardButton = UIHelper.CreateFixedSizeButton("controls/button-std",
                    width, height,
                    centerX, y,
                    Res.XRes.resultLeaderboard
                );
                leaderboardButton.OnButtonTap += leaderboardButton_OnButtonTap;
                this.AddChild(leaderboardButton);
            }
        }

        /// <summary>
        /// Does nothing when no gamer service is available. Any exception, including one from
        /// looking up the leaderboard id for this quest's file name, goes to the common error
        /// handler.
        /// </summary>
        void leaderboardButton_OnButtonTap(object sender) {
            try {
                if (XQContext.GamerService != null) {
                    XQContext.GamerService.ShowLeaderboards(
                        XQContext.GetLeaderboardIdByQuest(this.completedQuest.FileName)
                    );
                }
            } catch (Exception ex) {
                XQHelper.HandleCommonError(ex, this);
            }
        }


        /// <summary>
        /// In single play, the quest named Q032_Backtotheabyss leads to the end-game scene.
        /// Otherwise an end-of-quest interstitial is requested, and a non-primary quest returns to
        /// its location's city when that location resolves, or else to the map. In other modes the
        /// same flags are set and the previous scene is restored.
        /// </summary>
        private void BackToCity() {
            try {
                if (XQContext.IsSinglePlay) {
                    string questName = this.completedQuest.FileName;
                    if (questName == "Q032_Backtotheabyss") {
                        EndGameScene scene = new EndGameScene();
                        this.NavigateTo(scene, false);
                    } else {
                        XQContext.IsInterstitialRequested = true;
                        XQContext.IsInterstitialEndQuest = true;

                        if (this.completedQuest.QuestType != XQConsts.QuestTypes.Primary) {
                            string locationid = this.completedQuest.LocationId;
                            QuestSystemLocation location = null;
                            if (!string.IsNullOrEmpty(locationid)) {
                                location = QuestsHelper.GetLocationById(locationid);
                            }
                            if (location != null) {
                                // Show map scene before
                                MapScene backMap = new MapScene();
                                // The map is inserted beneath the city scene in the director's
                                // stack, so leaving the city lands on the map.
                                CCDirector.SharedDirector.AddSceneToStackBeforeCurrent(backMap);
                                // Show city with side quests
                                XQContext.TmpQuestLocation = location;
                                CityScene scene = new CityScene();
                                this.NavigateTo(scene, false);
                            } else {
                                // Show map scene
                                MapScene scene = new MapScene();
                                this.NavigateTo(scene, false);
                            }
                        } else {
                            // Story quest

                            // Extra - Check for end of Tutorial Quest
                            if (this.completedQuest.FileName == "Q001_IntroQuest") {
                                // Completing this quest turns on map help and cancels the
                                // interstitial flags set just above, so the order of these
                                // assignments matters.
                                XQContext.TmpShowHelpOnMap = true;
                                XQContext.IsInterstitialRequested = false;
                                XQContext.IsInterstitialEndQuest = false;
                            }

                            // Show map scene
                            MapScene scene = new MapScene();
                            this.NavigateTo(scene, false);
                        }
                    }
                } else {
                    XQContext.IsInterstitialRequested = true;
                    XQContext.IsInterstitialEndQuest = true;
                    this.NavigateBack();
                }
            } catch (Exception ex) {
                XQHelper.HandleCommonError(ex, this);
            }
        }
    }
}
