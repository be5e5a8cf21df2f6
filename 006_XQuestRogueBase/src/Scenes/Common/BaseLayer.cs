/*
 * Base Cocos2D layer that gives derived layers short helpers for square or fixed-size buttons and
 * for sound effects. Each helper forwards its arguments unchanged to the matching UIHelper method,
 * so all sizing and playback rules live there.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Res;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
	public class BaseLayer : CCLayer
	{
		protected CDControlButton CreateSquareSizeButton(string bgSprite, float wh, float x, float y)
		{
			return UIHelper.CreateSquareSizeButton (bgSprite, wh, x, y);
		}

		protected CDControlButton CreateFixedSizeButton(string bgSprite, float w, float h, float x, float y, string text)
		{
			return UIHelper.CreateFixedSizeButton (bgSprite, w, h, x, y, text);
		}

		public void PlayEffect(string effectFile)
		{
			UIHelper.PlayEffect (effectFile);
		}
	}
}
