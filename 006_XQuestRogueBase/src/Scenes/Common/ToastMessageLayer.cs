/*
 * Shows a timed toast panel that slides down from above the top edge, stays for a caller-given
 * time, then slides back up and removes itself. The constructor formats the message and builds the
 * panel in CreateContents, which also starts the slide-in. It then queues AutoClose after
 * displayLength seconds. AutoClose stops running actions and calls Close, which can also be called
 * directly. The IsClosing flag lets only the first call start the slide-out, which ends in DoClose
 * removing the node from its parent.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
    public class ToastMessage : BaseLayer
    { 
        /// <summary>
        /// These are the slide-in and slide-out durations in seconds.
        /// </summary>
        public const float APPEAR_TIME_SEC = 0.3f;
        public const float DISAPPEAR_TIME_SEC = 0.25f;
        public const float DEF_DISPLAY_TIME_SEC = 3f;

        public enum ToastMessageSizes
        {
            Normal,
            Small,
            LongText
        };

        /// <summary>
        /// Holds the panel-formatted text, which CreateContents reads to build the label.
        /// </summary>
        private string message = null;

        public bool IsClosing { get; set; }

        public ToastMessage(string message, float displayLength, ToastMessageSizes toastSize)
            : base()
        {
            // This must be assigned before CreateContents runs, because the label is built from
            // this field.
            this.message = XQHelper.FormatForPanel(message);

            CreateContents(toastSize);
            // displayLength counts from construction, so it includes the 0.3 s slide-in.
            this.RunAction(new CCSequence(new CCDelayTime(displayLength), new CCCallFunc(AutoClose)));
        }

        public void CreateContents(ToastMessageSizes toastSize)
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            // Normal is 70% x 19% of the window, Small is 40% x 16%, and LongText is 85% wide with
            // the Normal height. For example, an 800x480 window gives a Normal toast of 560x91.2.
            float w = winSize.Width / 100 * 70;
            float h = winSize.Height / 100 * 19;
            if (toastSize == ToastMessageSizes.Small)
            {
                w = winSize.Width / 100 * 40;
                h = winSize.Height / 100 * 16;
            }
            else if (toastSize == ToastMessageSizes.LongText)
            {
                w = winSize.Width / 100 * 85;
            }
            this.ContentSize = new CCSize(w, h);

            // With a bottom-centre anchor placed at the window's top edge, the whole panel starts
            // just above view.
            this.AnchorPoint = new CCPoint(0.5f, 0f);
            this.Position = new CCPoint(winSize.Width / 2, winSize.Height); // starts off screen

            CCSprite background = new CCSprite(UIHelper.CI("backgrounds/bg-toast-std"));
            background.ScaleX = w / background.ContentSize.Width;
            background.ScaleY = h / background.ContentSize.Height;

            background.AnchorPoint = new CCPoint(0.5f, 0f);
            this.AddChild(background);

            float labelW = w / 100 * 80;

            // The label is scaled so that a sample of 5 capitals, 25 lowercase letters and 5
            // spaces (6, 40 and 5 for LongText) spans 80% of the toast width. This gives about the
            // same number of characters per line at any window size.
            string strForScale = new string('A', 5) + new string('a', 25) + new string(' ', 5);
            if (toastSize == ToastMessageSizes.LongText)
            {
                strForScale = new string('A', 6) + new string('a',  40) + new string(' ', 5);
            }
            CCLabelBMFont lblForScale = new CCLabelBMFont(strForScale, "fonts/std-spaced-font-export.fnt");
            float scale = labelW / lblForScale.ContentSize.Width;

            float labelH = h * 0.94f;
            // The background is left at the default origin with a (0.5, 0) anchor, so a label at X
            // 0 is centred over it.
            float labelX = 0;
            CCLabelBMFont label = new CCLabelBMFont(message, "fonts/std-spaced-font-export.fnt", labelW, CCTextAlignment.Center);
            label.Scale = scale;
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            // The label's top edge sits at 94% of the toast height.
            label.Position = new CCPoint(labelX, labelH);
            label.Color = new CCColor3B(255, 200, 20);
            this.AddChild(label);

            // The panel slides down until its bottom is h below the window top, which makes it
            // fully visible.
            CCMoveTo showToast = new CCMoveTo(ToastMessage.APPEAR_TIME_SEC, new CCPoint(winSize.Width / 2, winSize.Height - h));
            this.RunAction(showToast);
        }

        private void AutoClose()
        {
            try
            {
                // Clears the pending delay sequence, and the slide-in if it is still running,
                // before the slide-out starts.
                this.StopAllActions();
            }
            catch
            {
            }

            this.Close();
        }

        public void Close()
        {
            // This guard keeps repeated Close calls, manual or automatic, from queuing more than
            // one slide-out.
            if (!IsClosing)
            {
                IsClosing = true;
                CCSize winSize = CCDirector.SharedDirector.WinSize;
                CCMoveTo hideToast = new CCMoveTo(ToastMessage.DISAPPEAR_TIME_SEC, new CCPoint(winSize.Width / 2, winSize.Height));
                // The panel slides back above the top edge, pauses 0.15 s, and is then removed.
                CCDelayTime delay = new CCDelayTime(0.15f);
                CCCallFunc close = new CCCallFunc(DoClose);
                CCSequence seq = new CCSequence(hideToast, delay, close);
                this.RunAction(seq);
            }
        }

        public void DoClose()
        {
            try
            {
                // Removing with cleanup set to true also drops this node's actions; any exception
                // is swallowed.
                this.RemoveFromParentAndCleanup(true);
            }
            catch
            {
            }
        }
    }
}
