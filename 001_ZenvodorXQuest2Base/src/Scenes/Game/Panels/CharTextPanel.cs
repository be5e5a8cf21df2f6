/*
 * Shows a floating value or word over a character: a coloured label rises by 60% of the panel
 * height over 2.5 s, holds for 1 s, fades out, and then removes its own node. CreateContents picks
 * the colour, text and label box from the text type and then calls CreateAnimation.
 * CreateAnimation builds the timed actions, with RemoveEffect as their last step. A caller only
 * has to construct the panel and add it.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class CharTextPanel : CCNodeRGBA
	{
		#region Definitions

		public enum CharTextTypes
		{
			Damage,
			Gold,
			Heal,
			RestoreMagic,
			Stun,
			Trap,
		}

		private const float DELAY_SEC = 1.0f;
		private const float FADEOUT_SEC = 1.5f;

		#endregion

		#region Fields

		CCLabelBMFontFit valueLabel;

		#endregion

		#region Constructors
		
		public CharTextPanel(CharTextTypes textType, int value, float w, float h, float x, float y)
		{
			this.ContentSize = new CCSize(w, h);
			this.Position = new CCPoint(x, y);
			this.AnchorPoint = new CCPoint(0.5f, 0.5f);

			CreateContents(textType, value);
		}

		#endregion

		#region Contents

		private void CreateContents(CharTextTypes textType, int value)
		{
			CCColor3B valueColor = new CCColor3B(0,0,0);
			if (textType == CharTextTypes.Damage) { valueColor = new CCColor3B(180, 10, 10); }
			else if (textType == CharTextTypes.Gold) { valueColor = new CCColor3B(255, 255, 0); }
			else if (textType == CharTextTypes.Heal) { valueColor = new CCColor3B(180, 10, 10); }
			else if (textType == CharTextTypes.RestoreMagic) { valueColor = new CCColor3B(18, 61, 148); }
			else if (textType == CharTextTypes.Stun) { valueColor = new CCColor3B(50, 255, 70); }
			else if (textType == CharTextTypes.Trap) { valueColor = new CCColor3B(180, 10, 10); }

			// Positive values get a leading plus and negatives keep their own minus: 5 becomes
			// "+5", -3 stays "-3", and zero shows as "0" with no sign.
			string valueStr = (value > 0 ? "+" : "") + value.ToString();
			float labelW = ContentSize.Width;
			// By default the label box is the full panel width and 27% of its height, centred
			// vertically.
			float labelH = ContentSize.Height * 0.27f;
			float posY = ContentSize.Height / 2;

			// Stun and Trap replace the number with a localized word, widen the box to 120% of the
			// panel width, and raise it one label height above the centre. With a panel height of
			// 100 the label is 27 tall and its centre sits at 77.
			if (textType == CharTextTypes.Stun)
			{
                valueStr = Res.Strings.XRes.gameEffectStunned;
				labelW = ContentSize.Width * 1.2f;
				posY = ContentSize.Height / 2 + labelH;
			}
			else if (textType == CharTextTypes.Trap)
			{
                valueStr = Res.Strings.XRes.gameEffectTrap;
				labelW = ContentSize.Width * 1.2f;
				posY = ContentSize.Height / 2 + labelH;
			}

			valueLabel = new CCLabelBMFontFit(valueStr, "fonts/std-main-font-export.fnt", labelW, labelH);
			valueLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			valueLabel.Position = new CCPoint(ContentSize.Width / 2, posY);
			valueLabel.Color = valueColor;
			AddChild(valueLabel);

			CreateAnimation();
		}

		private void CreateAnimation()
		{
			// wait before fading out
			CCDelayTime delay = new CCDelayTime(DELAY_SEC);
			// fade out
			CCFadeOut fadeOut = new CCFadeOut(FADEOUT_SEC);
			CCSequence fade = new CCSequence(delay, fadeOut);

			// move to the top
			CCPoint moveBy = new CCPoint(0, ContentSize.Height * 0.6f);
			// The move lasts the delay plus the fade, 2.5 s, so the label keeps rising until it
			// has fully faded.
			CCMoveBy move = new CCMoveBy(DELAY_SEC + FADEOUT_SEC + 0.0f, moveBy);

			// combine fading out and moving up
			CCParallel fadeAndMove = new CCParallel(fade, move);

			CCCallFunc removeThis = new CCCallFunc(() => RemoveEffect());
			// Removal waits for the parallel step, which ends when both of its 2.5 s branches have
			// finished.
			CCSequence actionSequence = new CCSequence(fadeAndMove, removeThis);
			valueLabel.RunAction(actionSequence);
		}

		private void RemoveEffect()
		{
            // Stops the running label actions before the node and its children are removed with
            // cleanup.
            valueLabel.StopAllActions();
			this.RemoveFromParentAndCleanup(true);
		}

		#endregion
	}
}
