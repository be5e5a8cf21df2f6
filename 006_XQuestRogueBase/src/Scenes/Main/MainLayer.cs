/*
 * Builds the main-menu layer: background, version label, title, a column of main buttons, a top
 * icon bar and a crystal panel, and it may also show a review prompt. Each dialog sits in a field
 * while it is open. BackButtonPressed closes the first open dialog in a fixed order, or else
 * offers to exit, and each DialogClosed handler clears its own field. Navigation buttons change
 * scene only when no transition is running. The first OnEnter checks for pending purchases. Later
 * entries, and a language change, remove and rebuild the button column, the top bar and the
 * crystal panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;

using Zenvodor.XQuestRogueBase.Res.Strings;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Domain.Status;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
    public class MainLayer : BaseSceneLayer
    {
        /// <summary>
        /// Dialog fields are non-null only while that dialog is shown; BackButtonPressed checks
        /// them to decide what to close.
        /// </summary>
        private LanguageDialog languageDlg;

        private SettingsDialog settingsDlg;
        private ConfirmDialog exitDlg;
        private ReviewPromptDialog reviewDlg;

        private ConfirmDialog wp7ConfirmDlg;
        private ConfirmDialog newAdventureDlg;
        private ConfirmDialog betaDlg;

        /// <summary>
        /// The panels are kept so ReloadContents can remove them and build fresh ones.
        /// </summary>
        private CCNode mainMenuPanel;
        private CCNode topMenuPanel;
        private CCNode crystalsPanel;

        /// <summary>
        /// Set to true so the first OnEnter, which comes after the constructor has built the
        /// panels, does not rebuild them again.
        /// </summary>
        private bool isFirstEnter;

        public MainLayer()
        {
            IsAdsControllerEnabled = true;

            //background
            if (XQContext.IsDisplay43)
            {
                CreateBackground("backgrounds/bigbg-main-menu-43");
            }
            else
            {
                CreateBackground("backgrounds/bigbg-main-menu");
            }

            isFirstEnter = true;

            CreateContents();
			CreateTitle();
			CreateMainMenu();
            CreateTopMenu();
			CreateCrystals();


            // Runs last, so a review dialog at z-order 1000 is added on top of the finished menu.
            CheckPromptReview();
        }

        private void betaDlg_DialogClosed(bool obj)
        {
            betaDlg = null;
        }
       
        private void CreateContents()
        {
            //app version
            var winSize = CCDirector.SharedDirector.WinSize;
            float labWidth = winSize.Width * 0.10f;
            float labHeight = winSize.Height * 0.025f;
            float versionPosX = winSize.Width * 0.5f;
            float versionPosY = winSize.Height * 0.99f;

            // "???" stays as the label if reading the display version throws.
            string appVersion = "???";
            try
            {
                appVersion = "v" + Zenvodor.Common.Services.Game.DeviceProperties.ApplicationDisplayVersion;
            }
            catch { }

            // The label is top-centered at 99% of the screen height and drawn in grey.
            var labVersion = new CCLabelBMFontFit(appVersion, "fonts/std-main-font-export.fnt", labWidth, labHeight);
            labVersion.AnchorPoint = new CCPoint(0.5f, 1.0f);
            labVersion.Position = new CCPoint(versionPosX, versionPosY);
            labVersion.Color = new CCColor3B(175, 175, 175);
            AddChild(labVersion);
        }

        /// <summary>
        /// Only the three panel fields are rebuilt; the background, title and version label stay.
        /// If a step throws, the error is reported and the later panels are not recreated.
        /// </summary>
        private void ReloadContents()
        {
            try
            {
                RemoveChild(mainMenuPanel);
                CreateMainMenu();

                RemoveChild(topMenuPanel);
                CreateTopMenu();

                RemoveChild(crystalsPanel);
                CreateCrystals();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The slot cleanup runs on every entry, including returns from other scenes.
            CleanupSlot();

            if(isFirstEnter)
            {
                isFirstEnter = false;
                // The constructor already built fresh panels, so the first entry only checks
                // pending purchases, and failures there are only logged.
                CheckPendingProducts();
            }
            else
            {
                ReloadContents();
            }
        }

        private void CheckPendingProducts()
        {
            try
            {
                GameMainBase.IAPHandler.CheckForPendingProducts();
            }
            catch (Exception ex)
            {
                CCLog.Log("Error checking for pending products: " + ex);
            }
        }

        private void CleanupSlot()
        {
            try
            {
                XQContext.CleanupSlot();
            }
            catch { }
        }

        /// <summary>
        /// Dialogs are checked in a fixed order and only the first open one is closed. The exit
        /// dialog is closed with true, the value exitDlg_DialogClosed treats as confirmation; all
        /// others are closed with false. With no dialog open, an exit confirmation is shown.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (exitDlg != null)
            {
                exitDlg.Close(true);
                return true;
            }

            if (settingsDlg != null)
            {
                settingsDlg.Close(false);
                return true;
            }

            if (languageDlg != null)
            {
                languageDlg.Close(false);
                return true;
            }

            if (reviewDlg != null)
            {
                reviewDlg.Close(false);
                return true;
            }

            if (wp7ConfirmDlg != null)
            {
                wp7ConfirmDlg.Close(false);
                return true;
            }


            if (newAdventureDlg != null)
            {
                newAdventureDlg.Close(false);
                return true;
            }

            if (betaDlg != null)
            {
                betaDlg.Close(false);
                return true;
            }

            // ShowConfirmExit returns false only if building the dialog threw, and then the back
            // press is reported as unhandled.
            if (ShowConfirmExit())
            {
                return true;
            }

            return false;
        }

        private bool ShowConfirmExit()
        {
            try
            {
                var strs = XRes.mainConfirmExit;
                exitDlg = new ConfirmDialog(strs);
                exitDlg.InitDialog(65, 50);
                exitDlg.DialogClosed += new Action<bool>(exitDlg_DialogClosed);

                // Z-order 1000 draws the dialog above the menu content, whose buttons use z 5.
                AddChild(exitDlg, 1000);
                return true;
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// The inner catch swallows a failing exit call, and the finally block still clears the
        /// field so the back button can show the dialog again.
        /// </summary>
        private void exitDlg_DialogClosed(bool result)
        {
            try
            {
                try
                {
                    if (result)
                    {
                        CCApplication.SharedApplication.Game.Exit();
                    }
                }
                catch { }
            }
            finally
            {
                exitDlg = null;
            }
        }

		/// <summary>
		/// Places two title sprites: the first is scaled to 12% of the screen height and
		/// top-anchored at 97%, and the second sits 45% of that height lower so the two overlap.
		/// </summary>
		private void CreateTitle()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			float conHeight = winSize.Height * 0.12f;
			float titleTopX = winSize.Width / 2;
			float titleTopY = winSize.Height * 0.97f;

			var titleTop = new CCSprite("controls/game-title1");
			titleTop.Scale = conHeight / titleTop.ContentSize.Height;
			titleTop.AnchorPoint = new CCPoint(0.5f, 1.0f);
			titleTop.Position = new CCPoint(titleTopX, titleTopY);
			AddChild(titleTop);

			// E.g. a 720-high screen gives conHeight 86.4, so the first title's top is at 698.4
			// and the second's at 698.4 - 38.88 = 659.52.
			titleTopY -= conHeight * 0.45f;
			conHeight = winSize.Height * 0.12f;

            var labBeta = new CCSprite("controls/game-title2");
			labBeta.Scale = conHeight / titleTop.ContentSize.Height;
			labBeta.AnchorPoint = new CCPoint(0.5f, 1.0f);
			labBeta.Position = new CCPoint(titleTopX, titleTopY);
			AddChild(labBeta);
		}

		/// <summary>
		/// Stacks up to four equal-height buttons from the top of a panel on the right side.
		/// Continue appears only with a loadable slot and Market only when in-app purchases are
		/// available. The height is always split into four slots, so missing buttons leave empty
		/// space at the bottom.
		/// </summary>
		private void CreateMainMenu()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			float panelWidth = winSize.Width * 0.36f;
			float panelHeight = winSize.Height * 0.53f;
			// The panel's right edge sits 5% of the screen width in from the right.
			float panelPosX = winSize.Width - panelWidth - winSize.Width * 0.05f;
			float panelPosY = winSize.Height * 0.18f;

			mainMenuPanel = new CCNode();
			mainMenuPanel.AnchorPoint = new CCPoint(0, 0);
			mainMenuPanel.Position = new CCPoint(panelPosX, panelPosY);
			AddChild(mainMenuPanel);
            
            float buttonSpace = panelHeight * 0.035f;

            float buttonWidth = panelWidth;
            // E.g. a 720-high screen gives panelHeight 381.6, a gap of 13.356 and buttonHeight
            // (381.6 - 40.068) / 4 = 85.383.
            float buttonHeight = (panelHeight - buttonSpace * 3) / 4;

            float buttonPosX = panelWidth / 2;
            // Buttons are center-positioned, so the first center is half a button below the panel
            // top.
            float buttonPosY = panelHeight - buttonHeight / 2;

            CDControlButton btnContinue = null;

            if (XQContext.Slots != null && XQContext.Slots.HasLoadableSlot)
            {
                btnContinue = UIHelper.CreateFixedSizeButton("controls/button-std", buttonWidth, buttonHeight, buttonPosX, buttonPosY, XRes.mainMenuContinueAdventure);
                btnContinue.OnButtonTap += new CCButtonTapDelegate(btnContinueAdventure_OnButtonTap);
                mainMenuPanel.AddChild(btnContinue, 5);

                // The position moves down only when Continue exists, so without it New Adventure
                // takes the top slot.
                buttonPosY -= buttonHeight + buttonSpace;
            }

            var btnNewAdventure = UIHelper.CreateFixedSizeButton("controls/button-std", buttonWidth, buttonHeight, buttonPosX, buttonPosY, XRes.mainMenuNewAdventure);
            btnNewAdventure.OnButtonTap += new CCButtonTapDelegate(btnNewAdventure_OnButtonTap);
            mainMenuPanel.AddChild(btnNewAdventure, 5);

            buttonPosY -= buttonHeight + buttonSpace;

            var btnAchievements = UIHelper.CreateFixedSizeButton("controls/button-std", buttonWidth, buttonHeight, buttonPosX, buttonPosY, XRes.mainMenuAchievements);
            btnAchievements.OnButtonTap += new CCButtonTapDelegate(btnAchievements_OnButtonTap);
            mainMenuPanel.AddChild(btnAchievements, 5);

            buttonPosY -= buttonHeight + buttonSpace;

            CDControlButton btnMarket = null;
            var bIapAvailable = Engine.IAPHelper.IsIAPAvailable();
            if (bIapAvailable)
            {
                btnMarket = UIHelper.CreateFixedSizeButton("controls/button-std", buttonWidth, buttonHeight, buttonPosX, buttonPosY, XRes.mainMenuMarket);
                btnMarket.OnButtonTap += new CCButtonTapDelegate(btnMarket_OnButtonTap);
                mainMenuPanel.AddChild(btnMarket, 5);
            }

            // The titles are passed together, and a missing Continue or Market button is passed as
            // null through the conditional access.
            UIHelper.NormalizeScales(btnContinue?.TitleLabel, btnNewAdventure.TitleLabel, btnAchievements.TitleLabel, btnMarket?.TitleLabel);
        }

        /// <summary>
        /// Lays out square icons along the top edge: settings and help run rightward from the
        /// top-left, and language, info and the cloud-save button run leftward from the top-right.
        /// </summary>
        private void CreateTopMenu()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            topMenuPanel = new CCNode();
            topMenuPanel.ContentSize = winSize;
            AddChild(topMenuPanel);


            float space = winSize.Width * 0.01f;

            // The side is the smaller of 10% of the height and 6% of the width; e.g. 1280x720
            // gives min(72, 76.8) = 72.
            float buttonSide = Math.Min(winSize.Height * 0.1f, winSize.Width * 0.06f);

            float posX = winSize.Width * 0.01f + buttonSide / 2;
            float posY = winSize.Height - buttonSide / 2;

            var btnSettings = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-settings"), buttonSide, buttonSide, posX, posY, " ");
            btnSettings.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnSettings.OnButtonTap += new CCButtonTapDelegate(btnSettings_OnButtonTap);
            topMenuPanel.AddChild(btnSettings);

            // The next center moves by the settings button's pixel width plus the gap.
            posX += btnSettings.ContentSizeInPixels.Width;
            posX += space;

            var btnHelp = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-help"), buttonSide, buttonSide, posX, posY, " ");
            btnHelp.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnHelp.OnButtonTap += new CCButtonTapDelegate(btnHelp_OnButtonTap);
            topMenuPanel.AddChild(btnHelp);

            posX = winSize.Width * 0.99f - buttonSide / 2;
            // The language flag is larger than the other icons; e.g. 1280x720 gives min(93.6,
            // 108.8) = 93.6.
            float langBtnSide = Math.Min(winSize.Height * 0.13f, winSize.Width * 0.085f);

            var btnLanguage = UIHelper.CreateFixedSizeButton(UIHelper.CI(GetLanguageImage()), langBtnSide, langBtnSide, posX, posY, " ");
            btnLanguage.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnLanguage.OnButtonTap += new CCButtonTapDelegate(btnLanguage_OnButtonTap);
            topMenuPanel.AddChild(btnLanguage);
            // Stepping left by 92% of the flag side, then one gap, gives the center of the info
            // button.
            posX -= langBtnSide * 0.92f;

            posX -= space * 1f;

            var btnInfo = UIHelper.CreateFixedSizeButton(UIHelper.CI("controls/button-info"), buttonSide, buttonSide, posX, posY, " ");
            btnInfo.AnchorPoint = new CCPoint(0.5f, 0.5f);
            btnInfo.OnButtonTap += new CCButtonTapDelegate(btnInfo_OnButtonTap);
            topMenuPanel.AddChild(btnInfo);

            posX -= buttonSide;
            posX -= space * 1f;

            // Unlike the other icons, this button has no title, is not passed through UIHelper.CI,
            // and has no anchor point set here.
            var btnGplay = UIHelper.CreateFixedSizeButton("controls/button-gplay", buttonSide, buttonSide, posX, posY);
            btnGplay.OnButtonTap += new CCButtonTapDelegate(btnGPlay_OnButtonTap);
            topMenuPanel.AddChild(btnGplay);
        }

		/// <summary>
		/// For each completed gem with id 1 to 4, puts a crystal sprite at a fixed point of the
		/// panel: 1 bottom center, 2 left middle, 3 right middle, 4 top center. Other ids are
		/// skipped, and nothing is drawn unless the first slot has found a crystal.
		/// </summary>
		private void CreateCrystals()
		{
			var winSize = CCDirector.SharedDirector.WinSize;
			float posX;
			float posY;

			float panelWidth = winSize.Width * 0.265f;
			float panelHeight = winSize.Height * 0.47f;
			float panelPosX = winSize.Width * 0.13f;
			float panelPosY = winSize.Height * 0.17f;

            // 4:3 screens use a slightly wider, shorter panel placed further right and higher.
            if(XQContext.IsDisplay43)
            {
                panelWidth = winSize.Width * 0.28f;
                panelHeight = winSize.Height * 0.41f;
                panelPosX = winSize.Width * 0.15f;
                panelPosY = winSize.Height * 0.19f;
            }

			crystalsPanel = new CCNode();
			crystalsPanel.ContentSize = new CCSize(panelWidth, panelHeight);
			crystalsPanel.AnchorPoint = new CCPoint(0, 0);
			crystalsPanel.Position = new CCPoint(panelPosX, panelPosY);
			AddChild(crystalsPanel);

			if(
                XQContext.Slots != null &&
                XQContext.Slots.FirstSlot != null &&
                XQContext.Slots.FirstSlot.HasFoundCrystal
              )
			{
                // read stored gem statuses
                List<GemStatus> gemsStatuses = XQContext.Slots.FirstSlot.GemStatuses;

                if(gemsStatuses != null && gemsStatuses.Count > 0)
                {
                    // Every crystal's width is 36% of the panel width; e.g. a 1280-wide screen
                    // gives panel 339.2 and crystals about 122.1.
                    float crystalSide = crystalsPanel.ContentSize.Width * 0.36f;

                    foreach (var gemStatus in gemsStatuses)
                    {
                        if (gemStatus.IsCompleted)
                        {
                            // -1 marks "no position": ids outside 1 to 4 leave posX negative and
                            // are not drawn, while every valid position is at least 0.
                            posX = -1;
                            posY = -1;
                            switch (gemStatus.GemId)
                            {
                                case 1:
                                    posX = panelWidth / 2;
                                    posY = 0;
                                    break;
                                case 2:
                                    posX = 0;
                                    posY = panelHeight / 2;
                                    break;
                                case 3:
                                    posX = panelWidth;
                                    posY = panelHeight / 2;
                                    break;

                                case 4:
                                    posX = panelWidth / 2;
                                    posY = panelHeight;
                                    break;
                            }

                            if (posX >= 0)
                            {
                                var crystal = new CCSprite("cards/items/card-it-Crystal" + gemStatus.GemId);
                                crystal.Scale = crystalSide / crystal.ContentSize.Width;
                                crystal.AnchorPoint = new CCPoint(0.5f, 0.5f);
                                crystal.Position = new CCPoint(posX, posY);
                                crystalsPanel.AddChild(crystal);
                            }
                        }
                    }
                }
			}
		}

        /// <summary>
        /// Builds the flag path from the first two letters of the saved language, lowercased; e.g.
        /// "EN-us" gives "flags/flag-en". An empty setting counts as "en". A code not in the
        /// language list, or an exception such as Substring on a one-character value, falls back to
        /// the English flag.
        /// </summary>
        private string GetLanguageImage()
        {
            try
            {
                string lang = XQContext.Settings.AppLanguage;
                if (string.IsNullOrWhiteSpace(lang))
                {
                    lang = "en";
                }

                lang = lang.Substring(0, 2).ToLower();

                if (XQConsts.GameLanguages.GetLanguagesList().Contains(lang))
                {
                    return "flags/flag-" + lang;
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error! " + ex);
            }

            return "flags/flag-en";
        }

        private void btnLanguage_OnButtonTap(object sender)
        {
            try
            {
                languageDlg = new LanguageDialog(this);
                languageDlg.InitDialog(80, 75);
                languageDlg.DialogClosed += new Action<bool>(languageDlg_DialogClosed);

                AddChild(languageDlg, 1000);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// LanguageDialog closes with true only after a language was saved, so only then are the
        /// panels rebuilt to show the new flag and texts.
        /// </summary>
        private void languageDlg_DialogClosed(bool result)
        {
            if (result)
            {
                ReloadContents();
            }

            languageDlg = null;            
        }
        
        /// <summary>
        /// If opening the rating page throws, the store page is tried instead, and only a failure
        /// of that second call is reported.
        /// </summary>
        private void btnRate_OnButtonTap(object sender)
        {
            try
            {
                Zenvodor.Common.Services.Game.PhoneHelper.OpenRate();
            }
            catch
            {
                try
                {
                    Zenvodor.Common.Services.Game.PhoneHelper.OpenMarketplace("com.zenvodor.xquestrogue");
                }
                catch (Exception ex)
                {
                    XQHelper.HandleCommonError(ex, this);
                }
            }
        }

        private void btnInfo_OnButtonTap(object sender)
		{
			try
			{
				// Taps during a scene transition are ignored, so a double tap cannot start a
				// second navigation.
				if (!IsInTransition)
				{
					var scene = new Scenes.Info.InfoScene();
					NavigateTo(scene, true);
				}
			}
			catch (Exception ex)
			{
                XQHelper.HandleCommonError(ex, this);
			}
		}

		private void btnHelp_OnButtonTap(object sender)
		{
			try
			{
				if(!IsInTransition)
				{
					var scene = new Scenes.Help.HelpScene();
					NavigateTo(scene, true);
				} 
			}
			catch (Exception ex)
			{
                XQHelper.HandleCommonError(ex, this);
			}
		}
        
        private void btnSettings_OnButtonTap(object sender)
        {
            try
            {
                settingsDlg = new SettingsDialog(this);
                settingsDlg.InitDialog(75, 85);
                settingsDlg.DialogClosed += new Action<bool>(settingsDlg_DialogClosed);

                AddChild(settingsDlg, 1000);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void settingsDlg_DialogClosed(bool result)
        {
            settingsDlg = null;
        }
        
		private void btnMarket_OnButtonTap(object sender)
		{
			try
			{
				if (!IsInTransition)
				{
					var scene = new Scenes.IAP.IAPScene(Scenes.IAP.IAPLayer.IAPLayerModes.MainMenu);
					NavigateTo(scene, true);
				} 
			}
			catch (Exception ex)
			{
                XQHelper.HandleCommonError(ex, this);
			}
		}

        private void btnAchievements_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    var scene = new Scenes.Achievements.AchievementsScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void btnContinueAdventure_OnButtonTap(object sender)
        {
            ContinueAdventure();
        }

        /// <summary>
        /// A confirmation is shown only when an existing loadable slot could be replaced; otherwise
        /// the adventure starts at once.
        /// </summary>
        private void btnNewAdventure_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    if (XQContext.Slots != null && XQContext.Slots.HasLoadableSlot)
                    {
                        newAdventureDlg = new ConfirmDialog(XRes.mainMenuNewAdventureConfirm, 35);
                        newAdventureDlg.InitDialog(80, 70);
                        newAdventureDlg.DialogClosed += new Action<bool>(newAdventureDlg_DialogClosed);

                        AddChild(newAdventureDlg, 1000);
                    }
                    else
                    {
                        BeginAdventure();
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// The field is cleared before starting, so the closed dialog is no longer seen as open.
        /// </summary>
        private void newAdventureDlg_DialogClosed(bool result)
        {
            newAdventureDlg = null;

            if (result)
            {
                BeginAdventure();
            }
        }

        /// <summary>
        /// Sets the temporary game mode to Adventure. Remembered options skip the options screen
        /// and go straight to hero selection.
        /// </summary>
        private void BeginAdventure()
        {
            try
            {
				if (!IsInTransition)
				{
                    XQContext.TmpGameMode = XQContext.GameModes.Adventure;

                    if (XQContext.Settings.IsRememberOptions)
                    {
                        var scene = new Scenes.HeroSelection.HeroSelectionScene();
                        NavigateTo(scene, true);
                    } 
                    else 
                    {
                        var scene = new Scenes.OptionsSelection.OptionsSelectionScene();
                        NavigateTo(scene, true);
                    }
				}
            }
			catch (Exception ex)
			{
                XQHelper.HandleCommonError(ex, this);
			}
        }

        /// <summary>
        /// Loads the first slot into the context before the game scene is built; the Continue
        /// button exists only when a loadable slot was found.
        /// </summary>
        private void ContinueAdventure()
        {
			try
			{			
				if (!IsInTransition)
				{
					XQContext.LoadSavedSlot(XQContext.Slots.FirstSlot);

					var scene = new Scenes.Game.GameScene();
					NavigateTo(scene, true);
				}
			}
			catch (Exception ex)
			{
                XQHelper.HandleCommonError(ex, this);
			}
        }

		/// <summary>
		/// Exceptions are swallowed because this runs inside the constructor, and a failed prompt
		/// must not stop the menu being built.
		/// </summary>
		private void CheckPromptReview()
		{
			try
			{
				if (XQContext.Settings.ShouldPromptReview())
				{
					reviewDlg = new ReviewPromptDialog();
					reviewDlg.InitDialog(80, 75);
					reviewDlg.DialogClosed += new Action<bool>(reviewDlg_DialogClosed);

					AddChild(reviewDlg, 1000);
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// The bool argument is ignored and the dialog's own Result is read instead. Zero records
		/// nothing, any other value is stored as the answer, and 1 also opens the rating page. The
		/// finally block clears the field even when this fails.
		/// </summary>
		private void reviewDlg_DialogClosed(bool r)
		{
            try
            {
                try
                {
                    if (reviewDlg != null)
                    {
                        int res = reviewDlg.Result;
                        if (res != 0)
                        {
                            XQContext.Settings.SetReviewAnswer(res);

                            if (res == 1)
                            {
                                Zenvodor.Common.Services.Game.PhoneHelper.OpenRate();
                            }
                        }
                    }
                }
                catch { }
            }
            finally
            {
                reviewDlg = null;
            }
		}

        private void btnGPlay_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    var scene = new Scenes.CloudSaves.CloudSavesScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
    }
}
