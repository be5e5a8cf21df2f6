/*
 * Shows whether a cloud save can be restored and lets the player restore it. The constructor
 * builds every label and the load button hidden, except the connecting label, then registers the
 * layer with the gamer service and starts LoadCloudSaves. LoadCloudSavesCompleted later shows
 * either an error text or the save's date and play time, and keeps the status. Tapping Load opens
 * a confirm dialog; confirming calls Commit on the status and opens a confirm-only result dialog,
 * and closing that dialog navigates back. confirmDlg and resultDlg are non-null only while their
 * dialog is alive, which BackButtonPressed relies on, and OnExit unregisters the layer.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework.Graphics;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.CloudSaves
{
    /// <summary>
    /// CloudSaves Screen
    /// </summary>
    public class CloudSavesLayer : BaseTitleBarLayer
    {
        #region Variables

        /// <summary>
        /// Shown at start with the connecting text and hidden once any result or error arrives; it
        /// shares the screen centre with labelError.
        /// </summary>
        private CCLabelBMFontFit labelLoading;
        private CCLabelBMFont labelError;
        /// <summary>
        /// Three stacked lines for a found save: a heading tinted gold, the save date and the play
        /// time, all hidden until ShowClaudStatusInfo fills them.
        /// </summary>
        private CCLabelBMFont labelInfo1;
        private CCLabelBMFont labelInfo2;
        private CCLabelBMFont labelInfo3;

        /// <summary>
        /// Hidden and disabled until a loadable slot is found, so the confirm path that calls
        /// Commit cannot start without a stored status.
        /// </summary>
        private CCControlButtonStd btnLoad;

        private ConfirmDialog confirmDlg;
        private ConfirmDialog resultDlg;

        /// <summary>
        /// Set only in LoadCloudSavesCompleted when the status is valid and has a loadable slot;
        /// GetStatusDate, GetPlayTime and the confirm handler read it and assume it is non-null.
        /// </summary>
        private CloudSaveStatus status;

        #endregion Variables

        /// <summary>
        /// Constructor
        /// </summary>
        public CloudSavesLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.cloudSavesTitle);

            // create content
            CreateContents();

            // CreateContents must run before this block, because ShowError, called here on
            // failure, writes to labels that CreateContents creates.
            try
            {
                // determine if there are save states available
                XQContext.GamerService.SetSavesLayer(this);
                // A false return is shown at once as a login error, without waiting for
                // LoadCloudSavesCompleted.
                if (!XQContext.GamerService.LoadCloudSaves())
                {
                    ShowError(XRes.cloudSavesErrorLogin);
                }
            }
            catch (Exception Ex)
            {
                // Any exception from registering or starting the load is reported and then shown
                // as the same login error.
                XQHelper.HandleCommonError(Ex, this, false);
                ShowError(XRes.cloudSavesErrorLogin);
            }
        }

        /// <summary>
        /// Invoked when the layer is left
        /// </summary>
        public override void OnExit()
        {
            // Clears the layer registered in the constructor; the null check covers a gamer
            // service that is not available at exit.
            if (XQContext.GamerService != null)
                XQContext.GamerService.SetSavesLayer(null);

            base.OnExit();
        }

        /// <summary>
        /// Indicates if a dialog needs to be closed
        /// </summary>
        /// <returns>True if a dialog was closed, otherwise false</returns>
        public bool BackButtonPressed()
        {
            // While a dialog is open, back closes it with a false result instead of leaving the
            // screen. The field stays set until the DialogClosed handler runs, and Close returns
            // early while the dialog is already closing, so repeated presses keep returning true
            // without restarting the animation.
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }

            // Closing the result dialog with back still runs resultDlg_DialogClosed, which
            // navigates back whatever the result.
            if (resultDlg != null)
            {
                resultDlg.Close(false);
                return true;
            }

            // False tells CloudSavesScene that no dialog used up the press.
            return false;
        }

        #region Build UI

        /// <summary>
        /// Build page
        /// </summary>
        private void CreateContents()
        {
            var winSize = CCDirector.SharedDirector.WinSize;
            // Labels span 80% of the window width; labelLoading is fitted into a box 10% of the
            // window height.
            float w = winSize.Width * 0.80f;
            float h = winSize.Height * 0.10f;
            float xPos = winSize.Width / 2f;
            float yPos = winSize.Height / 2f;
            
            labelLoading = new CCLabelBMFontFit(XRes.onlineConnecting, "fonts/std-main-font-export.fnt", w, h, CCTextAlignment.kCCTextAlignmentCenter);
            labelLoading.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelLoading.Position = new CCPoint(xPos, yPos);
            AddChild(labelLoading);

            h = winSize.Height * 0.20f;
            // The 34-character filler is only initial text; the label stays hidden until ShowError
            // replaces it.
            labelError = new CCLabelBMFont(new String('A', 4) + new String('a', 30), "fonts/std-spaced-font-export.fnt", w, CCTextAlignment.kCCTextAlignmentCenter);
            labelError.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelError.Position = new CCPoint(xPos, yPos);
            labelError.Visible = false;
            AddChild(labelError);

            // Info lines start at 75% of the height and step down by 1.1 times a 10% row: in a
            // 480-pixel window they sit at 360, 307.2 and 254.4.
            yPos = winSize.Height * 0.75f;
            h = winSize.Height * 0.10f;
            labelInfo1 = new CCLabelBMFont(new String('A', 4) + new String('a', 30), "fonts/std-main-font-export.fnt", w, CCTextAlignment.kCCTextAlignmentCenter);
            labelInfo1.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelInfo1.Position = new CCPoint(xPos, yPos);
            labelInfo1.Color = new CCColor3B(250, 210, 80);
            labelInfo1.Visible = false;
            AddChild(labelInfo1);

            yPos -= h * 1.1f;
            h = winSize.Height * 0.10f;
            labelInfo2 = new CCLabelBMFont(new String('A', 4) + new String('a', 30), "fonts/std-main-font-export.fnt", w, CCTextAlignment.kCCTextAlignmentCenter);
            labelInfo2.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelInfo2.Position = new CCPoint(xPos, yPos);
            labelInfo2.Visible = false;
            AddChild(labelInfo2);

            yPos -= h * 1.1f;
            h = winSize.Height * 0.10f;
            labelInfo3 = new CCLabelBMFont(new String('A', 4) + new String('a', 30), "fonts/std-main-font-export.fnt", w, CCTextAlignment.kCCTextAlignmentCenter);
            labelInfo3.AnchorPoint = new CCPoint(0.5f, 0.5f);
            labelInfo3.Position = new CCPoint(xPos, yPos);
            labelInfo3.Visible = false;
            AddChild(labelInfo3);

            // The Load button is 30% wide and 12% high, centred at 30% of the height, below the
            // info lines.
            w = winSize.Width * 0.3f;
            h = winSize.Height * 0.12f;
            yPos = winSize.Height * 0.3f;
            btnLoad = UIHelper.CreateFixedSizeButton("controls/button-std", w, h, xPos, yPos, XRes.cloudSavesLoad);
            btnLoad.OnButtonTap += btnLoad_OnButtonTap;
            btnLoad.Visible = btnLoad.Enabled = false;
            AddChild(btnLoad);
        }

        /// <summary>
        /// Handles the loaded cloudsaves
        /// </summary>
        /// <param name="status">Status (maybe null)</param>
        /// <param name="noData">true if no data found</param>
        /// <param name="hasError">true if an error occured</param>
        /// <param name="errorCode">Error code</param>
        public void LoadCloudSavesCompleted(CloudSaveStatus status, Boolean noData, Boolean hasError, int errorCode)
        {
            // A valid status with a loadable slot is stored and shown. A valid status without one,
            // or a null status with noData, shows the no-data text. An invalid status shows the
            // invalid text. Any other null status shows the generic error with its code, so
            // errorCode 5 gives the error text followed by (5).
            try
            {
                // Hidden before branching, so the connecting text disappears even if a later step
                // throws.
                labelLoading.Visible = false;
                
                if (status != null)
                {
                    if (status.IsValid())
                    {
                        if (status.HasLoadableSlot)
                        {
                            // save status
                            this.status = status;
                            // show info
                            ShowClaudStatusInfo();
                        }
                        else
                        {
                            ShowError(XRes.cloudSavesNoData);
                        }
                    }
                    else
                    {
                        ShowError(XRes.cloudSavesErrorInvalid);
                    }
                }
                else if (noData)
                {
                    ShowError(XRes.cloudSavesNoData);
                }
                else
                {
                    ShowError(String.Format("{0} ({1})", XRes.cloudSavesError, errorCode));
                }
            }
            catch (Exception Ex)
            {
                XQHelper.HandleCommonError(Ex, this);
            }
        }

        /// <summary>
        /// Init controls while an error occured
        /// </summary>
        private void ShowError(string errorMessage)
        {
            // Leaves the info labels and the load button untouched; they stay hidden as long as
            // ShowClaudStatusInfo has not run.
            labelError.Text = errorMessage;
            labelError.Visible = true;
            labelLoading.Visible = false;
        }

        /// <summary>
        /// Init controls while a valid cloud status was given
        /// </summary>
        private void ShowClaudStatusInfo()
        {
            // Texts are set before the labels become visible, so the filler never shows; both
            // getters return ??? instead of throwing.
            labelInfo1.Text = XRes.cloudSavesFound;
            labelInfo2.Text = GetStatusDate();
            labelInfo3.Text = XRes.cloudSavesPlayTime + ": " + GetPlayTime();

            labelError.Visible = false;
            labelLoading.Visible = false;
            labelInfo1.Visible = true;
            labelInfo2.Visible = true;
            labelInfo3.Visible = true;
            // The button becomes usable only here, after status has been stored.
            btnLoad.Visible = btnLoad.Enabled = true;
        }

        /// <summary>
        /// Gets the saves status date as a string
        /// </summary>
        /// <returns>Date</returns>
        private string GetStatusDate()
        {
            // Tries three sources in order: LastModifiedTimestamp read as DateTime ticks, then
            // SavedDate, then the first slot's SaveTime. The first one dated after 2000 is
            // formatted as a short date plus a short time. If none qualifies, or anything throws
            // (ticks beyond the DateTime range, or an empty SavedSlotsInfos), the result is ???.
            try
            {
                // last modified as long
                if (status.LastModifiedTimestamp > 0 && IsDateValid(new DateTime(status.LastModifiedTimestamp)))
                {
                    var dt = new DateTime(status.LastModifiedTimestamp);
                    return XQHelper.DateToShortDateString(dt) + " " + XQHelper.DateToShortTimeString(dt);
                }
                if (IsDateValid(status.SavedDate))
                {
                    return XQHelper.DateToShortDateString(status.SavedDate) + " " + XQHelper.DateToShortTimeString(status.SavedDate);
                }
                else if (IsDateValid(status.SavedSlotsInfos[0].SaveTime))
                {
                    return XQHelper.DateToShortDateString(status.SavedSlotsInfos[0].SaveTime) + " " + XQHelper.DateToShortTimeString(status.SavedSlotsInfos[0].SaveTime);
                }
            }
            catch { }
            return "???";
        }

        /// <summary>
        /// Gets the saves status play time as a string
        /// </summary>
        /// <returns>Play time</returns>
        private string GetPlayTime()
        {
            try
            {
                // Uses only the first slot's total play time, counted in ticks of 100 ns.
                long playTimeTicks = status.SavedSlotsInfos[0].TotalPlayTimeTicks;
                TimeSpan playTimeSpan = new TimeSpan(playTimeTicks);
                // Hours come from TotalHours truncated, not from Hours, so whole days are folded
                // in; minutes are the 0 to 59 remainder. Example: 26 h 5 min is 939,000,000,000
                // ticks, TotalHours is 26.08, and the output shows 26 and 5.
                return (int)playTimeSpan.TotalHours + XRes.savedSlotsPlayTimeHours + " " + playTimeSpan.Minutes + XRes.savedSlotsPlayTimeMinutes;
            }
            catch { }
            // Only an exception, such as a null or empty slot list, yields ???.
            return "???";
        }

        /// <summary>
        /// Check whether time is valid string or not
        /// </summary>
        /// <param name="date">Date to check</param>
        /// <returns></returns>
        private bool IsDateValid(DateTime date)
        {
            // Only years after 2000 pass, so DateTime's default of year 1 and any date in 2000
            // itself are rejected.
            return (date.Year > 2000);
        }
        #endregion Build UI

        #region Click events

        /// <summary>
        /// Show confirmation dialog...
        /// </summary>
        private void btnLoad_OnButtonTap(object sender)
        {
            try
            {
                // No dialog is opened while the scene is in a transition.
                if (!IsInTransition)
                {
                    confirmDlg = new ConfirmDialog(XRes.cloudSavesConfirm);
                    // The confirm dialog covers 75% of the window's width and height; z-order 1000
                    // keeps it above the layer's other children.
                    confirmDlg.InitDialog(75, 75);
                    confirmDlg.DialogClosed += this.confirmDlg_DialogClosed;
                    AddChild(confirmDlg, 1000);
                }
            }
            catch (Exception Ex)
            {
                XQHelper.HandleCommonError(Ex, this);
            }
        }

        /// <summary>
        /// Confirmation dialog closed
        /// </summary>
        /// <param name="result">Result</param>
        private void confirmDlg_DialogClosed(bool result)
        {
            try
            {
                // A false result, from cancel, the close button or back, only drops the dialog and
                // leaves the screen as it was.
                if (result)
                {
                    // Commit runs before the result dialog is built; if it throws, the error
                    // handler runs and no result dialog appears.
                    status.Commit();
                    // A confirm-only dialog with a single button and 30 test characters, sized 70%
                    // by 55% of the window.
                    resultDlg = new ConfirmDialog(XRes.cloudSavesResultOk, 30, true);
                    resultDlg.InitDialog(70, 55);
                    resultDlg.DialogClosed += this.resultDlg_DialogClosed;
                    AddChild(resultDlg, 1000);
                }
            }
            catch (Exception Ex)
            {
                XQHelper.HandleCommonError(Ex, this);
            }
            finally
            {
                // Cleared in finally, so BackButtonPressed stops seeing a dialog that has already
                // been removed, even after a failure.
                confirmDlg = null;
            }
        }

        /// <summary>
        /// Result dialog closed
        /// </summary>
        /// <param name="obj">Result</param>
        private void resultDlg_DialogClosed(bool obj)
        {
            try
            {
                // Any close of the result dialog, confirmed or not, leaves the screen.
                NavigateBack();
            }
            catch (Exception Ex)
            {
                XQHelper.HandleCommonError(Ex, this);
            }
            finally
            {
                // Cleared even if navigation throws, so back is no longer taken by a removed
                // dialog.
                resultDlg = null;
            }
        }
        #endregion Click events
    }
}
