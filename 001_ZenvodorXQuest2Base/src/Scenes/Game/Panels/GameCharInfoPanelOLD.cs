/*
 * Builds a panel that slides in from the left to show one level character's portrait, HP, MP and
 * movement values, and attack and defense dice. SetCharacter rebuilds the contents through
 * LoadCharacter, slides the panel to its shown position, holds it there for SHOW_TIME_SEC and then
 * slides it to a parked position that leaves only the right 10% on screen. btnClose and btnOpen
 * sit at the same spot: whichever animation last ran decides which one is shown and enabled.
 * Passing null hides the panel and both buttons until a character is set again.
 */
using System;
using System.Collections.Generic;

using Cocos2D;

using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d.Scene;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Levels;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Localization;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Panels;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameCharInfoPanelOLD : CCNodeRGBA
	{
		/// <summary>
		/// Set only through SetCharacter, which also rebuilds the panel; assigning the field
		/// directly leaves the shown contents stale.
		/// </summary>
		public LevelCharacter Character;

		/// <summary>
		/// Holds every character-specific node, so LoadCharacter can clear it without touching the
		/// background or the buttons.
		/// </summary>
		private CCNodeRGBA charPanel;

		private const float SHOW_TIME_SEC = 1.6f;
		private const float ANIMATION_TIME_SEC = 0.25f;

		private CDControlButton btnClose, btnOpen;

		private CCPoint originalPosition;
		/// <summary>
		/// Set in CreateContents to 90% of the width left of originalPosition. With x = 100 and
		/// width 200, the left edge moves to -80, so the strip from 100 to 120, where the buttons
		/// sit, stays visible.
		/// </summary>
		private CCPoint hiddenPosition;

		public GameCharInfoPanelOLD(float x, float y, float w, float h)
		{
			ContentSize = new CCSize(w, h);
			AnchorPoint = new CCPoint(0,1);

			this.originalPosition = new CCPoint(x, y);
			Position = this.originalPosition;

			// This must run before SetCharacter(null), because SetCharacter sets both buttons'
			// visibility and would fail on null buttons.
			CreateContents();

			SetCharacter(null);
		}

		public void SetCharacter(LevelCharacter character)
		{
			this.Character = character;

			LoadCharacter();

			if(this.Character != null)
			{
				// A hidden panel is first placed one full width left of its shown spot, so it
				// visibly slides in from fully off its slot instead of appearing in place.
				if(!Visible)
				{
					Position = new CCPoint(this.originalPosition.X - this.ContentSize.Width, this.originalPosition.Y);
					Visible = true;
				}
				RunShowAnimation(true);
			}
			else
			{
				Visible = false;
				this.btnOpen.Visible = this.btnOpen.Enabled = false;
				this.btnClose.Visible = this.btnClose.Enabled = false;
			}
		}

		private void RunShowAnimation(bool autoClose)
		{
			// Stops any running slide or pending auto-hide, so a new show never races an earlier
			// sequence.
			StopAllActions();

			if(autoClose)
			{
				// The sequence is slide in, hold for 1.6 seconds, then call RunHideAnimation,
				// which parks the panel and switches the buttons.
				var move = new CCMoveTo(ANIMATION_TIME_SEC, this.originalPosition);
				var delay = new CCDelayTime(SHOW_TIME_SEC);
				var call = new CCCallFunc(RunHideAnimation);
				var seq = new CCSequence(move, delay, call);
				RunAction(seq);
			}
			else
			{
				// Opened by the user: it slides in with no timed hide, so it stays until btnClose
				// is tapped.
				var move = new CCMoveTo(ANIMATION_TIME_SEC, this.originalPosition);
				RunAction(move);
			}

			this.btnClose.Visible = this.btnClose.Enabled = true;
			this.btnOpen.Visible = this.btnOpen.Enabled = false;
		}

		private void RunHideAnimation()
		{
			StopAllActions();

			var move = new CCMoveTo(ANIMATION_TIME_SEC, this.hiddenPosition);
			RunAction(move);

			this.btnClose.Visible = this.btnClose.Enabled = false;
			this.btnOpen.Visible = this.btnOpen.Enabled = true;
		}

		private void CreateContents()
		{
			var winSize = CCDirector.SharedDirector.WinSize;

			// Depends on ContentSize and originalPosition already being set by the constructor.
			this.hiddenPosition = new CCPoint(originalPosition.X - ContentSize.Width*0.9f, originalPosition.Y);

			var bg = new CCSprite(UIHelper.CI("game/controls/char-info-bg"));
			// Stretches the background independently on each axis to fill the panel exactly.
			bg.ScaleX = this.ContentSize.Width / bg.ContentSize.Width;
			bg.ScaleY = this.ContentSize.Height / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0,1);
			bg.Position = new CCPoint(0, this.ContentSize.Height);
			this.AddChild(bg);

			charPanel = new CCNodeRGBA();
			charPanel.ContentSize = this.ContentSize;
			charPanel.AnchorPoint = new CCPoint(0,1);
			charPanel.Position = new CCPoint(0, this.ContentSize.Height);
			charPanel.CascadeOpacityEnabled = true;
			AddChild(charPanel);

			float overOpen = this.ContentSize.Height * 0.5f;
			// Both buttons sit at 95% of the width, inside the 10% strip that stays visible when
			// the panel is parked.
			float xOpen = this.ContentSize.Width * 0.95f;
			float yOpen = this.ContentSize.Height / 2f;

			this.btnClose = UIHelper.CreateFixedSizeButton("game/controls/char-info-open-button",
				overOpen, overOpen, xOpen, yOpen);
			// The close button uses the same image as the open button, turned 180 degrees so it
			// points the other way.
			btnClose.Rotation = 180;
			this.btnClose.OnButtonTap += btnClose_OnButtonTap;
			this.AddChild(this.btnClose);

			this.btnOpen = UIHelper.CreateFixedSizeButton("game/controls/char-info-open-button",
				overOpen, overOpen, xOpen, yOpen);
			btnOpen.Visible = btnOpen.Enabled = false;
			btnOpen.OnButtonTap += btnOpen_OnButtonTap;
			this.AddChild(this.btnOpen);
		}

		private void LoadCharacter()
		{
			charPanel.RemoveAllChildrenWithCleanup(true);

			if(Character != null)
			{
				//icon
				float wIconMax = charPanel.ContentSize.Width * 0.35f;
				float hIconMax = charPanel.ContentSize.Height * 0.65f;

				float xIcon = charPanel.ContentSize.Width * 0;
				float yIcon = charPanel.ContentSize.Height/2;

				string iconFile = UIHelper.CI(Character.GetIconFile());
				var icon = new CCSprite(iconFile);
				// Uses the smaller ratio so the icon fits inside 35% of the width and 65% of the
				// height without distortion.
				icon.Scale = Math.Min(wIconMax / icon.ContentSize.Width, hIconMax / icon.ContentSize.Height);
				icon.AnchorPoint = new CCPoint(0, 0.5f);
				icon.Position = new CCPoint(xIcon, yIcon);
				charPanel.AddChild(icon);

				//stats
				float hStatsMax = charPanel.ContentSize.Height * 0.63f;
				// Width left for the stats after the icon, measured with the icon's
				// ContentSizeInPixels width.
				float wStatsTot = charPanel.ContentSize.Width * 0.94f - icon.ContentSizeInPixels.Width;

				float wStatsItem = wStatsTot * 0.3f;

				float hStatsItem = hStatsMax * 0.24f;
				float hStatsSep = hStatsMax * 0.37f;

				xIcon += icon.ContentSizeInPixels.Width;

				// Centres the stats block vertically. With a height of 100 and hStatsMax 63, the
				// top is 100 − 18.5 = 81.5.
				yIcon = charPanel.ContentSize.Height - (charPanel.ContentSize.Height - hStatsMax) / 2f;

				float xRunning = xIcon;

				charPanel.AddChild(GetStatNode("controls/stats-hp", Character.CurrentHealthPoints, wStatsItem, hStatsItem, xIcon, yIcon));
				// Each of the three stat cells is 30% of wStatsTot wide, with a 3% gap after it.
				xIcon += wStatsItem + (wStatsTot *0.03f);

				charPanel.AddChild(GetStatNode("controls/stats-mp", Character.CurrentMagicPoints, wStatsItem, hStatsItem, xIcon, yIcon));
				xIcon += wStatsItem + (wStatsTot *0.03f);

				charPanel.AddChild(GetStatNode("controls/stats-move", Character.GetMaxMovementPoints(), wStatsItem, hStatsItem, xIcon, yIcon));

				xIcon = xRunning;
				// Drops below the stat row to the centre line of the attack dice. In the 100-high
				// example, 81.5 − 15.12 − 11.655 gives about 54.7.
				yIcon -= (hStatsItem + hStatsSep / 2);

				//atk dices
				charPanel.AddChild(GetDiceNode(XQConsts.DiceTypes.Attack,
					Character.GetCurrentAttackDices(), Character.GetAttackSpecialEffect(),
					wStatsTot, hStatsSep, xIcon, yIcon, 0));

				xIcon = xRunning;
				// Moves one dice-row height plus 1% of hStatsMax further down for the defense
				// dice, which also show the fixed defense value.
				yIcon -= (hStatsSep + hStatsMax * 0.01f);

				//def dices
				charPanel.AddChild(GetDiceNode(XQConsts.DiceTypes.Defense,
					Character.GetCurrentDefenseDices(), Character.GetDefenseSpecialEffect(),
					wStatsTot, hStatsSep, xIcon, yIcon, Character.GetCurrentDefenseFixed()));
			}
		}

		private CCNode GetStatNode(string iconFile, int value, float w, float h, float x, float y)
		{
			// The cell is anchored top-left at (x, y). The icon and value inside it are then
			// placed in the cell's own coordinates, which is why x and y are reset.
			var ret = new CCNode();
			ret.ContentSize = new CCSize(w, h);
			ret.AnchorPoint = new CCPoint(0,1);
			ret.Position = new CCPoint(x,y);

			//icon
			x = 0;
			y = h / 2f;

			float hIconMax = h;
			float wIconMax = w * 0.4f;

			string iconFile2 = UIHelper.CI(iconFile);
			var icon = new CCSprite(iconFile2);
			icon.Scale = Math.Min(wIconMax / icon.ContentSize.Width, hIconMax / icon.ContentSize.Height);
			icon.AnchorPoint = new CCPoint(0, 0.5f);
			icon.Position = new CCPoint(x, y);
			ret.AddChild(icon);

			//value
			x += icon.ContentSizeInPixels.Width;
			x += w * 0.03f;

			float hValueMax = icon.ContentSizeInPixels.Height * 0.9f;
			// The value label gets whatever width is left after the icon and a 3% gap. It is drawn
			// in black.
			float wValueTot = w - (icon.ContentSizeInPixels.Width + w * 0.03f);

			var valueL = new CCLabelBMFontFit(value.ToString(), "fonts/std-main-font-export.fnt", wValueTot, hValueMax);
			valueL.AnchorPoint = new CCPoint(0,0.5f);
			valueL.Position = new CCPoint(x, y);
			valueL.Color = new CCColor3B(0,0,0);
			ret.AddChild(valueL);

			return ret;
		}

		private CCNode GetDiceNode(XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> diceColors,
			GameCardEquipmentSpecial specialEffect,
			float wTot, float h, float x, float y, int fixedDefenseValue)
		{
			var ret = new StatsDicePanel (wTot, h, x, y, true, false, null ,
				diceType, diceColors, specialEffect, true, fixedDefenseValue) {
				AnchorPoint = new CCPoint (0, 0.5f)
			};
			return ret;
		}

		void btnOpen_OnButtonTap (object sender)
		{
			try
			{
				// Taps on a hidden panel, after SetCharacter(null), do nothing. Errors are only
				// logged, so a failing tap never escapes the button handler.
				if(Visible)
				{
					RunShowAnimation(false);
				}
			}
			catch (Exception ex) {
				CCLog.Log("Error:" + ex);
			}
		}

		void btnClose_OnButtonTap (object sender)
		{
			try
			{
				if(Visible)
				{
					RunHideAnimation();
				}
			}
			catch (Exception ex) {
				CCLog.Log("Error:" + ex);
			}
		}
	}
}
