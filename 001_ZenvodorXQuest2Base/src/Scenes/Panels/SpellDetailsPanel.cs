/*
 * Shows the details of one spell card on a scroll background, for use in equip, inventory and shop
 * screens. The constructor builds the background and an empty contents node once. Each
 * SetCurrentItem call stores the spell, mode and equip flag, then rebuilds everything inside the
 * contents node. The rebuild lays items out top-down, lowering a y cursor after each block: title,
 * allowed heroes (shop modes only), magic cost and cast count, image with level requirement, gold
 * price, and description. After that come a dice panel and a mode-specific action button, and the
 * contents then fade in. The button raises ActionTapped with the spell and mode.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class SpellDetailsPanel : CCNodeRGBA
	{

		public enum SpellDetailsModes
		{
			EquippedItem = 0,
			InventoryItem,
			BuyShopItem,
			SellShopItem
		}
		public delegate void ActionTappedDelegate(GameCardSpell item, SpellDetailsModes detailMode);
		public event ActionTappedDelegate ActionTapped;



		public GameCardSpell CurrentItem;
		public SpellDetailsModes DetailMode;
		public bool IsEquippable;


		private CCNodeRGBA contentsPanel;




		public SpellDetailsPanel(float width, float height, float x, float y)
		{
			ContentSize = new CCSize(width, height);

			AnchorPoint = new CCPoint(0f, 1f);
			Position = new CCPoint(x, y);

			// Lets opacity changes, such as the fade at the end of CreateContents, pass down to
			// child nodes.
			CascadeOpacityEnabled = true;
			CreatePanels();
		}

		public void SetCurrentItem(GameCardSpell item, SpellDetailsModes detailMode, bool isEquippable)
		{
			CurrentItem = item;
			DetailMode = detailMode;
			IsEquippable = isEquippable;

			// Always rebuilds, even when the same spell is set again.
			CreateContents();
		}


		void CreatePanels()
		{
			// background
			var bg = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
			bg.ScaleX = (ContentSize.Width) / bg.ContentSize.Width;
			bg.ScaleY = (ContentSize.Height) / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0f, 0f);
			AddChild(bg);

			// contents
			contentsPanel = new CCNodeRGBA();
			contentsPanel.ContentSize = ContentSize;
			contentsPanel.AnchorPoint = new CCPoint(0f, 0f);
			contentsPanel.CascadeOpacityEnabled = true;
			AddChild(contentsPanel);
		}

		void CreateContents()
		{
			// Clears the previous spell's nodes so repeated calls replace the display instead of
			// stacking on it.
			contentsPanel.RemoveAllChildrenWithCleanup(true);

			if (CurrentItem == null)
			{
				// show nothing
				return;
			}


			float xLeft = ContentSize.Width * 0.12f;
			float xOffs = ContentSize.Width / 2;
			float yOffs = ContentSize.Height * 0.9f;

			// Side margins are 12% of the width each, so text spans 76%: for a width of 500, xLeft
			// is 60 and minWidth is 380.
			float minWidth = ContentSize.Width - xLeft * 2;
			float minHeight = ContentSize.Height * 0.05f;


			var labelName = new CCLabelBMFont(CurrentItem.Name + " " + CurrentItem.SpellLevel, "fonts/std-main-font-export.fnt");
			labelName.AnchorPoint = new CCPoint(0.5f, 1f);
			// Takes the smaller of the two fits, so the title fills the width or 5% of the height,
			// whichever limits first, without distortion.
			labelName.Scale = Math.Min(minWidth / labelName.ContentSize.Width, minHeight / labelName.ContentSize.Height);
			labelName.Position = new CCPoint(xOffs, yOffs);
			labelName.Color = new CCColor3B(0, 0, 30);
			contentsPanel.AddChild(labelName);

			yOffs -= minHeight + ContentSize.Height * 0.015f;




			if (DetailMode == SpellDetailsModes.BuyShopItem || DetailMode == SpellDetailsModes.SellShopItem)
			{
				float lblMaxWidth = ContentSize.Width * 0.80f;
				float lblMaxHeight = ContentSize.Height * 0.04f;
				var lblCharacter = new CCLabelBMFontFit(CardsHelper.GetAllowedHeroesString(CurrentItem), "fonts/std-main-font-export.fnt", lblMaxWidth, lblMaxHeight);

				lblCharacter.AnchorPoint = new CCPoint(0.5f, 1f);
				lblCharacter.Position = new CCPoint(xOffs, yOffs);
				lblCharacter.Color = new CCColor3B(60, 0, 0);
				contentsPanel.AddChild(lblCharacter);

				yOffs -= lblMaxHeight + ContentSize.Height * 0.01f;
			}


			yOffs -= ContentSize.Height * 0.01f;




			// magic cost and times
			if (CurrentItem.MagicCost > 0)
			{
				float curYOffs = yOffs;
				// The smaller of the two limits keeps the icon square-ish on both tall and wide
				// panels.
				float magicIconHeight = Math.Min(ContentSize.Width * 0.09f, ContentSize.Height * 0.08f);
				float curXOffs = xLeft - ContentSize.Width * 0.03f;

				// MP side
				var magicIcon = new CCSprite(UIHelper.CI("controls/stats-mp"));
				magicIcon.Scale = magicIconHeight / magicIcon.ContentSize.Height;
				magicIcon.AnchorPoint = new CCPoint(0f, 1f);
				magicIcon.Position = new CCPoint(curXOffs, curYOffs);
				contentsPanel.AddChild(magicIcon);

				curXOffs += magicIcon.ContentSizeInPixels.Width + ContentSize.Width * 0.001f;
				curYOffs -= magicIcon.ContentSizeInPixels.Height / 2.0f; // adjustment

				float lblMaxWidth = ContentSize.Width * 0.04f;
				float lblMaxHeight = magicIcon.ContentSizeInPixels.Height * 0.75f;
				var lblMagicCost = new CCLabelBMFontFit(CurrentItem.MagicCost.ToString(), "fonts/std-main-font-export.fnt", lblMaxWidth, lblMaxHeight);
				lblMagicCost.AnchorPoint = new CCPoint(0f, 0.5f);
				lblMagicCost.Position = new CCPoint(curXOffs, curYOffs);
				lblMagicCost.Color = new CCColor3B(0, 0, 0);
				contentsPanel.AddChild(lblMagicCost);

				// times side
				if (CurrentItem.CastMaxCount > 0)
				{
					curXOffs = magicIcon.Position.X;
					// Placed directly below the MP icon at the same left edge, with a 1% height
					// gap.
					curYOffs = magicIcon.Position.Y - magicIcon.ContentSizeInPixels.Height - ContentSize.Height * 0.01f;

					var timesIcon = new CCSprite(UIHelper.CI("controls/spell-stats-times"));
					timesIcon.Scale = (magicIconHeight) / timesIcon.ContentSize.Height;
					timesIcon.AnchorPoint = new CCPoint(0f, 1f);
					timesIcon.Position = new CCPoint(curXOffs, curYOffs);
					contentsPanel.AddChild(timesIcon);

					curXOffs += timesIcon.ContentSizeInPixels.Width + ContentSize.Width * 0.001f;
					curYOffs -= timesIcon.ContentSizeInPixels.Height / 2.0f; // adjustment

					lblMaxWidth = ContentSize.Width * 0.04f;
					lblMaxHeight = magicIcon.ContentSizeInPixels.Height * 0.75f;
					var lblTimes = new CCLabelBMFontFit(CurrentItem.CastMaxCount.ToString(), "fonts/std-main-font-export.fnt", lblMaxWidth, lblMaxHeight);
					lblTimes.AnchorPoint = new CCPoint(0f, 0.5f);
					lblTimes.Position = new CCPoint(curXOffs, curYOffs);
					lblTimes.Color = new CCColor3B(0, 0, 0);
					contentsPanel.AddChild(lblTimes);
				}

			}

			float detailHeight = 0;
			// type and image
			float panelXOffs = xLeft + ContentSize.Width * 0.11f;
			// detailHeight is used as the anchor's x value: 0.5 centres a hero ability's image on
			// the panel middle, and 0 left-aligns other spells beside the level text.
			if (CurrentItem.IsHeroAbility)
			{
				detailHeight = 0.5f;
				panelXOffs = ContentSize.Width / 2;
			}
			float gemWidth = Math.Min(ContentSize.Width * 0.24f, ContentSize.Height * 0.18f);
			float gemMargin = gemWidth * 0.04f;

			var gemImage = new CCSprite(UIHelper.CI(CurrentItem.GetImageFileName()));
			// The image is inset by a 4% margin on each side of the holder: a 100-wide holder has
			// a 4 margin and a 92-wide image, moved 4 right and 4 down.
			gemImage.Scale = (gemWidth - gemMargin * 2) / gemImage.ContentSize.Width;
			gemImage.AnchorPoint = new CCPoint(detailHeight, 1f);
			gemImage.Position = new CCPoint(panelXOffs + gemMargin, yOffs - gemMargin);
			contentsPanel.AddChild(gemImage);

			// Added after the image, so at equal z-order the holder frame draws over it.
			var gemBG = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
			gemBG.Scale = (gemWidth) / gemBG.ContentSize.Width;
			gemBG.AnchorPoint = new CCPoint(detailHeight, 1f);
			gemBG.Position = new CCPoint(panelXOffs, yOffs);
			contentsPanel.AddChild(gemBG);


			// min hero level

			if (!CurrentItem.IsHeroAbility && CurrentItem.MinHeroLevel > 1)
			{
				panelXOffs += gemWidth + ContentSize.Width * 0.05f;
				float lblMaxHeight = ContentSize.Height * 0.15f;
				float lblMaxWidth = ContentSize.Width - panelXOffs - xLeft;
				var lblLevel = new CCLabelBMFontFit(XRes.itemRequiresLevel + " " + CurrentItem.MinHeroLevel, "fonts/std-main-font-export.fnt", lblMaxWidth, lblMaxHeight);
				lblLevel.Color = new CCColor3B(130, 0, 0);
				lblLevel.AnchorPoint = new CCPoint(0f, 1f);
				lblLevel.Position = new CCPoint(panelXOffs, yOffs);

				contentsPanel.AddChild(lblLevel);
			}

			// Moves the cursor past the image block; the level label and gold row are positioned
			// against this new line.
			yOffs -= gemWidth;



			// gold
			if (!CurrentItem.IsHeroAbility && CurrentItem.GoldCost > 0)
			{
				float panelWidth = gemWidth * 0.6f;
				float panelHeight = gemWidth * 0.45f;
				float labelWidth = ContentSize.Width * 0.26f;
				// The price is right-aligned at the right margin, and the gold icon is then placed
				// to its left with a 1% gap.
				panelXOffs = ContentSize.Width - xLeft;

				var labelPrice = new CCLabelBMFontFit(GetItemAmount(), "fonts/std-main-font-export.fnt", labelWidth, panelHeight);
				labelPrice.AnchorPoint = new CCPoint(1f, 0f);
				labelPrice.Position = new CCPoint(panelXOffs, yOffs);
				labelPrice.Color = new CCColor3B(0, 0, 0);

				contentsPanel.AddChild(labelPrice);

				panelXOffs -= labelPrice.ContentSizeInPixels.Width + ContentSize.Width * 0.01f;

				var goldIcon = new CCSprite(UIHelper.CI("controls/icon-gold"));
				goldIcon.Scale = panelWidth / goldIcon.ContentSize.Width;
				goldIcon.AnchorPoint = new CCPoint(1f, 0f);
				goldIcon.Position = new CCPoint(panelXOffs, yOffs);

				contentsPanel.AddChild(goldIcon);
			}


			yOffs -= ContentSize.Height * 0.01f;


			// power
			XQConsts.DiceTypes diceType;
			bool isDiceDamage = false;
			// dice is null when the effect has no dice parameter; that choice changes both the
			// description scale and whether the dice panel appears.
			var dice = CurrentItem.Effect.GetDiceParameter(out diceType, out isDiceDamage);

			float cpWidth = ContentSize.Width - xLeft * 2;

			xOffs = ContentSize.Width / 2;

			string s = " ";
			if (dice == null)
			{
				// The sample text is 16 characters without dice and 19 with dice; scaleFactor
				// below makes the sample's rendered width equal cpWidth.
				s = new string('A', 2) + new string('a', 14);
			}
			else
			{
				s = new string('A', 3) + new string('a', 16);
			}

			var testBmf = new CCLabelBMFont(s, "fonts/std-spaced-font-export.fnt");
			var scaleFactor = cpWidth / testBmf.ContentSize.Width;

			// Wraps at cpWidth, centred, and is then scaled by the factor from the sample text.
			var descBMF = new CCLabelBMFont(UIHelper.FormatStringForUI(CurrentItem.Description), "fonts/std-spaced-font-export.fnt", cpWidth, CCTextAlignment.Center);
			descBMF.AnchorPoint = new CCPoint(0.5f, 1f);
			descBMF.Scale = scaleFactor;
			descBMF.Position = new CCPoint(xOffs, yOffs);
			descBMF.Color = new CCColor3B(0, 0, 0);
			contentsPanel.AddChild(descBMF);



			if (dice != null)
			{
				cpWidth = ContentSize.Width - xLeft * 2;
				var cpHeight = ContentSize.Height * 0.18f;
				xOffs = ContentSize.Width / 2;
				// Set at a fixed 43% of the height, not from the running cursor, so it does not
				// move with the blocks above it.
				yOffs = ContentSize.Height * 0.43f;
				var cp = new StatsDicePanel(cpWidth, cpHeight, xOffs, yOffs, false, false, isDiceDamage ? "+" : null, diceType, dice, null);
				cp.Scale = Math.Min(cpWidth / cp.ContentSize.Width, cpHeight / cp.ContentSize.Height);
				cp.AnchorPoint = new CCPoint(0.5f, 1f);
				contentsPanel.AddChild(cp);
			}




			// action button
			if (IsActionEnabled())
			{
				// Stays a single space if no mode matches, so the button always has a non-empty
				// label.
				string actionText = " "; // text must be set	
				if (DetailMode == SpellDetailsModes.EquippedItem)
				{
					actionText = XRes.itemUnequip;
				}
				else if (DetailMode == SpellDetailsModes.InventoryItem)
				{
					actionText = XRes.itemEquip;
				}
				else if (DetailMode == SpellDetailsModes.BuyShopItem)
				{
					actionText = XRes.itemPurchase;
				}
				else if (DetailMode == SpellDetailsModes.SellShopItem)
				{
					actionText = XRes.itemSell;
				}
				float actionWidth = ContentSize.Width * 0.7f;
				float actionHeight = ContentSize.Height * 0.16f;
				xOffs = ContentSize.Width / 2;
				// The button's centre sits at 10% of the height plus half its own height, so its
				// bottom edge rests at 10%.
				yOffs = ContentSize.Height * 0.10f + actionHeight / 2;
				var buttonAction = UIHelper.CreateFixedSizeButton("controls/button-std", actionWidth, actionHeight, xOffs, yOffs, actionText);
				buttonAction.OnButtonTap += new CCButtonTapDelegate(buttonAction_OnButtonTap);
				contentsPanel.AddChild(buttonAction);
			}



			// fade in the panel
			contentsPanel.Opacity = 0;
			var fadeAction = new CCFadeIn(0.6f);
			contentsPanel.RunAction(fadeAction);
		}



		bool IsActionEnabled()
		{
			if (DetailMode == SpellDetailsModes.EquippedItem)
			{
				// Hero abilities are never offered an unequip button.
				return !CurrentItem.IsHeroAbility;
			}
			else if (DetailMode == SpellDetailsModes.SellShopItem)
			{
				return CurrentItem.IsSellable;
			}
			else if (DetailMode == SpellDetailsModes.BuyShopItem)
			{
				return CurrentItem.IsPurchasable;
			}
			else if (DetailMode == SpellDetailsModes.InventoryItem)
			{
				return IsEquippable;
			}
			else
			{
				// Reached only for enum values outside the four named modes.
				return true;
			}
		}


		string GetItemAmount()
		{
			int amount = 0;
			if (DetailMode == SpellDetailsModes.SellShopItem)
			{
				// Sell mode shows the card's sell cost, while every other mode shows GoldCost.
				amount = CurrentItem.GetSellCost();
			}
			else
			{
				amount = CurrentItem.GoldCost;
			}
			// Adds group separators from the current culture, e.g. 12345 becomes "12,345" under an
			// English culture.
			return amount.ToString("#,##0");
		}

		#region Touch_Events

		void buttonAction_OnButtonTap(object sender)
		{

			if (ActionTapped != null)
			{
				// Guards against a tap arriving while no spell is set.
				if (CurrentItem != null)
				{
					ActionTapped(CurrentItem, DetailMode);
				}
			}
		}

		#endregion
	}
}
