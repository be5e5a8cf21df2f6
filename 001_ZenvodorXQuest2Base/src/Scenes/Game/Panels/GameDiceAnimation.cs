/*
 * Animates a single die. A horizontal strip image is cut into frames that loop while the die
 * rolls, and when it stops the sprite is swapped for a still image of the rolled face. The
 * constructors store the type, colour and result and call CreateContents, which builds the sprite
 * and the repeating action. StartAnimation runs that action, and StopAnimation ends it and shows
 * the result. Both image paths are built from the same type and colour codes. If no path or
 * texture is found, rollSprite stays null and both calls do nothing.
 */
using System;
using Cocos2D;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameDiceAnimation : CCNodeRGBA
	{
		#region Definitions

		private const int FPS = 10;

		#endregion


		#region Fields

		private CCSprite rollSprite = null;
		/// <summary>
		/// The looping action. It is built once in CreateContents and run on rollSprite by
		/// StartAnimation.
		/// </summary>
		private CCRepeatForever rollAnimation = null;

		private XQConsts.DiceTypes diceType;
		private XQConsts.DiceColors diceColor;
		/// <summary>
		/// Face number that is appended to the result image path.
		/// </summary>
		private int diceResult;
		
		#endregion
		

		#region Constructors
		
		public GameDiceAnimation(float w, float h, XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor, int diceResult)
		{
			this.diceType = diceType;
			this.diceColor = diceColor;
			this.diceResult = diceResult;

			ContentSize = new CCSize(w, h);
			CreateContents();
		}

		public GameDiceAnimation(float w, float h, XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor, XQConsts.DisarmDiceResult disarmDiceResult)
		{
			this.diceType = diceType;
			this.diceColor = diceColor;

			// Disarm outcomes map to face numbers: None is 0, Disarm is 1 and Explode is 2. Any
			// other value leaves the field at its default of 0.
			if (disarmDiceResult == XQConsts.DisarmDiceResult.None)
				diceResult = 0;
			else if (disarmDiceResult == XQConsts.DisarmDiceResult.Disarm)
				diceResult = 1;
			else if (disarmDiceResult == XQConsts.DisarmDiceResult.Explode)
				diceResult = 2;

			ContentSize = new CCSize(w, h);
			CreateContents();
		}

		#endregion


		#region Contents

		private void CreateContents()
		{
			string rollSprName = GetDiceAnimationSprite();

			if (rollSprName != null)
			{
				CCSprite spr = new CCSprite(UIHelper.CI(rollSprName));
                var tex = spr.Texture;
                // The frame count is width divided by height, so a strip with zero height is
                // skipped rather than divided by.
                if (tex != null && spr.ContentSize.Height != 0)
				{
					// The count is truncated to an integer and the full width is then shared out.
					// A 600x100 strip gives 6 frames 100 wide, while a 650x100 strip gives 6
					// frames about 108.3 wide.
					int framesCount = (int)(spr.ContentSize.Width / spr.ContentSize.Height);
					float frameWidth = spr.ContentSize.Width / framesCount;
					float frameHeight = spr.ContentSize.Height;
					List<CCSpriteFrame> frames = new List<CCSpriteFrame>(framesCount);

					int frameIdx = 0;
					// Picks a random start frame, and the loop wraps around so that every frame is
					// still added exactly once. With 6 frames and a start of 4, the order is 4, 5,
					// 0, 1, 2, 3.
					int rnd = XQGameContext.Rnd.Next(framesCount);

					while (frameIdx < framesCount) {
						// Frame rectangles are offset from the sprite's TextureRect, so the strip
						// can sit inside a larger texture.
						CCSpriteFrame frame = new CCSpriteFrame(tex, new CCRect(spr.TextureRect.MinX + rnd * frameWidth, spr.TextureRect.MinY, frameWidth, frameHeight));
						frames.Add(frame);

						// The sprite is created from the first frame added, which is the random
						// start frame.
						if (rollSprite == null)
							rollSprite = new CCSprite(frame);

						++frameIdx;
						++rnd;
						if (rnd >= framesCount)
							rnd = 0;
   					}

					// Fits the width of one frame to the node width.
					rollSprite.Scale = ContentSize.Width / rollSprite.ContentSize.Width;
					rollSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
					rollSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
					AddChild(rollSprite);

					// rolling animation
					CCAnimation animation = new CCAnimation(frames, 0.1f);
					CCAnimate animate = new CCAnimate(animation);
					rollAnimation = new CCRepeatForever(animate);
				}
			}
		}

		public void StartAnimation()
		{
			if (rollSprite != null)
				rollSprite.RunAction(rollAnimation);
		}

		public void StopAnimation()
		{
			if (rollSprite != null)
			{
				// Stops the roll loop before the texture is replaced, so the animation cannot
				// switch frames back over the result image.
				rollSprite.StopAllActions();

				string rollResultName = GetDiceResultSprite();
				if (rollResultName != null)
				{
					// Reinitialises the same sprite from the still image, then refits its scale
					// and placement against the new image's size.
					rollSprite.InitWithFile(UIHelper.CI(rollResultName));
					rollSprite.Scale = ContentSize.Width / rollSprite.ContentSize.Width;
					rollSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
					rollSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
				}
			}
		}

		private string GetDiceAnimationSprite()
		{
			string typeName = null;
			string colorName = null;

			// Attack and Spell share the "atk" images. A type or colour not listed here leaves its
			// code null, and the method then returns null.
			if (diceType == XQConsts.DiceTypes.Attack || diceType == XQConsts.DiceTypes.Spell) { typeName = "atk"; }
			else if (diceType == XQConsts.DiceTypes.Disarm) { typeName = "dis"; }
			else if (diceType == XQConsts.DiceTypes.Defense) { typeName = "def"; }
			else if (diceType == XQConsts.DiceTypes.Special) { typeName = "spe"; }

			if (diceColor == XQConsts.DiceColors.Yellow) { colorName = "a"; }
			else if (diceColor == XQConsts.DiceColors.Green) { colorName = "b"; }
			else if (diceColor == XQConsts.DiceColors.Red) { colorName = "c"; }
			else if (diceColor == XQConsts.DiceColors.Violet) { colorName = "d"; }
			else if (diceColor == XQConsts.DiceColors.Disarm) { colorName = ""; }
			else if (diceColor == XQConsts.DiceColors.Special) { colorName = ""; }

			if (typeName != null && colorName != null)
				return System.String.Format("game/dice/dice-{0}-roll{1}", typeName, String.IsNullOrEmpty(colorName) ? "" : "-" + colorName);

			return null;
		}

		private string GetDiceResultSprite()
		{
			string typeName = null;
			string colorName = null;

			if (diceType == XQConsts.DiceTypes.Attack || diceType == XQConsts.DiceTypes.Spell) { typeName = "atk"; }
			else if (diceType == XQConsts.DiceTypes.Disarm) { typeName = "dis"; }
			else if (diceType == XQConsts.DiceTypes.Defense) { typeName = "def"; }
			else if (diceType == XQConsts.DiceTypes.Special) { typeName = "spe"; }

			if (diceColor == XQConsts.DiceColors.Yellow) { colorName = "a"; }
			else if (diceColor == XQConsts.DiceColors.Green) { colorName = "b"; }
			else if (diceColor == XQConsts.DiceColors.Red) { colorName = "c"; }
			else if (diceColor == XQConsts.DiceColors.Violet) { colorName = "d"; }
			else if (diceColor == XQConsts.DiceColors.Disarm) { colorName = ""; }
			else if (diceColor == XQConsts.DiceColors.Special) { colorName = ""; }

			if (typeName != null && colorName != null)
				return System.String.Format("game/dice/dice-{0}-{1}{2}", typeName, colorName, diceResult);

			return null;
		}

		#endregion
	}
}
