/*
 * Shows short combat feedback at a point: an effect image that grows and fades, or floating text
 * for damage or a stun. The constructor sets the size and centres the node on x, y. CreateEffect
 * and CreateText each add a child and start its animation. When either animation ends,
 * RemoveEffect stops both children's actions and removes the whole panel.
 */
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
	public class AttackEffectPanel : CCNodeRGBA {
		
		public enum AttackEffectTypes {Defend, Bleed, Death};
		public enum AttackTextTypes {Damage, Stun};
		
		/// <summary>
		/// Durations in seconds for the effect's grow and fade and for the text's wait and fade.
		/// </summary>
		const float EFFECT_SCALE_SEC = 1.0f;
		const float EFFECT_FADE_SEC = 1.4f;
		const float TEXT_DELAY_SEC = 1.0f;
		const float TEXT_FADEOUT_SEC = 0.5f;
		
		CCSprite effectSprite;
		CCLabelBMFontFit textLabel;
		
		public AttackEffectPanel(float w, float h, float x, float y)
		{
			ContentSize = new CCSize(w, h);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0.5f, 0.5f);
		}
		
		public void CreateEffect(AttackEffectTypes effectType) 
		{
			string textureName = "";
			if (effectType == AttackEffectTypes.Bleed) {
				textureName = "game-atk-effect-bleed";
			}
			else if (effectType == AttackEffectTypes.Death) {
				textureName = "game-atk-effect-death";
			}
			else if (effectType == AttackEffectTypes.Defend) {
				textureName = "game-atk-effect-defense";
			}
			// Scaled so the image fills the panel's width.
			effectSprite = new CCSprite(UIHelper.CI("game/controls/" + textureName));
			effectSprite.Scale = this.ContentSize.Width / effectSprite.ContentSize.Width;
			effectSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
			effectSprite.Position = new CCPoint(this.ContentSize.Width / 2, this.ContentSize.Height / 2);
			AddChild(effectSprite);
			CreateEffectAnimation();
		}
		
		private void CreateEffectAnimation()
		{
			// Starts at half the fitted scale and grows to twice it: a fitted 0.8 starts at 0.4
			// and ends at 1.6.
			float finalScale = effectSprite.Scale * 2;
			effectSprite.Scale *= 0.5f;
			var scaleAction3 = new CCScaleTo(EFFECT_SCALE_SEC, finalScale);
			var fadeOutEffect2 = new CCFadeOut(EFFECT_FADE_SEC);
			// A parallel lasts as long as its longest action, 1.4 s here, so the sprite is fully
			// faded when the callback runs.
			var parallelAction1 = new CCParallel(scaleAction3, fadeOutEffect2);
			var fCallAction = new CCCallFunc(RemoveEffect);
			var sequenceAction1 = new CCSequence(parallelAction1, fCallAction);
			effectSprite.RunAction(sequenceAction1);
		}
		
		public void CreateText(AttackTextTypes textType, int damageAmount) 
		{
			string textValue = " ";
			CCColor3B textColor = new CCColor3B(0, 0, 0);
			// The text band is 20% of the height. With a height of 100, damage text sits at y 50
			// and stun text one band higher at y 70.
			float textHeight = this.ContentSize.Height * 0.20f;
			float textPosY = this.ContentSize.Height / 2;
			if (textType == AttackTextTypes.Damage) {
				// A damage of 12 shows as "-12" in red.
				textValue = "-" + damageAmount;
				textColor = new CCColor3B(220, 10, 10);
			}
			else if (textType == AttackTextTypes.Stun) {
				textValue = XRes.gameEffectStunned;
				textColor = new CCColor3B(40, 220, 40);
				textPosY = this.ContentSize.Height / 2 + textHeight;
			}
			textLabel = new CCLabelBMFontFit(textValue, "fonts/std-main-font-export.fnt", this.ContentSize.Width, textHeight);
			textLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			textLabel.Position = new CCPoint(this.ContentSize.Width / 2, textPosY);						
			textLabel.Color = textColor;
			AddChild(textLabel);
			CreateTextAnimation();
		}
		
		private void CreateTextAnimation()
		{
			var delayAction = new CCDelayTime(TEXT_DELAY_SEC);
			var fadeOutText = new CCFadeOut(TEXT_FADEOUT_SEC);
			// The fade runs from 1.0 s to 1.5 s, while the upward move by 70% of the height also
			// takes 1.5 s.
			var sequenceAction1 = new CCSequence(delayAction, fadeOutText);
			var moveBy = new CCPoint(0, this.ContentSize.Height * 0.7f);
			var moveByBy1 = new CCMoveBy(1.5f, moveBy);
			var parallelAction1 = new CCParallel(sequenceAction1, moveByBy1);
			var fCallAction = new CCCallFunc(RemoveEffect);
			var sequenceAction2 = new CCSequence(parallelAction1, fCallAction);
			textLabel.RunAction(sequenceAction2);
		}
		
		private void RemoveEffect()
		{
			if (effectSprite != null)
				effectSprite.StopAllActions();
			if (textLabel != null)
				textLabel.StopAllActions();
			// Removes the whole panel. If both an effect and text were created, the 1.4 s effect
			// ends first and takes the text with it before its 1.5 s run finishes.
			RemoveFromParentAndCleanup(true);
		}
	}
}
