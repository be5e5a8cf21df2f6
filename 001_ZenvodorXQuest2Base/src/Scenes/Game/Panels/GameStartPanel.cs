using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    /// <summary>
    /// GameStartPanel is a pure-Cocos2d UI element
    /// </summary>
    public class GameStartPanel : CCNodeRGBA
    {
        /// <summary>
        /// Closing takes this fade plus a 0.15s pause, 0.65s in total, before DoClose runs.
        /// </summary>
        protected const float FADE_DISAPPEAR_TIME_SEC = 0.5f;

        #region PanelClosed event

        /// <summary>
        /// Raised when the panel is closed - by what ever means
        /// </summary>
        public event Action PanelClosed;


        #endregion

        #region IsClosing

        /// <summary>
        /// Gets or sets a value indicating whether this instance is closing.
        /// </summary>
        /// <value><c>true</c> if this instance is closing; otherwise, <c>false</c>.</value>
        public bool IsClosing
        { 
            get;
            set;
        }

        #endregion

        #region Constructor

        public GameStartPanel()
        {
            TouchEnabled = true;
            // Needed so the fade-out in Close also fades the background and label children, not
            // just this node.
            CascadeOpacityEnabled = true;
            CreateContents(); 
        }

        #endregion

        #region TouchBegan

        /// <summary>
        /// Will be called when user touches the screen
        /// </summary>
        /// <returns>false to ignore the touch; true to gather the rest of touch event.</returns>
        /// <param name="touch">Touch.</param>
        public override bool TouchBegan(CCTouch touch)
        {
            // Any touch anywhere closes the panel. Returning true claims the touch, and since the
            // delegate swallows, nothing underneath receives it.
            Close();

            return true;
        }

        #endregion
        #region RegisterWithTouchDispatcher

        public override void RegisterWithTouchDispatcher()
        {
            // This gives hit-test priority over a Layer size - other UI in scene get touch events later
            CCTouchDispatcher touchDisp = CCDirector.SharedDirector.TouchDispatcher;
            // int.MinValue + 2 is lower than the dialogs' int.MinValue + 20, so this panel is
            // served before them.
            touchDisp.AddTargetedDelegate(this, int.MinValue + 2, true);

        }
        #endregion


        /// <summary>
        /// Create UI elements
        /// </summary>
        private void CreateContents()
        {
            // Get system resolution
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            // Add a background
            AddChild(new Background(UIHelper.CI("backgrounds/bg-opacity")));

            // Game Start title
            float labelWidth = winSize.Width * 0.7f;
            // The height has to fit three lines: the enter text, a blank line and the tap text.
            float labelHeight = winSize.Height * 0.28f;
            CCLabelBMFontFit xGameLabel = new CCLabelBMFontFit(
                XRes.gameStartEnter + "\n\n" + XRes.gameStartTap,
                "fonts/std-spaced-font-export.fnt", labelWidth, labelHeight, CCTextAlignment.Center);

            xGameLabel.AnchorPoint = new CCPoint(0.5f, 0.5f); // center aligned

            xGameLabel.Position = new CCPoint(
                winSize.Width * 0.5f, // exact horizonal center
                winSize.Height * 0.7f // upper portion of screen
            );
            xGameLabel.Color = new CCColor3B(255, 200, 14);


            AddChild(xGameLabel);
        }

        #region Close & DoClose()

        /// <summary>
        /// Close this instance.
        /// Fade out
        /// DoClose() is called when animation is complete
        /// </summary>
        public void Close()
        {
            // This guard stops repeated taps during the fade from restarting the animation or
            // raising PanelClosed twice.
            if (!IsClosing)
            {
                IsClosing = true;

                // Cancel any ongoing animation
                StopAllActions();

                // Get system resolution
                CCSize winSize = CCDirector.SharedDirector.WinSize;


                //  *** Animation for closing the panel ***

                // Fade out
                CCFadeOut fadeOut = new CCFadeOut(FADE_DISAPPEAR_TIME_SEC);

                // A short pause after the panel is fully transparent, before it is removed.
                CCDelayTime delay = new CCDelayTime(0.15f);
                // Call method to remove this panel and cleanup
                CCCallFunc actionDone = new CCCallFunc(DoClose);

                // Combine the actions in sequence
                CCSequence sequence = new CCSequence(fadeOut,delay, actionDone);

                // Run the combined animation 
                RunAction(sequence);
            }
        }

        /// <summary>
        /// Remove this panel from scene and raise PanelClosed
        /// </summary>
        public virtual void DoClose()
        {
            // Detach the node, free resources, remove all its descendents from scene.
            RemoveFromParentAndCleanup(true);

            // Raise event
            if (this.PanelClosed != null)
                this.PanelClosed();
        }
        #endregion

    }
}
