/*
 * Screen for browsing and downloading quests from the online service. The constructor builds a
 * loading panel, a quest list, three filter buttons and an error panel, then asks the MPClient for
 * the quest list. Its completion handler fills allQuests, and LoadFilteredQuests derives the shown
 * list for the current filter. EnablePanels switches between the loading, error and data views,
 * and every caller passes exactly one true flag. Tapping a quest requests its contents; on success
 * the decoded bytes are saved through MPContext. Open message boxes are tracked so that the back
 * button closes them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework.Graphics;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.OnlineDownload
{
    public class OnlineDownloadLayer : BaseTitleBarLayer
    {
        /// <summary>
        /// These values choose the list built by LoadFilteredQuests. The filterType field starts at
        /// 0, which is Newest.
        /// </summary>
        enum FilterTypes
        {
            Newest = 0,
            TopRated = 1,
            Updates = 2
        }

        /// <summary>
        /// Holds every quest from the last successful list request and is replaced whole by
        /// LoadQuests(result). The list panel is created with the initial empty instance, so later
        /// lists reach it only through SetQuests.
        /// </summary>
        List<DownloadedQuest> allQuests;  // the complete List
        /// <summary>
        /// The subset of allQuests for the current filter. It is rebuilt on each filter tap, each
        /// list load and each completed download.
        /// </summary>
        List<DownloadedQuest> filteredQuests;


        CCNode mainPanel;
        ServerLoadingPanel loadingPanel;
        CCNode errorPanel;

        /// <summary>
        /// Each filter has a plain button and a -selected button at the same position; EnablePanels
        /// shows at most one of each pair.
        /// </summary>
        CDControlButton btnFilterUpdates;
        CDControlButton btnFilterUpdatesSelected;
        CDControlButton btnFilterTopRated;
        CDControlButton btnFilterTopRatedSelected;
        CDControlButton btnFilterNewest;
        CDControlButton btnFilterNewestSelected;
        CDControlButton btnRefresh;

        MPClient mp;
        CCLabelBMFontFit labelError;

        OnlineQuestsListPanel listPanel;
        FilterTypes filterType;

        /// <summary>
        /// The quest whose contents were last requested. mp_GetLevelCompleted marks and saves this
        /// quest, so it must be set before GetLevel is called.
        /// </summary>
        DownloadedQuest downloadingQuest;

        /// <summary>
        /// The open message box, or null. BackButtonPressed closes it, and its DialogClosed handler
        /// clears the field.
        /// </summary>
        ConfirmDialog confirmDlg;

        public OnlineDownloadLayer()
        {
            this.CreateBackground();
            this.CreateStdTitleBar(true);
            this.CreateStdTitleLabel(XRes.onlineDownloadTitle);
            this.CreateContents();
            this.EnablePanels(true, false, false);
            // InitOnline must run before LoadQuests, which calls the client it creates.
            this.InitOnline();
            this.LoadQuests();
        }

        /// <summary>
        /// Leaving the scene cancels outstanding requests; any exception raised while cancelling is
        /// swallowed.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            try
            {
                if (this.mp != null)
                {
                    this.mp.CancelAll();
                }
            }
            catch
            {
            }
        }

        private void InitOnline()
        {
            this.mp = new MPClient();
            // Both handlers receive results from requests started by LoadQuests and
            // listPanel_QuestTapped.
            this.mp.ListLevelsCompleted += new MPClient.ListLevelsCompletedDelegate(mp_ListLevelsCompleted);
            this.mp.GetLevelCompleted += new MPClient.GetLevelCompletedDelegate(mp_GetLevelCompleted);
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed()
        {
            // While a message box is open, a back press closes only that box and is reported as
            // handled.
            if (this.confirmDlg != null)
            {
                this.confirmDlg.Close(false);
                return true;
            }
            return false;
        }

        private void CreateContents()
        {
            this.allQuests = new List<DownloadedQuest>();
            this.CreateLoadingPanel();
            this.CreateQuestListPanel();
            this.CreateButtonsPanel();
            this.CreateErrorPanel();
            this.EnablePanels(true, false, false);
        }

        /// <summary>
        /// Sets panel visibility from the flags. With data shown, each filter pair shows the
        /// selected button for the current filter and the plain button for the others; for example,
        /// filterType Updates shows Newest and TopRated plain and Updates selected. Without data,
        /// all six buttons are hidden and disabled. The loading animation runs only while isLoading
        /// is true.
        /// </summary>
        private void EnablePanels(bool isLoading, bool isError, bool isData)
        {
            this.loadingPanel.Visible = isLoading;
            this.errorPanel.Visible = isError;
            this.mainPanel.Visible = isData;

            if (isData)
            {
                this.btnFilterTopRatedSelected.Visible = this.btnFilterTopRatedSelected.Enabled = (filterType == FilterTypes.TopRated);
                this.btnFilterTopRated.Visible = this.btnFilterTopRated.Enabled = (!btnFilterTopRatedSelected.Visible);

                this.btnFilterNewestSelected.Visible = this.btnFilterNewestSelected.Enabled = (filterType == FilterTypes.Newest);
                this.btnFilterNewest.Visible = this.btnFilterNewest.Enabled = (!btnFilterNewestSelected.Visible);

                this.btnFilterUpdatesSelected.Visible = this.btnFilterUpdatesSelected.Enabled = (filterType == FilterTypes.Updates);
                this.btnFilterUpdates.Visible = this.btnFilterUpdates.Enabled = (!btnFilterUpdatesSelected.Visible);
            }
            else
            {
                this.btnFilterTopRated.Visible = this.btnFilterTopRated.Enabled = false;
                this.btnFilterTopRatedSelected.Visible = this.btnFilterTopRatedSelected.Enabled = false;
                this.btnFilterNewest.Visible = this.btnFilterNewest.Enabled = false;
                this.btnFilterNewestSelected.Visible = this.btnFilterNewestSelected.Enabled = false;
                this.btnFilterUpdatesSelected.Visible = this.btnFilterUpdatesSelected.Enabled = false;
                this.btnFilterUpdates.Visible = this.btnFilterUpdates.Enabled = false;
            }

            if (isLoading)
            {
                this.loadingPanel.StartLoading();
            }
            else
            {
                this.loadingPanel.StopLoading();
            }
        }

        private void CreateLoadingPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float width = winSize.Width * 0.8f;
            float height = winSize.Height;
            float x = winSize.Width / 2;
            float y = winSize.Height / 2;

            this.loadingPanel = new ServerLoadingPanel(width, height, XRes.onlineConnecting);
            this.loadingPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.loadingPanel.Position = new CCPoint(x, y);
            this.AddChild(this.loadingPanel);
        }

        private void CreateErrorPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float width = winSize.Width;
            float height = winSize.Height;
            float x = winSize.Width / 2;
            float y = winSize.Height / 2;

            this.errorPanel = new CCNode();
            // The error panel covers the whole window from the origin, so its centre is the window
            // centre.
            this.errorPanel.ContentSize = winSize;
            this.errorPanel.AnchorPoint = new CCPoint(0f, 0f);
            this.errorPanel.Position = new CCPoint(0, 0);
            this.AddChild(this.errorPanel);

            // label
            width = winSize.Width * 0.8f;
            height = winSize.Height * 0.6f;
            this.labelError = new CCLabelBMFontFit(" ", "fonts/std-spaced-font-export.fnt", width, height, CCTextAlignment.Center);
            this.labelError.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.labelError.Position = new CCPoint(this.errorPanel.ContentSize.Width / 2f, this.errorPanel.ContentSize.Height / 2f);
            this.labelError.Color = new CCColor3B(255, 255, 255);
            this.errorPanel.AddChild(this.labelError);

            // refresh button
            width = winSize.Width * 0.27f;
            // The refresh button takes the title bar back button's height and sits in the
            // top-right corner: 98% of each dimension minus half its own size.
            height = this.btnBackTitlebar.ContentSizeInPixels.Height;
            x = winSize.Width * 0.98f - (width / 2);
            y = winSize.Height * 0.98f - (height / 2);
            this.btnRefresh = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.stdReload);
            this.btnRefresh.OnButtonTap += new CCButtonTapDelegate(btnRefresh_OnButtonTap);
            this.errorPanel.AddChild(this.btnRefresh);
        }

        /// <summary>
        /// Retries the list request from the error view.
        /// </summary>
        void btnRefresh_OnButtonTap(object sender)
        {
            this.LoadQuests();
        }

        private void CreateQuestListPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            this.mainPanel = new CCNode();
            this.mainPanel.ContentSize = winSize;
            this.AddChild(this.mainPanel);

            float width = winSize.Width * 0.7f;
            // The list takes 88% of the usable height, and y is the leftover 12%. The holder is
            // anchored top-left at the window top, so its height sizeY is the window height minus
            // that leftover.
            float height = this.GetUsableHeight() * 0.88f;
            float x = winSize.Width * 0.01f;
            float y = (this.GetUsableHeight() - height);
            float sizeY = winSize.Height - y;

            CCNode listHolder = new CCNode();
            listHolder.ContentSize = new CCSize(width, sizeY);
            listHolder.AnchorPoint = new CCPoint(0f, 1f);
            listHolder.Position = new CCPoint(x, winSize.Height);
            this.mainPanel.AddChild(listHolder);

            x = 0;
            y = 0;
            width = listHolder.ContentSize.Width;

            // The panel starts with the empty allQuests and is refilled later through SetQuests.
            this.listPanel = new OnlineQuestsListPanel(OnlineQuestsListPanel.QuestListModes.DownloadedQuests, this.allQuests, width, height, x, y);
            listPanel.QuestTapped += new OnlineQuestsListPanel.ItemTappedDelegate(listPanel_QuestTapped);
            listHolder.AddChild(listPanel);
        }

        private void CreateButtonsPanel()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float width = winSize.Width * 0.3f;
            float height = winSize.Height * 0.6f;
            // The button column's right edge sits 1% of the window width from the right side; it
            // is added above the list with z-order 2.
            float x = winSize.Width - width - (winSize.Width * 0.01f);
            float y = this.GetUsableHeight() * 0.95f;

            CCNode btnHolder = new CCNode();
            btnHolder.AnchorPoint = new CCPoint(0f, 1f);
            btnHolder.ContentSize = new CCSize(width, height);
            btnHolder.Position = new CCPoint(x, y);
            this.mainPanel.AddChild(btnHolder, 2);

            width = btnHolder.ContentSize.Width * 0.98f;
            // Each button is 28% of the holder height, stacked downward from the top, so the three
            // buttons use 84% of it.
            height = btnHolder.ContentSize.Height * 0.28f;
            x = btnHolder.ContentSize.Width / 2;
            y = btnHolder.ContentSize.Height - (height / 2);

            this.btnFilterNewest = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineMenuNewest);
            this.btnFilterNewest.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterNewest);

            this.btnFilterNewestSelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.onlineMenuNewest);
            this.btnFilterNewestSelected.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterNewestSelected);

            y -= height;
            this.btnFilterTopRated = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineMenuTopRated);
            this.btnFilterTopRated.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterTopRated);

            this.btnFilterTopRatedSelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.onlineMenuTopRated);
            this.btnFilterTopRatedSelected.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterTopRatedSelected);

            y -= height;
            this.btnFilterUpdates = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineMenuUpdates);
            this.btnFilterUpdates.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterUpdates);

            this.btnFilterUpdatesSelected = UIHelper.CreateFixedSizeButton("controls/button-std-selected", width, height, x, y, XRes.onlineMenuUpdates);
            this.btnFilterUpdatesSelected.OnButtonTap += new CCButtonTapDelegate(btnFilter_OnButtonTap);
            btnHolder.AddChild(this.btnFilterUpdatesSelected);
        }

        /// <summary>
        /// Selected buttons also route here but match none of the plain buttons, so filterType
        /// stays the same and the list is simply rebuilt. Taps are ignored during a transition or
        /// when the data view is hidden.
        /// </summary>
        void btnFilter_OnButtonTap(object sender)
        {
            try
            {
                if (!this.IsInTransition && this.mainPanel.Visible)
                {
                    if (sender == this.btnFilterNewest)
                    {
                        filterType = FilterTypes.Newest;
                    }
                    else if (sender == this.btnFilterTopRated)
                    {
                        filterType = FilterTypes.TopRated;
                    }
                    else if (sender == this.btnFilterUpdates)
                    {
                        filterType = FilterTypes.Updates;
                    }

                    this.LoadFilteredQuests();
                    this.EnablePanels(false, false, true);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Switches to the loading view, which also hides the list against further taps, and
        /// remembers the quest before starting the download.
        /// </summary>
        void listPanel_QuestTapped(DownloadedQuest quest)
        {
            try
            {
                if (!this.IsInTransition && this.mainPanel.Visible)
                {
                    this.EnablePanels(true, false, false);

                    this.downloadingQuest = quest;
                    this.mp.GetLevel(quest.QuestId);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Handles three outcomes. With no error and IsOk, the quest is saved. With no error but
        /// not ok, the server message is shown. With an error, its message is shown, or generic
        /// text if there is none. The finally block returns to the data view in every case,
        /// including after an exception.
        /// </summary>
        void mp_GetLevelCompleted(GetLevelResult result)
        {
            try
            {
                if (!result.HasError)
                {
                    if (result.IsOk)
                    {
                        // Level contents arrive as Base64 text. The decoded bytes are saved with
                        // the quest after it is marked downloaded with the local time.
                        byte[] questData = Convert.FromBase64String(result.LevelContents);
                        this.downloadingQuest.IsDownloaded = true;
                        this.downloadingQuest.DownloadDate = DateTime.Now;
                        MPContext.SaveDownloadedQuest(downloadingQuest, questData);

                        ShowMessageBox(XRes.onlineDownloadComplete);
                        // The list is refiltered against MPContext.Quests after the save.
                        this.LoadFilteredQuests();
                    }
                    else
                    {
                        ShowMessageBox(result.ErrorMessage);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(result.ErrorMessage))
                    {
                        ShowMessageBox(result.ErrorMessage);
                    }
                    else
                    {
                        ShowMessageBox(XRes.onlineErrorGeneric);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                this.EnablePanels(false, false, true);
            }
        }

        /// <summary>
        /// Shows the loading view and starts an asynchronous request whose result arrives in
        /// mp_ListLevelsCompleted.
        /// </summary>
        private void LoadQuests()
        {
            try
            {
                this.EnablePanels(true, false, false);
                this.mp.GetListLevels();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        void mp_ListLevelsCompleted(ListLevelsResult result)
        {
            try
            {
                // Cancelled results are ignored and the panels are left as they are.
                if (!result.IsCancelled)
                {
                    if (!result.HasError)
                    {
                        this.LoadQuests(result);
                        this.EnablePanels(false, false, true);
                    }
                    else
                    {
                        this.ShowErrorMessage(result.ErrorCode, result.ErrorMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
                // After an exception, the error view shows code 0 with generic retry text so that
                // the refresh button stays reachable.
                this.ShowErrorMessage("0", XRes.onlineErrorGeneric + "\n" + XRes.onlineErrorRetry);
            }
        }

        private void LoadQuests(ListLevelsResult result)
        {
            try
            {
                // When Results is null, the quest list is left empty.
                this.allQuests = new List<DownloadedQuest>();
                if (result.Results != null)
                {
                    foreach (ListLevelsSingleResult lr in result.Results)
                    {
                        this.allQuests.Add(new DownloadedQuest(lr));
                    }
                }
                this.LoadFilteredQuests();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }

        }

        void LoadFilteredQuests()
        {
            try
            {
                // Updates keeps quests already present in MPContext.Quests; the other filters keep
                // the quests not yet present. Contains relies on DownloadedQuest equality.
                this.filteredQuests = allQuests.Where(x => MPContext.Quests.Contains(x) == (this.filterType == FilterTypes.Updates)).ToList();

                if (filterType == FilterTypes.Updates)
                {
                    // The loop walks backwards so that RemoveAt does not shift unvisited items. It
                    // drops quests whose stored version is at least the online version, leaving
                    // only newer ones: stored 3 with online 4 stays, stored 4 with online 4 is
                    // removed.
                    for (int i = filteredQuests.Count - 1; i >= 0; i--)
                    {
                        DownloadedQuest q = MPContext.Quests.FirstOrDefault(x => x.QuestId == filteredQuests[i].QuestId);
                        if (q != null && q.QuestVersion >= filteredQuests[i].QuestVersion)
                        {
                            filteredQuests.RemoveAt(i);
                        }
                    }
                }
                else if (filterType == FilterTypes.Newest)
                {
                    this.filteredQuests = filteredQuests.OrderByDescending(x => x.QuestVersionDate).ToList();
                }
                else if (filterType == FilterTypes.TopRated)
                {
                    this.filteredQuests = filteredQuests.OrderByDescending(x => x.RatingsAvgValue).ToList();
                }
                this.listPanel.SetQuests(this.filteredQuests);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void ShowErrorMessage(string errorCode, string errorMessage)
        {
            // An empty message becomes a single space, the same placeholder the label was created
            // with.
            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = " ";
            }

            this.labelError.Text =
                UIHelper.FormatStringForUI((errorCode != null ? "(" + errorCode + ") " : "") + errorMessage);
            this.EnablePanels(false, true, false);
        }

        void ShowMessageBox(string message)
        {
            // The box is added at z-order 10000 so it sits above the panels, and any earlier
            // reference in confirmDlg is overwritten.
            confirmDlg = new ConfirmDialog(message, 34, true);
            confirmDlg.InitDialog(80f, 70f);
            confirmDlg.DialogClosed += new Action<bool>(confirmDlg_DialogClosed);
            AddChild(confirmDlg, 10000);
        }

        /// <summary>
        /// Clearing the field lets later back presses reach the normal back handling again.
        /// </summary>
        void confirmDlg_DialogClosed(bool obj)
        {
            confirmDlg = null;
        }
    }
}
