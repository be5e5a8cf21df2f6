/*
 * Builds a prompt dialog that puts one download button near the bottom of its panel and closes
 * when that button is tapped. It overrides BaseDialog hooks: the panel background image, the test
 * for whether a touch falls on the dialog, touch registration, and content creation. Only the
 * download button and the inherited close button count as touch targets.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Cocos2D;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Services.Logging;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Main
{
    public class AQ3PromptDialog: BaseDialog
    {
        CDControlButton btnGetGame;
        public AQ3PromptDialog()
            : base()
        {

        }

        protected override string GetBackgroundFileName()
        {
            return UIHelper.CI( "controls/dlg-aq3" );
        }

        protected override bool IsTouchInsideDialog( CCTouch touch )
        {
            try
            {
                // A touch on either button counts as inside the dialog, while a touch on the panel
                // elsewhere does not. Any exception thrown during these checks is caught and also
                // gives false.
                if ( btnGetGame != null && ( btnGetGame as CCControl ).IsTouchInside( touch ) )
                    return true;

                if ( btnCloseDialog != null && ( btnCloseDialog as CCControl ).IsTouchInside( touch ) )
                    return true;
            }
            catch
            {
            }

            return false;
        }

        public override void RegisterWithTouchDispatcher()
        {
            // The final true makes the dispatcher swallow the touches this dialog claims, so
            // handlers with lower priority never receive them.
            CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate( this, (int)TouchPriorities.StdDialog, true );
        }

        protected override void CreateContent()
        {
            TouchEnabled = true;
            TouchPriority = (int)TouchPriorities.Popup;

            CCSize parentSz = DialogPanel.ContentSize;
            float x = parentSz.Width / 2;
            float y = parentSz.Height * 0.83f;
            float w = parentSz.Width * 0.74f;
            float h = parentSz.Height * 0.6f;

            // For a 500x400 panel the button is 210x60 with its centre at (250, 42). Its bottom
            // edge therefore sits 12 units above the bottom of the panel.
            h = parentSz.Height * 0.15f;
            y = parentSz.Height * 0.03f + h / 2;
            w = parentSz.Width * 0.42f;
            x = parentSz.Width * 0.5f;
            
            btnGetGame = UIHelper.CreateFixedSizeButton( 
                "controls/button-std", w, h, x, y, XRes.aq3Download );
            btnGetGame.OnButtonTap += new CCButtonTapDelegate( btnGetGame_OnButtonTap );
            DialogPanel.AddChild( btnGetGame );
        }

        void btnGetGame_OnButtonTap( object sender )
        {
            // The download button does nothing else in this class beyond closing the dialog.
            Close( true );
        }
    }
}
