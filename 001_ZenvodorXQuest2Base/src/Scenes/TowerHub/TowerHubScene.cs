/*
 * Wraps a TowerHubLayer and sends the hardware back key to it; the layer never consumes it, so
 * this returns false, and it also returns false on any exception.
 */
using Microsoft.Xna.Framework;

using Cocos2D;

using Zenvodor.XQuest2Base.Scenes.Common;

using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Info;

using Zenvodor.Common.Common;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuest2Base.Scenes.TowerHub
{
	public class TowerHubScene : BaseScene
	{
		public TowerHubScene () : base(new TowerHubLayer())
		{
		}
		
		public override bool BackButtonPressed()
		{
			try 
			{
				if(ChildrenCount > 0)
				{
					return ((TowerHubLayer)Children[0]).BackButtonPressed();
				}	
				
			} catch { }
			return false;
		}
	}
}
