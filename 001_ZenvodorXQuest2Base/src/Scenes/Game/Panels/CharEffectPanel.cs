/*
 * Shows a one-shot effect over a character: a sprite chosen by effect type is centred in a node of
 * the given size, grows while fading, and then removes the whole node from its parent. The
 * constructor sizes and places the node and calls CreateContents, which loads and fits the sprite
 * and calls CreateAnimation. RemoveEffect is the last step of that animation, so a caller only has
 * to construct the panel and add it.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class CharEffectPanel : CCNodeRGBA
	{
		#region Definitions

		public enum CharEffectTypes
		{
			Bleed,
			Death,
			Heal,
			RestoreMagic,
			Defend,
			Search,
			Disarm,
			Spell,
			Item,
		}

		/// <summary>
		/// Opacity the sprite is given when it is created, before its animation starts.
		/// </summary>
		private const byte OPACITY_MIN = 20;
		private const byte OPACITY_MAX = 220;

		#endregion

		#region Fields

		CCSprite effectSprite;

		#endregion

		#region Constructors
		
		public CharEffectPanel(CharEffectTypes effectType, float w, float h, float x, float y)
		{
			this.ContentSize = new CCSize(w, h);
			this.Position = new CCPoint(x, y);
			this.AnchorPoint = new CCPoint(0.5f, 0.5f);

			CreateContents(effectType);
		}

		#endregion

		#region Contents

		private void CreateContents(CharEffectTypes effectType)
		{
			string spritePath = "";
			if (effectType == CharEffectTypes.Bleed) { spritePath = "game-effect-bleed"; }
			else if (effectType == CharEffectTypes.Death) { spritePath = "game-effect-death"; }
			else if (effectType == CharEffectTypes.Defend) { spritePath = "game-effect-defense"; }
			else if (effectType == CharEffectTypes.Heal) { spritePath = "game-effect-health"; }
			else if (effectType == CharEffectTypes.Search) { spritePath = "game-effect-search"; }
			else if (effectType == CharEffectTypes.Disarm) { spritePath = "game-effect-disarm"; }
			else if (effectType == CharEffectTypes.Spell) { spritePath = "game-effect-spell"; }
			else if (effectType == CharEffectTypes.RestoreMagic) { spritePath = "game-effect-spell"; }
			else if (effectType == CharEffectTypes.Item) { spritePath = "game-effect-item"; }

			effectSprite = new CCSprite(UIHelper.CI("game/controls/" + spritePath));
			// Fits the sprite's width to the panel width; a panel 100 wide and an image 50 wide
			// give a scale of 2.
			effectSprite.Scale = ContentSize.Width / effectSprite.ContentSize.Width;
			effectSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
			effectSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
			effectSprite.Opacity = OPACITY_MIN;
			AddChild(effectSprite);

			CreateAnimation();
		}

		private void CreateAnimation()
		{
			// The target is twice the fitted scale and the sprite starts at half of it, so it
			// grows fourfold over 0.8 s; a fitted scale of 2 runs from 1 to 4.
			float scaleOut = effectSprite.Scale * 2;
			effectSprite.Scale = effectSprite.Scale * 0.5f;

			CCScaleTo action1 = new CCScaleTo(0.8f, scaleOut);
			CCFadeOut action2 = new CCFadeOut(1.0f);
			// Scaling (0.8 s) and fading (1.0 s) run together, so this step lasts 1.0 s and the
			// removal callback fires right after the fade ends.
			CCParallel action3 = new CCParallel(action1, action2);

			CCCallFunc removeThis = new CCCallFunc(() => RemoveEffect());
			CCSequence actionSequence = new CCSequence(action3, removeThis);
			effectSprite.RunAction(actionSequence);
		}

		private void RemoveEffect()
		{
            // Stops the sequence still running on the sprite before the node and its children are
            // removed with cleanup.
            effectSprite.StopAllActions();
			this.RemoveFromParentAndCleanup(true);
		}

		#endregion
	}
}
