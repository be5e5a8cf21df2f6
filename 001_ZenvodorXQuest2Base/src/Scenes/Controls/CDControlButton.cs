/*
 * Makes a button that plays a click sound when tapped: every constructor passes its arguments to
 * the base button and then calls InitSoundEffect, which subscribes the sound handler to
 * OnButtonTap.
 */
using Zenvodor.Common.Cocos2d.Controls;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Controls
{
  public class CDControlButton : CCControlButtonStd
  {
    public CDControlButton() : base()
    {
      InitSoundEffect();
    }

    public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height) : base(label, backgroundSprite, width, height)
    {
      InitSoundEffect();
    }

    public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign) : base(label, backgroundSprite, width, height, labelPaddingPct, isRightAlign)
    {
      InitSoundEffect();
    }

    public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign, float labelScale) : base (label, backgroundSprite, width, height, labelPaddingPct, isRightAlign, labelScale)
    {
      InitSoundEffect();
    }

    private void InitSoundEffect()
    {
      try
      {
        // The setting is read once, when the button is built. A button built while sound is off
        // stays silent even if sound is turned on later. If reading the setting throws, the button
        // is also left silent.
        if (XQContext.Settings.IsSoundOn)
        {
          this.OnButtonTap += CDControlButton_OnButtonTap;        
        }
      }
      catch
      {
      }
    }

    void CDControlButton_OnButtonTap(object sender)
    {
      UIHelper.PlayEffect("sounds/sfx/sfx_click");
    }
  }
}
