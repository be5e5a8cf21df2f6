/*
 * Draws a horizontal bar from two sprites, a holder and a fill, both scaled to Width by Height and
 * anchored at their top-left corner, with a value/max text label on HP and MP bars only. Assigning
 * Value crops the fill sprite's texture rectangle so the visible fill is proportional to Value
 * over MaxValue.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Controls
{
	public class GameHealthBar : CCNode
	{
		public float Width { get; set; }
		public float Height { get; set; }


		private float _value;
		public float Value
		{
			get { return _value; }
			// The setter redraws at once, and UpdateValue may clamp _value down to MaxValue.
			// Changing MaxValue does not redraw, so assign Value again afterwards.
			set { _value = value; UpdateValue(); }
		}
		public float MaxValue { get; set; }
		/// <summary>
		/// Unscaled texture width of the fill sprite at creation, treated as the width of a full
		/// bar.
		/// </summary>
		private float origFillWidth;
		private CCSprite fillSprite;
		private GameHealthBarTypes barType;

		private CCLabelBMFontFit labelValue;

		public enum GameHealthBarTypes
		{
			HP,
			MP,
			XP
		}

		public GameHealthBar(GameHealthBarTypes barType, float width, float height, bool isFlipped, float value, float maxValue)
		{
			this.barType = barType;
			this.Width = width;
			this.Height = height;
			// MaxValue and the sprites built by InitProgressBar must exist before Value is
			// assigned, because the setter runs UpdateValue, which reads both.
			this.MaxValue = maxValue;
			if (barType == GameHealthBarTypes.XP) { ContentSize = new CCSize(width, height); }
			InitProgressBar(isFlipped);
			Value = value;
		}

		private void InitProgressBar(bool isFlipped)
		{
			String fileName = null;
			if (barType == GameHealthBarTypes.HP) { fileName = "hp-bar"; }
			else if (barType == GameHealthBarTypes.MP)  { fileName = "mp-bar"; }
			else  { fileName = "xp-bar"; }
			
			CCSprite barHolder = new CCSprite("controls/" + fileName + "-holder");
			barHolder.ScaleX = Width / barHolder.ContentSize.Width;
			barHolder.ScaleY = Height / barHolder.ContentSize.Height;
			barHolder.AnchorPoint = new CCPoint(0f, 1f);
			// A negative ScaleX mirrors the sprite around its left-edge anchor, so a flipped bar
			// extends leftward from the node origin.
			if (isFlipped) { barHolder.ScaleX *= -1f; }
			this.AddChild(barHolder);

			this.fillSprite = new CCSprite("controls/" + fileName + "-fill");
			fillSprite.ScaleY = Height / fillSprite.ContentSize.Height;
			fillSprite.ScaleX = Width / fillSprite.ContentSize.Width;
			fillSprite.AnchorPoint = new CCPoint(0f, 1f);
			if (isFlipped) { fillSprite.ScaleX *= -1f; }
			origFillWidth = fillSprite.ContentSize.Width;
			this.AddChild(fillSprite);

			if (barType != GameHealthBarTypes.XP)
			{
				float lblValueWidth = Width * 0.8f;
				float lblValueHeight = Height * 0.54f;
				float lblValueX = Width * 0.10f;
				float lblValueY = -Height / 2f;
				labelValue = new CCLabelBMFontFit("00/00", "fonts/std-main-font-export.fnt", lblValueWidth, lblValueHeight);
				if (!isFlipped) { labelValue.AnchorPoint = new CCPoint(0f, 0.5f); }
				else { labelValue.AnchorPoint = new CCPoint(1f, 0.5f); lblValueX = -Width * 0.10f; }
				labelValue.Position = new CCPoint(lblValueX, lblValueY);
				labelValue.Color = new CCColor3B(210, 210, 210); 
				this.AddChild(labelValue);
			}
		}

		public void UpdateValue()
		{
			float newWidth = 0f;
			if (MaxValue != 0f)
			{
				if (_value > MaxValue) { _value = MaxValue; }
				// Example: origFillWidth 200, Value 30 and MaxValue 120 give a 50-unit texture
				// crop. With MaxValue 0 the width stays 0, an empty bar.
				newWidth = (origFillWidth * _value) / MaxValue;
			}
			fillSprite.SetTextureRect(new CCRect(0f, 0f, newWidth, fillSprite.ContentSize.Height));
			// This label shows the value after clamping.
			if (labelValue != null) { labelValue.Text = Value + "/" + MaxValue; }
		}

	}
}
