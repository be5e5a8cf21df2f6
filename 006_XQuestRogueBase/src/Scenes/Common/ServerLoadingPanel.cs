/*
 * Shows a centred spinning icon above a fitted text label inside a node of a caller-given size.
 * The constructor sets ContentSize first, because CreateContents derives every size and position
 * as a percentage of it. The rotation action is built once and kept in a field, so StartLoading
 * can rerun it and StopLoading can halt it.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
    public class ServerLoadingPanel : CCNode
    {
        private CCSprite loadingSprite = null;
        private CCRepeatForever loadingAnim = null;

        public ServerLoadingPanel(float width, float height, string loadingMessage)
        {
            this.ContentSize = new CCSize(width, height);

            CreateContents(loadingMessage);
        }

        private void CreateContents(string loadingMessage)
        {
            // The label box is 70% of the panel width and 13% of its height, hanging down from 35%
            // of the height with a top-centre anchor. For example, a 400x300 panel gives a 280x39
            // label whose top is at Y 105.
            float labelWidth = this.ContentSize.Width / 100f * 70f;
            float labelHeight = this.ContentSize.Height / 100f * 13f;
            float labelY = this.ContentSize.Height / 100f * 35f;

            // A null or empty message falls back to the XRes.onlineConnecting string.
            if (string.IsNullOrEmpty(loadingMessage))
            {
                loadingMessage = XRes.onlineConnecting;
            }

            CCLabelBMFontFit label = new CCLabelBMFontFit(loadingMessage, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            label.Position = new CCPoint(this.ContentSize.Width / 2, labelY);
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            label.Color = new CCColor3B(255, 255, 255);
            this.AddChild(label);

            // The icon is scaled uniformly so its width equals 20% of the panel height, for
            // example 60 for a 300-high panel.
            float loadingWidth = this.ContentSize.Height / 100f * 20f;

            this.loadingSprite = new CCSprite(UIHelper.CI("controls/server-loading-icon"));
            this.loadingSprite.Scale = loadingWidth / this.loadingSprite.ContentSize.Width;
            this.loadingSprite.Position = new CCPoint(this.ContentSize.Width / 2, this.ContentSize.Height / 2);
            this.AddChild(this.loadingSprite);

            // The icon turns 15 degrees every 0.08 s, which is 187.5 degrees per second, repeated
            // without end.
            CCRotateBy loadingRot = new CCRotateBy(0.08f, 15f);

            this.loadingAnim = new CCRepeatForever(loadingRot);
        }

        public void StartLoading()
        {
            try
            {
                // Stopping first keeps a second call from running the repeat alongside the first;
                // any exception is swallowed.
                this.loadingSprite.StopAllActions();
                this.loadingSprite.RunAction(this.loadingAnim);
            }
            catch
            {
            }
        }

        public void StopLoading()
        {
            try
            {
                this.loadingSprite.StopAllActions();
            }
            catch
            {
            }
        }
    }
}
