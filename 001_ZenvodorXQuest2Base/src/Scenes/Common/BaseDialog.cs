/*
 * Provides an abstract modal dialog layer whose subclasses supply the hit test, the content and,
 * optionally, the background image. Callers build it with InitDialog, which sizes DialogRect from
 * window percentages and adds a full-screen dimming background. It then builds DialogPanel, adds
 * the close button, calls CreateContent and starts the opening animation, so DialogPanel must
 * exist before the last three steps. Close plays the matching exit animation, then DoClose removes
 * the layer and raises DialogClosed with DialogResult. IsClosing keeps a second Close from
 * restarting the exit. Touches outside the dialog are claimed and swallowed by a delegate
 * registered at int.MinValue priority.
 */
using System;
using CocosDenshion;
using Cocos2D;
using Zenvodor.Common.Services.Analytics;
using Microsoft.Xna.Framework.Input.Touch;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Services;

namespace Zenvodor.XQuest2Base.Scenes.Common
{
    public abstract class BaseDialog : BaseLayer
    {
        #region Enumerations

        /// <summary>
        /// The chosen effect drives both the opening animation in CreateOpeningEffect and the exit
        /// animation in Close.
        /// </summary>
        public enum DialogOpeningEffects { Slide, Fade }

        #endregion


        #region Constants

        /// <summary>
        /// Appear in time second for slide animation
        /// </summary>
        protected const float SLIDE_APPEAR_TIME_SEC = 0.55f;

        /// <summary>
        /// Disappear in time second for slide animation
        /// </summary>
        protected const float SLIDE_DISAPPEAR_TIME_SEC = 0.15f;


        /// <summary>
        /// Appear in time second for fade animation
        /// </summary>
        protected const float FADE_APPEAR_TIME_SEC = 0.4f;

        /// <summary>
        /// Disappear in time second for fade animation
        /// </summary>
        protected const float FADE_DISAPPEAR_TIME_SEC = 0.15f;


        #endregion

        #region Properties

        /// <summary>
        /// Raised by DoClose after the layer is removed; the close button reports false, and
        /// AutoCloseDialog reports true unless given another value.
        /// </summary>
        public event Action<bool> DialogClosed;

        public bool DialogResult { get; set; }

        /// <summary>
        /// Dialog content
        /// </summary>
        /// <value>The dialog panel.</value>
        public CCNodeRGBA DialogPanel { get; set; }

        /// <summary>
        /// Dialog rect 
        /// Set the rect in InitDialog (This rect do not include Title and Ok/Cancel buttons
        /// </summary>
        /// <value>The rect dialog.</value>
        public CCRect DialogRect { get; set; }

        /// <summary>
        /// Set when Close starts and never reset in this class, so the exit sequence runs at most
        /// once per dialog.
        /// </summary>
        public bool IsClosing { get; set; }

        protected DialogOpeningEffects openingEffect;

        /// <summary>
        /// Square close button placed in the top right area of DialogPanel; tapping it calls
        /// Close(false).
        /// </summary>
        protected CDControlButton btnCloseDialog;
        #endregion
        #region Constructors

        public BaseDialog()
        {
            openingEffect = DialogOpeningEffects.Slide;
            TouchEnabled = true;
        }

        public BaseDialog(DialogOpeningEffects openingEffect) 
        {
            this.openingEffect = openingEffect;
            TouchEnabled = true;
        }

        #endregion
        /// <summary>
        /// if true then the event is passed on to the dialog content
        /// </summary>
        /// <returns><c>true</c>, if touch inside dialog was used, <c>false</c> otherwise.</returns>
        protected abstract bool IsTouchInsideDialog(CCTouch touch);

        /// <summary>
        /// Returning true claims the touch, and because the delegate swallows claimed touches,
        /// layers beneath the dialog never get it; false leaves the touch to other delegates.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            if (IsTouchInsideDialog(touch))
            {
                return false;
            }

            // Return true to stop the event
            return true;
        }

        protected virtual string GetBackgroundFileName()
        {
            return UIHelper.CI("backgrounds/bg-dialog-std");
        }

        public override void RegisterWithTouchDispatcher()
        {
            var touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // In cocos2d a lower priority value is served first, so int.MinValue offers touches to
            // the dialog before other targeted delegates; true makes claimed touches swallowed.
            touchDispatcher.AddTargetedDelegate(this, int.MinValue, true);
        }

        /// <summary>
        /// Both arguments are percentages of the window. Example: on an 800x480 window, 80 and 60
        /// give width 640, height 288, x 80 and y 96, a centered rect.
        /// </summary>
        public virtual void InitDialog(float widthPct, float heightPct)
        {
            TouchEnabled     = true;

            // Calculate the rect
            var winSize = CCDirector.SharedDirector.WinSize;
            var width = winSize.Width / 100 * widthPct;
            var height = winSize.Height / 100 * heightPct;
            var x = (winSize.Width - width) / 2;
            var y = (winSize.Height - height) / 2;
            
            DialogRect = new CCRect(x, y, width, height);

            // Added before DialogPanel at the same default z order, so the dimming layer is drawn
            // beneath the panel.
            AddChild(new Background(UIHelper.CI("backgrounds/bg-opacity")));
            
            // Dialog background
            CreateDialogBackground();
      
            // Exit button
            CreateExitButton();

            // Create the content of the dialog
            CreateContent();

            // Create the opening animation
            CreateOpeningEffect();
        }

        /// <summary>
        /// Runs after DialogPanel and the close button exist and before the opening effect, so
        /// content added to DialogPanel is animated with it.
        /// </summary>
        protected abstract void CreateContent();

        private void CreateExitButton()
        {
            var s  = DialogPanel.ContentSize;
            // The button is square, sized at 18% of panel height, and offset inward by half that
            // size from 96% of the width and 99.5% of the height. Example: a 640x288 panel gives a
            // 51.84 button at x 588.48, y 260.64.
            var btnHeight = s.Height * 0.18f;
            var y  = s.Height * 0.995f - (btnHeight / 2);
            var x  = s.Width * 0.96f - (btnHeight/2);

            btnCloseDialog = UIHelper.CreateFixedSizeButton("controls/button-close", btnHeight, btnHeight, x, y);
            btnCloseDialog.OnButtonTap += new CCButtonTapDelegate(btnCancel_OnButtonTap);

            DialogPanel.AddChild(btnCloseDialog);
        }


        private void btnCancel_OnButtonTap(object sender)
        {
            Close(false);
        }



        /// <summary>
        /// Uses the position set by CreateDialogBackground as the final position, so it must run
        /// after the panel is built.
        /// </summary>
        protected virtual void CreateOpeningEffect()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            var endPos    = DialogPanel.Position;

 
            switch(openingEffect)
            {
                case DialogOpeningEffects.Slide:
                {
                    // Slide starts one full window height above the final position and eases in
                    // over 0.55 s.
                    DialogPanel.Position = new CCPoint(endPos.X, endPos.Y + winSize.Height); //out on screen over

                    var animateAction1 = new CCMoveTo(SLIDE_APPEAR_TIME_SEC, endPos);
                    var easeAction1 = new CCEaseExponentialOut(animateAction1);
                    
                    DialogPanel.RunAction(easeAction1);
                    break;
                }
                case DialogOpeningEffects.Fade:
                {
                    // Fade starts fully transparent; CascadeOpacityEnabled on the panel makes its
                    // children fade with it.
                    DialogPanel.Opacity = 0;
                    var animateAction1 = new CCFadeIn(FADE_APPEAR_TIME_SEC);
                    DialogPanel.RunAction(animateAction1);

                    break;
                }   
            }
        }

        public virtual void Close(bool dialogResult)
        {
            if (IsClosing == false)
            {
                DialogResult = dialogResult;
                IsClosing    = true;
                // Stops any unfinished opening animation so it cannot keep moving or fading the
                // panel during the exit.
                DialogPanel.StopAllActions();

                var winSize = CCDirector.SharedDirector.WinSize;

                switch(openingEffect)
                {
                    case DialogOpeningEffects.Slide:
                    {
                        // Moves up one window height from the current position, not the original
                        // one.
                        var endPos    = new CCPoint(DialogPanel.Position.X, DialogPanel.Position.Y + winSize.Height); //out on screen over
                        var easeAction1 = new CCMoveTo(SLIDE_DISAPPEAR_TIME_SEC, endPos);
                        var delay1 = new CCDelayTime(SLIDE_DISAPPEAR_TIME_SEC);
                        var call1   = new CCCallFunc(this.DoClose);

                        // The move lasts 0.15 s and is followed by another 0.15 s delay, so
                        // DoClose runs about 0.3 s after Close.
                        var seq = new CCSequence(easeAction1, delay1, call1);

                        DialogPanel.RunAction(seq);
                        break;
                    }
                    case DialogOpeningEffects.Fade:
                    {
                        var animateAction1 = new CCFadeOut(FADE_DISAPPEAR_TIME_SEC);
                        var delay1 = new CCDelayTime(FADE_DISAPPEAR_TIME_SEC);
                        var call1   = new CCCallFunc(this.DoClose);
                        
                        // Same timing as the slide exit: 0.15 s fade, 0.15 s delay, then DoClose.
                        var seq = new CCSequence(animateAction1, delay1, call1);
                        
                        DialogPanel.RunAction(seq);
                        break;
                    }   
                }
            }
        }

        protected virtual void CreateDialogBackground()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            // Places the panel center half its height below the top, minus 22% of the leftover
            // height. Example: window height 480 and dialog height 288 give 480 - 144 - 42.24 =
            // 293.76, above the screen center of 240.
            float y        = winSize.Height - (DialogRect.Size.Height / 2) - ((winSize.Height - DialogRect.Size.Height) / 100 * 22);

            DialogPanel                    = new CCNodeRGBA();
            DialogPanel.CascadeOpacityEnabled = true;
            DialogPanel.AnchorPoint        = new CCPoint(0.5f, 0.5f);
            DialogPanel.ContentSize        = new CCSize(DialogRect.Size.Width, DialogRect.Size.Height);
            DialogPanel.Position           = new CCPoint(winSize.Width / 2, y);

            AddChild(DialogPanel);

            var backDialog = new CCSprite(GetBackgroundFileName());
            backDialog.AnchorPoint  = new CCPoint(0.5f, 0.5f);
            // Scales the sprite separately on each axis so it exactly fills DialogRect's size,
            // whatever the image ratio.
            backDialog.ScaleX       = DialogRect.Size.Width / backDialog.ContentSize.Width;
            backDialog.ScaleY       = DialogRect.Size.Height / backDialog.ContentSize.Height;
            backDialog.Position     = DialogPanel.ContentSize.Center;

            DialogPanel.AddChild(backDialog);
        }

        /// <summary>
        /// Called by the CCCallFunc at the end of the exit sequence; the layer is removed with
        /// cleanup before handlers receive DialogResult.
        /// </summary>
        public virtual void DoClose()
        {
            RemoveFromParentAndCleanup(true);

            if (DialogClosed != null)
            {
                DialogClosed(DialogResult);
            }


        }

        protected void AutoCloseDialog()
        {
            AutoCloseDialog(true);
        }

        /// <summary>
        /// Stops selectors and actions on the dialog layer itself, ignoring any failure, so Close
        /// still runs; Close separately stops DialogPanel's actions.
        /// </summary>
        protected void AutoCloseDialog(bool result)
        {
            try
            {
                UnscheduleAllSelectors();
                StopAllActions();
            }
            catch
            {
                // Do nothing
            }

            Close(result);
        }

    }
}
