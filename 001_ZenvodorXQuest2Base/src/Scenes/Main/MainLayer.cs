/*
 * Builds the main menu screen and routes the player to the other scenes. The constructor lays out
 * the background, version label, central menu and top icon bar. It then may open a rating prompt,
 * starts a server check that can reveal the AQA button and prompt, and shows a one-time help
 * panel. Each dialog and the help panel is held in a field only while open, and its close handler
 * clears that field. BackButtonPressed uses these fields to close one open overlay, or asks for
 * exit confirmation when none is open. A confirmed language change rebuilds both menu panels.
 */
#region using...

using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Achievements;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Help;
using Zenvodor.XQuest2Base.Scenes.IAP;
using Zenvodor.XQuest2Base.Scenes.Info;
using Zenvodor.XQuest2Base.Scenes.MainSlots;
using Zenvodor.XQuest2Base.Scenes.ModeSelection;
using Zenvodor.XQuest2Base.Scenes.OnlineMain;
using Zenvodor.XQuest2Base.Scenes.Panels;
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using Cocos2D;

#endregion

namespace Zenvodor.XQuest2Base.Scenes.Main
{
    public class MainLayer : BaseSceneLayer
    {
        #region Dialogs (private)

        /// <summary>
        /// Each field is non-null only while its dialog is on screen; the matching DialogClosed
        /// handler sets it back to null, and BackButtonPressed and ShowAQAPrompt test these fields.
        /// </summary>
        LanguageDialog languageDlg = null;
        SettingsDialog settingsDlg = null;
        ConfirmDialog exitDlg = null;
        ReviewPromptDialog reviewDlg = null;
        ConfirmDialog wp7ConfirmDlg = null;
        AQAPromptDialog aqaPromptDlg = null;
        #endregion

        #region Panels & Controls (private)

        /// <summary>
        /// Kept so ReloadContents can remove and rebuild both panels after a language change.
        /// </summary>
        private CCNode mainMenuPanel;
        private CCNode topMenuPanel;
        private GameHelpPanel helpPanel;
        /// <summary>
        /// Kept as a field because the AQA check result must later update this button's visibility.
        /// </summary>
        CDControlButton btnGetAQA;
        #endregion

        #region Construction

        public MainLayer()
        {
            // Uses the same background path strings that the loading screen preloads for each
            // display variant.
            if (XQContext.IsDisplay43) CreateBackground("backgrounds/bg-main-menu-43");
            else CreateBackground("backgrounds/bg-main-menu");
            CreateContents();

            CreateMainMenu();
            CreateTopMenu();

            // Both checks run after the menus exist, since the AQA completion handler writes to
            // btnGetAQA, which CreateTopMenu creates.
            CheckPromptReview();
            CheckAQAPrompt();

            CheckHelpMessage("update270");
        }
        #endregion

        #region Helper Messages

        /// <summary>
        /// Shows the panel only if this code is not yet recorded, and records and saves the code as
        /// soon as the panel opens, so it counts as shown even if it is never dismissed. The
        /// z-order of 99999 keeps it above dialogs added with the default order. Any failure is
        /// only logged.
        /// </summary>
        private void CheckHelpMessage(string helpCode)
        {
            try
            {
                if (!XQContext.HelpMsgs.DisplayedMessagesCodes.Contains(helpCode))
                {
                    helpPanel = new GameHelpPanel(helpCode, 10, 80, 80, 55);
                    helpPanel.PanelClosed += helpPanel_PanelClosed;
                    AddChild(helpPanel, 99999);

                    UIHelper.PlayEffect("sounds/sfx/sfx_game_help");

                    XQContext.HelpMsgs.DisplayedMessagesCodes.Add(helpCode);
                    XQContext.HelpMsgs.Save();
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error showing help: " + e);
            }
        }
        /// <summary>
        /// Clearing the field stops BackButtonPressed from routing to a panel that is already
        /// closed.
        /// </summary>
        void helpPanel_PanelClosed(string helpCode)
        {
            helpPanel = null;
        }
        #endregion

        #region Init

        private void CreateContents()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float w, h, x, y;

            // Shown as-is when reading the display version throws.
            string ver = "???";
            try
            {
                ver = "v" + DeviceProperties.ApplicationDisplayVersion;
            }
            catch
            {
            }

            // The label box is 10% of screen width by 3% of height; anchored at its top center and
            // placed at 99% of height, its top edge sits 1% below the top of the screen.
            w = winSize.Width * 0.1f;
            h = winSize.Height * 0.03f;
            x = winSize.Width * 0.5f;
            y = winSize.Height * 0.99f;
            CCLabelBMFontFit lblVersion = new CCLabelBMFontFit(ver, "fonts/std-main-font-export.fnt", w, h);
            lblVersion.AnchorPoint = new CCPoint(0.5f, 1.0f);
            lblVersion.Position = new CCPoint(x, y);
            lblVersion.Color = new CCColor3B(175, 175, 175);
            AddChild(lblVersion);
        }
        /// <summary>
        /// Rebuilds both panels so their buttons pick up the new language texts and flag; the
        /// version label and background stay in place. Recreating the top panel also replaces
        /// btnGetAQA and rereads IsAQAAvailable.
        /// </summary>
        private void ReloadContents()
        {
            try
            {
                RemoveChild(mainMenuPanel);
                CreateMainMenu();
                RemoveChild(topMenuPanel);
                CreateTopMenu();
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// Runs each time the layer enters the running scene; MPContext is reset and a login is
        /// flagged every time.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            MPContext.Cleanup();
            MPContext.IsLoginRequested = true;
        }
        #endregion

        #region Back Button

        /// <summary>
        /// Closes at most one open overlay per press, checked in the order below, and reports the
        /// press as handled. Only when none is open does it open the exit confirmation. It returns
        /// false only when that confirmation cannot be created.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (exitDlg != null)
            {
                exitDlg.Close(true);
                return true;
            }

            if (helpPanel != null) { helpPanel.Close(); return true; }
            if (settingsDlg != null) { settingsDlg.Close(false); return true; }
            if (languageDlg != null) { languageDlg.Close(false); return true; }
            if (reviewDlg != null) { reviewDlg.Close(false); return true; }
            if (wp7ConfirmDlg != null) { wp7ConfirmDlg.Close(false); return true; }
            if (aqaPromptDlg != null) { aqaPromptDlg.Close(false); return true; }

            if (ShowConfirmExit()) return true;

            return false;
        }
        #endregion

        #region Exit

        /// <summary>
        /// Returns true once the confirmation is added; returns false if creating, initialising or
        /// adding the dialog throws.
        /// </summary>
        private bool ShowConfirmExit()
        {
            try
            {
                exitDlg = new ConfirmDialog(XRes.mainConfirmExit);
                exitDlg.InitDialog(65, 50);
                exitDlg.DialogClosed += exitDlg_DialogClosed;
                AddChild(exitDlg);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// A true result exits the game; the finally block clears the field whatever happens.
        /// </summary>
        private void exitDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    CCApplication.SharedApplication.Game.Exit();
                }
            }
            catch
            {
            }
            finally
            {
                exitDlg = null;
            }
        }
        #endregion

        #region Menu

        /// <summary>
        /// Lays out a panel 40% of screen width by 42% of height, centered horizontally with its
        /// bottom at 18% of height. Button positions are centers in panel coordinates, stacked from
        /// the top.
        /// </summary>
        private void CreateMainMenu()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float w, h, x, y;

            w = winSize.Width * 0.4f;
            h = winSize.Height * 0.42f;
            x = (winSize.Width - w) / 2.0f;
            y = winSize.Height * 0.18f;
            mainMenuPanel = new CCNode();
            mainMenuPanel.AnchorPoint = new CCPoint(0, 0);
            mainMenuPanel.Position = new CCPoint(x, y);
            AddChild(mainMenuPanel);


            float btnWidth, btnHeight;
            float btnX, btnY;
            float pad;

            btnWidth = w;
            btnHeight = h * 0.34f;
            btnX = w / 2.0f;
            // The first center sits half a button below the panel top. The negative pad makes each
            // step 0.31 of panel height against a button height of 0.34, so the rows overlap
            // slightly. On 800 by 480 the panel is 320 by 201.6, buttons are 68.544 high, and the
            // centers fall at 167.328, 104.832 and 42.336.
            btnY = h - btnHeight / 2.0f;
            pad = -(h * 0.03f);

            CDControlButton btnAdventure = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.mainMenuAdventure);
            btnAdventure.OnButtonTap += btnAdventure_OnButtonTap;
            mainMenuPanel.AddChild(btnAdventure, 5);

            btnY -= btnHeight + pad;

            CDControlButton btnCustomQuests = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.mainMenuUserQuests);
            btnCustomQuests.OnButtonTap += btnCustomQuests_OnButtonTap;
            mainMenuPanel.AddChild(btnCustomQuests, 5);

            // When purchases are offered and this is not the paid version, the third row splits
            // into Achievements and Market. Each is 80% of panel width, with centers at 0.1 and
            // 0.9 of that width, so they meet at the panel center and extend 0.3 of the width past
            // each edge.
            if (IAPHelper.IsIAPAvailable() && !XQContext.IsPaidVersion)
            {
                btnWidth *= 0.8f;
                btnY -= (btnHeight + pad);
                btnX = (w * 0.5f) - (btnWidth/2.0f);
                CDControlButton btnAchievements = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.mainMenuAchievements);
                btnAchievements.OnButtonTap += btnAchievements_OnButtonTap;
                mainMenuPanel.AddChild(btnAchievements, 5);

                btnX = (w * 0.5f) + (btnWidth/2.0f);
                CDControlButton btnMarket = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.mainMenuMarket);
                btnMarket.OnButtonTap += btnMarket_OnButtonTap;
                mainMenuPanel.AddChild(btnMarket, 5);

                UIHelper.NormalizeScales(btnAdventure.TitleLabel, btnAchievements.TitleLabel, btnMarket.TitleLabel);
            }
            else
            { 
                // Otherwise a single full-width Achievements button fills the third row.
                btnY -= (btnHeight + pad);
                CDControlButton btnAchievements = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, XRes.mainMenuAchievements);
                btnAchievements.OnButtonTap += btnAchievements_OnButtonTap;
                mainMenuPanel.AddChild(btnAchievements, 5);

                UIHelper.NormalizeScales(btnAdventure.TitleLabel, btnAchievements.TitleLabel);
            }

        }
        /// <summary>
        /// Builds a full-screen node holding settings and help at the top left, the language flag
        /// and info at the top right, and the AQA button, whose place depends on whether ads are
        /// enabled.
        /// </summary>
        private void CreateTopMenu()
        {
            CCSize winSize;
            float w, h, x, y;
            float w1, pad;

            winSize = CCDirector.SharedDirector.WinSize;

            topMenuPanel = new CCNode();
            topMenuPanel.ContentSize = winSize;
            AddChild(topMenuPanel);

            pad = winSize.Width * 0.01f;

            // Icon side is the smaller of 14% of height and 8% of width: on 800 by 480 that is
            // min(67.2, 64) = 64, which puts the settings button's center at x 40, y 448.
            w = h = System.Math.Min(winSize.Height * 0.14f, winSize.Width * 0.08f);

            x = winSize.Width * 0.01f + w / 2.0f;
            y = winSize.Height - h / 2.0f;
            CDControlButton btnSettings = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-settings"), w, h, x, y, " ");
            btnSettings.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnSettings.OnButtonTap += btnSettings_OnButtonTap;
            topMenuPanel.AddChild(btnSettings);

            // The help button moves right by the settings button's pixel content width plus a 1%
            // pad.
            x += btnSettings.ContentSizeInPixels.Width;
            x += pad;

            CDControlButton btnHelp = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-help"), w, h, x, y, " ");
            btnHelp.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnHelp.OnButtonTap += btnHelp_OnButtonTap;
            topMenuPanel.AddChild(btnHelp);

            // The flag has its own side, min(13% height, 8.5% width), and its center is offset
            // from the right edge by h/2. On 800 by 480 the flag is 62.4 wide at x 760, and the
            // info button goes at 760 - 62.4 - 8 = 689.6.
            w1 = System.Math.Min(winSize.Height * 0.13f, winSize.Width * 0.085f);
            x = winSize.Width * 0.99f - h / 2.0f;
            CDControlButton btnLanguage = UIHelper.CreateFixedSizeButton(UIHelper.CI(GetLanguageImage()), w1, w1, x, y, " ");
            btnLanguage.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnLanguage.OnButtonTap += btnLanguage_OnButtonTap;
            topMenuPanel.AddChild(btnLanguage);

            x -= w1;
            x -= pad * 1.0f;

            CDControlButton btnInfo = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-info"), w, h, x, y, " ");
            btnInfo.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnInfo.OnButtonTap += btnInfo_OnButtonTap;
            topMenuPanel.AddChild(btnInfo);

            float w2, h2;

            w2 = winSize.Width * 0.28f;
            h2 = w2 * 0.5f;

            // With ads enabled, the AQA button shrinks to 22% of width and its top edge sits at
            // 87% of height. Otherwise it is 28% wide and sits 1% in from the bottom-left corner.
            // In both cases its height is half its width.
            if (XQContext.IsAdsEnabled)
            {
                w2 = winSize.Width * 0.22f;
                h2 = w2 * 0.5f;
                x = winSize.Width * 0.01f + w2 / 2.0f;
                y = winSize.Height * 0.87f - h2/2.0f;
            }
            else
            {
                x = winSize.Width * 0.01f + w2 / 2.0f;
                y = winSize.Height * 0.01f + h2 / 2.0f;
            }

            btnGetAQA = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-getaqa"), w2, h2, x, y, " ");
            btnGetAQA.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnGetAQA.OnButtonTap += btnGetAQA_OnButtonTap;
            // Hidden and disabled until settings mark AQA as available; mp_CheckAQACompleted and
            // ReloadContents refresh this.
            btnGetAQA.Visible = btnGetAQA.Enabled = XQContext.Settings.IsAQAAvailable;
            topMenuPanel.AddChild(btnGetAQA);
        }
        #endregion

        #region Misc.

        /// <summary>
        /// Maps the app language to a flag image. A blank language becomes en, and longer codes are
        /// cut to their first two letters in lower case, so de-DE gives flags/flag-de. Codes not in
        /// the game's language list fall back to the English flag. So does a one-letter code, whose
        /// Substring throws and is logged.
        /// </summary>
        private string GetLanguageImage()
        {
            try
            {
                string lang = XQContext.Settings.AppLanguage;
                if (string.IsNullOrWhiteSpace(lang)) lang = "en";
                lang = lang.Substring(0, 2).ToLower();

                if (XQConsts.GameLanguages.GetLanguagesList().Contains(lang))
                {
                    return "flags/flag-" + lang;
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error! " + e);
            }
            return "flags/flag-en";
        }
        #endregion

        #region Event Handlers

        private void btnLanguage_OnButtonTap(object sender)
        {
            try
            {
                languageDlg = new LanguageDialog(this);
                languageDlg.InitDialog(80, 75);
                languageDlg.DialogClosed += languageDlg_DialogClosed;
                AddChild(languageDlg);
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }
        /// <summary>
        /// A true result means the language changed, so both menus are rebuilt before the field is
        /// cleared.
        /// </summary>
        void languageDlg_DialogClosed(bool result)
        {
            if (result) ReloadContents();
            languageDlg = null;
        }

        /// <summary>
        /// If the rating page cannot be opened, falls back to the store page for the fixed app id;
        /// only a failure of that fallback is reported.
        /// </summary>
        void btnRate_OnButtonTap(object sender)
        {
            try
            {
                PhoneHelper.OpenRate();
            }
            catch
            {
                try
                {
                    PhoneHelper.OpenMarketplace("com.zenvodor.xquest2");
                }
                catch (Exception e)
                {
                    XQHelper.HandleCommonError(e, this);
                }
            }
        }

        /// <summary>
        /// The IsInTransition check drops taps that arrive while a scene transition is running, so
        /// a second tap cannot start another navigation.
        /// </summary>
        private void btnInfo_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    InfoScene newScene = new InfoScene();
                    NavigateTo(newScene, true);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        private void btnHelp_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    HelpScene newScene = new HelpScene();
                    NavigateTo(newScene, true);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }
        /// <summary>
        /// Settings and language dialogs receive this layer. The settings close handler only clears
        /// the field, while the language one may also rebuild the menus.
        /// </summary>
        void btnSettings_OnButtonTap(object sender)
        {
            try
            {
                settingsDlg = new SettingsDialog(this);
                settingsDlg.InitDialog(80, 85);
                settingsDlg.DialogClosed += settingsDlg_DialogClosed;
                AddChild(settingsDlg);
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }
        void settingsDlg_DialogClosed(bool result)
        {
            settingsDlg = null;
        }

        private void btnMarket_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    IAPScene newScene = new IAPScene(IAPLayer.IAPLayerModes.Durable);
                    NavigateTo(newScene, true);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }
        private void btnAchievements_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    AchievementsScene newScene = new AchievementsScene();
                    NavigateTo(newScene, true);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        private void btnAdventure_OnButtonTap(object sender)
        {
            BeginAdventure();
        }
        /// <summary>
        /// Sets offline play, then opens slot selection when any saved slot exists; with none, slot
        /// 0 is preselected and mode selection opens directly.
        /// </summary>
        private void BeginAdventure()
        {
            try
            {
                if (!IsInTransition)
                {
                    XQContext.IsOnlinePlay = false;
                    if (XQContext.Slots.SavedSlotsInfos.Count > 0)
                    {
                        MainSlotsScene newScene = new MainSlotsScene();
                        NavigateTo(newScene, true);
                    }
                    else
                    {
                        XQContext.TmpSlotIndex = 0;
                        ModeSelectionScene newScene = new ModeSelectionScene();
                        NavigateTo(newScene, true);
                    }

                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        private void btnCustomQuests_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    // Custom quests run as online play, the flag that BeginAdventure clears.
                    XQContext.IsOnlinePlay = true;

                    OnlineMainScene newScene = new OnlineMainScene();
                    NavigateTo(newScene, true);
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }
        #endregion

        #region Prompt Review & AQA

        /// <summary>
        /// Opens the rating prompt only when settings report it is due; errors are ignored so the
        /// menu still opens.
        /// </summary>
        private void CheckPromptReview()
        {
            try
            {
                if (XQContext.Settings.ShouldPromptReview())
                {
                    reviewDlg = new ReviewPromptDialog();
                    reviewDlg.InitDialog(80, 75);
                    reviewDlg.DialogClosed += reviewDlg_DialogClosed;
                    AddChild(reviewDlg);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The bool argument is ignored and the answer is read from reviewDlg.Result instead. A
        /// result of 0 records nothing, any other value is saved, and 1 also opens the rating page.
        /// </summary>
        void reviewDlg_DialogClosed(bool r)
        {
            try
            {
                if (reviewDlg != null)
                {
                    int result = reviewDlg.Result;
                    if (result != 0)
                    {
                        XQContext.Settings.SetReviewAnswer(result);
                        if (result == 1)
                        {
                            PhoneHelper.OpenRate();
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                reviewDlg = null;
            }
        }

        /// <summary>
        /// Queries the server only while AQA is not yet available; the answer is handled in
        /// mp_CheckAQACompleted.
        /// </summary>
        private void CheckAQAPrompt()
        {
            try
            {
                if (!XQContext.Settings.IsAQAAvailable)
                {
                    MPClient mp = new MPClient();
                    mp.CheckAQACompleted += mp_CheckAQACompleted;
                    mp.CheckAQA();
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
        }
        /// <summary>
        /// On a positive answer, shows the prompt and rereads IsAQAAvailable to show or hide
        /// btnGetAQA.
        /// </summary>
        void mp_CheckAQACompleted(bool result)
        {
            try
            {
                if (result)
                {
                    ShowAQAPrompt();
                    btnGetAQA.Visible = btnGetAQA.Enabled = XQContext.Settings.IsAQAAvailable;
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
        }

        /// <summary>
        /// With a coupon available the prompt is shown first; otherwise the tap goes straight to
        /// the AQA store page.
        /// </summary>
        private void btnGetAQA_OnButtonTap(object sender)
        {
            try
            {
                if (XQContext.IsAQACouponAvailable())
                {
                    ShowAQAPrompt();
                }
                else
                {
                    OpenAQA();
                }
            }
            catch (Exception e)
            {
                XQHelper.HandleCommonError(e, this);
            }
        }

        /// <summary>
        /// Before opening the AQA prompt, closes at most one other dialog, the first open one in
        /// this else-if chain. The help panel and an AQA prompt already on screen are not touched.
        /// Errors while closing are ignored, but errors creating the prompt reach the caller, and
        /// both callers catch them.
        /// </summary>
        private void ShowAQAPrompt()
        {
            try
            {
                if (exitDlg != null) { exitDlg.Close(true); }
                else if (settingsDlg != null) { settingsDlg.Close(false); }
                else if (languageDlg != null) { languageDlg.Close(false); }
                else if (reviewDlg != null) { reviewDlg.Close(false); }
                else if (wp7ConfirmDlg != null) { wp7ConfirmDlg.Close(false); }
            }
            catch
            {
            }

            aqaPromptDlg = new AQAPromptDialog();
            aqaPromptDlg.InitDialog(80, 85);
            aqaPromptDlg.DialogClosed += aqaPromptDlg_DialogClosed;
            AddChild(aqaPromptDlg);
        }
        /// <summary>
        /// A true result opens the store page; the finally block clears the field either way.
        /// </summary>
        void aqaPromptDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    OpenAQA();
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
            finally
            {
                aqaPromptDlg = null;
            }
        }

        /// <summary>
        /// Opens the store page for the app id kept in settings; failures are only logged.
        /// </summary>
        private void OpenAQA()
        {
            try
            {
                PhoneHelper.OpenMarketplace(XQContext.Settings.AQAAppId);
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
        }
        #endregion
    }
}
