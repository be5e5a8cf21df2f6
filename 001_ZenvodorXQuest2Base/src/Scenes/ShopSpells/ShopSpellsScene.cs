/*
 * Hosts a ShopSpellsLayer and forwards Back to it; any exception, such as a different first child,
 * yields false.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.ShopSpells
{
	public class ShopSpellsScene : BaseScene
	{
		public ShopSpellsScene()
			: base(new ShopSpellsLayer())
		{
		}

		public override bool BackButtonPressed()
		{
			try
			{
				if (ChildrenCount > 0)
				{
					return ((ShopSpellsLayer)Children[0]).BackButtonPressed();
				}
			}
			catch { }

			return false;
		}
	}
}
