using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
    /// <summary>
    /// Dialog base class
    /// </summary>
    public abstract class BaseDialog : BaseLayer
    {
        #region variables, properties
        //Slide
        protected const float SLIDE_APPEAR_TIME_SEC = 0.5F;
        protected const float SLIDE_DISAPPEAR_TIME_SEC = 0.15F;

        //Fade
        protected const float FADE_APPEAR_TIME_SEC = 0.4F;
        protected const float FADE_DISAPPEAR_TIME_SEC = 0.15F;

        //Dialog opening effect
        public enum DialogOpeningEffects { Slide, Fade }

        //Title of the Dialog
        public string Title;

        /// <summary>
        /// Set by Close and passed to DialogClosed.
        /// </summary>
        public bool DialogResult { get; set; }

        //Holds the dialog panel
        public CCNodeRGBA DialogPanel { get; set; }

        //Holds the dialog rectangle
        public CCRect DialogRect { get; set; }

        //Holds the content rectangle
        public CCRect ContentRect { get; set; }

        //Stores a value indicates dialog closing or not
        public bool IsClosing { get; set; }

        //Dialog opening effects
        protected DialogOpeningEffects openingEffect;

        /// <summary>
        /// Event is invoked whenever the dialog closed
        /// </summary>
        public event Action<bool> DialogClosed;

        //Close Button for all dialogs
        protected CDControlButton btnCloseDialog;

        #endregion variables, properties

        #region ctor
        /// <summary>
        /// Subclasses supply CreateContent and IsTouchInsideDialog. Callers must call InitDialog
        /// after construction, before the dialog is added.
        /// </summary>
        public BaseDialog()
        {
            this.openingEffect = DialogOpeningEffects.Slide;
            this.TouchEnabled = true;
        }

        public BaseDialog(string title)
            : this()
        {
            Title = title;
        }
        #endregion ctor

        #region touch

        /// <summary>
        /// Indicates if the touch is valid for the dialog
        /// </summary>
        /// <param name="touch">The Touch</param>
        /// <returns>True if it is a valid touch for the dialog, otherwise false</returns>
        protected abstract bool IsTouchInsideDialog(CCTouch touch);

        /// <summary>
        /// Touch began
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            // A touch inside the dialog returns false, so it is passed on to the dialog's own
            // controls. A touch outside, or one that throws, returns true and is claimed, which
            // makes the dialog modal.
            try
            {
                if (IsTouchInsideDialog(touch))
                    return false;
            }
            catch (Exception Ex)
            {
                CCLog.Log("Error touch began: " + Ex);
            }

            return true;
        }

        /// <summary>
        /// Gets the background image for this dialog
        /// </summary>
        /// <returns>Background image name</returns>
        protected virtual string GetBackgroundFileName()
        {
            // The vertical artwork is used when the dialog is taller than wide.
            string fileName = UIHelper.CI("controls/dlg-container");

            if (this.DialogRect.Size.Height > this.DialogRect.Size.Width)
                fileName = UIHelper.CI("controls/dlg-container-vertical");

            return fileName;
        }

        /// <summary>
        /// Register with touch dispatcher
        /// </summary>
        public override void RegisterWithTouchDispatcher()
        {
            var dispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registered at priority -100 with swallowing on, so claimed touches are not passed to
            // delegates with larger priority values.
            dispatcher.AddTargetedDelegate(this, -100, true);
        }
        #endregion touch

        #region UI Building
        /// <summary>
        /// Dialog's basic construction
        /// </summary>
        /// <param name="widthPct">Dialog's width percentage</param>
        /// <param name="heightPct">Dialog's height percentage</param>
        public virtual void InitDialog(float widthPct, float heightPct)
        {
            this.TouchEnabled = true;
            CCSize size = CCDirector.SharedDirector.WinSize;

            //Calculate dialog size
            float width = size.Width / 100 * widthPct;
            float height = size.Height / 100 * heightPct;
            this.DialogRect = new CCRect((size.Width - width) / 2, (size.Height - height) / 2, width, height);

            //Calculate content rect
            float contentPadX = this.DialogRect.Size.Width * (float)0.05;
            float contentPadY = this.DialogRect.Size.Height * (float)0.04;
            float titleHeight = this.DialogRect.Size.Height * (float)0.11;
            this.ContentRect = new CCRect(contentPadX, contentPadY, this.DialogRect.Size.Width - contentPadX * 2, this.DialogRect.Size.Height - contentPadY - titleHeight);

            //Create black background, different with other dialog screens
            this.AddChild(new Background(UIHelper.CI("backgrounds/bg-opacity")));

            //UI building
            this.CreateDialogBackground();
            this.CreateTitle();
            this.CreateContent();
            this.CreateOpeningEffect();
        }
        /// <summary>
        /// Builds the dialog's title bar
        /// </summary>
        private void CreateTitle()
        {
            // Used when no title was given.
            if (string.IsNullOrEmpty(this.Title))
                this.Title = "Arcane Quest";

            CCSize winSize = this.DialogPanel.ContentSize;

            float fontSize = winSize.Height * 0.04f;
            float width = winSize.Width * 0.8f;
            float xPos = winSize.Width / 2;
            float yPos = winSize.Height * 0.97f;

            CCLabelBMFontFit labelTitle = new CCLabelBMFontFit(Title, "fonts/std-main-font-export.fnt", width, fontSize, CCTextAlignment.kCCTextAlignmentCenter);
            labelTitle.AnchorPoint = new CCPoint(0.5f, 1);
            labelTitle.Position = new CCPoint(xPos, yPos);
            this.DialogPanel.AddChild(labelTitle);

            float btnSize = winSize.Height * 0.15f;
            // The close button is a square 15% of the panel height, centred on the right edge and
            // sticking slightly above the top.
            yPos = winSize.Height * 1.015f - btnSize / 2;
            xPos = winSize.Width * 1 - btnSize / 2;
            this.btnCloseDialog = UIHelper.CreateFixedSizeButton("controls/dlg-close", btnSize, btnSize, xPos, yPos);
            btnCloseDialog.OnButtonTap += this.btnCloseDialog_OnButtonTap;
            DialogPanel.AddChild(btnCloseDialog);
        }

        /// <summary>
        /// Draw Content
        /// </summary>
        protected abstract void CreateContent();

        /// <summary>
        /// Closes the dialog
        /// </summary>
        private void btnCloseDialog_OnButtonTap(object sender)
        {
            this.Close(false);
        }

        /// <summary>
        /// Create dialog's background
        /// </summary>
        protected virtual void CreateDialogBackground()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            // This reduces to half the window height, so the panel is centred vertically.
            float yPos = size.Height - this.DialogRect.Size.Height / 2 - (size.Height - this.DialogRect.Size.Height) * 0.5f;

            DialogPanel = new CCNodeRGBA();
            DialogPanel.CascadeOpacityEnabled = true;
            DialogPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            DialogPanel.ContentSize = new CCSize(this.DialogRect.Size.Width, this.DialogRect.Size.Height);
            DialogPanel.Position = new CCPoint(size.Width / 2, yPos);

            this.AddChild(DialogPanel);

            //Dialog Background
            CCSprite dlgBackground = new CCSprite(GetBackgroundFileName());
            dlgBackground.AnchorPoint = new CCPoint(0.5f, 0.5f);

            dlgBackground.ScaleX = this.DialogRect.Size.Width / dlgBackground.ContentSize.Width;
            dlgBackground.ScaleY = this.DialogRect.Size.Height / dlgBackground.ContentSize.Height;
            dlgBackground.Position = this.DialogPanel.ContentSize.Center;
            dlgBackground.CascadeOpacityEnabled = false;
            // 215 of 255 keeps the background slightly see-through.
            dlgBackground.Opacity = 215;
            this.DialogPanel.AddChild(dlgBackground);
        }

        /// <summary>
        /// Creates the effect while the dialog is showing up
        /// </summary>
        protected virtual void CreateOpeningEffect()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;
            CCPoint pos = DialogPanel.Position;

            if (openingEffect == DialogOpeningEffects.Slide)
            {
                // Starts one screen height higher and eases down to its resting position.
                DialogPanel.Position = new CCPoint(pos.X, pos.Y + size.Height);
                CCMoveTo move = new CCMoveTo(SLIDE_APPEAR_TIME_SEC, pos);
                CCEaseExponentialOut ease = new CCEaseExponentialOut(move);

                DialogPanel.RunAction(ease);
            }
            else
            {
                // Children fade too because CascadeOpacityEnabled is set on DialogPanel.
                DialogPanel.Opacity = 0;
                CCFadeIn fade = new CCFadeIn(FADE_APPEAR_TIME_SEC);
                DialogPanel.RunAction(fade);
            }
        }
        #endregion UI Building

        #region closing methods
        /// <summary>
        /// Closes the dialog
        /// </summary>
        /// <param name="dialogResult">Dialog result</param>
        public virtual void Close(bool dialogResult)
        {
            // Only the first Close counts, along with its result. IsClosing is never reset, so a
            // dialog closes once.
            if (IsClosing)
                return;

            DialogResult = dialogResult;
            IsClosing = true;
            // Stops the opening animation, so the exit starts from where the panel is now.
            DialogPanel.StopAllActions();

            CCSize size = CCDirector.SharedDirector.WinSize;
            CCPoint newPos = new CCPoint(DialogPanel.Position.X, DialogPanel.Position.Y + size.Height);

            if (openingEffect == DialogOpeningEffects.Slide)
            {
                CCMoveTo move = new CCMoveTo(SLIDE_DISAPPEAR_TIME_SEC, newPos);
                // The delay runs after the 0.15 s exit effect, so DoClose fires about 0.3 s after
                // Close.
                CCDelayTime delay = new CCDelayTime(SLIDE_DISAPPEAR_TIME_SEC);
                CCCallFunc call = new CCCallFunc(this.DoClose);
                CCSequence seq = new CCSequence(move, delay, call);
                DialogPanel.RunAction(seq);
            }
            else
            {
                CCFadeOut fade = new CCFadeOut(FADE_DISAPPEAR_TIME_SEC);
                CCDelayTime delay = new CCDelayTime(FADE_DISAPPEAR_TIME_SEC);
                CCCallFunc call = new CCCallFunc(this.DoClose);
                CCSequence seq = new CCSequence(fade, delay, call);
                DialogPanel.RunAction(seq);
            }
        }

        /// <summary>
        /// Closes the dialog
        /// </summary>
        public virtual void DoClose()
        {
            // The dialog is removed before DialogClosed is raised, so handlers run with the dialog
            // already gone.
            base.RemoveFromParentAndCleanup(true);

            if (DialogClosed != null)
                DialogClosed(DialogResult);
        }

        /// <summary>
        /// Automatically closes dialog without showing confirm dialog
        /// </summary>
        protected void AutoCloseDialog()
        {
            AutoCloseDialog(true);
        }

        /// <summary>
        /// Automatically closes dialog without showing confirm dialog and 
        /// with confirmation dialog
        /// </summary>
        protected void AutoCloseDialog(bool result)
        {
            try
            {
                // Stops timers and actions on this layer itself. The close animation runs on
                // DialogPanel and is not affected.
                this.UnscheduleAllSelectors();
                this.StopAllActions();
            }
            catch { }

            this.Close(result);
        }
        #endregion closing methods
    }



    /// <summary>
    /// A text button that, when IsToggle is true, swaps between a default button and a selected
    /// button. Non-toggle buttons ignore SetSelected.
    /// </summary>
    public class ToolbarButton
    {
        public string Text;
        public bool IsToggle;
        public CDControlButton ButtonDefault;
        public CDControlButton ButtonSelected;
        public bool IsSelected;

        public ToolbarButton(string text, bool isToggle)
        {
            Text = text;
            IsToggle = isToggle;
        }

        /// <summary>
        /// Shows a toggle button as selected
        /// </summary>
        /// <param name="isSelected">"Selected" state</param>
        public void SetSelected(Boolean isSelected)
        {
            if (IsToggle)
            {
                this.IsSelected = isSelected;

                // if there is a default image, change visiblity
                if (ButtonDefault != null)
                    ButtonDefault.Visible = ButtonDefault.Enabled = !IsSelected;

                // if there is an active image, change visiblity
                if (ButtonSelected != null)
                {
                    ButtonSelected.Enabled = false; // active buttom is always disabled if exists (to prevent it from being pressed again)
                    ButtonSelected.Visible = IsSelected;
                }
            }
        }
    }
}
