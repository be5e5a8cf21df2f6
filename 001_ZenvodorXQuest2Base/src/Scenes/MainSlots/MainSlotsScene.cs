/*
 * Shows a save-slots screen: three side-by-side panels for slot indexes 0 to 2, plus two title-bar
 * buttons that back up or restore saves through XQContext.GamerService. Each panel shows either
 * the saved game's details with Continue and Delete buttons, or a New Adventure button. Each open
 * dialog is kept in a field, so the back button can close it instead of leaving the screen. A
 * cloud operation runs in this order: confirm dialog, then loading panel, then GamerService call,
 * then a public completion method. That method stores its arguments in shared fields and schedules
 * a parameterless overload through a CCCallFunc action, which shows the result and hides the
 * loading panel. MainSlotsScene wraps the layer and passes back-button presses on to it.
 */
using System;
using System.Linq;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Engine;
using Cocos2D;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Scenes.City;
using Zenvodor.XQuest2Base.Scenes.Map;
using Zenvodor.XQuest2Base.Scenes.ModeSelection;
using Zenvodor.XQuest2Base.Scenes.Game;

namespace Zenvodor.XQuest2Base.Scenes.MainSlots
{
    /// <summary>
    /// Layer with the slot panels, the cloud buttons and the dialogs. It registers itself with
    /// GamerService when its contents are built and unregisters in OnExit.
    /// </summary>
    public class MainSlotsLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// Each dialog field is set when its dialog opens and reset to null by that dialog's close
        /// handler. A non-null field therefore marks an open dialog for BackButtonPressed.
        /// </summary>
        ConfirmDialog deleteConfirmDlg;
        /// <summary>
        /// Slot index taken from the Tag of the tapped Delete button. It is held until the confirm
        /// dialog closes, because the close handler gets only a bool.
        /// </summary>
        int deleteSlotIdx;

        ConfirmDialog backupConfirmDlg;
        ConfirmDialog restoreConfirmDlg;

        ConfirmDialog messageDlg;

        ServerLoadingPanel loadingPanel;

        CCNode mainContainer;

        /// <summary>
        /// CreateContents must run after the title bar is built. CreateButtonsPanel reads
        /// btnBackTitlebar.PositionY and adds its buttons to topbarPanel.
        /// </summary>
        public MainSlotsLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.savedSlotsTitle);
            CreateContents();
        }

        public override void OnBackButtonTap(object sender)
        {
            // The back tap is used up when a dialog was closed; otherwise the base class handles
            // it.
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// Checks the dialogs in a fixed order, closes only the first one that is open, and returns
        /// true. So one back press closes one dialog. It returns false when no dialog is open,
        /// letting the caller navigate back.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (deleteConfirmDlg != null)
            {
                deleteConfirmDlg.Close(false);
                return true;
            }

            if (backupConfirmDlg != null)
            {
                backupConfirmDlg.Close(false);
                return true;
            }

            if (restoreConfirmDlg != null)
            {
                restoreConfirmDlg.Close(false);
                return true;
            }

            if (messageDlg != null)
            {
                messageDlg.Close(false);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Passes null to GamerService so it no longer holds this layer once the layer leaves the
        /// stage.
        /// </summary>
        public override void OnExit()
        {
            if (XQContext.GamerService != null)
            {
                XQContext.GamerService.SetSlotsLayer(null);
            }
            base.OnExit();
        }

        /// <summary>
        /// mainContainer must exist before CreatePanels, which clears and refills it. The loading
        /// panel is added last so it draws above the panels, and EnableLoading(false) starts it
        /// hidden.
        /// </summary>
        private void CreateContents()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            mainContainer = new CCNode();
            mainContainer.ContentSize = winSize;
            AddChild(mainContainer);

            CreatePanels();

            if (XQContext.GamerService != null)
            {
                XQContext.GamerService.SetSlotsLayer(this);
            }

            CreateButtonsPanel();
            CreateLoadingPanel();
            EnableLoading(false);
        }

        private void CreateLoadingPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // Loading panel is 90% of the window width and 60% of its height, centred; for
            // example, an 800x480 window gives 720x288 at (400,240).
            loadingPanel = new ServerLoadingPanel(winSize.Width / 100 * 90, winSize.Height / 100 * 60, null);
            loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            loadingPanel.Position = new CCPoint(winSize.Width / 2, winSize.Height / 2);
            AddChild(loadingPanel);
        }

        private void CreateButtonsPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // Both buttons are 12% of the window in each direction. The first is centred so its
            // right edge sits at 98% of the width; on an 800-wide window wBtn is 96 and x is 784 -
            // 48 = 736.
            float wBtn = winSize.Width * 0.12f;
            float hBtn = winSize.Height * 0.12f;
            float xBtnLowerRight = winSize.Width * 0.98f - (wBtn / 2);
            float yBtn = btnBackTitlebar.PositionY;

            // The upload-image button starts a backup, whatever its variable name says.
            CDControlButton ccbNewGame = UIHelper.CreateFixedSizeButton(@"controls/button-upload", wBtn, hBtn, xBtnLowerRight, yBtn);
            ccbNewGame.OnButtonTap += new CCButtonTapDelegate(btnBackupSaves_OnButtonTap);
            topbarPanel.AddChild(ccbNewGame);


            // Next button moves left by one button width plus a 1% gap: 736 - 96 - 8 = 632 on an
            // 800-wide window. This download-image button starts a restore.
            xBtnLowerRight -= wBtn + (winSize.Width * 0.01f);
            CDControlButton ccbLoadGame = UIHelper.CreateFixedSizeButton(@"controls/button-download", wBtn, hBtn, xBtnLowerRight, yBtn);
            ccbLoadGame.OnButtonTap += new CCButtonTapDelegate(btnRestoreSaves_OnButtonTap);
            topbarPanel.AddChild(ccbLoadGame);
        }

        private void btnRestoreSaves_OnButtonTap(object sender)
        {
            // Restore always asks for confirmation, even when there are no local saves.
            restoreConfirmDlg = new ConfirmDialog(XRes.savedSlotsRestoreConfirm);
            restoreConfirmDlg.InitDialog(70f, 70f);
            restoreConfirmDlg.DialogClosed += new Action<bool>(restoreConfirmDlg_DialogClosed);
            AddChild(restoreConfirmDlg, 1000);
        }

        private void btnBackupSaves_OnButtonTap(object sender)
        {
            // A backup is offered only when at least one slot is saved; otherwise a "no data"
            // message appears instead of the confirm dialog.
            if (XQContext.Slots.SavedSlotsInfos.Count > 0)
            {
                backupConfirmDlg = new ConfirmDialog(XRes.savedSlotsBackupConfirm);
                backupConfirmDlg.InitDialog(70f, 70f);
                backupConfirmDlg.DialogClosed += new Action<bool>(backupConfirmDlg_DialogClosed);
                AddChild(backupConfirmDlg, 1000);
            }
            else
            {
                ShowResultDialog(XRes.savedSlotsBackupNoData);
            }
        }

        /// <summary>
        /// On confirm, the loading panel is shown before StoreCloudSaves runs. A false return means
        /// the operation did not start, so the failure completion is reported at once with error
        /// code 0. Cancelling does nothing. The finally block clears the field in every case, so
        /// BackButtonPressed no longer sees the dialog.
        /// </summary>
        void backupConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    EnableLoading(true);
                    if (!XQContext.GamerService.StoreCloudSaves())
                    {
                        StoreCloudSavesCompleted(false, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                EnableLoading(false);
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                backupConfirmDlg = null;
            }
        }

        /// <summary>
        /// Same flow as backup but for LoadCloudSaves. A failure to start is reported as a plain
        /// failure, not as "no data".
        /// </summary>
        void restoreConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    EnableLoading(true);
                    if (!XQContext.GamerService.LoadCloudSaves())
                    {
                        LoadCloudSavesCompleted(false, false, 0);
                    }
                }
            }
            catch (Exception ex)
            {

                EnableLoading(false);
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                restoreConfirmDlg = null;
            }
        }

        /// <summary>
        /// Swaps which is visible: the slot panels or the animated loading panel. The two are never
        /// shown together.
        /// </summary>
        void EnableLoading(bool enabled)
        {
            if (enabled)
            {
                mainContainer.Visible = false;
                loadingPanel.Visible = true;
                loadingPanel.StartLoading();
            }
            else
            {
                loadingPanel.StopLoading();
                loadingPanel.Visible = false;
                mainContainer.Visible = true;
            }
        }

        /// <summary>
        /// Hand results from the argument overloads to the parameterless overloads that CCCallFunc
        /// runs. Both operations share them, and only the load path sets tmpNoData.
        /// </summary>
        bool tmpResult;
        int tmpErrorCode;
        bool tmpNoData;

        /// <summary>
        /// Stores the arguments and runs a CCCallFunc on this layer, so the dialog and visibility
        /// changes take place in the layer's own action update, not inside the caller.
        /// </summary>
        public void StoreCloudSavesCompleted(bool result, int errorCode)
        {
            try
            {
                this.tmpResult = result;
                this.tmpErrorCode = errorCode;
                CCCallFunc action = new CCCallFunc(StoreCloudSavesCompleted);
                RunAction(action);
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        /// <summary>
        /// Error code 0 shows the plain failure text; any other code is appended, so 42 gives "...
        /// (42)". The finally block always hides the loading panel, even if showing the dialog
        /// throws.
        /// </summary>
        public void StoreCloudSavesCompleted()
        {
            try
            {
                if (tmpResult)
                {
                    ShowResultDialog(XRes.savedSlotsOperationSuccess);
                }
                else
                {
                    ShowResultDialog(XRes.savedSlotsOperationFailed + (tmpErrorCode==0 ? "":" ("+tmpErrorCode+")"));
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                EnableLoading(false);
            }
        }

        /// <summary>
        /// Also reached directly from restoreConfirmDlg_DialogClosed when LoadCloudSaves returns
        /// false.
        /// </summary>
        public void LoadCloudSavesCompleted(bool result, bool noData, int errorCode)
        {
            try
            {
                this.tmpResult = result;
                this.tmpErrorCode = errorCode;
                this.tmpNoData = noData;
                CCCallFunc action = new CCCallFunc(LoadCloudSavesCompleted);
                RunAction(action);
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        /// <summary>
        /// On success the slots are reloaded into XQContext and the panels rebuilt, so restored
        /// data appears at once. On failure, "no data" takes precedence over any error code.
        /// </summary>
        public void LoadCloudSavesCompleted()
        {
            try
            {
                if (tmpResult)
                {
                    XQContext.LoadSlots();
                    CreatePanels();
                    ShowResultDialog(XRes.savedSlotsOperationSuccess);
                }
                else
                {
                    if (tmpNoData)
                    {
                        ShowResultDialog(XRes.savedSlotsRestoreNoData);
                    }
                    else
                    {
                        ShowResultDialog(XRes.savedSlotsOperationFailed + (tmpErrorCode == 0 ? "" : " (" + tmpErrorCode + ")"));
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                EnableLoading(false);
            }
        }

        /// <summary>
        /// Z-order 1000 puts every dialog above the panels and the loading panel. The field is
        /// overwritten if a message is already open.
        /// </summary>
        void ShowResultDialog(string message)
        {
            messageDlg = new ConfirmDialog(message, 30, true);
            messageDlg.InitDialog(70f, 70f);
            messageDlg.DialogClosed += new Action<bool>(messageDlg_DialogClosed);
            AddChild(messageDlg, 1000);
        }

        void messageDlg_DialogClosed(bool obj)
        {
            messageDlg = null;
        }

        /// <summary>
        /// Clears the old panels with cleanup first, so this can run again after a delete or
        /// restore without stacking duplicates. Four gaps of 3% width surround three equal panels:
        /// at 800 wide, sepX is 24 and panelW is (800 - 96) / 3 ≈ 234.7, placing panels at x 24,
        /// ≈282.7 and ≈541.3.
        /// </summary>
        private void CreatePanels()
        {
            mainContainer.RemoveAllChildrenWithCleanup(true);

            CCSize winSize = CCDirector.SharedDirector.WinSize;

            float sepX = winSize.Width * 0.03f;
            float panelW = (winSize.Width - (sepX * 4)) / 3;
            float panelH = winSize.Height * 0.7f;

            // Panels hang from 85% of the window height because their anchor is top-left. With a
            // height of 70%, their bottoms sit at 15%.
            float yPanel = winSize.Height * 0.85f;
            float xPanel = sepX;

            mainContainer.AddChild(GetSlotPanel(0, xPanel, yPanel, panelW, panelH));
            xPanel += sepX + panelW;

            mainContainer.AddChild(GetSlotPanel(1, xPanel, yPanel, panelW, panelH));
            xPanel += sepX + panelW;

            mainContainer.AddChild(GetSlotPanel(2, xPanel, yPanel, panelW, panelH));
        }

        /// <summary>
        /// Builds one slot panel in local coordinates. Each label is top-anchored at a fraction of
        /// the panel height, so the layout scales with the panel. The background sprite is
        /// stretched separately on each axis to fill it exactly.
        /// </summary>
        private CCNode GetSlotPanel(int slotIdx, float xPanel, float yPanel, float wPanel, float hPanel)
        {
            CCNode ccSlotNode = new CCNode();
            ccSlotNode.ContentSize = new CCSize(wPanel, hPanel);
            ccSlotNode.AnchorPoint = new CCPoint(0,1);
            ccSlotNode.Position = new CCPoint(xPanel, yPanel);

            CCSprite ccsBack = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
            ccsBack.ScaleX = wPanel / ccsBack.ContentSize.Width;
            ccsBack.ScaleY = hPanel / ccsBack.ContentSize.Height;
            ccsBack.AnchorPoint = new CCPoint(0, 0);
            ccsBack.Position = new CCPoint(0, 0);
            ccSlotNode.AddChild(ccsBack);

            float wTitle = wPanel * 0.7f;
            float hTitle = hPanel * 0.07f;
            float xTitle = wPanel / 2;
            float yTitle = hPanel * 0.9f;

            // Slot numbers shown to the player start at 1, so index 0 is labelled "Slot 1".
            CCLabelBMFont ccSlotTitle = new CCLabelBMFontFit(XRes.savedSlotsSlot + " " + (slotIdx + 1), "fonts/std-main-font-export.fnt", wTitle, hTitle);
            ccSlotTitle.AnchorPoint = new CCPoint(0.5f, 1);
            ccSlotTitle.Position = new CCPoint(xTitle, yTitle);
            ccSlotTitle.Color = new CCColor3B(0, 0, 0);
            ccSlotNode.AddChild(ccSlotTitle);

            // A null slot means the index is empty, and the new-adventure branch below is used.
            SaveSlotInfo saveSlot = XQContext.Slots.GetSlotByIndex(slotIdx);
            if (saveSlot != null)
            {

                // Rows stack downward from the title: save time at 81%, mode at 74%, title at 68%,
                // play time at 48%, then the Continue button at 32% and Delete at 17%.
                hTitle = hPanel * 0.04f;
                yTitle = hPanel * 0.81f;

                CCLabelBMFont ccSaveTime = new CCLabelBMFontFit(GetSaveTimeString(saveSlot.SaveTime), "fonts/std-main-font-export.fnt", wTitle, hTitle);
                ccSaveTime.AnchorPoint = new CCPoint(0.5f, 1);
                ccSaveTime.Position = new CCPoint(xTitle, yTitle);
                ccSaveTime.Color = new CCColor3B(7, 7, 78);
                ccSlotNode.AddChild(ccSaveTime);

                hTitle = hPanel * 0.04f;
                yTitle = hPanel * 0.74f;

                CCLabelBMFont ccGameMode = new CCLabelBMFontFit(GetGameModeDesc(saveSlot.GameMode), "fonts/std-main-font-export.fnt", wTitle, hTitle);
                ccGameMode.AnchorPoint = new CCPoint(0.5f, 1);
                ccGameMode.Position = new CCPoint(xTitle, yTitle);
                // Hardcore mode is drawn in dark red; every other mode is drawn in the same dark
                // blue as the other details.
                if (saveSlot.GameMode == XQConsts.GameModes.ModeHardcore)
                {
                    ccGameMode.Color = new CCColor3B(120, 5, 5);
                }
                else
                {
                    ccGameMode.Color = new CCColor3B(7, 7, 78);
                }
                ccSlotNode.AddChild(ccGameMode);

                string font = "fonts/std-main-font-export.fnt";
                // A title containing a newline gets double height (13% instead of 6.5%) and the
                // spaced font, so both lines fit. A null or empty title is shown as "???".
                if (saveSlot.Title!=null && saveSlot.Title.Contains("\n"))
                {
                    hTitle = hPanel * 0.13f;
                    font = "fonts/std-spaced-font-export.fnt";
                }
                else
                {
                    hTitle = hPanel * 0.065f;
                }
                
                yTitle = hPanel * 0.68f;

                CCLabelBMFont ccTitle = new CCLabelBMFontFit(String.IsNullOrEmpty(saveSlot.Title) ? "???" : saveSlot.Title, font, wTitle, hTitle, CCTextAlignment.CCTextAlignmentCenter);
                ccTitle.AnchorPoint = new CCPoint(0.5f, 1);
                ccTitle.Position = new CCPoint(xTitle, yTitle);
                // The title is blue while the save is inside a dungeon and green otherwise.
                if (saveSlot.IsPlayingDungeon)
                {
                    ccTitle.Color = new CCColor3B(7, 7, 78);
                }
                else
                {
                    ccTitle.Color = new CCColor3B(7, 78, 7);
                }
                ccSlotNode.AddChild(ccTitle);

                hTitle = hPanel * 0.045f;
                yTitle = hPanel * 0.48f;

                CCLabelBMFont ccPlayTime = new CCLabelBMFontFit(GetPlayTimeString(saveSlot.TotalPlayTimeTicks), "fonts/std-main-font-export.fnt", wTitle, hTitle);
                ccPlayTime.AnchorPoint = new CCPoint(0.5f, 1);
                ccPlayTime.Position = new CCPoint(xTitle, yTitle);
                ccPlayTime.Color = new CCColor3B(7, 7, 78);
                ccSlotNode.AddChild(ccPlayTime);

                hTitle = hPanel * 0.17f;
                wTitle = wPanel * 0.74f;
                yTitle = hPanel * 0.32f;

                CDControlButton ccbContinue = UIHelper.CreateFixedSizeButton(@"controls/button-std", wTitle, hTitle, xTitle, yTitle, XRes.stdContinue);
                // Tag carries the slot index to the shared tap handlers, which read it back by
                // casting the sender to CCNode.
                ccbContinue.Tag = slotIdx;
                ccbContinue.OnButtonTap += new CCButtonTapDelegate(btnContinueGame_OnButtonTap);
                ccSlotNode.AddChild(ccbContinue);

                hTitle = hPanel * 0.11f;
                wTitle = wPanel * 0.55f;
                yTitle = hPanel * 0.17f;

                CDControlButton ccbDelete = UIHelper.CreateFixedSizeButton(@"controls/button-std", wTitle, hTitle, xTitle, yTitle, XRes.stdDelete);
                ccbDelete.Tag = slotIdx;
                ccbDelete.OnButtonTap += new CCButtonTapDelegate(btnDeleteSave_OnButtonTap);
                ccSlotNode.AddChild(ccbDelete);
            }
            else
            {
                hTitle = hPanel * 0.08f;
                yTitle = hPanel * 0.66f;

                CCLabelBMFont ccNoSave = new CCLabelBMFontFit(XRes.savedSlotsNoData, "fonts/std-main-font-export.fnt", wTitle, hTitle);
                ccNoSave.AnchorPoint = new CCPoint(0.5f, 1);
                ccNoSave.Position = new CCPoint(xTitle, yTitle);
                ccNoSave.Color = new CCColor3B(0, 0, 0);
                ccSlotNode.AddChild(ccNoSave);

                hTitle = hPanel * 0.17f;
                wTitle = wPanel * 0.74f;
                yTitle = hPanel * 0.32f;

                CDControlButton ccbNewGame = UIHelper.CreateFixedSizeButton(@"controls/button-std", wTitle, hTitle, xTitle, yTitle, XRes.savedSlotsNewAdventure);
                ccbNewGame.Tag = slotIdx;
                ccbNewGame.OnButtonTap += new CCButtonTapDelegate(btnNewGame_OnButtonTap);
                ccSlotNode.AddChild(ccbNewGame);
            }

            return ccSlotNode;
        }

        /// <summary>
        /// Every value other than ModeHardcore is described as normal mode.
        /// </summary>
        private string GetGameModeDesc(int gameMode)
        {
            if (gameMode == XQConsts.GameModes.ModeHardcore)
            {
                return XRes.modeHardcore;
            }
            else
            {
                return XRes.modeNormal;
            }
        }

        private String GetSaveTimeString(DateTime saveTime)
        {
            return XQHelper.DateToShortDateString(saveTime) + " " + XQHelper.DateToShortTimeString(saveTime);
        }

        /// <summary>
        /// Ticks are 100-nanosecond units. Hours come from the truncated TotalHours, so they can
        /// pass 24, while minutes are the 0–59 part. For example, 26 h 5 min shows "26" hours and
        /// "5" minutes.
        /// </summary>
        private String GetPlayTimeString(long ticks)
        {
            TimeSpan totalPlayTime = new TimeSpan(ticks);
            return XRes.savedSlotsPlayTime + ": " + (int)totalPlayTime.TotalHours + XRes.savedSlotsPlayTimeHours + " " + totalPlayTime.Minutes + XRes.savedSlotsPlayTimeMinutes;
        }

        private void btnDeleteSave_OnButtonTap(object sender)
        {
            try
            {
                CCNode ccbSender = (CCNode)sender;
                this.deleteSlotIdx = ccbSender.Tag;
                deleteConfirmDlg = new ConfirmDialog(XRes.savedSlotsDeleteConfirm);
                deleteConfirmDlg.InitDialog(60f, 50f);
                deleteConfirmDlg.DialogClosed += new Action<bool>(deleteConfirmDlg_DialogClosed);
                AddChild(deleteConfirmDlg, 1000);
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        /// <summary>
        /// On confirm, the slot saved in deleteSlotIdx is deleted and the panels are rebuilt, so
        /// the slot switches to a New Adventure panel.
        /// </summary>
        void deleteConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    XQContext.DeleteGameSlot(this.deleteSlotIdx);
                    CreatePanels();
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
            finally
            {
                deleteConfirmDlg = null;
            }
        }

        /// <summary>
        /// Taps are ignored during a scene transition. After loading the slot, the destination is
        /// chosen like this: a quest with a dungeon in progress opens GameScene; a quest without
        /// one opens QuestHubScene; with no quest, a location that resolves opens the city, and
        /// anything else opens the map.
        /// </summary>
        private void btnContinueGame_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    CCNode ccbSender = (CCNode)sender;
                    int slotIdx = ccbSender.Tag;
                    SaveSlotInfo saveSlot = XQContext.Slots.GetSlotByIndex(slotIdx);
                    XQContext.LoadSavedSlot(saveSlot);

                    if (XQContext.Slot.CurrentQuestStatus != null)
                    {
                        if (XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus != null)
                        {
                            GameScene dungeonScene = new GameScene();
                            NavigateTo(dungeonScene, false);
                        }
                        else
                        {
                            QuestHubScene questHubScene = new QuestHubScene();
                            NavigateTo(questHubScene, false);
                        }
                    }
                    else
                    {
                        QuestSystemLocation qsLocation = null;
                        if (!String.IsNullOrEmpty(XQContext.Slot.CurrentLocationId))
                        {
                            qsLocation = QuestsHelper.GetLocationById(XQContext.Slot.CurrentLocationId);
                        }
                        if (qsLocation != null)
                        {
                            // The resolved location is stored in XQContext.TmpQuestLocation before
                            // the map and city scenes are created.
                            XQContext.TmpQuestLocation = qsLocation;

                            //Add map to the stack
                            CCDirector.SharedDirector.AddSceneToStackBeforeCurrent(new MapScene());

                            //Navigate to the city scene
                            Zenvodor.XQuest2Base.Scenes.City.CityScene cityScene = new Zenvodor.XQuest2Base.Scenes.City.CityScene();
                            NavigateTo(cityScene, false);
                        }
                        else
                        {
                            //Simply navigate to the map, current location is not clear
                            Zenvodor.XQuest2Base.Scenes.Map.MapScene mapScene = new Zenvodor.XQuest2Base.Scenes.Map.MapScene();
                            NavigateTo(mapScene, false);

                        }
                    }
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        /// <summary>
        /// The tapped slot's index is stored in XQContext.TmpSlotIndex before the mode selection
        /// scene opens; nothing is written to the slot here.
        /// </summary>
        private void btnNewGame_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    CCNode ccbSender = (CCNode)sender;
                    XQContext.TmpSlotIndex = ccbSender.Tag;

                    ModeSelectionScene modeSelectionScene = new ModeSelectionScene();
                    NavigateTo(modeSelectionScene, false);
                }
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }
    }

    /// <summary>
    /// Scene whose content is a new MainSlotsLayer.
    /// </summary>
    public class MainSlotsScene : BaseScene
    {
        public MainSlotsScene()
            :base(new MainSlotsLayer())
        {

        }

        /// <summary>
        /// Treats the first child as the MainSlotsLayer and asks it to close a dialog. Any
        /// exception, such as a failed cast, is swallowed, and false is returned, the same as when
        /// there are no children.
        /// </summary>
        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                {
                    return ((MainSlotsLayer)Children[0]).BackButtonPressed();
                }
            }
            catch
            {

            }

            return false;
        }

    }
}
