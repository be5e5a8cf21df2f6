/*
 * Shows a help box sized and placed by window percentages, with text looked up by help code and an
 * extra dice picture for the "attack2" code. The constructor converts the percentages to
 * positions, then CreateContents builds the content and fades it in. Closing is enabled only after
 * the fade-in ends. A tap then fades the box out, and DoClose detaches it and raises PanelClosed
 * with the help code, so a listener can tell which help box was dismissed.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using System;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    public class GameHelpPanel : CCNodeRGBA
    {
        /// <summary>
        /// Carries the help code the panel was created with; it is raised from DoClose after
        /// removal.
        /// </summary>
        public event Action<string> PanelClosed;

        CCNodeRGBA mainPanel;

        bool isClosing;
        bool isCloseEnabed;

        /// <summary>
        /// Used both to find the resource text and as the argument passed to PanelClosed.
        /// </summary>
        string helpCode;

        /// <summary>
        /// Percentages are of the window size; for example, xPct 10 on a 1000-wide window gives x =
        /// 100. Since the inner node's anchor is its top-left corner, yPct places the box's top
        /// edge, measured from the bottom of the screen.
        /// </summary>
        public GameHelpPanel(string helpCode, float xPct, float yPct, float wPct, float hPct)
        {
            this.TouchEnabled = true;

            this.helpCode = helpCode;

            var winSize = CCDirector.SharedDirector.WinSize;
            float x = winSize.Width / 100 * xPct;
            float y = winSize.Height / 100 * yPct;
            float w = winSize.Width / 100 * wPct;
            float h = winSize.Height / 100 * hPct;
            // The outer node still covers the whole window, so touches anywhere are handled, even
            // outside the visible box.
            this.ContentSize = winSize;
            this.Position = new CCPoint(0, winSize.Height * 1f);
            this.AnchorPoint = new CCPoint(0, 1);

            mainPanel = new CCNodeRGBA();
            mainPanel.ContentSize = new CCSize(w, h);
            mainPanel.Position = new CCPoint(x, y);
            mainPanel.AnchorPoint = new CCPoint(0, 1);
            mainPanel.CascadeOpacityEnabled = true;
            this.AddChild(mainPanel);

            CreateContents();
        }

        private void CreateContents()
        {
            var contentSize = mainPanel.ContentSize;

            var bgSprite = new CCSprite(UIHelper.CI("game/controls/game-help-bg"));
            bgSprite.ScaleX = contentSize.Width / bgSprite.ContentSize.Width;
            bgSprite.ScaleY = contentSize.Height / bgSprite.ContentSize.Height;
            bgSprite.AnchorPoint = new CCPoint(0, 1);
            bgSprite.Position = new CCPoint(0, contentSize.Height);
            mainPanel.AddChild(bgSprite);

            var helpText = GetHelpText();
            helpText = UIHelper.FormatLongText(helpText);

            var textW = contentSize.Width * 0.94f;
            var textH = contentSize.Height * 0.89f;
            var textX = contentSize.Width / 2;
            var textY = contentSize.Height * 0.97f;

            // Scale is chosen so a reference line of 6 capitals, 50 lowercase letters and 8 spaces
            // spans exactly 94% of the box width. This text is not shrunk afterwards to fit the
            // box height.
            var tfFormat = new string('A', 6) + new string('a', 50) + new string(' ', 8);
            var tfLabel = new CCLabelBMFont(tfFormat, "fonts/std-spaced-font-export.fnt");
            var scaleFactor2 = textW / tfLabel.ContentSize.Width;

            var ccLabel = new CCLabelBMFont(helpText, "fonts/std-spaced-font-export.fnt", textW,
                CCTextAlignment.Center);
            ccLabel.Scale = scaleFactor2;
            ccLabel.AnchorPoint = new CCPoint(0.5f, 1);
            ccLabel.Color = new CCColor3B(255, 255, 255);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);

            // Only this help code gets the dice image. The image is scaled by the smaller of the
            // two ratios, so it fits entirely inside a box 90% wide by 62% high whose top is at
            // 64% of the height.
            if (helpCode == "attack2")
            {
                textW = contentSize.Width * 0.9f;
                textH = contentSize.Height * 0.62f;
                textX = contentSize.Width / 2;
                textY = contentSize.Height * 0.64f;

                var sprite = new CCSprite(UIHelper.CI("game/controls/game-help-dice"));
                sprite.Scale = Math.Min(textW / sprite.ContentSize.Width, textH / sprite.ContentSize.Height);
                sprite.AnchorPoint = new CCPoint(0.5f, 1);
                sprite.Position = new CCPoint(textX, textY);
                mainPanel.AddChild(sprite);
            }

            // textX is not reset here; it is still the box's horizontal centre in both branches,
            // so the continue line is centred.
            textW = contentSize.Width * 0.9f;
            textH = contentSize.Height * 0.045f;
            textY = contentSize.Height * 0.07f;

            ccLabel = new Zenvodor.Common.Cocos2d.Controls.CCLabelBMFontFit(
                 Res.Strings.XRes.stdTapContinue,
                "fonts/std-main-font-export.fnt",
                textW, textH);
            ccLabel.AnchorPoint = new CCPoint(0.5f, 1);
            ccLabel.Color = new CCColor3B(255, 225, 50);
            ccLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(ccLabel);

            // Starts invisible. EnableClose runs only after the fade-in completes.
            mainPanel.Opacity = 0;
            var action1 = new CCFadeIn(0.6f);
            var action2 = new CCCallFunc(EnableClose);

            var action = new CCSequence(action1, action2);
            mainPanel.RunAction(action);
        }

        private void EnableClose()
        {
            isCloseEnabed = true;
        }

        /// <summary>
        /// Looks up "help_" plus the code in the help resources for their configured culture. Any
        /// lookup exception is ignored, and a missing or empty entry shows "???" instead of blank
        /// text.
        /// </summary>
        private string GetHelpText()
        {
            var helpText = "";
            try
            {
                helpText = Res.Strings.XHelpRes.ResourceManager.GetString("help_" + helpCode,
                     Res.Strings.XHelpRes.Culture);
            }
            catch { }
            if (string.IsNullOrEmpty(helpText)) helpText = "???";
            return helpText;
        }

        /// <summary>
        /// Always claims the touch, so taps during the fade-in are consumed without closing.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            if (isCloseEnabed)
            {
                Close();
            }
            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher touchDispatchet = CCDirector.SharedDirector.TouchDispatcher;
            // Registered as swallowing, so claimed touches do not pass to lower-priority handlers.
            touchDispatchet.AddTargetedDelegate(this, (int)CTouchPriority.StdPanels, true);
        }

        public void Close()
        {
            try
            {
                // Guards against starting a second fade-out when the player taps repeatedly.
                if (!isClosing)
                {
                    isClosing = true;
                    this.StopAllActions();
                    var winSize = CCDirector.SharedDirector.WinSize;
                    var fadeOutAction = new CCFadeOut(0.7f);
                    var delayAction = new CCDelayTime(0.15f);
                    var setPositionAction = new CCCallFunc(DoClose);
                    var action = new CCSequence(fadeOutAction, delayAction, setPositionAction);

                    mainPanel.RunAction(action);
                }
            }
            catch
            {
                // Falls back to immediate removal so the closed event still fires.
                DoClose();
            }
        }

        public virtual void DoClose()
        {
            try
            {
                // Removal failures are ignored so that PanelClosed is still raised.
                this.RemoveFromParentAndCleanup(true);
            }
            catch
            {
            }
            if (PanelClosed != null)
            {
                PanelClosed(helpCode);
            }
        }
    }
}
