/*
 * Draws a dialog frame stretched to the given size with a centered title near its top edge,
 * choosing the vertical frame texture when the panel is taller than wide. Cascading opacity lets a
 * fade on the panel reach both the frame and the title.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class TitledPanel : CCNodeRGBA
    {
        #region default constructor

        public TitledPanel(string title, float w, float h)
        {
            this.ContentSize = new CCSize(w, h);
            this.CascadeOpacityEnabled = true;
            CreateContents(title);
        }

        #endregion

        #region creation

        private void CreateContents(string title)
        {
            string bgframe = UIHelper.CI("controls/dlg-container");
            // Equal width and height keep the horizontal frame.
            if (this.ContentSize.Height > this.ContentSize.Width)
                bgframe = UIHelper.CI("controls/dlg-container-vertical");
            var bgSprite = new CCSprite(bgframe);
            bgSprite.ScaleX = this.ContentSize.Width / bgSprite.ContentSize.Width;
            bgSprite.ScaleY = this.ContentSize.Height / bgSprite.ContentSize.Height;
            bgSprite.AnchorPoint = new CCPoint(0f, 0f);
            bgSprite.Position = new CCPoint(0f, 0f);
            this.AddChild(bgSprite);

            // For a 300 by 500 panel the title box is 240 by 22.5, top-anchored at y 490 and
            // centered at x 150.
            float lblH = this.ContentSize.Height * 0.045f;
            float lblW = this.ContentSize.Width * 0.8f;
            float lblX = this.ContentSize.Width / 2f;
            float lblY = this.ContentSize.Height * 0.98f;

            var lblTitle = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", lblW, lblH, CCTextAlignment.Center);
            lblTitle.AnchorPoint = new CCPoint(0.5f, 1f);
            lblTitle.Position = new CCPoint(lblX, lblY);
            this.AddChild(lblTitle);
        }

        #endregion
    }
}
