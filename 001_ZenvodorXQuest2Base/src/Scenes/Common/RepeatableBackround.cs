/*
 * A horizontally repeating background made of two copies of one image. The first is at x=0 and the
 * second one screen width to the right. Each is scaled and aligned vertically according to the
 * constructor flags. SetOffsetX multiplies an offset by ParallaxSpeed and jumps any copy that has
 * passed one screen width beyond either edge by two screen widths, so the pair keeps covering the
 * view.
 */
using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.Common {
	public class RepeatableBackround : CCNode {
		CCSprite backSprite1;

		CCSprite backSprite2;

		public string FileName { get; set; }

		public bool IsScaledX { get; set; }

		public bool IsScaledY { get; set; }

		public bool IsAlignMid { get; set; }

		public bool IsAlignBottom { get; set; }

		public float ParallaxSpeed { get; set; }

		/// <summary>
		/// The properties must be set before Init, because Init builds the sprites from them.
		/// Changing them later does not rebuild anything.
		/// </summary>
		public RepeatableBackround(string fileName, bool isScaledX, bool isScaledY, bool isAlignMid, bool isAlignBottom, float parallaxSpeed) {
			FileName = fileName;
			IsScaledX = isScaledX;
			IsScaledY = isScaledY;
			IsAlignMid = isAlignMid;
			IsAlignBottom = isAlignBottom;
			ParallaxSpeed = parallaxSpeed;
			Init();
		}

		public override bool Init() {
			var winSize = CCDirector.SharedDirector.WinSize;

			backSprite1 = CreateBackgroundSprite();
			AddChild(backSprite1);

			backSprite2 = CreateBackgroundSprite();
			backSprite2.Position = new CCPoint(winSize.Width, backSprite2.Position.Y);
			AddChild(backSprite2);

			return true;
		}

		CCSprite CreateBackgroundSprite() {
			var winSize = CCDirector.SharedDirector.WinSize;

			var backgroundSprite = new CCSprite(FileName);
			backgroundSprite.AnchorPoint = new CCPoint(0f, 0f);

			// Scale is uniform, so the image keeps its aspect ratio. When both flags are set, the
			// height fit overrides the width fit.
			if (IsScaledX) {
				backgroundSprite.Scale = winSize.Width / backgroundSprite.ContentSize.Width;
			}

			if (IsScaledY) {
				backgroundSprite.Scale = winSize.Height / backgroundSprite.ContentSize.Height;
			}

			// The sprite is centered vertically, or put at the bottom, or by default placed with
			// its top at the top of the screen. These use the sprite's pixel height.
			if (IsAlignMid) {
				backgroundSprite.Position = new CCPoint(0f, (winSize.Height - backgroundSprite.ContentSizeInPixels.Height) / 2f);
			} else if (IsAlignBottom) {
				backgroundSprite.Position = new CCPoint(0f, 0f);
			} else {
				backgroundSprite.Position = new CCPoint(0f, winSize.Height - backgroundSprite.ContentSizeInPixels.Height);
			}

			return backgroundSprite;
		}

		public void SetOffsetX(float offsetX) {
			// Example on an 800-wide screen with speed 0.5: an offset of -1000 becomes -500. A
			// sprite at x=-400 gives -900, which is below -800, so it jumps to x=1200.
			offsetX = ParallaxSpeed * offsetX;

			if (backSprite1 != null && backSprite2 != null) {
				var winSize = CCDirector.SharedDirector.WinSize;

				if (offsetX + backSprite1.PositionX < -winSize.Width) {
					backSprite1.Position = new CCPoint(backSprite1.PositionX + winSize.Width * 2f, backSprite1.PositionY);
				} else if (offsetX + backSprite1.PositionX > winSize.Width) {
					backSprite1.Position = new CCPoint(backSprite1.PositionX - winSize.Width * 2f, backSprite1.PositionY);
				}

				if (offsetX + backSprite2.PositionX < -winSize.Width) {
					backSprite2.Position = new CCPoint(backSprite2.PositionX + winSize.Width * 2f, backSprite2.PositionY);
					return;
				}

				if (offsetX + backSprite2.PositionX > winSize.Width) {
					backSprite2.Position = new CCPoint(backSprite2.PositionX - winSize.Width * 2f, backSprite2.PositionY);
				}
			}
		}
	}
}
