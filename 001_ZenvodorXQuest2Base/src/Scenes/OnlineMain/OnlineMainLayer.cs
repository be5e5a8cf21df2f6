/*
 * Builds the online hub screen. It has a list of downloaded quests on the left and a column of
 * menu buttons on the right. A top-right strip shows login progress, a login error, or the
 * player's name and passcode. The constructor creates every node and the MPClient, and each
 * OnEnter refreshes the list and the saved-slot state, then starts a login when one is requested
 * or the session has expired. MPClient results arrive through the LoginCompleted,
 * UpdatePlayerCompleted and RateLevelCompleted handlers, which write into MPContext and switch the
 * strip through EnableOnlineControls, while a tapped quest opens a details dialog whose closing
 * result begins, deletes or rates that quest.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.OnlineDownload;
using Zenvodor.XQuest2Base.Scenes.OnlineInfo;
using Zenvodor.XQuest2Base.Scenes.OnlineLevelSelection;
using Zenvodor.XQuest2Base.Scenes.OnlineLoadGame;
using Zenvodor.XQuest2Base.Scenes.Panels;

namespace Zenvodor.XQuest2Base.Scenes.OnlineMain
{
    /// <summary>
    /// questDlg and confirmDlg point at the open dialogs and are reset to null by their close
    /// handlers, so their non-null state is what BackButtonPressed checks.
    /// </summary>
    public class OnlineMainLayer : BaseTitleBarLayer
    {
        #region Private members

        /// <summary>
        /// While this is non-null, further quest taps are ignored, so only one details dialog can
        /// be open.
        /// </summary>
        private OnlineQuestDetailsDialog questDlg;

        private CCNode mainPanel;
        private CDControlButton btnLoadGame;
        private CDControlButton btnDownloadQuests;
        private CDControlButton btnAbout;
        private CDControlButton btnRefresh;
        private CDControlButton btnMessages;

        /// <summary>
        /// Created in InitOnline; Login, UpdatePlayer and RateLevel requests all go through it, and
        /// OnExit cancels whatever is still pending.
        /// </summary>
        private MPClient mp;
        /// <summary>
        /// Number of the last stored server message, sent with every login; stays 0 when nothing is
        /// stored or the stored number is not positive.
        /// </summary>
        private int lastInfoMessageNum = 0;
        /// <summary>
        /// Message shown by the notifications button; replaced by any message returned from a
        /// successful login.
        /// </summary>
        private InfoMessage lastInfoMessage = null;
        private OnlineQuestsListPanel listPanel;
        private ConfirmDialog confirmDlg;

        private CCLabelBMFontFit loginErrorLabel;
        private CCLabelBMFontFit loginLoadingLabel;
        private CCLabelBMFontFit playerNameLabel;
        private CDControlButton btnEditPlayerName;
        private CCLabelBMFontFit playerPassCodeLabel;

        /// <summary>
        /// Holds the name sent by UpdatePlayer until the reply arrives; MPContext.PlayerName only
        /// takes this value on success.
        /// </summary>
        private string tmpNewPlayerName;

        #endregion Private members

        #region Constructor

        public OnlineMainLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.onlineTitle);

            // Must run before CreateContents, because the list panel is built from
            // MPContext.Quests.
            MPContext.LoadAll();

            // Must run before CreateContents so the notifications button title can carry the
            // unread marker from the start.
            LoadStoredInfoMessage();

            CreateContents();

            // Forces the first OnEnter to log in even when the session has not expired, and the
            // strip starts in its connecting state.
            MPContext.IsLoginRequested = true;
            EnableOnlineControls(true, false, false);

            // No request is sent here; the login itself starts in OnEnter.
            InitOnline();
        }

        #endregion Constructor

        #region Scene events

        public override void OnEnter()
        {
            base.OnEnter();

            try
            {
                // Re-read on every entry, so quests downloaded or slots saved in a sub-scene
                // appear on return.
                LoadQuestsList();
                CheckSavedSlots();

                // Reset the temp variables on entering the scene
                MPContext.TmpQuest = null;
                MPContext.TmpQuestInfo = null;

                // Request new login
                if (MPContext.IsExpired || MPContext.IsLoginRequested)
                {
                    // The flag is cleared after Login returns (Login catches its own errors), so
                    // later entries skip the login unless MPContext.IsExpired becomes true.
                    Login();
                    MPContext.IsLoginRequested = false;
                }
                else
                {
                    // Already logged in: show the name, passcode and edit button without
                    // contacting the server.
                    EnableOnlineControls(false, false, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            try
            {
                if (mp != null)
                {
                    // Cancelled requests still reach their completion handlers, which check
                    // IsCancelled and then do nothing.
                    mp.CancelAll();
                }
            }
            catch
            {
            }
        }

        #endregion Scene events

        #region Init methods etc.

        private void InitOnline()
        {
            mp = new MPClient();
            // All three handlers update this layer's UI; they are attached once and never detached
            // in this class.
            mp.LoginCompleted += mp_LoginCompleted;
            mp.UpdatePlayerCompleted += new MPClient.UpdatePlayerCompletedDelegate(mp_UpdatePlayerCompleted);
            mp.RateLevelCompleted += new MPClient.RateLevelCompletedDelegate(mp_RateLevelCompleted);
        }

        #endregion Init methods etc.

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        /// <summary>
        /// confirmDlg is checked first because it sits at z-order 10000, above questDlg at 1000, so
        /// the topmost dialog closes first. Returns true when the key was used and false when no
        /// dialog is open, so the base back handling runs.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }

            if (questDlg != null)
            {
                questDlg.Close(false);
                return true;
            }

            return false;
        }

        private void CreateContents()
        {
            CreateQuestListPanel();
            CreateButtonsPanel();
        }

        #region Enable loading screen

        /// <summary>
        /// Three states: loading (connecting label), error (error label and reload button), and
        /// enabled (name, passcode, edit button, download button). Every call in this class sets at
        /// most one of isError and isEnabled, so the reload and edit buttons, which share one
        /// position, are never shown together.
        /// </summary>
        private void EnableOnlineControls(bool isLoading, bool isError, bool isEnabled)
        {
            loginLoadingLabel.Visible = isLoading;
            loginErrorLabel.Visible = isError;
            btnRefresh.Visible = btnRefresh.Enabled = isError;

            playerNameLabel.Visible = isEnabled;
            playerPassCodeLabel.Visible = isEnabled;
            btnEditPlayerName.Visible = btnEditPlayerName.Enabled = isEnabled;

            btnDownloadQuests.Visible = btnEditPlayerName.Enabled = isEnabled;
        }

        /// <summary>
        /// The reload button is visible only in the error state; a tap retries the whole login.
        /// </summary>
        private void btnRefresh_OnButtonTap(object sender)
        {
            Login();
        }

        #endregion Enable loading screen

        #region Load/Download list

        private void CreateQuestListPanel()
        {
            var winSz = CCDirector.SharedDirector.WinSize;

            // Container panel
            mainPanel = new CCNode();
            mainPanel.ContentSize = winSz;
            AddChild(mainPanel);

            // Bottom bar buttons
            var sz = winSz.Width * 0.10f;
            var szy = winSz.Height * 0.09f;
            var vx = winSz.Width * 0.99f - sz / 2;
            var vy = winSz.Height - szy / 2;

            btnEditPlayerName = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.stdEdit);
            btnEditPlayerName.OnButtonTap += btnEditPlayerName_OnButtonTap;
            mainPanel.AddChild(btnEditPlayerName);

            // Placed exactly over the edit button; EnableOnlineControls shows at most one of them.
            btnRefresh = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.stdReload);
            btnRefresh.OnButtonTap += btnRefresh_OnButtonTap;
            mainPanel.AddChild(btnRefresh);

            // Logging error label
            szy = winSz.Height * 0.045f;
            vx = winSz.Width * .98f;
            sz = winSz.Width * 0.30f;

            // Its right edge is at 0.98w, so while connecting it covers the button slot, which is
            // hidden in that state.
            loginLoadingLabel = new CCLabelBMFontFit(XRes.onlineConnecting, "fonts/std-main-font-export.fnt", sz, szy);
            loginLoadingLabel.AnchorPoint = new CCPoint(1, 0.5f);
            loginLoadingLabel.Position = new CCPoint(vx, vy);
            loginLoadingLabel.Color = new CCColor3B(255, 255, 255);
            mainPanel.AddChild(loginLoadingLabel);

            // Logging errormessage label
            sz = winSz.Width * 0.25f;
            // The name and error labels end at 0.89w, the left edge of the button slot, and share
            // one position; the enabled and error states show only one of them.
            vx = winSz.Width * .89f;

            playerNameLabel = new CCLabelBMFontFit(" ", "fonts/std-main-font-export.fnt", sz, szy);
            playerNameLabel.AnchorPoint = new CCPoint(1, 0.5f);
            playerNameLabel.Position = new CCPoint(vx, vy);
            playerNameLabel.Color = new CCColor3B(255, 255, 255);
            mainPanel.AddChild(playerNameLabel);

            loginErrorLabel = new CCLabelBMFontFit(XRes.onlineErrorLogin, "fonts/std-main-font-export.fnt", sz, szy);
            loginErrorLabel.AnchorPoint = new CCPoint(1, 0.5f);
            loginErrorLabel.Position = new CCPoint(vx, vy);
            loginErrorLabel.Color = new CCColor3B(255, 255, 255);
            mainPanel.AddChild(loginErrorLabel);

            // Passcode label
            szy = winSz.Height * 0.035f;
            // Moves down by half the name label's height plus 1.5% of the screen; the label is
            // anchored at its top, so it hangs below that point.
            vy = vy - playerNameLabel.ContentSizeInPixels.Height / 2 - winSz.Height * 0.015f;

            playerPassCodeLabel = new CCLabelBMFontFit(XRes.onlineMainPassCode + ": ", "fonts/std-main-font-export.fnt", sz, szy);
            playerPassCodeLabel.AnchorPoint = new CCPoint(1, 1f);
            playerPassCodeLabel.Position = new CCPoint(vx, vy);
            playerPassCodeLabel.Color = new CCColor3B(255, 255, 255);
            mainPanel.AddChild(playerPassCodeLabel);

            // Container panel bounds
            sz = winSz.Width * 0.7f;
            szy = GetUsableHeight() * 0.88f;
            vx = winSz.Width * 0.01f;
            // With usable height U, the list is 0.88U tall and vy = 0.12U; the container is
            // anchored at the screen top and reaches down to y = 0.12U, 1% in from the left and
            // 70% of the width wide.
            vy = GetUsableHeight() - szy;

            var listY = winSz.Height - vy;

            var containerPanel = new CCNode();
            containerPanel.ContentSize = new CCSize(sz, listY);
            containerPanel.AnchorPoint = new CCPoint(0, 1f);
            containerPanel.Position = new CCPoint(vx, winSz.Height);
            mainPanel.AddChild(containerPanel);

            // List scroll panel
            vx = 0;
            vy = 0;
            sz = containerPanel.ContentSize.Width;

            // Starts with the quests loaded by MPContext.LoadAll in the constructor; OnEnter
            // replaces them through SetQuests.
            listPanel = new OnlineQuestsListPanel(OnlineQuestsListPanel.QuestListModes.DownloadedQuests, MPContext.Quests, sz, szy, vx, vy);
            listPanel.QuestTapped += listPanel_QuestTapped;

            containerPanel.AddChild(listPanel);
        }

        private void CreateButtonsPanel()
        {
            var winSz = CCDirector.SharedDirector.WinSize;

            // The right-hand column is 30% wide and 60% tall, ends 1% from the right edge, and
            // hangs down from 95% of the usable height.
            var sz = winSz.Width * 0.3f;
            var szy = winSz.Height * 0.6f;
            var vx = winSz.Width - sz - winSz.Width * 0.01f;
            var vy = GetUsableHeight() * 0.95f;

            var containerPanel = new CCNode();
            containerPanel.AnchorPoint = new CCPoint(0, 1f);
            containerPanel.ContentSize = new CCSize(sz, szy);
            containerPanel.Position = new CCPoint(vx, vy);
            mainPanel.AddChild(containerPanel, 2);

            sz = containerPanel.ContentSize.Width * 0.96f;
            // Each button is 30% of the column height, and steps of 0.95 of that height make
            // neighbours overlap by 5%. With column height H, the centres fall at 0.85H, 0.565H,
            // 0.28H and -0.005H.
            szy = containerPanel.ContentSize.Height * 0.3f;
            vx = containerPanel.ContentSize.Width / 2;
            vy = containerPanel.ContentSize.Height - szy / 2;

            btnLoadGame = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.onlineMenuLoad);
            btnLoadGame.OnButtonTap += btnLoadGame_OnButtonTap;
            containerPanel.AddChild(btnLoadGame);

            vy = vy - szy * 0.95f;
            btnDownloadQuests = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.onlineMenuDownload);
            btnDownloadQuests.OnButtonTap += btnDownloadQuests_OnButtonTap;
            containerPanel.AddChild(btnDownloadQuests);

            vy = vy - szy * 0.95f;
            btnAbout = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.onlineMenuAbout);
            btnAbout.OnButtonTap += btnAbout_OnButtonTap;
            containerPanel.AddChild(btnAbout);

            vy = vy - szy * 0.95f;
            // " (!)" marks an unread message; UpdateNotificationsText rebuilds the same title
            // later.
            var unreadSign = (lastInfoMessage != null && !lastInfoMessage.IsRead) ? " (!)" : "";
            btnMessages = UIHelper.CreateFixedSizeButton("controls/button-std", sz, szy, vx, vy, XRes.onlineMenuNotifications + unreadSign);
            btnMessages.OnButtonTap += btnMessages_OnButtonTap;
            containerPanel.AddChild(btnMessages);

            UIHelper.NormalizeScales(btnLoadGame.TitleLabel, btnDownloadQuests.TitleLabel, btnAbout.TitleLabel, btnMessages.TitleLabel);
        }

        private void listPanel_QuestTapped(DownloadedQuest quest)
        {
            try
            {
                // questDlg is cleared again in questDlg_DialogClosed.
                if (questDlg == null)
                {
                    // If opening the quest file throws, the error is reported and no dialog is
                    // created.
                    var info = MPContext.OpenQuestFile(quest);
                    questDlg = new OnlineQuestDetailsDialog(quest, info);
                    questDlg.InitDialog(90, 90);
                    questDlg.DialogClosed += questDlg_DialogClosed;
                    AddChild(questDlg, 1000);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void questDlg_DialogClosed(bool result)
        {
            try
            {
                // A false result, such as a back-key Close(false), does nothing, and
                // IsInTransition blocks any action while a scene change is running.
                if (result && !IsInTransition && questDlg != null)
                {
                    if (questDlg.Result == OnlineQuestDetailsDialog.OnlineQuestDetailsResults.BeginQuest)
                    {
                        BeginQuest(questDlg.Quest, questDlg.QuestInfo);
                    }
                    else if (questDlg.Result == OnlineQuestDetailsDialog.OnlineQuestDetailsResults.Delete)
                    {
                        DeleteQuest(questDlg.Quest);
                    }
                    else if (questDlg.Result == OnlineQuestDetailsDialog.OnlineQuestDetailsResults.Rate && questDlg.RateResult > 0)
                    {
                        // A rating is sent only when RateResult is positive.
                        RateQuest(questDlg.Quest, questDlg.RateResult);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // Cleared in every case, errors included, so a later tap can open a dialog again.
                questDlg = null;
            }
        }

        #endregion Load/Download list

        #region Top buttons events

        private void btnDownloadQuests_OnButtonTap(object sender)
        {
            try
            {
                // Taps during a scene transition are ignored, here and in the other navigation
                // handlers.
                if (!IsInTransition)
                {
                    var scene = new OnlineDownloadScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void btnAbout_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    var scene = new OnlineInfoScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void btnLoadGame_OnButtonTap(object sender)
        {
            try
            {
                if (!IsInTransition)
                {
                    var scene = new OnlineLoadGameScene();
                    NavigateTo(scene, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void btnMessages_OnButtonTap(object sender)
        {
            try
            {
                // Nothing happens when no message has been stored or received.
                if (lastInfoMessage != null)
                {
                    var msg = XRes.onlineServerMessageTitle + ":\n";
                    msg += lastInfoMessage.MessageText;
                    ShowMessageBox(msg, 42);

                    // Mark is as read and unread UI indicator
                    if (!lastInfoMessage.IsRead)
                    {
                        lastInfoMessage.IsRead = true;
                        // Stored back with IsRead set, then the button title loses its " (!)"
                        // marker.
                        InfoMessagesStorage.StoreMessage(lastInfoMessage);
                        UpdateNotificationsText();
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void LoadStoredInfoMessage()
        {
            // Reset first so a failed read leaves 0; storage errors are swallowed and the screen
            // starts without a message.
            lastInfoMessageNum = 0;

            try
            {
                lastInfoMessage = InfoMessagesStorage.GetLastMessage();
                if (lastInfoMessage != null && lastInfoMessage.MessageNum > 0)
                {
                    lastInfoMessageNum = lastInfoMessage.MessageNum;
                }
            }
            catch
            {
            }
        }

        #endregion Top buttons events

        #region Login methods

        public void Login()
        {
            try
            {
                // Shows the connecting label before the request; the strip stays there until
                // mp_LoginCompleted runs.
                EnableOnlineControls(true, false, false);

                mp.Login(lastInfoMessageNum);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void mp_LoginCompleted(LoginResult result)
        {
            try
            {
                // A cancelled login, for example one cancelled by OnExit, changes nothing and
                // leaves the strip as it was.
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        // The returned credentials go into MPContext first, because LoadLoginInfo
                        // reads them from there.
                        MPContext.PlayerId = result.PlayerId;
                        MPContext.PassCode = result.PassCode;
                        MPContext.PlayerName = result.PlayerName;

                        LoadLoginInfo();

                        // Only a login that returns a message replaces lastInfoMessage; that
                        // message is stored and the unread marker refreshed.
                        if (result.InfoMessage != null)
                        {
                            lastInfoMessage = result.InfoMessage;
                            InfoMessagesStorage.StoreMessage(lastInfoMessage);
                            UpdateNotificationsText();
                        }

                        EnableOnlineControls(false, false, true);
                    }
                    else
                    {
                        EnableOnlineControls(false, true, false);
                        ShowErrorMessage(result.ErrorCode, result.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
                // Any failure while applying the result switches to the error state, so the reload
                // button is offered.
                EnableOnlineControls(false, true, false);
            }
        }

        private void UpdateNotificationsText()
        {
            try
            {
                var unreadSign = (lastInfoMessage != null && !lastInfoMessage.IsRead) ? " (!)" : "";
                btnMessages.SetTitleForState(XRes.onlineMenuNotifications + unreadSign, CCControlState.Normal);
            }
            catch
            {
                // Suppress the failure
            }
        }

        private void LoadLoginInfo()
        {
            try
            {
                playerNameLabel.Text = MPContext.PlayerName;
                playerPassCodeLabel.Text = XRes.onlineMainPassCode + ": " + MPContext.PassCode;
            }
            catch { }
        }

        private void btnEditPlayerName_OnButtonTap(object sender)
        {
            ChangePlayerName();
        }

        public void ChangePlayerName()
        {
            try
            {
                // Music stays paused while the system keyboard is up;
                // ChangePlayerNameInputComplete resumes it in its finally block.
                MusicPause();

                // Returns at once; the callback gets the typed text, and the input is prefilled
                // with the current name.
                Guide.BeginShowKeyboardInput(
                     PlayerIndex.One,
                     XRes.onlineChangePlayerName,
                     "",
                     MPContext.PlayerName,
                     new AsyncCallback(ChangePlayerNameInputComplete),
                     null);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        protected void ChangePlayerNameInputComplete(IAsyncResult r)
        {
            try
            {
                var newPlayerName = Guide.EndShowKeyboardInput(r);
                // Null (cancelled) or blank input sends nothing, and the strip stays enabled.
                if (!string.IsNullOrWhiteSpace(newPlayerName))
                {
                    newPlayerName = MPHelper.GetSafeValue(newPlayerName);
                    // Capped at 20 characters after GetSafeValue: a 25-character name keeps only
                    // its first 20.
                    if (newPlayerName.Length > 20)
                        newPlayerName = newPlayerName.Substring(0, 20);

                    // The strip shows connecting until mp_UpdatePlayerCompleted resets it.
                    EnableOnlineControls(true, false, false);

                    tmpNewPlayerName = newPlayerName;
                    mp.UpdatePlayer(MPContext.PlayerId, newPlayerName);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                MusicResume();
            }
        }

        private void mp_UpdatePlayerCompleted(UpdatePlayerResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        MPContext.PlayerName = tmpNewPlayerName;
                        LoadLoginInfo();
                    }
                    else
                    {
                        ShowErrorMessage(result.ErrorCode, result.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // Always returns to the enabled state, after success, error or cancel alike,
                // because renaming is only reachable from that state.
                EnableOnlineControls(false, false, true);
            }
        }

        private void ShowErrorMessage(string errorCode, string errorMessage)
        {
            // An empty or null message becomes a single space. With errorCode "E1" and no message,
            // the text is "(E1)  ", and a null errorCode drops the bracketed prefix.
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = " ";
            }

            ShowMessageBox((errorCode != null ? "(" + errorCode + ") " : "") + errorMessage);
        }

        #endregion Login methods

        #region Confirm dialog

        private void ShowMessageBox(string message)
        {
            // Default of 35; the server-message view passes 42 instead.
            ShowMessageBox(message, 35);
        }

        private void ShowMessageBox(string message, int strLength)
        {
            // Added at z-order 10000 so it sits above the quest details dialog at 1000.
            confirmDlg = new ConfirmDialog(message, strLength, true);
            confirmDlg.InitDialog(80, 70);
            confirmDlg.DialogClosed += confirmDlg_DialogClosed;
            AddChild(confirmDlg, 10000);
        }

        private void confirmDlg_DialogClosed(bool obj)
        {
            // Clearing the field stops BackButtonPressed from treating a message box as open.
            confirmDlg = null;
        }

        #endregion Confirm dialog

        #region Manage downloaded quests / savings

        private void CheckSavedSlots()
        {
            try
            {
                // The load button appears only when there is at least one saved slot; a null Slots
                // or slot list counts as none.
                var hasSlots = MPContext.Slots != null && MPContext.Slots.SavedSlotsInfos != null && MPContext.Slots.SavedSlotsInfos.Count > 0;
                btnLoadGame.Visible = btnLoadGame.Enabled = hasSlots;
            }
            catch
            {
            }
        }

        private void LoadQuestsList()
        {
            try
            {
                listPanel.SetQuests(MPContext.Quests);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void BeginQuest(DownloadedQuest downloadedQuest, EditorQuestInfo editorQuestInfo)
        {
            try
            {
                // Store the quests to the context - will be used by OnlineLevelSelectionScene
                MPContext.TmpQuest = downloadedQuest;
                MPContext.TmpQuestInfo = editorQuestInfo;

                var scene = new OnlineLevelSelectionScene();
                NavigateTo(scene, true);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void RateQuest(DownloadedQuest quest, int rateValue)
        {
            try
            {
                // The reply arrives in mp_RateLevelCompleted, which shows a success or error
                // message box.
                mp.RateLevel(quest.QuestId, quest.QuestVersion, rateValue);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void mp_RateLevelCompleted(RateLevelResult result)
        {
            try
            {
                if (!result.IsCancelled)
                {
                    if (result.IsOk)
                    {
                        ShowMessageBox(XRes.onlineMainRateComplete);
                    }
                    else
                    {
                        ShowMessageBox(XRes.onlineMainRateError);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void DeleteQuest(DownloadedQuest quest)
        {
            try
            {
                // The quest's saved slots are deleted along with it, then the list is reloaded
                // from MPContext.Quests.
                MPContext.DeleteDownloadedQuest(quest);
                MPContext.DeleteSlotsByQuest(quest);
                LoadQuestsList();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        #endregion Manage downloaded quests / savings
    }
}
