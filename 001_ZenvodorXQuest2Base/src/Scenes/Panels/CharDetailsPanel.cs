/*
 * Lays out a character detail view: a large character image on the left and, on the right, an info
 * column with the name, level, hero race and XP, HP, MP and movement values, and attack and
 * defense dice. Nothing is drawn until SetHero, which discards all children, rebuilds them for the
 * given character and fades the whole node in. The isInGame flag switches between a compact
 * in-game layout, showing current HP and MP, and a menu layout on a scroll background, showing
 * maxima that take runeStatus into account.
 */
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Domain.Status;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class CharDetailsPanel : CCNodeRGBA
	{
		private LevelCharacter Character;
		private RuneStatus runeStatus;

		/// <summary>
		/// Fixed at construction. It controls the background, the spacing, which HP and MP values
		/// are shown, and the dice height.
		/// </summary>
		bool isInGame;

		public CharDetailsPanel(RuneStatus runeStatus, bool isInGame, float width, float height, float x, float y)
		{
			this.runeStatus = runeStatus;
			this.isInGame = isInGame;

			this.ContentSize = new CCSize(width, height);

			this.Position = new CCPoint (x, y);
			// Lets the fade started in SetHero apply to the child nodes as well as this node.
			this.CascadeOpacityEnabled = true;
		}

		/// <summary>
		/// The character must not be null, because CreateContents reads its image, name and stats
		/// without checking.
		/// </summary>
		public void SetHero(LevelCharacter character)
		{
			this.Character = character;

			this.RemoveAllChildrenWithCleanup(true);

			CreateContents();

			// Resets opacity before the fade, so each new hero fades in from fully transparent
			// over 0.6 seconds.
			this.Opacity = 0;
			var fade = new CCFadeIn(0.6f);
			this.RunAction(fade);
		}

		private void CreateContents()
		{
			float wImg = this.ContentSize.Width * 0.54f;
			float hImg = this.ContentSize.Height;

			float xImg = 0;
			float yImg = this.ContentSize.Height/2f;

			var imgChar = new CCSprite(UIHelper.CI(Character.GetImageFile()));
			// Fits the image inside 54% of the width and the full height, keeping its aspect
			// ratio.
			imgChar.Scale = Math.Min(wImg / imgChar.ContentSize.Width, hImg / imgChar.ContentSize.Height);
			imgChar.AnchorPoint = new CCPoint(0,0.5f);
			imgChar.Position = new CCPoint(xImg, yImg);
			AddChild(imgChar);

			//some img need special center
			if(wImg > imgChar.ContentSizeInPixels.Width)
			{
				// When the image is narrower than its slot, it is shifted right by 30% of the
				// spare width. For example, a 540 slot and a 400 image give a shift of 42.
				var delta = wImg - imgChar.ContentSizeInPixels.Width;
				delta *= 0.3f;
				imgChar.Position = new CCPoint(xImg + delta, yImg);
			}

			//panel info
			float xInfo = this.ContentSize.Width * 0.97f;
			float yInfo = this.ContentSize.Height;

			float wInfo = this.ContentSize.Width * 0.48f;
			float hInfo = this.ContentSize.Height;

			var panelInfo = new CCNodeRGBA();
			panelInfo.ContentSize = new CCSize(wInfo, hInfo);
			// Anchored top-right at 97% of the width, so the 48%-wide column ends 3% from the
			// right edge.
			panelInfo.Position = new CCPoint(xInfo, yInfo);
			panelInfo.AnchorPoint = new CCPoint(1,1);
			AddChild(panelInfo);

			if(!this.isInGame)
			{
				var bg = new CCSprite(UIHelper.CI(UIHelper.CI("backgrounds/bg-scroll-big")));
				bg.ScaleX = wInfo / bg.ContentSize.Width;
				bg.ScaleY = hInfo / bg.ContentSize.Height;
				bg.AnchorPoint = new CCPoint(0,0);
				panelInfo.AddChild(bg);
			}

			float insetGapUnit = wInfo * 0.12f;
			float headerGap = hInfo * 0.1f;

			// In game there is no scroll background, so the insets and header gap shrink to 4%.
			if(isInGame)
			{
				insetGapUnit = wInfo * 0.04f;
				headerGap = hInfo * 0.04f;
			}

			//title
			float wTitle = wInfo - insetGapUnit * 2;
			float hTitle = hInfo * 0.08f;

			float xTitle = insetGapUnit;
			float yTitle = hInfo - headerGap;

			if(Character is Hero)
			{
				// Heroes share the title row with the race label, so the name gets 65% of the row
				// and the race gets 32% on the right.
				wTitle = (wInfo - insetGapUnit * 2) * 0.65f;
			}

			var labTitle = new CCLabelBMFontFit(Character.Name, "fonts/std-main-font-export.fnt", wTitle, hTitle);
			labTitle.AnchorPoint = new CCPoint(0,1);
			labTitle.Position = new CCPoint(xTitle, yTitle);
			labTitle.Color = new CCColor3B(39,22,21);
			panelInfo.AddChild(labTitle);

			//title hero type
			float yHeroType = 0;

			if(Character is Hero)
			{
				hTitle = hTitle * 0.65f;
				wTitle = (wInfo - insetGapUnit * 2) * 0.32f;
				xTitle = wInfo - insetGapUnit;
				// The race label's bottom edge lines up with the bottom of the name label.
				yHeroType = labTitle.Position.Y - labTitle.ContentSizeInPixels.Height;

				var labHeroType = new CCLabelBMFontFit(HeroStatsHelper.GetHeroRaceName((Character as Hero).HeroType),
					"fonts/std-main-font-export.fnt", wTitle, hTitle);
				labHeroType.AnchorPoint = new CCPoint(1,0);
				labHeroType.Position = new CCPoint(xTitle, yHeroType);
				labHeroType.Color = new CCColor3B(20,0,60);
				panelInfo.AddChild(labHeroType);
			}

			//level
			hTitle = hInfo * 0.06f;

			// Moves below the name by its height plus a 2% gap plus the level label's own height,
			// because the level label is anchored at its bottom.
			yTitle = yTitle - labTitle.ContentSizeInPixels.Height - hInfo * 0.02f - hTitle;
			xTitle = insetGapUnit + wInfo * 0.01f;
			wTitle = (wInfo - insetGapUnit * 2) * 0.4f;

			var labLevel = new CCLabelBMFontFit(XRes.heroStatLevel + " " + Character.CharLevel,
				"fonts/std-main-font-export.fnt", wTitle, hTitle);
			labLevel.AnchorPoint = new CCPoint(0,0);
			labLevel.Position = new CCPoint(xTitle, yTitle);
			labLevel.Color = new CCColor3B(39,22,21);
			panelInfo.AddChild(labLevel);

			//xp
			if(Character is Hero)
			{
				hTitle = hInfo * 0.05f;

				// The XP label is right-aligned on the same baseline as the level label.
				xTitle = wInfo - insetGapUnit;
				wTitle = (wInfo - insetGapUnit * 2) * 0.6f;

				var labXP = new CCLabelBMFontFit(
					String.Format("{0}: {1}/{2}", XRes.heroStatXP,
						(Character as Hero).CurrentXP,
						(Character as Hero).NextLevelRequiredXP)
					, "fonts/std-main-font-export.fnt", wTitle, hTitle);
				labXP.AnchorPoint = new CCPoint(1,0);
				labXP.Position = new CCPoint(xTitle, yTitle);
				labXP.Color = new CCColor3B(39,22,21);
				panelInfo.AddChild(labXP);
			}

			//stats
			xTitle = insetGapUnit;
			wTitle = wInfo - insetGapUnit * 2;

			// The stats row starts 4% below the level row, and its panel is anchored at the top.
			yTitle -= hInfo * 0.04f;

			hTitle = hInfo * 0.13f;

			var panelStats = new CCNodeRGBA();
			panelStats.CascadeOpacityEnabled = true;
			panelStats.ContentSize = new CCSize(wTitle, hTitle);
			panelStats.AnchorPoint = new CCPoint(0,1);
			panelStats.Position = new CCPoint(xTitle, yTitle);
			panelInfo.AddChild(panelStats);

			if(isInGame)
			{
				AddStatsIconLabel(panelStats, 0, "controls/stats-hp", Character.CurrentHealthPoints);
				AddStatsIconLabel(panelStats, 1, "controls/stats-mp", Character.CurrentMagicPoints);
				AddStatsIconLabel(panelStats, 2, "controls/stats-move", Character.GetMaxMovementPoints(runeStatus));
			}
			else
			{
				AddStatsIconLabel(panelStats, 0, "controls/stats-hp", Character.GetMaxHealthPoints(runeStatus));
				AddStatsIconLabel(panelStats, 1, "controls/stats-mp", Character.GetMaxMagicPoints(runeStatus));
				AddStatsIconLabel(panelStats, 2, "controls/stats-move", Character.GetMaxMovementPoints(runeStatus));
			}

			wTitle = (wInfo - insetGapUnit * 2) * 0.95f;
			// Dice panels are centred horizontally in the column, with their tops at yTitle.
			xTitle = wInfo / 2;
			yTitle -= hTitle;
			yTitle -= hInfo * 0.02f;

			hTitle = hInfo * 0.2f;

			if(this.isInGame)
			{
				hTitle = hInfo * 0.25f;
			}

			var diceAtk = new StatsDicePanel(wTitle, hTitle, xTitle, yTitle, true, true, null ,
				XQConsts.DiceTypes.Attack, Character.GetCurrentAttackDices(null, true, this.isInGame),
				Character.GetAttackSpecialEffect());

			diceAtk.AnchorPoint = new CCPoint(0.5f, 1);
			panelInfo.AddChild(diceAtk);

			// The defense dice go below the attack panel's actual height, with a further 2% gap in
			// game.
			yTitle -= diceAtk.ContentSizeInPixels.Height;
			yTitle -= hInfo * 0.02f;

			if(isInGame)
			{
				yTitle -= hInfo * 0.02f;
			}

			var diceDef = new StatsDicePanel(wTitle, hTitle, xTitle, yTitle, true, true, null ,
				XQConsts.DiceTypes.Defense, Character.GetCurrentDefenseDices(null, true),
				Character.GetDefenseSpecialEffect(), true, Character.GetCurrentDefenseFixed(true));

			diceDef.AnchorPoint = new CCPoint(0.5f, 1);
			panelInfo.AddChild(diceDef);
		}

		private void AddStatsIconLabel(CCNode parent, int idx, string iconFile, int value)
		{
			float wIconMax = parent.ContentSize.Width * 0.14f;
			float wValueMax = parent.ContentSize.Width * 0.18f;
			float hMax = parent.ContentSize.Height;

			float gap = parent.ContentSize.Width * 0.005f;
			float innerGap2 = parent.ContentSize.Width * 0.01f;
			// Each slot is 33.5% of the parent width, so idx 0, 1 and 2 start at 0%, 33.5% and
			// 67%.
			float distSlot = wIconMax + wValueMax + gap+ innerGap2;

			float x = idx * distSlot;
			float y = hMax;

			var icon = new CCSprite(UIHelper.CI(iconFile));
			// The icon is fitted to 18% of the width and the full height, and the label after it
			// gets 14% of the width.
			icon.Scale = Math.Min(wValueMax / icon.ContentSize.Width, hMax / icon.ContentSize.Height);
			icon.AnchorPoint = new CCPoint(0,1);
			icon.Position = new CCPoint(x, y);
			parent.AddChild(icon);

			float hSlot = icon.ContentSizeInPixels.Height;

			x += icon.ContentSizeInPixels.Width + gap;
			// Centres the label vertically on the icon, since the label is anchored at its
			// vertical middle.
			y -= icon.ContentSizeInPixels.Height / 2;

			// The label is created with "00" and then given the value through
			// SetString(value.ToString(), true).
			var labValue = new CCLabelBMFontFit("00", "fonts/std-main-font-export.fnt", wIconMax, hSlot);
			labValue.AnchorPoint = new CCPoint(0, 0.5f);
			labValue.Position = new CCPoint(x, y);
			labValue.Color = new CCColor3B(0,0,0);
			labValue.SetString(value.ToString(), true);
			parent.AddChild(labValue);
		}
	}
}
