/*
 * Shows a modal help card over the whole screen. A sized and positioned inner panel holds a
 * background, the help text looked up by code, an extra dice picture for one code and a
 * tap-to-continue line. The inner panel fades in and only then enables closing; any later touch
 * starts a fade-out, after which the node removes itself and raises PanelClosed with its help
 * code. Touches are claimed at a very high priority and swallowed while the panel is registered.
 */
using System;
using System.Linq;
using System.Text;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class GameHelpPanel : CCNodeRGBA
    {
        public event Action<string> PanelClosed;

        private CCNodeRGBA mainPanel;
        private bool isClosing = false;
        private bool isCloseEnabed = false;
        private string helpCode;

        /// <summary>
        /// Percentages are of the window size. For an 800 by 600 window, xPct 10 and yPct 90 put
        /// the inner panel's top-left corner at (80, 540) from the bottom-left, because this node
        /// spans the whole window and is anchored by its top-left corner at the top of the screen.
        /// </summary>
        public GameHelpPanel(string helpCode, float xPct, float yPct, float wPct, float hPct)
        {
            this.TouchEnabled = true;
            this.helpCode = helpCode;
            var winSize = CCDirector.SharedDirector.WinSize;
            float x = (winSize.Width / 100f) * xPct;
            float y = (winSize.Height / 100f) * yPct;
            float w = (winSize.Width / 100f) * wPct;
            float h = (winSize.Height / 100f) * hPct;

            this.ContentSize = winSize;
            this.Position = new CCPoint(0f, winSize.Height);
            this.AnchorPoint = new CCPoint(0f, 1f);

            mainPanel = new CCNodeRGBA();
            mainPanel.ContentSize = new CCSize(w, h);
            mainPanel.Position = new CCPoint(x, y);
            mainPanel.AnchorPoint = new CCPoint(0f, 1f);
            // Cascading opacity carries the fades on mainPanel to every child.
            mainPanel.CascadeOpacityEnabled = true;
            AddChild(mainPanel);

            CreateContents();
        }

        private void CreateContents()
        {
            var contSize = mainPanel.ContentSize;

            var background = new CCSprite(UIHelper.CI("game/controls/game-help-bg"));
            background.ScaleX = contSize.Width / background.ContentSize.Width;
            background.ScaleY = contSize.Height / background.ContentSize.Height;
            background.AnchorPoint = new CCPoint(0f, 1f);
            background.Position = new CCPoint(0f, contSize.Height);
            mainPanel.AddChild(background);

            // label, help text

            string txt = GetHelpText();
            txt = UIHelper.FormatLongText(txt);

            float labelWidth = contSize.Width * 0.94f;
            float labelHeight = contSize.Height * 0.89f;
            float textX = contSize.Width / 2f;
            float textY = contSize.Height * 0.97f;

            // A fixed 66-character sample string is measured in the same font to get a scale that
            // makes a line of that length fill labelWidth; the wrapped help text then uses that
            // scale.
            var tempLabelFont = new CCLabelBMFont(new string('A', 6) + new string('a', 52) + new string(' ', 8), "fonts/std-spaced-font-export.fnt");
            float labelscale = labelWidth / tempLabelFont.ContentSize.Width;

            var label = new CCLabelBMFont(txt, "fonts/std-spaced-font-export.fnt", labelWidth, CCTextAlignment.Center);
            label.Scale = labelscale;
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            label.Color = new CCColor3B(255, 255, 255);
            label.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(label);

            // image

            if (helpCode == "attack2")
            {
                // Only the help code attack2 reaches this branch; the dice image is scaled
                // uniformly to fit 90% by 62% of the panel and is top-anchored at 64% of its
                // height.
                labelWidth = contSize.Width * 0.9f;
                labelHeight = contSize.Height * 0.62f;
                textX = contSize.Width / 2f;
                textY = contSize.Height * 0.64f;

                var diceImg = new CCSprite(UIHelper.CI("game/controls/game-help-dice"));
                diceImg.Scale = Math.Min(labelWidth / diceImg.ContentSize.Width, labelHeight / diceImg.ContentSize.Height);
                diceImg.AnchorPoint = new CCPoint(0.5f, 1f);
                diceImg.Position = new CCPoint(textX, textY);
                mainPanel.AddChild(diceImg);
            }

            // label, tap continue

            labelWidth = contSize.Width * 0.9f;
            labelHeight = contSize.Height * 0.045f;
            textY = contSize.Height * 0.07f;

            var tapContinueLabel = new CCLabelBMFontFit(XRes.stdTapContinue, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            tapContinueLabel.AnchorPoint = new CCPoint(0.5f, 1f);
            tapContinueLabel.Color = new CCColor3B(255, 225, 50);
            tapContinueLabel.Position = new CCPoint(textX, textY);
            mainPanel.AddChild(tapContinueLabel);

            // fade in

            mainPanel.Opacity = 0;
            // Closing stays disabled until the 0.6 second fade-in finishes, so earlier taps are
            // swallowed without closing the panel.
            var fade = new CCFadeIn(0.6f);
            var enableClose = new CCCallFunc(this.EnableClose);
            mainPanel.RunAction(new CCSequence(fade, enableClose));
        }

        private void EnableClose()
        {
            isCloseEnabed = true;
        }

        /// <summary>
        /// Looks up the resource key help_ plus the code, e.g. help_attack2. A lookup exception, a
        /// null result or empty text all yield ???.
        /// </summary>
        private string GetHelpText()
        {
            string txt = "";
            try
            {
                txt = XHelpRes.ResourceManager.GetString("help_" + helpCode, XHelpRes.Culture);
            }
            catch { }
            if (string.IsNullOrEmpty(txt))
                txt = "???";
            return txt;
        }

        /// <summary>
        /// Returning true claims every touch, whether or not closing is enabled yet.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            if (isCloseEnabed)
                Close();
            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            var tdisp = CCDirector.SharedDirector.TouchDispatcher;
            // In the cocos2d touch dispatcher a lower priority number is served first, which
            // places this near the front, and swallowing keeps claimed touches from reaching the
            // nodes below.
            tdisp.AddTargetedDelegate(this, int.MinValue + 2, true);
        }

        /// <summary>
        /// isClosing makes repeated taps or calls start the fade-out only once. If setting up the
        /// sequence throws, the panel is removed at once instead.
        /// </summary>
        public void Close()
        {
            try
            {
                if (!isClosing)
                {
                    isClosing = true;
                    StopAllActions();
                    var winSize = CCDirector.SharedDirector.WinSize;
                    var fade1 = new CCFadeOut(0.7f);
                    var delay = new CCDelayTime(0.15f);
                    var del = new CCCallFunc(this.DoClose);
                    var seq = new CCSequence(fade1, delay, del);
                    mainPanel.RunAction(seq);
                }
            }
            catch
            {
                DoClose();
            }
        }

        /// <summary>
        /// Removal errors are ignored, so PanelClosed is still raised with the help code.
        /// </summary>
        public virtual void DoClose()
        {
            try { RemoveFromParentAndCleanup(true); }
            catch { }

            if (PanelClosed != null)
                PanelClosed(helpCode);
        }
    }
}
