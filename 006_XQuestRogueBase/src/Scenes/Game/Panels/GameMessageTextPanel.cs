/*
 * A banner that appears at the top of the window, shows one message and then removes itself. The
 * constructor builds a full-width strip 6% of the window height with a centered amber label, and
 * then starts the animation. The banner slides down into view over 0.5 s, stays for SHOW_TIME_SEC,
 * slides back up over 0.5 s and is then removed from its parent.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameMessageTextPanel : CCNode
    {
        private const float SHOW_TIME_SEC = 2.5f;

        private string message;

        public GameMessageTextPanel(string message)
        {
            this.message = message;
            this.CreateContents();
        }

        private void CreateContents()
        {
            var size = CCDirector.SharedDirector.WinSize;

            var contentWidth = size.Width;
            var contentHeight = size.Height * 0.06f;

            this.ContentSize = new CCSize(contentWidth, contentHeight);

            this.AnchorPoint = new CCPoint(0.5f, 1f);
            // CreateOpeningEffect overrides this position so that the banner starts off-screen.
            this.Position = new CCPoint(size.Width / 2f, size.Height);

            // The label is 90% of the strip height and fills the full window width.
            var textHeight = this.ContentSize.Height * 0.9f;
            var messageLbl = new CCLabelBMFontFit(message,
                    "fonts/std-main-font-export.fnt",
                    contentWidth, textHeight);
            messageLbl.AnchorPoint = new CCPoint(0.5f, 0.5f);
            messageLbl.Position = new CCPoint(
                this.ContentSize.Width / 2,
                this.ContentSize.Height / 2);
            messageLbl.Color = new CCColor3B(247, 184, 14);
            this.AddChild(messageLbl);

            this.CreateOpeningEffect();
        }

        private void CreateOpeningEffect()
        {
            var size = CCDirector.SharedDirector.WinSize;
            // The panel is anchored at its top, so lifting it one panel height above the window
            // top hides it completely.
            var origPos = new CCPoint(size.Width / 2, size.Height + this.ContentSize.Height);

            var shownPos = new CCPoint(size.Width / 2, size.Height);

            this.Position = origPos;

            var moveTo1 = new CCMoveTo(0.5f, shownPos);
            var delay = new CCDelayTime(SHOW_TIME_SEC);
            var moveTo2 = new CCMoveTo(0.5f, origPos);
            // The node removes itself with cleanup at the end; its total life is 0.5 + 2.5 + 0.5 =
            // 3.5 s.
            var remove = new CCRemoveSelf(true);
            var seq = new CCSequence(new CCFiniteTimeAction[] { moveTo1, delay, moveTo2, remove });
            this.RunAction(seq);
        }
    }
}
