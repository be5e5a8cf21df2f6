/*
 * A modal dialog showing a downloaded quest's translated title and scrollable description, with
 * Delete, Rate and Begin buttons. Two panels of the same size share the dialog panel: the quest
 * panel and a hidden rate panel with five value buttons. Rate swaps which one is visible. Delete,
 * Begin and each value button set Result (and for a value button, RateResult) and then call
 * Close(true), so the caller can read the choice afterwards. Touches are registered at very high
 * priority and swallowed, and IsTouchInsideDialog counts a touch as inside only when it lands on
 * one of the buttons.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using System.Collections.Generic;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    /// <summary>
    /// Panel for displaying online quest details.
    /// </summary>
    public class OnlineQuestDetailsDialog : BaseDialog
    {
        #region Constants and Fields

        public DownloadedQuest Quest;
        public EditorQuestInfo QuestInfo;

        private CCNode questPanel;
        private CCNode ratePanel;

        private CDControlButton btnConfirm;
        private CDControlButton btnDelete;
        private CDControlButton btnRate;
        private List<CDControlButton> btnRateValues;

        /// <summary>
        /// Only the action-button handlers in this class change this from None, so any other way of
        /// closing leaves it as None.
        /// </summary>
        public OnlineQuestDetailsResults Result;
        /// <summary>
        /// Only meaningful when Result is Rate, and then it holds 1 to 5 from the tapped button's
        /// Tag.
        /// </summary>
        public int RateResult;

        #endregion Constants and Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the OnlineQuestDetailsDialog class.
        /// </summary>
        public OnlineQuestDetailsDialog(DownloadedQuest quest, EditorQuestInfo questInfo)
        {
            this.Quest = quest;
            this.QuestInfo = questInfo;
            this.Result = OnlineQuestDetailsResults.None;
        }

        #endregion Constructors

        #region Enums

        public enum OnlineQuestDetailsResults
        {
            None,
            BeginQuest,
            Rate,
            Delete
        }

        #endregion Enums

        #region Methods

        /// <summary>
        /// Try to get this touch inside something 
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (this.btnConfirm != null && this.btnConfirm.IsTouchInside(touch))
            {
                return true;
            }

            if (this.btnDelete != null && this.btnDelete.IsTouchInside(touch))
            {
                return true;
            }

            if (this.btnRate != null && this.btnRate.IsTouchInside(touch))
            {
                return true;
            }

            if (this.btnCloseDialog != null && this.btnCloseDialog.IsTouchInside(touch))
            {
                return true;
            }

            if (this.btnRateValues != null)
            {
                foreach (CDControlButton btnRateValue in this.btnRateValues)
                {
                    if (btnRateValue.IsTouchInside(touch))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher pDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // In Cocos2D targeted dispatch a lower number is served first, so int.MinValue + 20
            // puts this dialog ahead of nearly every other handler. true swallows the touches it
            // claims.
            pDispatcher.AddTargetedDelegate(this, int.MinValue + 20, true);
        }

        protected override void CreateContent()
        {
            // Prevent from lower layers taking the touch events
            this.TouchEnabled = true;
            this.TouchPriority = 5; // The current scene itself has priority 10. We want only this dialog's modal layer to work

            CreateQuestPanel();
            CreateRatePanel();
        }

        private void CreateQuestPanel()
        {
            CCSize contSize = this.DialogPanel.ContentSize;
            float x, y, width, height;

            this.questPanel = new CCNode();
            this.questPanel.ContentSize = contSize;
            this.DialogPanel.AddChild(this.questPanel);

            // Title
            x = contSize.Width / 2;
            y = contSize.Height * 0.82f;
            width = contSize.Width * 0.74f;
            height = contSize.Height * 0.06f;

            // "???" stays as the title or description when there is no current translation or that
            // text is blank.
            EditorQuestTranslatedData currentTranslation = QuestInfo.GetCurrentTranslatedData();
            string title = "???";
            string description = "???";
            if (currentTranslation != null && !string.IsNullOrWhiteSpace(currentTranslation.Title))
            {
                title = currentTranslation.Title;
            }
            if (currentTranslation != null && !string.IsNullOrWhiteSpace(currentTranslation.Description))
            {
                description = currentTranslation.Description;
            }

            CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", width, height);
            lblTitle.AnchorPoint = new CCPoint(0.5f, 1);
            lblTitle.Position = new CCPoint(x, y);
            lblTitle.Color = new CCColor3B(25, 7, 116);
            this.questPanel.AddChild(lblTitle);

            // Description
            width = contSize.Width * 0.74f;
            height = contSize.Height * 0.44f;
            // The title is anchored at its top, so this puts the scroll view's bottom edge below
            // the title's bottom, with a 1% gap plus the view's own height.
            y = lblTitle.Position.Y - lblTitle.ContentSizeInPixels.Height - contSize.Height * 0.01f - height;
            x = (contSize.Width - width) / 2;

            // Scroll view for the description
            CCScrollViewFront svMain = new CCScrollViewFront(new CCSize(width, height));
            svMain.Direction = CCScrollViewDirection.Vertical;

            // The 46-character sample (8 capitals, 30 lowercase, 8 spaces) is measured to get a
            // scale that fits about that many characters across the width.
            CCLabelBMFont lblSample = new CCLabelBMFont(new System.String('A', 8) + new System.String('a', 30) + new System.String(' ', 8), "fonts/std-spaced-font-export.fnt");
            float scale = width / lblSample.ContentSize.Width;

            // The wrap width is given unscaled, and the scale is then applied to the label.
            CCLabelBMFont lblText = new CCLabelBMFont(" ", "fonts/std-spaced-font-export.fnt", width);
            lblText.Scale = scale;
            lblText.SetString(UIHelper.FormatLongText(description), true);
            lblText.AnchorPoint = new CCPoint(0, 0);
            lblText.Color = new CCColor3B(0, 0, 0);

            svMain.Bounceable = false;
            svMain.ClippingToBounds = true;
            svMain.MinScale = svMain.MaxScale = svMain.ZoomScale = 1.0f;
            svMain.AddChild(lblText, 0, 0);
            svMain.AnchorPoint = new CCPoint(0f, 0f);
            svMain.Position = new CCPoint(x, y);
            svMain.ContentSize = new CCSize(width, System.Math.Max(height, lblText.ContentSizeInPixels.Height)); // in case of very little content, Content must be larger than the base size
            // Example: a view 200 high holding text 500 high gives an offset of min(0, 200 - 500)
            // = -300, which shows the top of the text. Text shorter than the view gives 0.
            svMain.SetContentOffset(
                new CCPoint(0f, System.Math.Min(0, svMain.BoundingBox.Size.Height - svMain.Container.ContentSize.Height)),
                false); // instantly force it at the top (negative offsets are supposed to be at the top)

            this.questPanel.AddChild(svMain);

            // Align the element at the top if it's vertically smaller than the base size
            if (lblText.ContentSizeInPixels.Height < svMain.BoundingBox.Size.Height)
            {
                svMain.Position = new CCPoint(x, y + (svMain.BoundingBox.Size.Height - lblText.ContentSizeInPixels.Height));
            }

            // Separator
            width = contSize.Width * 0.6f;
            height = contSize.Height * 0.02f;
            y = contSize.Height * 0.29f;
            x = contSize.Width / 2;

            CCSprite sprSep = new CCSprite(UIHelper.CI("controls/separator-std"));
            sprSep.ScaleX = width / sprSep.ContentSize.Width;
            sprSep.ScaleY = height / sprSep.ContentSize.Height;
            sprSep.AnchorPoint = new CCPoint(0.5f, 1);
            sprSep.Position = new CCPoint(x, y);
            this.questPanel.AddChild(sprSep);

            height = contSize.Height * 0.16f;
            // The button row's centre sits 3% below the separator's bottom plus half a button
            // height.
            y -= contSize.Height * 0.03f + height / 2;
            width = contSize.Width * 0.24f;
            // With W as the dialog width, Delete is centred at 0.22W and Rate at 0.46W. Then x
            // advances by 0.12W to 0.58W and by 0.17W to 0.75W for Begin, which spans 0.58W to
            // 0.92W. Rate's slot stays empty when no Rate button is created.
            x = contSize.Width * 0.1f + width / 2;

            // Delete button
            this.btnDelete = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineQuestDelete);
            this.btnDelete.OnButtonTap += new CCButtonTapDelegate(this.btnDelete_OnButtonTap);
            this.questPanel.AddChild(this.btnDelete);
            x += width;

            // Rate button
            if (!string.IsNullOrEmpty(MPContext.PlayerId))
            {
                this.btnRate = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineQuestRate);
                this.btnRate.OnButtonTap += new CCButtonTapDelegate(this.btnRate_OnButtonTap);
                this.questPanel.AddChild(this.btnRate);
            }
            x += width / 2;

            // Confirm button
            width = contSize.Width * 0.34f;
            x += width / 2;
            this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.onlineQuestBegin);
            this.btnConfirm.OnButtonTap += new CCButtonTapDelegate(this.btnConfirm_OnButtonTap);
            this.questPanel.AddChild(this.btnConfirm);
        }

        private void CreateRatePanel()
        {
            CCSize contSize = this.DialogPanel.ContentSize;

            this.btnRateValues = new List<CDControlButton>();

            this.ratePanel = new CCNode();
            this.ratePanel.ContentSize = contSize;
            this.ratePanel.Visible = false;
            this.DialogPanel.AddChild(this.ratePanel);

            float btnWidth = contSize.Width * 0.36f;
            float btnHeight = contSize.Height * 0.13f;
            float x = contSize.Width / 2;
            // The first button's top edge sits at 83% of the height, and each next button is one
            // button height plus 0.5% lower, stacking values 1 to 5 downward.
            float y = contSize.Height * 0.83f - btnHeight / 2;
            float delta = contSize.Height * 0.005f;

            for (int rateVal = 1; rateVal <= 5; rateVal++)
            {
                CDControlButton btn = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", btnWidth, btnHeight, x, y, string.Format(XRes.onlineQuestRateValue, rateVal + "/5"));
                // The Tag holds the rating value that btnRateValue_OnButtonTap copies into
                // RateResult. The buttons start disabled and are enabled by ShowRatePanel.
                btn.Tag = rateVal;
                btn.Enabled = false;
                btn.OnButtonTap += new CCButtonTapDelegate(this.btnRateValue_OnButtonTap);
                this.ratePanel.AddChild(btn);
                btnRateValues.Add(btn);

                y -= btnHeight + delta;
            }
        }

        /// <summary>
        /// Disables the quest-panel buttons while hiding that panel, then enables the rate buttons
        /// that were created disabled.
        /// </summary>
        private void ShowRatePanel()
        {
            this.btnConfirm.Enabled = false;
            this.btnDelete.Enabled = false;
            this.btnRate.Enabled = false;

            this.questPanel.Visible = false;
            this.ratePanel.Visible = true;

            foreach (CDControlButton btn in this.btnRateValues)
            {
                btn.Enabled = true;
            }
        }

        private void btnRate_OnButtonTap(object sender)
        {
            // Any exception is swallowed, leaving the quest panel as it was.
            try
            {
                ShowRatePanel();
            }
            catch
            {
            }
        }

        private void btnRateValue_OnButtonTap(object sender)
        {
            this.Result = OnlineQuestDetailsResults.Rate;
            this.RateResult = ((CCNode)sender).Tag;
            // Close(true) is called after Result and RateResult are set, so both are ready when
            // the dialog closes.
            Close(true);
        }

        private void btnDelete_OnButtonTap(object sender)
        {
            this.Result = OnlineQuestDetailsResults.Delete;
            Close(true);
        }

        private void btnConfirm_OnButtonTap(object sender)
        {
            this.Result = OnlineQuestDetailsResults.BeginQuest;
            Close(true);
        }

        #endregion Methods
    }
}
