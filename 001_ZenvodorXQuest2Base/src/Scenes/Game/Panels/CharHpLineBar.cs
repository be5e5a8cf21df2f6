/*
 * Draws a horizontal health bar: a frame sprite with a progress timer on top, whose fill sprite
 * depends on whether the character is friendly. Value and MaxValue are write-only, and setting
 * either redraws the fill.
 */
using System;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class CharHpLineBar : CCNodeRGBA
	{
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
		
		public CharHpLineBar (float w, float x, float y, bool isFriendlyChar, int value, int maxValue)
		{
			_value = value;
			_maxValue = maxValue;
			this.ContentSize = new CCSize(w, 1);
			this.AnchorPoint = new CCPoint(0.5f, 1f);
			this.Position = new CCPoint(x, y);			
			CreateContents(isFriendlyChar);
			UpdateBar();
		}
		
		private void CreateContents(bool isFriendlyChar) {
			var spr1 = new CCSprite(UIHelper.CI("game/controls/game-hp-bar"));
			spr1.Scale = this.ContentSize.Width / spr1.ContentSize.Width;
			spr1.AnchorPoint = new CCPoint(0.0f, 0.0f);
			AddChild(spr1);
			// Now we have height
			this.ContentSize = new CCSize(this.ContentSize.Width, spr1.ContentSizeInPixels.Height);
			float prgBarW = this.ContentSize.Width;
			float prgBarH = this.ContentSize.Height;
			string nameSprite = "game/controls/game-hp-bar-fill" + (isFriendlyChar ? "-hero" : "-monster");
			CCSprite sprFill = new CCSprite(UIHelper.CI(nameSprite));
			prgBar = new CCProgressTimer(sprFill);
			prgBar.CascadeOpacityEnabled = true;
			prgBar.Type = CCProgressTimerType.Bar;
			// Fills along x only, growing from the left edge.
			prgBar.BarChangeRate = new CCPoint(1, 0);
			prgBar.Midpoint = new CCPoint(0, 0.5f);
			prgBar.ScaleX = this.ContentSize.Width / spr1.ContentSize.Width;
			prgBar.ScaleY = this.ContentSize.Height / spr1.ContentSize.Height;
			prgBar.AnchorPoint = new CCPoint(0.5f, 0.5f);
			prgBar.Position = new CCPoint(((ContentSize.Width) / 2), (ContentSize.Height / 2));
			AddChild(prgBar);
		}
		
		private void UpdateBar() {
			// Any exception here is swallowed, leaving the bar as it was.
			try {
				float percentage = 0;
				// A zero maximum gives an empty bar instead of dividing by zero. 30 of 40 gives 75
				// percent, and values are not clamped.
				if (_maxValue != 0) {
					percentage = 100.0f * (float)_value / (float)_maxValue;
				}
				prgBar.Percentage = percentage;
			}
			catch {
			}
		}
	}
}
