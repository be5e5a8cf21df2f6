/*
 * Shows one equipment item on a scroll-shaped panel and offers the one action that fits the
 * current mode (unequip, equip, buy or sell). The constructor builds the background and an empty
 * content node once. Each SetCurrentItem call stores the item, mode and disabled flag, then clears
 * and rebuilds the content node. CreateContents lays the parts out from top to bottom with a
 * running contentY cursor: title, allowed heroes, image, required level, gold amount, dice row,
 * description, and a button placed at a fixed spot near the bottom. The rebuilt content then fades
 * in. Tapping the button raises ActionTapped with the item and mode so the owner can carry out the
 * action.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using C = Zenvodor.XQuest2Base.Common.XQConsts;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class EquipmentDetailsPanel : CCNodeRGBA
	{
		#region Attributes

		/// <summary>
		/// These three public fields are written by SetCurrentItem. Changing them directly does not
		/// redraw the panel until CreateContents runs again through SetCurrentItem.
		/// </summary>
		public GameCardEquipment CurrentItem;
		public EquipmentDetailsModes DetailMode;
		public Boolean IsActionDisabled;

		/// <summary>
		/// Holds every node tied to the current item, so a rebuild can clear it without touching
		/// the background sprite, which is a direct child of the panel.
		/// </summary>
		private CCNodeRGBA contentsPanel;
		#endregion

		#region Events

		/// <summary>
		/// Raised only from the button handler, and only while CurrentItem is non-null.
		/// </summary>
		public event ActionTappedDelegate ActionTapped;
		public delegate void ActionTappedDelegate(GameCardEquipment item, EquipmentDetailsModes detailMode);
		#endregion

		public enum EquipmentDetailsModes
		{
			EquippedItem,
			InventoryItem,
			BuyShopItem,
			SellShopItem
		}

		/// <summary>
		/// Anchor (0,1) makes x,y the panel's top-left corner. ContentSize must be set before
		/// CreatePanels, because the background scale and the content node size are taken from it.
		/// </summary>
		public EquipmentDetailsPanel(float width, float height, float x, float y)
		{
			ContentSize = new CCSize(width, height);
			AnchorPoint = new CCPoint(0, 1);
			Position = new CCPoint(x, y);
			CascadeOpacityEnabled = true;

			CreatePanels();
		}

		/// <summary>
		/// Each call throws away the previous contents and builds new ones, so it is also how the
		/// panel refreshes after the item's state changes.
		/// </summary>
		public void SetCurrentItem(GameCardEquipment item, EquipmentDetailsModes detailMode, Boolean isActionDisabled)
		{
			CurrentItem = item;
			DetailMode = detailMode;
			IsActionDisabled = isActionDisabled;

			CreateContents();
		}

		private void CreatePanels()
		{
			var panelBG = new CCSprite(UIHelper.CI("backgrounds/bg-scroll-big"));
			// Scales the background separately on each axis so it fills the panel exactly, even if
			// its aspect ratio differs.
			panelBG.ScaleX = ContentSize.Width / panelBG.ContentSize.Width;
			panelBG.ScaleY = ContentSize.Height / panelBG.ContentSize.Height;
			panelBG.AnchorPoint = new CCPoint(0, 0);
			AddChild(panelBG);

			contentsPanel = new CCNodeRGBA();
			contentsPanel.ContentSize = ContentSize;
			contentsPanel.AnchorPoint = new CCPoint(0, 0);
			contentsPanel.CascadeOpacityEnabled = true;
			AddChild(contentsPanel);
		}

		private void CreateContents()
		{
			// Clears the previous item's nodes. Passing true also runs cleanup on them, stopping
			// their running actions such as an unfinished fade.
			contentsPanel.RemoveAllChildrenWithCleanup(true);

			// With a null item the content node stays empty and only the background shows.
			if (CurrentItem != null)
			{
				// 14% margins on each side leave 72% of the width for content; a 500-wide panel
				// gives margin 70 and contentWidthMax 360.
				var margin = ContentSize.Width * 0.14f;
				var centerX = ContentSize.Width / 2;
				var contentY = ContentSize.Height * 0.9f;
				var contentWidthMax = ContentSize.Width - margin * 2;
				var titleHeightMax = ContentSize.Height * 0.05f;

				var itemTitle = new CCLabelBMFont(CurrentItem.Name ?? " ", "fonts/std-main-font-export.fnt");
				itemTitle.AnchorPoint = new CCPoint(0.5f, 1);
				// Uses the smaller of the two ratios so the title fits both limits. With a 720x40
				// label, a width limit of 360 and a height limit of 40, the ratios are 0.5 and 1,
				// so the scale is 0.5.
				itemTitle.Scale = System.Math.Min(contentWidthMax / itemTitle.ContentSize.Width, titleHeightMax / itemTitle.ContentSize.Height);
				itemTitle.Position = new CCPoint(centerX, contentY);
				itemTitle.Color = new CCColor3B(0, 0, 0);
				contentsPanel.AddChild(itemTitle);
				// contentY moves downward. Each block subtracts its reserved height plus a small
				// gap before the next one is placed.
				contentY -= titleHeightMax + ContentSize.Height * 0.015f;

				// The allowed-heroes line appears only in the two shop modes.
				if (this.DetailMode == EquipmentDetailsModes.BuyShopItem || this.DetailMode == EquipmentDetailsModes.SellShopItem)
				{
					var allowedHeroTitleWidth = ContentSize.Width * 0.8f;
					var allowedHeroTitleHeight = ContentSize.Height * 0.04f;
					var allowedHeroTitle = new CCLabelBMFontFit(CardsHelper.GetAllowedHeroesString(this.CurrentItem), "fonts/std-main-font-export.fnt", allowedHeroTitleWidth, allowedHeroTitleHeight);
					allowedHeroTitle.AnchorPoint = new CCPoint(0.5f, 1);
					allowedHeroTitle.Position = new CCPoint(centerX, contentY);
					allowedHeroTitle.Color = new CCColor3B(60, 0, 0);
					contentsPanel.AddChild(allowedHeroTitle);
					contentY -= allowedHeroTitleHeight + ContentSize.Height * 0.01f;
				}

				contentY -= ContentSize.Height * 0.01f;
				// The image cell is square, with its side the smaller of 24% of the width and 18%
				// of the height.
				var detailsImgSize = System.Math.Min(ContentSize.Width * 0.24f, ContentSize.Height * 0.18f);
				var detailsImgHolderBgMargin = detailsImgSize * 0.04f;
				var detailsImgLeft = margin;

				var detailsImg = new CCSprite(UIHelper.CI(this.CurrentItem.GetImageFileName()));
				// If the item sprite reports zero width it is left out, which also avoids dividing
				// by zero. The holder frame is still drawn.
				if (detailsImg.ContentSize.Width > 0)
				{
					// Insets the image by 4% of the cell on each side. With a 120 cell the inset
					// is 4.8, so the image is scaled to 110.4 wide.
					detailsImg.Scale = (detailsImgSize - detailsImgHolderBgMargin * 2) / detailsImg.ContentSize.Width;
					detailsImg.AnchorPoint = new CCPoint(0, 1);
					detailsImg.Position = new CCPoint(detailsImgLeft + detailsImgHolderBgMargin, contentY - detailsImgHolderBgMargin);
					contentsPanel.AddChild(detailsImg);
				}

				// Added after the image at the same z-order, so the holder is drawn on top of it.
				var detailsImgHolderBg = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
				detailsImgHolderBg.Scale = detailsImgSize / detailsImgHolderBg.ContentSize.Width;
				detailsImgHolderBg.AnchorPoint = new CCPoint(0, 1);
				detailsImgHolderBg.Position = new CCPoint(detailsImgLeft, contentY);
				contentsPanel.AddChild(detailsImgHolderBg);

				// The level requirement is shown only above level 1. It sits to the right of the
				// image, past a 5% gap, in whatever width remains before the right margin.
				if (CurrentItem.MinHeroLevel > 1)
				{
					detailsImgLeft += detailsImgSize + ContentSize.Width * 0.05f;
					var minLevelTitleHeightMax = ContentSize.Height * 0.15f;
					var minLevelTitleWidthMax = ContentSize.Width - detailsImgLeft - margin;

					var minLevelTitle = new CCLabelBMFontFit(XRes.itemRequiresLevel + " " + CurrentItem.MinHeroLevel, "fonts/std-main-font-export.fnt", minLevelTitleWidthMax, minLevelTitleHeightMax);
					minLevelTitle.Color = new CCColor3B(130, 0, 0);
					minLevelTitle.AnchorPoint = new CCPoint(0, 1);
					minLevelTitle.Position = new CCPoint(detailsImgLeft, contentY);
					contentsPanel.AddChild(minLevelTitle);
				}

				var detailsGoldIconHeight = detailsImgSize * 0.6f;
				var detailsValueHeight = detailsImgSize * 0.45f;
				var detailsValueAreaWidth = ContentSize.Width * 0.32f;
				var detailsValueAreaX = ContentSize.Width - margin;
				// Moves the cursor to the bottom of the image row. The amount and the gold icon
				// are bottom-anchored there and right-aligned from the right margin.
				contentY -= detailsImgSize;

				var detailsValueText = new CCLabelBMFontFit(this.GetItemAmount(), "fonts/std-main-font-export.fnt", detailsValueAreaWidth, detailsValueHeight);
				detailsValueText.AnchorPoint = new CCPoint(1f, 0f);
				detailsValueText.Position = new CCPoint(detailsValueAreaX, contentY);
				detailsValueText.Color = new CCColor3B(0, 0, 0);
				contentsPanel.AddChild(detailsValueText);
				// Moves the x position left by the rendered width of the amount plus a 1% gap, so
				// the icon's right edge sits just left of the number.
				detailsValueAreaX -= detailsValueText.ContentSizeInPixels.Width + ContentSize.Width * 0.01f;

				var detailsGoldIcon = new CCSprite(UIHelper.CI("controls/icon-gold"));
				detailsGoldIcon.Scale = detailsGoldIconHeight / detailsGoldIcon.ContentSize.Width;
				detailsGoldIcon.AnchorPoint = new CCPoint(1f, 0f);
				detailsGoldIcon.Position = new CCPoint(detailsValueAreaX, contentY);
				contentsPanel.AddChild(detailsGoldIcon);
				contentY -= ContentSize.Height * 0.01f;

				var diceParamMaxWidth = ContentSize.Width - margin * 2;
				var diceParamMaxHeight = ContentSize.Height * 0.15f;
				XQConsts.DiceTypes diceType;
				Boolean isIncrease = false;
				// effectParameters is the first non-empty dice list of the effect, or null when
				// there is none.
				var effectParameters = CurrentItem.Effect.GetDiceParameter(out diceType, out isIncrease);
				// The description's scale is taken from the rendered width of this sample string,
				// not from the description text, so every description in one layout shares a
				// single text size. The longer 21-character sample used when a dice row is present
				// gives smaller text than the 17-character one.
				var descrMarginString = new string('A', 3) + new string('a', 14);

				if (effectParameters != null)
				{
					// The dice panel is centered on contentY, so the cursor moves down half its
					// height before placement and the other half after.
					contentY -= diceParamMaxHeight / 2;

					if (string.IsNullOrWhiteSpace(CurrentItem.Description)) contentY -= ContentSize.Height * 0.04f;
					var diceParamX = ContentSize.Width / 2;
					
					// The "+" prefix is passed only for bonus dice lists, as reported through
					// isIncrease.
					var dicePanel = new StatsDicePanel(diceParamMaxWidth, diceParamMaxHeight, diceParamX, contentY, true, CurrentItem.HasSpecialEffect, (isIncrease ? "+" : null), diceType, effectParameters, CurrentItem.Special, false, CurrentItem.Effect.DefenseFixedValueAbsolute);
					// Fits the dice panel inside its box while keeping its aspect ratio.
					dicePanel.Scale = System.Math.Min(diceParamMaxWidth / dicePanel.ContentSize.Width, diceParamMaxHeight / dicePanel.ContentSize.Height);
					dicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
					dicePanel.Position = new CCPoint(diceParamX, contentY);
					contentsPanel.AddChild(dicePanel);

					contentY -= diceParamMaxHeight / 2;
					descrMarginString = new string('A', 5) + new string('a', 16);
				}
				else
				{
					// Without a dice row only a 3% gap is left before the description.
					contentY -= ContentSize.Height * 0.03f;
				}

				if (!string.IsNullOrWhiteSpace(CurrentItem.Description))
				{
					contentY -= ContentSize.Height * 0.03f;
					Single descrMargin = ContentSize.Width * 0.12f;
					var descrWidthMax = ContentSize.Width - descrMargin * 2;
					centerX = ContentSize.Width / 2;
					
					var descrTitleMargin = new CCLabelBMFont(descrMarginString, "fonts/std-spaced-font-export.fnt");
					// With a 500-wide panel, descrMargin is 60 and descrWidthMax is 380. If the
					// sample string renders 760 wide, every description is drawn at scale 0.5.
					var descrScale = descrWidthMax / descrTitleMargin.ContentSize.Width;

					var itemDescr = new CCLabelBMFont(UIHelper.FormatStringForUI(CurrentItem.Description), "fonts/std-spaced-font-export.fnt", descrWidthMax, CCTextAlignment.Center);
					itemDescr.AnchorPoint = new CCPoint(0.5f, 1);
					itemDescr.Scale = descrScale;
					itemDescr.Position = new CCPoint(centerX, contentY);
					itemDescr.Color = new CCColor3B(0, 0, 0);
					contentsPanel.AddChild(itemDescr);
				}

				// No button is created when the action is disabled or the shop rules forbid it.
				if (this.IsActionEnabled())
				{
					// The fallback of a single space keeps the label text non-empty if no mode
					// matches.
					var actionButtonText = " ";

					if (DetailMode == EquipmentDetailsModes.EquippedItem) actionButtonText = XRes.itemUnequip;
					else if (DetailMode == EquipmentDetailsModes.InventoryItem) actionButtonText = XRes.itemEquip;
					else if (DetailMode == EquipmentDetailsModes.BuyShopItem) actionButtonText = XRes.itemPurchase;
					else if (DetailMode == EquipmentDetailsModes.SellShopItem) actionButtonText = XRes.itemSell;

					var actionButtonWidth = ContentSize.Width * 0.7f;
					var actionButtonHeight = ContentSize.Height * 0.16f;

					centerX = ContentSize.Width / 2;
					// The button ignores the layout cursor. Its bottom edge is fixed at 10% of the
					// height: with a height of 800 the button is 128 tall and centered at 80 + 64
					// = 144.
					contentY = ContentSize.Height * 0.1f + actionButtonHeight / 2;
					var actionButton = UIHelper.CreateFixedSizeButton("controls/button-std", actionButtonWidth, actionButtonHeight, centerX, contentY, actionButtonText);
					// A rebuild subscribes to a new button. The old button goes away with the
					// cleared content node, so taps are not handled twice.
					actionButton.OnButtonTap += new CCButtonTapDelegate(buttonAction_OnButtonTap);
					contentsPanel.AddChild(actionButton);
				}

				// Starts the rebuilt contents fully transparent and fades them in over 0.6
				// seconds. Cascading opacity carries the fade to every child.
				contentsPanel.Opacity = 0;
				var fadeTo = new CCFadeIn(0.6f);
				contentsPanel.RunAction(fadeTo);
			}
		}

		/// <summary>
		/// Sell mode shows the value from GetSellCost and every other mode shows GoldCost. The
		/// "#,##0" format adds the current culture's group separators, so 12345 becomes "12,345"
		/// under en-US.
		/// </summary>
		private String GetItemAmount()
		{
			var amount = 0;

			if (this.DetailMode == EquipmentDetailsModes.SellShopItem)
			{
				amount = this.CurrentItem.GetSellCost();
			}
			else
			{
				amount = this.CurrentItem.GoldCost;
			}
			return amount.ToString("#,##0");
		}

		/// <summary>
		/// The disabled flag overrides everything else. In sell mode the item must be sellable, in
		/// buy mode purchasable, and the equipped and inventory modes are enabled otherwise.
		/// </summary>
		private Boolean IsActionEnabled()
		{
			if (this.IsActionDisabled) return false;
			else if (this.DetailMode == EquipmentDetailsModes.SellShopItem) return this.CurrentItem.IsSellable;
			else if (this.DetailMode == EquipmentDetailsModes.BuyShopItem) return this.CurrentItem.IsPurchasable;
			else return true;
		}

		#region Events Handling

		/// <summary>
		/// Checks CurrentItem as well as the subscriber list, so a tap after the item is cleared
		/// raises nothing.
		/// </summary>
		void buttonAction_OnButtonTap(object sender)
		{
			if (ActionTapped != null && CurrentItem != null)
			{
				ActionTapped(this.CurrentItem, this.DetailMode);
			}
		}
		#endregion
	}
}
