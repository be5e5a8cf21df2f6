/*
 * Builds the hero-selection screen with a hero list on the left and a detail panel on the right.
 * Tapping a hero in the list stores it in selectedHero and shows it in the detail panel. When the
 * detail panel raises HeroSelected, an enabled hero opens a skin dialog. A disabled hero goes
 * straight to the purchase path instead: the marketplace in the demo version, the IAP scene
 * otherwise. Closing the skin dialog with a result creates and saves a new game slot, then moves
 * to the game scene, or to the intro on the first play. The dialog fields are non-null only while
 * a dialog is open, and the back button closes that dialog first.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.IAP;
using Zenvodor.XQuestRogueBase.Scenes.Main;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Intro;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Logging;
namespace Zenvodor.XQuestRogueBase.Scenes.HeroSelection
{
    public class HeroSelectionLayer : BaseTitleBarLayer
    {
        private HeroesListPanel heroesListPanel = null;
        /// <summary>
        /// Last hero tapped in the list. It stays null until the first tap, and the HeroSelected
        /// and skin-close handlers do nothing while it is null.
        /// </summary>
        private Hero selectedHero = null;

        private HeroSelectionCharPanel heroPanel = null;
        /// <summary>
        /// The three dialog fields are non-null only while their dialog is open. Each close handler
        /// resets its field in a finally block, so BackButtonPressed only finds dialogs that are
        /// still open.
        /// </summary>
        private ConfirmDialog iapConfirmDlg = null;
        private ConfirmDialog purchaseGameConfirmDlg = null;
        private HeroSelectionSkinDialog skinDlg = null;
        
        #region "Constructor"
        public HeroSelectionLayer() : base()
        {
            this.CreateBackground("backgrounds/bigbg-heroes");
            this.CreateStdTitleBar(true, false, new ToolbarButton[0]);

            this.CreateContents();
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Reloads the list each time the layer enters, not only at construction, so the list is
        /// rebuilt whenever this layer is shown again.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.RefreshHeroesList();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!this.BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Closes at most one dialog per press, checking the skin, IAP confirm and purchase confirm
        /// dialogs in that order. It returns true only when it closed one, so OnBackButtonTap and
        /// HeroSelectionScene fall back to the default back handling otherwise.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (skinDlg != null)
            {
                skinDlg.Close(false);
                return true;
            }
            else if (iapConfirmDlg != null)
            {
                iapConfirmDlg.Close(false);
                return true;
            }
            else if (purchaseGameConfirmDlg != null)
            {
                purchaseGameConfirmDlg.Close(false);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region "UI - Display"
        private void CreateContents()
        {
            this.CreateHeroesListPanel();
            this.CreateHeroDetailsPanel();
        }

        private void RefreshHeroesList()
        {
            this.heroesListPanel.ReloadData();
        }

        private void CreateHeroesListPanel()
        {
            // The list is 17% of the window width and shifted down by 2% of the width. For
            // example, an 800-wide window gives a width of 136 and y = -16.
            CCSize s = CCDirector.SharedDirector.WinSize;
            float width = s.Width * 0.17f;
            float height = this.GetUsableHeight();
            float x = 0;
            float y = -s.Width * 0.02f;

            this.heroesListPanel = new HeroesListPanel(width, height, x, y, true);
            this.heroesListPanel.HeroTapped += new HeroesListPanel.HeroTappedDelegate(heroesListPanel_HeroTapped);

            this.AddChild(this.heroesListPanel, 0);
        }

        private void CreateHeroDetailsPanel()
        {
            // The detail panel is 85% of the width and right-aligned with a 1% margin, spanning 1%
            // to 99% of the height. For an 800x480 window: width 680, x = 800 - 680 - 8 = 112, y =
            // 4.8, height 470.4. It sits at z 1, above the list at z 0.
            CCSize s = CCDirector.SharedDirector.WinSize;
            float width = s.Width * 0.85f;
            float y = s.Height * 0.01f;
            float height = s.Height * 0.99f - y;

            float x = s.Width - width - s.Width * 0.01f;

            this.heroPanel = new HeroSelectionCharPanel(width, height, x, y);
            this.heroPanel.HeroSelected += new HeroSelectionCharPanel.HeroSelectedDelegate(heroPanel_HeroSelected);
            this.AddChild(this.heroPanel, 1);

            // CreateContents runs only from the constructor, where selectedHero is still null, so
            // heroes actually reach the panel through heroesListPanel_HeroTapped.
            if (this.selectedHero != null)
            {
                this.heroPanel.SetHero(this.selectedHero);
            }
        }
        #endregion

        #region "Events"
        private void heroesListPanel_HeroTapped(Hero hero, int idx)
        {
            try
            {
                this.selectedHero = hero;

                if (this.heroPanel != null) { this.heroPanel.SetHero(this.selectedHero); }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }
        #endregion

        #region "IAP Dialog"
        /// <summary>
        /// Calls the close handlers directly with true instead of showing a dialog. A demo build
        /// therefore opens the marketplace at once, a full build navigates to the IAP scene, and
        /// the dialog field is set back to null.
        /// </summary>
        private void ShowIAPDialog()
        {
            if (XQContext.IsDemoVersion)
            {
                this.purchaseGameConfirmDlg_DialogClosed(true);
            }
            else
            {
                this.iapConfirmDlg_DialogClosed(true);
            }
        }

        private void purchaseGameConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    PhoneHelper.OpenMarketplace(null);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                this.purchaseGameConfirmDlg = null;
            }
        }

        private void iapConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    IAPScene s = new IAPScene(IAPLayer.IAPLayerModes.MainMenu);
                    this.NavigateTo(s, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                this.iapConfirmDlg = null;
            }
        }
        #endregion

        #region "Hero Selected"
        /// <summary>
        /// The IsInTransition check keeps the skin dialog from opening while a scene change is
        /// underway. A disabled hero is sent to the purchase path instead of the skin choice.
        /// </summary>
        private void heroPanel_HeroSelected()
        {
            try
            {
                if (!this.IsInTransition && this.selectedHero != null)
                {
                    if (this.selectedHero.IsEnabled)
                    {
                        this.skinDlg = new HeroSelectionSkinDialog(this.selectedHero);
                        this.skinDlg.InitDialog(70f, 70f);
                        this.skinDlg.DialogClosed += this.skinDlg_DialogClosed;
                        // z 1000 places the dialog above both panels.
                        this.AddChild(this.skinDlg, 1000);
                    }
                    else
                    {
                        this.ShowIAPDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// SelectedSkinIdx is read from skinDlg before the finally block clears it. The slot is
        /// created and saved before any navigation. The intro is chosen only while HasAlreadyPlayed
        /// is false, and that flag is set and saved right after the navigation call.
        /// </summary>
        private void skinDlg_DialogClosed(bool result)
        {
            try
            {
                if (!this.IsInTransition)
                {
                    if (result && this.selectedHero != null)
                    {
                        XQContext.CreateNewGameSlot(XQContext.TmpGameMode, this.selectedHero.HeroType, this.skinDlg.SelectedSkinIdx);
                        XQContext.SaveCurrentSlot();

                        if (XQContext.Settings.HasAlreadyPlayed)
                        {
                            GameScene gs = new GameScene();
                            this.NavigateTo(gs, false);
                        }
                        else
                        {
                            IntroScene iscene = new IntroScene();
                            this.NavigateTo(iscene, false);
                            XQContext.Settings.HasAlreadyPlayed = true;
                            XQContext.Settings.Save();
                        }

                        // Logging has its own empty catch, so a logging failure never reaches
                        // HandleCommonError or stops the navigation.
                        try { LogHelper.LogEvent("HEROES", "HERO_SELECTED_" + this.selectedHero.HeroType.ToString()+"_"+ this.skinDlg.SelectedSkinIdx); } catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // Cleared even after an error or during a transition, so a later back press does
                // not try to close this dialog again.
                this.skinDlg = null;
            }
        }
        #endregion
    }
}
