/*
 * Builds the between-levels hub for the current quest. It shows a title bar with the quest title,
 * the level title with a progress counter, an optional turn limit, a scrollable level description
 * and a column of navigation buttons whose set depends on single or online play. The constructor
 * builds the background, then the title bar, then the contents, because the buttons panel reuses
 * the title bar's back button and top panel. Three fields each track an open overlay: they are set
 * when the overlay is added and cleared by its close handler. Back handling checks them so the
 * back key closes an open overlay before offering to leave the hub.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.HeroesHub;
using Zenvodor.XQuest2Base.Scenes.Map;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.ShopEquip;
using Zenvodor.XQuest2Base.Scenes.ShopSpells;

namespace Zenvodor.XQuest2Base.Scenes.QuestHub
{
    public class QuestHubLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Abandon-quest confirmation; non-null only while it is shown, reset in
        /// confirmDlg_DialogClosed whatever the answer.
        /// </summary>
        ConfirmDialog confirmDlg;
        /// <summary>
        /// One-time help panel; non-null while shown, cleared when its PanelClosed event fires.
        /// </summary>
        GameHelpPanel helpPanel;
        /// <summary>
        /// Leave-the-hub confirmation opened by the back key; cleared in exitDlg_DialogClosed.
        /// </summary>
        ConfirmDialog exitDlg;

        /// <summary>
        /// CreateStdTitleBar must run before CreateContents, since CreateButtonsPanel reads
        /// btnBackTitlebar and adds to topbarPanel.
        /// </summary>
        public QuestHubLayer()
        {
            CreateBackground();

            CreateStdTitleBar(true);

            CreateContents();
        }

        /// <summary>
        /// Falls through to the base back behaviour only when BackButtonPressed reports it did
        /// nothing, which here happens only if the exit dialog could not be created.
        /// </summary>
        public override void OnBackButtonTap(object sender)
        {
            if (BackButtonPressed()) return;
            
            base.OnBackButtonTap(sender);
        }
        /// <summary>
        /// Returns true when the press was consumed. It checks the help panel first, then the
        /// abandon dialog (closed with false), then the exit dialog (closed with true). With none
        /// of them open, it opens the exit confirmation.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (helpPanel != null)
            {
                helpPanel.Close();
                return true;
            }

            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }

            if (exitDlg != null)
            {
                exitDlg.Close(true);
                return true;
            }

            if (ShowConfirmExit())
                return true;

            return false;
        }

        /// <summary>
        /// The help check runs last so its panel is added after the details and buttons.
        /// </summary>
        private void CreateContents()
        {
            CreateQuestDetailsPanel();
            CreateButtonsPanel();
            CheckGameHelp("questhub");
        }
        
        /// <summary>
        /// Shows the help only in single play, only for quests whose system file name starts with
        /// Q001_IntroQuest, and only once per code. The code is recorded and saved as soon as the
        /// panel is shown, not when it is closed. Any exception is logged and swallowed so a help
        /// failure does not stop the hub from being built.
        /// </summary>
        private void CheckGameHelp(string helpCode)
        {
            try
            {
                if (XQContext.IsSinglePlay &&
                    XQContext.Slot.CurrentQuestStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest") &&
                    !XQContext.HelpMsgs.DisplayedMessagesCodes.Contains(helpCode))
                {
                    helpPanel = new GameHelpPanel(helpCode, 10f, 95f, 80f, 70f);
                    helpPanel.PanelClosed += helpPanel_PanelClosed;
                    AddChild(helpPanel, 9999);
                    UIHelper.PlayEffect("sounds/sfx/sfx_game_help");

                    XQContext.HelpMsgs.DisplayedMessagesCodes.Add(helpCode);
                    XQContext.HelpMsgs.Save();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }
        /// <summary>
        /// Clearing the field stops BackButtonPressed from routing later presses to a panel that is
        /// already gone.
        /// </summary>
        private void helpPanel_PanelClosed(string helpCode)
        {
            helpPanel = null;
        }

        /// <summary>
        /// Missing translations or blank titles and descriptions fall back to "???". When the quest
        /// lists level files, the level title gets a progress suffix, e.g. next dungeon 3 of 5
        /// level files gives "Title (3/5)".
        /// </summary>
        private void CreateQuestDetailsPanel()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;

            EditorQuestInfo questInfo = XQContext.Slot.CurrentQuestStatus.Quest.QuestInfo;
            EditorLevelInfo levelInfo = XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo;

            // Title

            EditorQuestTranslatedData questTd = questInfo.GetCurrentTranslatedData();
            string questTitle = "???"; if (questTd != null && !string.IsNullOrWhiteSpace(questTd.Title)) questTitle = questTd.Title;
            CreateStdTitleLabel(questTitle);

            // Labels

            EditorQuestTranslatedData levelTd = levelInfo.GetCurrentTranslatedData();
            string levelTitle = "???"; if (levelTd != null && !string.IsNullOrWhiteSpace(levelTd.Title)) levelTitle = levelTd.Title;
            string levelDesc = "???"; if (levelTd != null && !string.IsNullOrWhiteSpace(levelTd.Description)) levelDesc = levelTd.Description;
            if (XQContext.Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames != null)
                levelTitle += " (" + XQContext.Slot.CurrentQuestStatus.GetNextDungeonNumber() + "/" + XQContext.Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames.Count + ")";

            // Left column is 60% of screen width and starts 3% from the left edge; the level
            // title's top edge sits at 97% of usable height and it is fitted into 7% of usable
            // height.
            float labelWidth = size.Width * 0.6f;
            float labelHeight = GetUsableHeight() * 0.07f;
            float labelX = size.Width / 100f * 3f;
            float labelY = GetUsableHeight() * 0.97f;

            CCLabelBMFontFit title = new CCLabelBMFontFit(
                levelTitle, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            title.AnchorPoint = new CCPoint(0, 1);
            title.Position = new CCPoint(labelX, labelY);
            title.Color = new CCColor3B(253, 208, 0);
            AddChild(title);

            // Add turns left indicator...
            if (levelInfo.TurnsLimit > 0)
            {
                // Turn-limit label, shown only for a positive limit. With anchor (1,1) its
                // top-right corner sits at 97% of width. Its top is at 95% of usable height, or
                // 98% in online play, and it is fitted into 35% width and 5.5% height.
                float tby = GetUsableHeight() * 0.055f;
                float tbw = size.Width * 0.35f;
                float tbx = size.Width * 0.97f;
                float tby2 = GetUsableHeight() * 0.95f;
                if (XQContext.IsOnlinePlay) tby2 = GetUsableHeight() * 0.98f;
                var turnLabel = new CCLabelBMFontFit(XRes.questHubTurnsLimit + ": " + levelInfo.TurnsLimit,
                    "fonts/std-main-font-export.fnt", tbw, tby);
                turnLabel.AnchorPoint = new CCPoint(1, 1);
                turnLabel.Position = new CCPoint(tbx, tby2);
                turnLabel.Color = new CCColor3B(220, 0, 0);
                AddChild(turnLabel);
            }

            // Description (uses custom label because of different fonts)

            labelHeight = GetUsableHeight() / 100f * 75f;
            labelY = title.Position.Y - title.ContentSizeInPixels.Height - size.Height * 0.01f - labelHeight;

            CCScrollView scroller = new CCScrollView(new CCSize(labelWidth, labelHeight));
            scroller.Direction = CCScrollViewDirection.Vertical;
            // A reference line of 5 'A', 36 'a' and 7 spaces is measured in the spaced font, and
            // the scale makes that line exactly as wide as the column. E.g. if it measures 600 and
            // labelWidth is 480, the description is drawn at 0.8.
            CCLabelBMFont spacedLabel = new CCLabelBMFont(new string('A', 5) +
                new string('a', 36) + new string(' ', 7), "fonts/std-spaced-font-export.fnt");
            float scale = labelWidth / spacedLabel.ContentSize.Width;
            CCLabelBMFont descLabel = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", labelWidth);
            descLabel.Scale = scale;
            descLabel.SetString(UIHelper.FormatLongText(levelDesc), true);
            descLabel.AnchorPoint = new CCPoint(0f, 0f);
            descLabel.Color = new CCColor3B(255, 255, 255);
            scroller.Bounceable = false;
            scroller.ClippingToBounds = true;
            scroller.MinScale = scroller.MaxScale = scroller.ZoomScale = 1f;
            scroller.AddChild(descLabel, 0, 0);
            scroller.AnchorPoint = new CCPoint(0f, 0f);
            scroller.Position = new CCPoint(labelX, labelY);
            // Content height is at least the viewport height. The offset min(0, viewport −
            // content) shows the top of the text first: a 400-high viewport over 1000 of text
            // gives offset −600, and short text gives 0.
            scroller.ContentSize = new CCSize(labelWidth, Math.Max(labelHeight, descLabel.ContentSizeInPixels.Height));
            scroller.SetContentOffset(new CCPoint(0f, Math.Min(0f, scroller.BoundingBox.Size.Height - scroller.Container.ContentSize.Height)), false);
            AddChild(scroller);

            // Krivi lijevi gornji kut...
            if (descLabel.ContentSizeInPixels.Height < scroller.BoundingBox.Size.Height)
                scroller.Position = new CCPoint(labelX, labelY + (scroller.BoundingBox.Size.Height - descLabel.ContentSizeInPixels.Height));
        }


        /// <summary>
        /// Panel is 35% of screen width and 50% of height, anchored at its top-left and placed at
        /// the top of usable height with a 3% right margin. Buttons inside are 96% of panel width,
        /// 35% of panel height and centred horizontally.
        /// </summary>
        private void CreateButtonsPanel()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;

            float btnWidth = size.Width * 0.35f;
            float btnHeight = size.Height * 0.5f;
            float btnX = size.Width - btnWidth - size.Width * 0.03f;
            float btnY = GetUsableHeight();

            CCNodeRGBA buttonsPanel = new CCNodeRGBA();
            buttonsPanel.CascadeOpacityEnabled = true;
            buttonsPanel.AnchorPoint = new CCPoint(0, 1);
            buttonsPanel.ContentSize = new CCSize(btnWidth, btnHeight);
            buttonsPanel.Position = new CCPoint(btnX, btnY);
            AddChild(buttonsPanel, 2);

            btnWidth = buttonsPanel.ContentSize.Width * 0.96f;
            btnHeight = buttonsPanel.ContentSize.Height * 0.35f;
            btnX = buttonsPanel.ContentSize.Width / 2f;
            

            // Single play stacks two buttons from the panel's bottom edge: Enter centred at half a
            // button height, Heroes a full button height above it, so they touch without overlap.
            if (XQContext.IsSinglePlay)
            {
                // Normal
                btnY = btnHeight / 2f;
                CDControlButton heroesButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.questHubMenuEnter);
                heroesButton.OnButtonTap += btnBeginLevel_OnButtonTap;
                buttonsPanel.AddChild(heroesButton);

                btnY += btnHeight;
                CDControlButton beginButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.questHubMenuHeroes);
                beginButton.OnButtonTap += btnHeroes_OnButtonTap;
                buttonsPanel.AddChild(beginButton);
                UIHelper.NormalizeScales(new CCNode[] { beginButton.TitleLabel,
                    heroesButton.TitleLabel });

                // Abandon is offered outside the intro quest only. It copies the back button's
                // size and height and sits in the top bar with its right edge at 99% of screen
                // width.
                if (!XQContext.Slot.CurrentQuestStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest"))
                {
                    // Alternative
                    btnWidth = btnBackTitlebar.ContentSizeInPixels.Width;
                    btnHeight = btnBackTitlebar.ContentSizeInPixels.Height;
                    btnY = btnBackTitlebar.PositionY;
                    btnX = size.Width * 0.99f - btnWidth / 2f;
                    CDControlButton abandonButton = UIHelper.CreateFixedSizeButton(
                        "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.questHubMenuAbandon);
                    abandonButton.OnButtonTap += btnAbandonQuest_OnButtonTap;
                    topbarPanel.AddChild(abandonButton);
                }
            }
            else
            {
                // Normal
                btnY = buttonsPanel.ContentSize.Height * 0.9f - btnHeight / 2f;
                CDControlButton heroesButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.questHubMenuHeroes);
                heroesButton.OnButtonTap += btnHeroes_OnButtonTap;
                buttonsPanel.AddChild(heroesButton);

                btnY -= btnHeight * 0.9f;
                CDControlButton buyWeaponsButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityBlacksmith);
                buyWeaponsButton.OnButtonTap += btnEquipMarket_OnButtonTap;
                buttonsPanel.AddChild(buyWeaponsButton);

                btnY -= btnHeight * 0.9f;
                CDControlButton buySpellsButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.cityArchmage);
                buySpellsButton.OnButtonTap += btnSpellsMarket_OnButtonTap;
                buttonsPanel.AddChild(buySpellsButton);

                btnY -= btnHeight * 0.9f;
                CDControlButton beginButton = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.questHubMenuEnter);
                beginButton.OnButtonTap += btnBeginLevel_OnButtonTap;
                buttonsPanel.AddChild(beginButton);

                UIHelper.NormalizeScales(new CCNode[] { heroesButton.TitleLabel,
                buyWeaponsButton.TitleLabel, buySpellsButton.TitleLabel, beginButton.TitleLabel});
            }
        }

        /// <summary>
        /// In online play the slot data is copied into the quest status before GameScene is built.
        /// NavigateTo gets false here, while the heroes and shop buttons pass true.
        /// </summary>
        public void btnBeginLevel_OnButtonTap(object sender)
        {
            try
            {
                if (IsInTransition) return;

                if (XQContext.IsOnlinePlay)
                    Online.MPContext.CopySlotToQuestStatus();

                GameScene gameScene = new GameScene();

                NavigateTo(gameScene, false);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            };
        }
        /// <summary>
        /// The dialog is added at z-order 10000, above the help panel (9999) and the exit dialog
        /// (500).
        /// </summary>
        public void btnAbandonQuest_OnButtonTap(object sender)
        {
            try
            {
                if (IsInTransition) return;

                confirmDlg = new ConfirmDialog(XRes.questHubAbandonConfirm);
                confirmDlg.InitDialog(60f, 60f);
                confirmDlg.DialogClosed += confirmDlg_DialogClosed;
                AddChild(confirmDlg, 10000);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            };
        }
        /// <summary>
        /// On confirmation the location id is read before AbandonCurrentQuestStatus clears the
        /// quest, then the slot is saved. A MapScene is inserted under the current scene and
        /// TmpQuestLocation is set before CityScene is created. The finally block clears confirmDlg
        /// on both answers and on errors.
        /// </summary>
        private void confirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // Save for removal later
                    string currentLocationId = XQContext.Slot.CurrentQuestStatus.Quest.LocationId;

                    // Clear current quest...
                    XQContext.AbandonCurrentQuestStatus();
                    XQContext.SaveCurrentSlot();

                    // Add a non-animated map to the scenes...
                    MapScene mapScene = new MapScene();
                    CCDirector.SharedDirector.AddSceneToStackBeforeCurrent(mapScene);
                    // Set this so city can execute its animation...
                    XQContext.TmpQuestLocation = QuestsHelper.GetLocationById(currentLocationId);
                    // Go to City with its animation...
                    CityScene cityScene = new CityScene();
                    NavigateTo(cityScene, false);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                confirmDlg = null;
            };
        }

        /// <summary>
        /// Single play opens the heroes hub in QuestHeroes mode, online play in SlotHeroes mode.
        /// </summary>
        public void btnHeroes_OnButtonTap(object sender)
        {
            try
            {
                if (IsInTransition) return;

                if (XQContext.IsSinglePlay)
                {
                    HeroesHubScene heroesHubScene = new HeroesHubScene(HeroesHubLayer.HeroesHubLayerModes.QuestHeroes);
                    NavigateTo(heroesHubScene, true);
                }
                else
                {
                    HeroesHubScene heroesHubScene = new HeroesHubScene(HeroesHubLayer.HeroesHubLayerModes.SlotHeroes);
                    NavigateTo(heroesHubScene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            };
        }
        /// <summary>
        /// Reached only from the online-play button column.
        /// </summary>
        private void btnEquipMarket_OnButtonTap(object sender)
        {
            try
            {
                if (IsInTransition) return;

                ShopEquipScene shopScene = new ShopEquipScene();
                NavigateTo(shopScene, true);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            };
        }
        /// <summary>
        /// Also reached only from the online-play button column.
        /// </summary>
        private void btnSpellsMarket_OnButtonTap(object sender)
        {
            try
            {
                if (IsInTransition) return;

                ShopSpellsScene shopScene = new ShopSpellsScene();
                NavigateTo(shopScene, true);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            };
        }

        /// <summary>
        /// Returns true once the dialog is added. Any exception is swallowed and false is returned,
        /// which lets OnBackButtonTap fall back to the base behaviour.
        /// </summary>
        private bool ShowConfirmExit()
        {
            try
            {
                exitDlg = new ConfirmDialog(XRes.questHubConfirmExit, 34);
                exitDlg.InitDialog(75f, 70f);
                exitDlg.DialogClosed += exitDlg_DialogClosed;
                AddChild(exitDlg, 500);
                return true;
            }
            catch { }

            return false;
        }
        /// <summary>
        /// Leaves the hub only on a true result; errors are ignored and exitDlg is always cleared
        /// so later back presses open a fresh dialog.
        /// </summary>
        private void exitDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    NavigateBack();
                }
            }
            catch { }
            finally
            {
                exitDlg = null;
            };
        }
    }
}
