/*
 * Shows the level-up dialog for one hero. CreateContent puts a LevelUpPanel for that hero at the
 * top of the content area and a Close button near the bottom that closes the dialog.
 * IsTouchInsideDialog treats a touch as inside only when it lands on this Close button or on the
 * inherited btnCloseDialog.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
  public class GameLevelUpDialog : BaseDialog
  {
    public Hero Hero;
    private CDControlButton btnClose;

    public GameLevelUpDialog(Hero hero)
    {
      this.Hero = hero;
    }

    protected override bool IsTouchInsideDialog(CCTouch touch)
    {
      // Both buttons are checked for null because a touch can arrive before CreateContent has run.
      return (btnClose != null && this.btnClose.IsTouchInside(touch)) || (btnCloseDialog != null && this.btnCloseDialog.IsTouchInside(touch));
    }

    public override void RegisterWithTouchDispatcher()
    {
      CCTouchDispatcher pDispatcher = CCDirector.SharedDirector.TouchDispatcher;
      // A priority value this low puts the dialog ahead of nearly every other targeted delegate,
      // and passing true swallows the touches it claims.
      pDispatcher.AddTargetedDelegate(this, int.MinValue + 20, true);
    }

    protected override void CreateContent()
    {
      CCSize dialogSize = this.DialogPanel.ContentSize;

      float width = this.ContentRect.Size.Width;
      float height = this.ContentRect.Size.Height * 0.85f;
      // The panel fills the top 85% of the content rect, anchored at MaxY. This leaves the bottom
      // 15% for the button.
      float y = this.ContentRect.MaxY - height;
      float x = this.ContentRect.MinX;
      LevelUpPanel contentPanel = new LevelUpPanel(this.Hero, width, height, x, y);
      this.DialogPanel.AddChild(contentPanel);

      //Close button
      width = dialogSize.Width * 0.3f;
      height = dialogSize.Height * 0.14f;
      // The button size and position come from the whole dialog panel, not the content rect.
      y = dialogSize.Height * 0.12f;
      x = dialogSize.Width / 2;
      this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.stdClose);
      this.btnClose.OnButtonTap += new CCButtonTapDelegate(this.btnClose_OnButtonTap);
      this.DialogPanel.AddChild(this.btnClose);
    }

    private void btnClose_OnButtonTap(object sender)
    {
      this.Close(false);
    }
  }
}
