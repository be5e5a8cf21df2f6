/*
 * Scene that wraps a HeroesHubLayer in the given mode and forwards back-button presses to it.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.HeroesHub
{
	public class HeroesHubScene: BaseScene
	{
		#region CONSTRUCTOR

		public HeroesHubScene(HeroesHubLayer.HeroesHubLayerModes heroesMode)
			: base(new HeroesHubLayer(heroesMode))
		{
		}

		#endregion

		public override bool BackButtonPressed()
		{
			try
			{
				// Any failure, such as a first child that is not a HeroesHubLayer, is swallowed
				// and reported as unhandled.
				if (ChildrenCount > 0)
				{
					return ((HeroesHubLayer)Children[0]).BackButtonPressed();
				}
			}
			catch
			{
			}

			return false;
		}
	}
}
