/*
 * Shows a tappable character portrait with health and, for heroes, magic point readouts. The
 * constructor only sets the frame. SetCharacter stores the character and rebuilds every child, and
 * UpdateStats rewrites the readouts from current values without rebuilding. Tapping the portrait
 * raises GameCharInfoTapped with the stored character. Each rebuild plays a short pop and then
 * fades the contents to partial opacity.
 */
using System;
using Microsoft.Xna.Framework;
using Cocos2D;
using CocosDenshion;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameCharInfoPanel : CCNodeRGBA
	{
		public delegate void GameCharInfoTappedDelegate(LevelCharacter character);

		public event GameCharInfoTappedDelegate GameCharInfoTapped;

		/// <summary>
		/// Assigning this field directly does not rebuild the children; only SetCharacter does.
		/// </summary>
		public LevelCharacter Character;

		CCLabelBMFontFit hpLabel;
		CCLabelBMFontFit mpLabel;

		public GameCharInfoPanel(float x, float y, float w, float h)
		{
			ContentSize = new CCSize(w, h);
			// The top-left anchor makes (x, y) the panel's top-left corner.
			AnchorPoint = new CCPoint(0f, 1f);
			Position = new CCPoint(x, y);
		}

		public void SetCharacter(LevelCharacter character)
		{
			Character = character;
			CreateContents();
		}

		public void UpdateStats()
		{
			// Does nothing until contents exist. mpLabel exists only for heroes, so other
			// characters show only HP, as in "12/20".
			if (Character != null && hpLabel != null)
			{
				hpLabel.Text = Character.CurrentHealthPoints + "/" + Character.GetMaxHealthPoints();
				if (Character.IsHero && mpLabel != null)
				{
					mpLabel.Text = Character.CurrentMagicPoints + "/" + Character.GetMaxMagicPoints();
				}
			}
		}

		void CreateContents()
		{
			// Old children are removed and the label fields cleared, so UpdateStats never writes
			// to labels of a previous character. A null Character leaves the panel empty.
			this.RemoveAllChildrenWithCleanup(true);
			mpLabel = null;
			hpLabel = null;

			if (Character != null)
			{

				CCSize ws = CCDirector.SharedDirector.WinSize;

				CCNodeRGBA contentsNode = new CCNodeRGBA();
				contentsNode.ContentSize = ContentSize;
				contentsNode.AnchorPoint = new CCPoint(0.5f, 0.5f);
				contentsNode.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
				// Cascading opacity lets the fade on this node dim every child.
				contentsNode.CascadeOpacityEnabled = true;
				AddChild(contentsNode);


				float emboxWidth = contentsNode.ContentSize.Width;
				float emboxHeight = contentsNode.ContentSize.Height;

				float emboxCenterX = contentsNode.ContentSize.Width / 2f;
				float emboxCenterY = contentsNode.ContentSize.Height / 2f;

				CDControlButton imgButton = UIHelper.CreateFixedSizeButton(UIHelper.CI(Character.GetIconFile()), emboxWidth, emboxHeight, emboxCenterX, emboxCenterY);
				imgButton.OnButtonTap += btnDetails_OnButtonTap;
				contentsNode.AddChild(imgButton);

				float spriteWidth = emboxWidth * 0.18f;
				float spriteHeight = emboxHeight * 0.22f;
				float labelWidth = emboxWidth * 0.6f;

				CCSprite spriteHp = new CCSprite(UIHelper.CI("controls/stats-hp"));
				// Taking the smaller ratio keeps the icon's aspect ratio inside a box 18% wide and
				// 22% high.
				spriteHp.Scale = Math.Min(spriteWidth / spriteHp.ContentSize.Width, spriteHeight / spriteHp.ContentSize.Height); 
				spriteHp.AnchorPoint = new CCPoint(0f, 1f);
				spriteHp.Position = new CCPoint(emboxWidth * 0.05f, emboxHeight * 0.97f);
				contentsNode.AddChild(spriteHp);

				float labelsY = spriteHp.ContentSizeInPixels.Height*0.8f;
				float labelsX = emboxWidth * 0.05f + spriteHp.ContentSizeInPixels.Width + emboxWidth*0.01f;

				// The placeholder text is replaced by the UpdateStats call after layout.
				hpLabel = new CCLabelBMFontFit("00/00", "fonts/" + XQConsts.MainFont, labelWidth, labelsY );
				hpLabel.AnchorPoint = new CCPoint(0f, 1f);
				hpLabel.Position = new CCPoint(labelsX, emboxHeight * 0.97f );
				hpLabel.Color = new CCColor3B(255, 255, 255);
				contentsNode.AddChild(hpLabel);

				if (Character.IsHero)
				{
					CCSprite spriteMp = new CCSprite(UIHelper.CI("controls/stats-mp"));
					spriteMp.Scale = Math.Min(spriteWidth / spriteMp.ContentSize.Width, spriteHeight / spriteMp.ContentSize.Height); 
					spriteMp.AnchorPoint = new CCPoint(0f, 1f);
					// The MP row sits below the HP icon with a gap of 2% of the height.
					spriteMp.Position = new CCPoint(emboxWidth * 0.05f, emboxHeight - spriteHp.ContentSizeInPixels.Height - emboxHeight*0.02f);
					contentsNode.AddChild(spriteMp);

					float mpLabelX = emboxWidth * 0.05f + spriteMp.ContentSizeInPixels.Width + emboxWidth * 0.01f;

					mpLabel = new CCLabelBMFontFit("00/00", "fonts/" + XQConsts.MainFont, labelWidth, labelsY);
					mpLabel.AnchorPoint = new CCPoint(0f, 1f);
					mpLabel.Position = new CCPoint(mpLabelX, emboxHeight - spriteHp.ContentSizeInPixels.Height-emboxHeight*0.02f);
					mpLabel.Color = new CCColor3B(255, 255, 255);
					contentsNode.AddChild(mpLabel);
				}

				UpdateStats();

				// The pop and the fade run at the same time. The fade's 0.6 s delay equals the
				// pop's total length, so dimming to 170 of 255 starts as the pop ends.
				CCScaleTo scaleUp = new CCScaleTo(0.3f, 1.1f);
				CCScaleTo scaleDn = new CCScaleTo(0.3f, 1f);
				contentsNode.RunAction(new CCSequence(scaleUp, scaleDn));

				CCSequence fadeAction = new CCSequence(new CCDelayTime(0.6f), new CCFadeTo(0.6f, 170));
				contentsNode.RunAction(fadeAction);

			}
		}

		void btnDetails_OnButtonTap(object sender)
		{
			if (GameCharInfoTapped != null && Character != null)
			{
				GameCharInfoTapped(Character);
			}
		}
	}
}
