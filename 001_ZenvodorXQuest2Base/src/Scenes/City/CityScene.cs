/*
 * Builds the city scene around a CityLayer and forwards back-button presses to its first child,
 * cast to CityLayer.
 */
using Cocos2D;

using Zenvodor.XQuest2Base;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Game;

using CocosDenshion;

namespace Zenvodor.XQuest2Base.Scenes.City
{
	/// <summary>
	/// City scene
	/// </summary>
	public class CityScene : BaseScene
	{
		public CityScene() : base(new CityLayer())
		{
		}

		public override bool BackButtonPressed()
		{
			// Any exception is swallowed, including a first child that is not a CityLayer, and the
			// press then reports not handled.
			try
			{
				if (this.ChildrenCount > 0)
				{
					return ((CityLayer) this.Children[0]).BackButtonPressed();
				}
			}
			catch {}
			return false;
		}
	}
}
