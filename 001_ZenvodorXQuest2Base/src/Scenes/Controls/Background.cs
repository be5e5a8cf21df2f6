using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.Controls {
	/// <summary>
	/// Stretches an image to fill the whole screen from the bottom-left corner, scaling each axis
	/// separately, so the aspect ratio is not kept.
	/// </summary>
	public class Background : CCSprite {
		public Background(string fileName) {
			InitWithFile(fileName);
			var winSize = CCDirector.SharedDirector.WinSize;
			AnchorPoint = new CCPoint(0, 0);
			Position = new CCPoint(0, 0);
			ScaleX = winSize.Width / ContentSize.Width;
			ScaleY = winSize.Height / ContentSize.Height;
		}
	}
}
