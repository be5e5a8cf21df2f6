/*
 * Shows the details of one hero, rebuilt on each SetHero call and faded in over 0.6 seconds. The
 * left part holds the hero image. The right part is a titled panel holding: max HP, MP and
 * movement icons; attack and defence dice panels; the abilities with their unlock levels; a spell
 * slot line when there are fewer than four abilities; and a confirm or purchase button. The button
 * raises HeroSelected with no arguments. Layout runs top to bottom through a shared y that each
 * section lowers.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
	public class HeroSelectionCharPanel : CCNodeRGBA
	{
		public delegate void HeroSelectedDelegate();

		private HeroSelectedDelegate dv;

		public event HeroSelectedDelegate HeroSelected {
			add { dv += value; }
			remove { dv -= value; }
		}

		public HeroSelectionCharPanel (float width, float height, float x, float y)
		{
			this.ContentSize = new CCSize (width, height);
			this.Position = new CCPoint (x, y);
			// Cascading opacity lets the fade-in in SetHero reach every child, not only this node.
			this.CascadeOpacityEnabled = true;
		}

		public void SetHero (Hero character)
		{
			this.Character = character;

			// Old children are removed first, so repeated SetHero calls never stack two heroes.
			this.RemoveAllChildrenWithCleanup (true);

			this.CreateContents ();

			this.Opacity = 0;
			this.RunAction (new CCFadeIn (0.6f));
		}

		private Hero Character;

		private void CreateContents()
		{
			//Hero (left) pic
			float w = this.ContentSize.Width * 0.52f;
			float h = this.ContentSize.Height;
			float x = 0f;
			float y = this.ContentSize.Height * 0.5f;

			var heroPic = new CCSprite (UIHelper.CI (this.Character.GetImageFile ()));
			// Math.Min keeps the aspect ratio, fitting the image inside 52% of the width and the
			// full height.
			heroPic.Scale = Math.Min (w / heroPic.ContentSize.Width, h / heroPic.ContentSize.Height);
			heroPic.AnchorPoint = new CCPoint (0, 0.5f);
			heroPic.Position = new CCPoint (x, y);
			this.AddChild (heroPic);

			// A remaining gap moves the image right by 30% of it. Example: w 260 and a pixel width
			// of 200 shift it by 18.
			if (w > heroPic.ContentSizeInPixels.Width) {
				float diff = w - heroPic.ContentSizeInPixels.Width;
				diff = diff * 0.3f;
				heroPic.Position = new CCPoint (x + diff, y);
			}

			//Stats panel (right)
			x = this.ContentSize.Width;
			// The right panel is anchored at its top-right, and at 52% width it overlaps the 52%
			// image area by 4% of the node's width.
			y = this.ContentSize.Height;
			w = this.ContentSize.Width * 0.52f;
			h = this.ContentSize.Height;

			var rightPanel = new TitledPanel (HeroStatsHelper.GetHeroRaceName (this.Character.HeroType), w, h);
			rightPanel.Position = new CCPoint (x, y);
			rightPanel.AnchorPoint = new CCPoint (1f, 1f);
			this.AddChild (rightPanel);

			//HP, MP and movement
			var paddingX = w * 0.06f;
			var wPanel = w;

			x = w / 2f;
			// The stats row is centred in the right panel and takes 60% of the inner width after
			// padding on both sides.
			w = (w - paddingX * 2f) * 0.6f;

			y = h * 0.9f;
			h = this.ContentSize.Height * 0.08f;

			var hpNode = new CCNodeRGBA ();
			hpNode.CascadeOpacityEnabled = true;
			hpNode.ContentSize = new CCSize (w, h);
			hpNode.AnchorPoint = new CCPoint (0.5f, 1f);
			hpNode.Position = new CCPoint (x, y);
			rightPanel.AddChild (hpNode);

			this.AddStatsIconLabel (hpNode, 0, "controls/stats-hp", this.Character.GetMaxHealthPoints ());
			this.AddStatsIconLabel (hpNode, 1, "controls/stats-mp", this.Character.GetMaxMagicPoints ());
			this.AddStatsIconLabel (hpNode, 2, "controls/stats-move", this.Character.GetMaxMovementPoints ());

			//Attack and defence dices
			w = (wPanel - paddingX * 2f) * 0.5f;
			// The attack panel's right edge sits at 47% and the defence panel's left edge at 53%,
			// leaving a 6% gap centred in the panel.
			x = wPanel * 0.47f;
			y -= h;
			h = this.ContentSize.Height * 0.13f;

			var atkStatsPanel = new StatsDicePanel (w, h, x, y, true, true, null, XQConsts.DiceTypes.Attack, 
				this.Character.GetCurrentAttackDices (null, true, false), this.Character.GetAttackSpecialEffect ());
			atkStatsPanel.AnchorPoint = new CCPoint (1f, 1f);
			rightPanel.AddChild (atkStatsPanel);

			x = wPanel * 0.53f;
			var defStatsPnl = new StatsDicePanel (w, h, x, y, true, true, null, XQConsts.DiceTypes.Defense, 
				this.Character.GetCurrentDefenseDices (null, true),	this.Character.GetDefenseSpecialEffect (),
				false, this.Character.GetCurrentDefenseFixed (true));
			defStatsPnl.AnchorPoint = new CCPoint (0f, 1f);
			rightPanel.AddChild (defStatsPnl);

			//Abilities & spells
			x = paddingX + wPanel * 0.02f;
			// Drops y below the taller of the two dice panels plus 2% of the height, so abilities
			// never overlap either one.
			y -= Math.Max (atkStatsPanel.ContentSizeInPixels.Height, defStatsPnl.ContentSizeInPixels.Height) + this.ContentSize.Height * 0.02f;

			var wHolder = this.ContentSize.Height * 0.5f;
			var wIcon = wHolder * 0.03f;
			// Four icons and three gaps fill wHolder. Example: height 400 gives wHolder 200, gap
			// 6, icon (200 - 18) / 4 = 45.5.
			var wSpell = (wHolder - wIcon * 3f) / 4f;

			float xAbilities = x + wSpell + wPanel * 0.02f;
			// Ability text starts after the icon and a 2% gap, and ends paddingX before the
			// panel's right edge.
			float wAbilities = wPanel - paddingX - xAbilities;

			// Abilities and slot counts are read from a new Hero of the same type, not from
			// Character.
			Hero map = new Hero (this.Character.HeroType); 
			var spells = HeroStatsHelper.GetHeroAbilities (map, 1, 1, 1, 1);

			for (int i = 0; i < spells.Count; i++) {
				// The unlock level is looked up by the ability's list index.
				this.AddSpellPanel (spells [i], HeroStatsHelper.GetLevelToUnlockAbility (map, i), rightPanel, x, y, wSpell, xAbilities, wAbilities);
				y -= wSpell + wIcon;
			}

			// The slot line uses the space a fourth ability would take, so it appears only when
			// fewer than four abilities exist and the count is positive.
			if (spells.Count < 4) {
				var countSlots = HeroStatsHelper.GetHeroMaxSpellSlots (map);

				if (countSlots > 0) {
					this.AddSpellSlots (countSlots, rightPanel, x, y, wSpell, xAbilities, wAbilities);
				}
			}

			//Button
			var hBtn = this.ContentSize.Height * 0.11f;
			var wBtn = wPanel * 0.65f;
			var yBtn = this.ContentSize.Height * 0.05f + hBtn / 2f;
			var xBtn = wPanel / 2f;

			var btn = UIHelper.CreateFixedSizeButton (
				          "controls/button-std", 
				          wBtn, 
				          hBtn, 
				          xBtn, 
				          yBtn, 
				          this.Character.IsEnabled ? XRes.heroesSelectionConfirm : XRes.heroesSelectionPurchase);
			// The tap raises HeroSelected whichever label is shown, confirm or purchase.
			btn.OnButtonTap += this.btnSelect_OnButtonTap;
			rightPanel.AddChild (btn);
		}

		private void AddSpellPanel(GameCardSpell spell, int unlockLevel, CCNode parent, float x, float y, float whIcon, float xText, float wText)
		{
			//Pic
			var pic = new CCSprite (UIHelper.CI (spell.GetImageFileName ()));

			// A zero-width texture would make the scale divide by zero, so the icon is then left
			// out. The holder frame below is still drawn.
			if (pic.ContentSize.Width > 0f) {
				pic.Scale = whIcon / pic.ContentSize.Width;
				pic.AnchorPoint = new CCPoint (0, 1f);
				pic.Position = new CCPoint (x, y);
				parent.AddChild (pic);
			}

			var pic2 = new CCSprite (UIHelper.CI ("controls/icon-holder"));
			pic2.Scale = whIcon / pic2.ContentSize.Width;
			pic2.AnchorPoint = new CCPoint (0, 1f);
			pic2.Position = new CCPoint (x, y);
			parent.AddChild (pic2);

			//Texts
			float hName = whIcon * 0.25f;
			// The name reads as the spell name followed by the localized level word and the unlock
			// level in parentheses.
			var lblName = new CCLabelBMFontFit (spell.Name + " (" + XRes.heroSelectionLevel + " " + unlockLevel + ")", 
				              "fonts/std-main-font-export.fnt", wText, hName);
			lblName.AnchorPoint = new CCPoint (0, 1f);
			lblName.Position = new CCPoint (xText, y);
			lblName.Color = new CCColor3B (243, 216, 35);
			parent.AddChild (lblName);

			if (!string.IsNullOrWhiteSpace (spell.Description)) {
				float yDesc = y - hName * 1.1f;
				x = this.ContentSize.Width / 2f;

				const string PLACEHOLDER = 
					"AAAA" +
					"aaaaaaa" +
					"aaaaaaa" +
					"aaaaaaa" +
					"aaaaaaa";

				var lblDescPh = new CCLabelBMFont (PLACEHOLDER, "fonts/std-spaced-font-export.fnt");
				// scale is the factor that would make the fixed reference string span wText.
				// Applying it to every description gives them all the same text size, whatever
				// their length.
				float scale = wText / lblDescPh.ContentSize.Width;

				var lblDesc = new CCLabelBMFont (UIHelper.FormatStringForUI (spell.Description), "fonts/std-spaced-font-export.fnt", wText);
				lblDesc.AnchorPoint = new CCPoint (0, 1f);
				lblDesc.Scale = scale;
				lblDesc.Position = new CCPoint (xText, yDesc);

				parent.AddChild (lblDesc);
			}
		}

		private void AddSpellSlots(int countSpellSlots, CCNode parent, float x, float y, float whIcon, float xText, float wText)
		{
			//Pic
			var pic = new CCSprite ("controls/stats-slots");

			if (pic.ContentSize.Width > 0f) {
				pic.Scale = whIcon / pic.ContentSize.Width;
				pic.AnchorPoint = new CCPoint (0, 1f);
				pic.Position = new CCPoint (x, y);
				parent.AddChild (pic);
			}

			//Texts
			var countSlotsFormatted = UIHelper.FormatString (XRes.heroSelectionSlots, countSpellSlots);
		
			// The slot text starts 10% of an icon height below the icon's top.
			float yDesc = y - whIcon * 0.1f;
			x = this.ContentSize.Width / 2f;

			// A shorter reference string than in AddSpellPanel, so this text is scaled larger.
			const string PLACEHOLDER =  "AAAA" + "aaaaaaa" + "aaaaaaa" + "aaaaaaa" + "aaaa";

			var lblDescPh = new CCLabelBMFont (PLACEHOLDER, "fonts/std-spaced-font-export.fnt");
			float scale = wText / lblDescPh.ContentSize.Width;

			var lblDesc = new CCLabelBMFont (UIHelper.FormatStringForUI (countSlotsFormatted), "fonts/std-spaced-font-export.fnt", wText);
			lblDesc.AnchorPoint = new CCPoint (0, 1f);
			lblDesc.Scale = scale;
			lblDesc.Position = new CCPoint (xText, yDesc);

			parent.AddChild (lblDesc);
		}

		private void btnSelect_OnButtonTap (object sender)
		{
			if (this.dv != null) {
				this.dv ();
			}
		}

		private void AddStatsIconLabel(CCNode parent, int idx, string iconFile, int value)
		{
			var wIcon = parent.ContentSize.Width * 0.14f;
			// Each stat takes wIcon + hIcon + both paddings = 33.5% of the parent width. Index 2
			// therefore starts at 67%.
			var hIcon = parent.ContentSize.Width * 0.18f;
			var hIconContainer = parent.ContentSize.Height;
			var paddingX = parent.ContentSize.Width * 0.005f;
			var paddingX2 = parent.ContentSize.Width * 0.01f;

			var wTotal = wIcon + hIcon + paddingX + paddingX2;
			var x = idx * wTotal;
			var y = hIconContainer;

			var pic = new CCSprite (UIHelper.CI (iconFile));
			// The icon fits a box 18% of the parent width wide and the full parent height high.
			pic.Scale = Math.Min (hIcon / pic.ContentSize.Width, hIconContainer / pic.ContentSize.Height);
			pic.AnchorPoint = new CCPoint (0, 1f);
			pic.Position = new CCPoint (x, y);
			parent.AddChild (pic);

			var xNum = pic.ContentSizeInPixels.Height;

			x += pic.ContentSizeInPixels.Width + paddingX;
			y -= pic.ContentSizeInPixels.Height / 2f;

			var w = wIcon;
			var h = xNum;

			// The label is sized against "00", and only then does SetString put in the real value.
			var lblNum = new CCLabelBMFontFit ("00", "fonts/std-main-font-export.fnt", w, h);
			lblNum.AnchorPoint = new CCPoint (0, 0.5f);
			lblNum.Position = new CCPoint (x, y);
			lblNum.SetString (value.ToString (), true);

			parent.AddChild (lblNum);
		}
	}
}
