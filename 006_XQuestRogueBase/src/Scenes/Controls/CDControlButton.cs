/*
 * Extends the standard control button with a click sound. Every constructor passes its arguments
 * to the matching base constructor and then calls InitSoundEffect.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Controls
{
    public class CDControlButton : CCControlButtonStd
    {
        public CDControlButton()
            : base()
        {
            this.InitSoundEffect();
        }

        public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height)
            : base(label, backgroundSprite, width, height)
        {
            this.InitSoundEffect();
        }

        public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign)
            : base(label, backgroundSprite, width, height, labelPaddingPct, isRightAlign)
        {
            this.InitSoundEffect();
        }

        public CDControlButton(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign, float labelScale)
            : base(label, backgroundSprite, width, height, labelPaddingPct, isRightAlign, labelScale)
        {
            this.InitSoundEffect();
        }

        /// <summary>
        /// The tap handler is subscribed only if sound is on when the button is built. Changing the
        /// setting later does not affect buttons that already exist. Any exception here is
        /// swallowed, and the button then stays silent.
        /// </summary>
        private void InitSoundEffect()
        {
            try
            {
                if (XQContext.Settings.IsSoundOn)
                {
                    this.OnButtonTap += new CCButtonTapDelegate(CDControlButton_OnButtonTap);
                }
            }
            catch
            {
            }
        }

        private void CDControlButton_OnButtonTap(object sender)
        {
            // Once subscribed, this plays the click effect on every tap.
            UIHelper.PlayEffect("sounds/sfx/sfx_click");
        }
    }
}
