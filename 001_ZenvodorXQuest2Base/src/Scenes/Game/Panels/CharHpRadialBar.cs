/*
 * Draws a health ring: a frame sprite with a radial progress timer, whose fill sprite is chosen
 * for a hero, a hero's creature or an enemy. Value and MaxValue are write-only and redraw the fill
 * when set. Opacity cascades to the children, so fading this node fades the ring.
 */
using System;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class CharHpRadialBar : CCNodeRGBA
	{
		public enum CharHpRadialBarColors {Hero, HeroCreature, Enemy};
		
		private int _maxValue;
		private int _value;
		private CCProgressTimer prgBar;
		
		public int MaxValue
		{
			set {
				_maxValue = value;
				UpdateBar();
			}
		}
		
		public int Value
		{
			set {
				_value = value;
				UpdateBar();
			}
		}		
		
		public CharHpRadialBar (float w, float x, float y, CharHpRadialBarColors color, int value, int maxValue)
		{
			_value = value;
			_maxValue = maxValue;
			CascadeOpacityEnabled = true;
			this.ContentSize = new CCSize(w, 1);
			this.AnchorPoint = new CCPoint(0.5f, 0.5f);
			this.Position = new CCPoint(x, y);			
			CreateContents(color);
			UpdateBar();
		}
		
		private void CreateContents(CharHpRadialBarColors color) {
			var spr1 = new CCSprite(UIHelper.CI("game/controls/game-hp-bar"));
			spr1.Scale = this.ContentSize.Width / spr1.ContentSize.Width;
			spr1.AnchorPoint = new CCPoint(0.0f, 0.0f);
			AddChild(spr1);
			// Now we have height
			this.ContentSize = new CCSize(this.ContentSize.Width, spr1.ContentSizeInPixels.Height);
			float prgBarW = this.ContentSize.Width;
			float prgBarH = this.ContentSize.Height;
			string nameSprite = "game/controls/game-hp-bar-fill-";
			if (color == CharHpRadialBarColors.Hero)
				nameSprite += "hero";
			else if (color == CharHpRadialBarColors.HeroCreature)
				nameSprite += "herocreature";
			else if (color == CharHpRadialBarColors.Enemy)
				nameSprite += "monster";
			CCSprite sprFill = new CCSprite(UIHelper.CI(nameSprite));
			prgBar = new CCProgressTimer(sprFill);
			prgBar.CascadeOpacityEnabled = true;
			prgBar.Type = CCProgressTimerType.Radial;
			prgBar.ScaleX = this.ContentSize.Width / spr1.ContentSize.Width;
			prgBar.ScaleY = this.ContentSize.Height / spr1.ContentSize.Height;
			// The rotation sets where the radial sweep starts, and the 0.76 factor in UpdateBar
			// keeps the fill to part of the circle.
			prgBar.Rotation = -135;
			prgBar.AnchorPoint = new CCPoint(0.5f, 0.5f);
			prgBar.Position = new CCPoint(((ContentSize.Width) / 2), (ContentSize.Height / 2));
			AddChild(prgBar);
		}
		
		private void UpdateBar() {
			try {
				float percentage = 0;
				if (_maxValue != 0) {
					percentage = 100.0f * (float)_value / (float)_maxValue;
				}
				// Full health fills 76 percent of the circle, so 50 of 100 becomes 50 and then 38
				// percent. A zero maximum gives an empty ring, and any exception is swallowed.
				percentage *= 0.76f;
				prgBar.Percentage = percentage;
			}
			catch {
			}
		}
	}
}
