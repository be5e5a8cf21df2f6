/*
 * Hosts a ShopEquipLayer and forwards Back to it; any exception, such as a different first child,
 * yields false.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.ShopEquip
{
	public class ShopEquipScene : BaseScene
	{
		public ShopEquipScene()
			: base(new ShopEquipLayer())
		{
		}

		public override bool BackButtonPressed()
		{
			try
			{
				if (ChildrenCount > 0)
				{
					return ((ShopEquipLayer)Children[0]).BackButtonPressed();
				}
			}
			catch { }

			return false;
		}
	}
}
