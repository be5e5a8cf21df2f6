/*
 * Covers the screen with a black background that fades in from transparent over one second. After
 * a further 0.15 s it raises PanelShown, so the listener runs about 1.15 s after creation. Touches
 * are not claimed.
 */
using Cocos2D;

using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

using UIHelper = Zenvodor.XQuestRogueBase.Common.UIHelper;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameEndPanel : CCNodeRGBA
    {
        protected const float FADE_TIME_SEC = 1.0f;

        public bool IsClosing { get; set; }

        public GameEndPanel()
        {
            TouchEnabled = true;
            CascadeOpacityEnabled = true;

            CreateContents();
        }

        /// <summary>
        /// Returning false leaves every touch unclaimed, so the panel does not take input for
        /// itself.
        /// </summary>
        public override bool TouchBegan(CCTouch touch)
        {
            return false;
        }

        private void CreateContents()
        {
            var greyTint = new Background(UIHelper.CI("backgrounds/bg-black"));
            AddChild(greyTint);

            // The fade starts from full transparency; cascading opacity carries it to the black
            // background.
            Opacity = 0;
            var fadeIn = new CCFadeIn(FADE_TIME_SEC);
            var wait = new CCDelayTime(0.15f);
            var closeAction = new CCCallFunc(DoClose);
            var fadeIn2 = new CCSequence(fadeIn, wait, closeAction);
            RunAction(fadeIn2);
        }

        /// <summary>
        /// Runs at the end of the fade sequence and notifies any PanelShown subscriber; subclasses
        /// may override it.
        /// </summary>
        public virtual void DoClose()
        {
            if (PanelShown != null)
                PanelShown();
        }

        public event System.Action PanelShown;
    }
}
