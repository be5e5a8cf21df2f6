/*
 * Shows details of one equipment card inside a fixed-size panel and offers one action button whose
 * label depends on the display mode. The constructor builds a background sprite and an empty
 * contents node. Each SetCurrentItem call stores the item, mode and disabled flag, clears the
 * contents node and rebuilds it from top to bottom: name, icon, category, gold amount, optional
 * dice stats, description, level requirement and button. The contents then fade in. Tapping the
 * button raises ActionTapped with the item and mode, leaving the action itself to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Cocos2D;
using Zenvodor.Common.Cocos2d;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
	public class GameEquipmentDetailsPanel : CCNodeRGBA
	{
		public enum EquipmentDetailsModes
		{
			EquippedItem,
			InventoryItem,
			BuyShopItem,
			SellShopItem,
			DisplayItem,
		}

		public Hero Hero;
		public GameCardEquipment CurrentItem;
		public EquipmentDetailsModes DetailMode;
		public bool IsActionDisabled;

		private CCNodeRGBA contentsPanel;
		private CDControlButton btnAction;

		public delegate void ActionTappedDelegate(GameCardEquipment item, EquipmentDetailsModes detailMode);
		/// <summary>
		/// Backing delegate for the custom event accessors, combined and removed by hand. It is
		/// null while nothing is subscribed.
		/// </summary>
		private ActionTappedDelegate di;
		public event ActionTappedDelegate ActionTapped
		{
			add { di = (ActionTappedDelegate)Delegate.Combine(di, value); }
			remove { di = (ActionTappedDelegate)Delegate.Remove(di, value); }
		}

		/// <summary>
		/// Only the action button counts as a hit. Without a button, or if the check throws, the
		/// touch is reported as outside.
		/// </summary>
		public bool IsTouchInside(CCTouch touch)
		{
			try
			{
			if (btnAction != null && btnAction.IsTouchInside(touch)) { return true; }
			}
			catch { }
			return false;
		}

		public GameEquipmentDetailsPanel(Hero hero, float width, float height, float x, float y)
		{
			this.Hero = hero;
			ContentSize = new CCSize(width, height);
			AnchorPoint = new CCPoint(0f, 1f);
			Position = new CCPoint(x, y);
			CascadeOpacityEnabled = true;
			// Contents stay empty until SetCurrentItem is called.
			CreatePanels();
		}

		public void SetCurrentItem(GameCardEquipment item, EquipmentDetailsModes detailMode, bool isActionDisabled)
		{
			this.CurrentItem = item;
			this.DetailMode = detailMode;
			this.IsActionDisabled = isActionDisabled;
			CreateContents();
		}

		private void CreatePanels()
		{
			CCSprite backPanel = new CCSprite(UIHelper.CI("controls/pnl-large"));
			backPanel.ScaleX = ContentSize.Width / backPanel.ContentSize.Width;
			backPanel.ScaleY = ContentSize.Height / backPanel.ContentSize.Height;
			backPanel.AnchorPoint = new CCPoint(0f, 0f);
			AddChild(backPanel);

			contentsPanel = new CCNodeRGBA();
			contentsPanel.ContentSize = this.ContentSize;
			contentsPanel.AnchorPoint = new CCPoint(0f, 0f);
			contentsPanel.CascadeOpacityEnabled = true;
			AddChild(contentsPanel);
		}

		private void CreateContents()
		{
			// Removes the previous item's labels and button first; without this, successive items
			// would draw on top of each other. A null item leaves the panel empty.
			contentsPanel.RemoveAllChildrenWithCleanup(true);
			if (CurrentItem != null)
			{
				// nextPos is an 11%-of-width side margin. yPos starts at 94% of the height and is
				// decreased as rows are placed, since y grows upward.
				float nextPos = ContentSize.Width * 0.11f;
				float xPos = ContentSize.Width / 2f;
				float yPos = ContentSize.Height * 0.94f;
				float lblWidth = ContentSize.Width - (nextPos * 2f);
				float fontSize = ContentSize.Height * 0.06f;

				// An empty or null name is shown as a single space.
				CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(String.IsNullOrEmpty(CurrentItem.Name) ? " " : CurrentItem.Name, "fonts/std-main-font-export.fnt", lblWidth, fontSize, CCTextAlignment.Center);
				lblTitle.AnchorPoint = new CCPoint(0.5f, 1f);
				lblTitle.Position = new CCPoint(xPos, yPos);
				lblTitle.Color = new CCColor3B(243, 213, 50);
				contentsPanel.AddChild(lblTitle);

				yPos -= fontSize + (ContentSize.Height * 0.02f);
				xPos = nextPos;
				// Example: on a 400 by 600 panel, iconSize is min(100, 120) = 100.
				float iconSize = Math.Min(ContentSize.Width * 0.25f, ContentSize.Height * 0.2f);
				CCSprite imgIcon = new CCSprite(UIHelper.CI(CurrentItem.GetImageFileName()));
				// The icon is added only when its texture has a width, which keeps the scale
				// division from dividing by zero. The frame is drawn regardless.
				if (imgIcon.ContentSize.Width > 0f)
				{
					imgIcon.Scale = iconSize / imgIcon.ContentSize.Width;
					imgIcon.AnchorPoint = new CCPoint(0f, 1f);
					imgIcon.Position = new CCPoint(xPos, yPos);
					contentsPanel.AddChild(imgIcon);
				}
				CCSprite imgIconFrame = new CCSprite("controls/icon-holder");
				imgIconFrame.Scale = iconSize / imgIconFrame.ContentSize.Width;
				imgIconFrame.AnchorPoint = new CCPoint(0f, 1f);
				imgIconFrame.Position = new CCPoint(xPos, yPos);
				contentsPanel.AddChild(imgIconFrame);

				// The category label is right-aligned to the right margin and shares the icon's
				// top edge.
				xPos = ContentSize.Width - nextPos;
				fontSize = iconSize * 0.26f;
				float lblWidth2 = ContentSize.Width * 0.6f;
				CCLabelBMFontFit lblType = new CCLabelBMFontFit(CardsHelper.GetEquipmentCategoryName(CurrentItem.EquipmentCategory), "fonts/std-main-font-export.fnt", lblWidth2, fontSize);
				lblType.Color = new CCColor3B(0, 215, 218);
				lblType.AnchorPoint = new CCPoint(1f, 1f);
				lblType.Position = new CCPoint(xPos, yPos);
				contentsPanel.AddChild(lblType);

                float iconSize2 = iconSize * 0.55f;
                float fontSize2 = iconSize * 0.43f;
                float lblWidth3 = ContentSize.Width * 0.32f;
				xPos = ContentSize.Width - nextPos;
				// Moves to the bottom of the icon row. The gold amount is bottom-anchored and
				// right-aligned there.
				yPos -= iconSize;
				CCLabelBMFontFit lblValue = new CCLabelBMFontFit(GetItemAmount(), "fonts/std-main-font-export.fnt", lblWidth3, fontSize2);
				lblValue.AnchorPoint = new CCPoint(1f, 0f);
				lblValue.Position = new CCPoint(xPos, yPos);
				contentsPanel.AddChild(lblValue);
				// Places the gold icon to the left of the amount label: the label's width in
				// pixels plus a 1%-of-width gap.
				xPos -= lblValue.ContentSizeInPixels.Width + (ContentSize.Width * 0.01f);
				CCSprite goldIcon = new CCSprite(UIHelper.CI("controls/icon-gold"));
				goldIcon.Scale = iconSize2 / goldIcon.ContentSize.Width;
				goldIcon.AnchorPoint = new CCPoint(1f, 0f);
				goldIcon.Position = new CCPoint(xPos, yPos);
				contentsPanel.AddChild(goldIcon);

				yPos -= ContentSize.Height * 0.02f;
				xPos = nextPos;
				lblWidth = ContentSize.Width - (nextPos * 2f);
				float lblHeight = ContentSize.Height * 0.18f;
				XQConsts.DiceTypes diceType;
				bool autoFixed;
				// Returns null when the effect has no dice. The out values supply the dice type,
				// and autoFixed supplies a "+" prefix for the stats panel.
				var dice = CurrentItem.Effect.GetDiceParameter(out diceType, out autoFixed);
				// Used only to measure a width that sets the description's scale. The 17-character
				// sample becomes 26 characters when dice are shown, so the description is scaled
				// smaller in that case.
				String sampleDescText = new string('A', 3) + new string('a', 14);
				if (dice != null)
				{
					// Half of the 18%-high slot is subtracted before placing the panel and half
					// after, which centres the stats panel in that slot.
					yPos -= lblHeight / 2f;
					xPos = ContentSize.Width / 2f;
					StatsDicePanel diceDispPanel = new StatsDicePanel(lblWidth, lblHeight, xPos, yPos, true, CurrentItem.HasSpecialEffect, autoFixed ? "+" : null, diceType, dice, CurrentItem.Special, false, CurrentItem.Effect.DefenseFixedValueAbsolute);
					// Uniform scale that fits the stats panel inside lblWidth by lblHeight without
					// distorting it.
					diceDispPanel.Scale = Math.Min(lblWidth / diceDispPanel.ContentSize.Width, lblHeight / diceDispPanel.ContentSize.Height);
					diceDispPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
					diceDispPanel.Position = new CCPoint(xPos, yPos);
					contentsPanel.AddChild(diceDispPanel);
					yPos -= lblHeight / 2f;
					sampleDescText = new string('A', 6) + new string('a', 20);
				}
				else
				{
					yPos -= ContentSize.Height * 0.03f;
				}

				if (!String.IsNullOrWhiteSpace(CurrentItem.Description))
				{
					yPos -= ContentSize.Height * 0.03f;
					float lblMarginLR = ContentSize.Width * 0.08f;
					lblWidth = ContentSize.Width - (lblMarginLR * 2f);
					xPos = ContentSize.Width / 2f;

					CCLabelBMFont sampleDescLbl = new CCLabelBMFont(sampleDescText, "fonts/std-spaced-font-export.fnt");
					// The scale is chosen so that the sample string would exactly span lblWidth.
					float lblDescScaling = lblWidth / sampleDescLbl.ContentSize.Width;
					CCLabelBMFont lblDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(CurrentItem.Description), "fonts/std-spaced-font-export.fnt", lblWidth * 1f, CCTextAlignment.Center);
					lblDesc.AnchorPoint = new CCPoint(0.5f, 1f);
					lblDesc.Scale = lblDescScaling;
					lblDesc.Position = new CCPoint(xPos, yPos);
					contentsPanel.AddChild(lblDesc);
				}

				// The requirement shows when there is no hero or the hero's level is too low. It
				// sits at a fixed 21.5% of the height, just above the button area.
				if (Hero == null || Hero.CharLevel < CurrentItem.MinHeroLevel)
				{
					xPos = ContentSize.Width / 2f;
					yPos = ContentSize.Height * 0.215f;
					fontSize = ContentSize.Height * 0.06f;
					lblWidth = ContentSize.Width - (nextPos * 2f);
					CCLabelBMFontFit lblReqLabel = new CCLabelBMFontFit(String.Concat(XRes.itemRequiresLevel," ", CurrentItem.MinHeroLevel), "fonts/std-main-font-export.fnt", lblWidth, fontSize);
					lblReqLabel.Color = new CCColor3B(220, 0, 0);
					lblReqLabel.AnchorPoint = new CCPoint(0.5f, 0f);
					lblReqLabel.Position = new CCPoint(xPos, yPos);
					contentsPanel.AddChild(lblReqLabel);
				}

				String actionLabel;
				float btnWidth;
				float btnHeight;
				// Without a button, btnAction is set to null, so IsTouchInside then returns false.
				if (IsActionEnabled())
				{
					actionLabel = " ";
					if (DetailMode == EquipmentDetailsModes.EquippedItem) { actionLabel = XRes.itemUnequip; }
					else if (DetailMode == EquipmentDetailsModes.InventoryItem) { actionLabel = XRes.itemEquip; }
					else if (DetailMode == EquipmentDetailsModes.BuyShopItem) { actionLabel = XRes.itemPurchase; }
					else if (DetailMode == EquipmentDetailsModes.SellShopItem) { actionLabel = XRes.itemSell; }
					else if (DetailMode == EquipmentDetailsModes.DisplayItem) { actionLabel = XRes.stdOK; }
					btnWidth = ContentSize.Width * 0.7f;
					btnHeight = ContentSize.Height * 0.15f;
					xPos = ContentSize.Width / 2f;
					// Centre height chosen so the button's bottom edge sits 5% of the height above
					// the panel bottom.
					yPos = (ContentSize.Height * 0.05f) + (btnHeight / 2f);

					this.btnAction = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, xPos, yPos, actionLabel);
					// Each rebuild subscribes the handler to a new button.
					btnAction.OnButtonTap += new CCButtonTapDelegate(btnAction_OnButtonTap);
					contentsPanel.AddChild(btnAction);
				}
				else { this.btnAction = null; }

				// Opacity is reset to 0 and then fades to full over 0.6 seconds. The children fade
				// too because cascading opacity is enabled on contentsPanel.
				contentsPanel.Opacity = 0;
				CCFadeIn fadeA = new CCFadeIn(0.6f);
				contentsPanel.RunAction(fadeA);
			}
		}

		/// <summary>
		/// Sell mode shows the sell price and every other mode shows GoldCost. The "#,##0" format
		/// groups thousands, e.g. 12500 becomes "12,500" with the current culture's separator, and
		/// 0 stays "0".
		/// </summary>
		private String GetItemAmount()
		{
			int goldValue = 0;
			if (DetailMode == EquipmentDetailsModes.SellShopItem) { goldValue = CurrentItem.GetSellCost(); }
			else { goldValue = CurrentItem.GoldCost; }
			return goldValue.ToString("#,##0");
		}

		/// <summary>
		/// The disabled flag overrides everything. Sell, buy and inventory modes depend on the
		/// item. Equipped and display modes are always enabled.
		/// </summary>
		private bool IsActionEnabled()
		{
			if (IsActionDisabled) { return false; }
			if (DetailMode == EquipmentDetailsModes.SellShopItem) { return CurrentItem.IsSellable; }
			else if (DetailMode == EquipmentDetailsModes.BuyShopItem) { return CurrentItem.IsPurchasable; }
			else if (DetailMode == EquipmentDetailsModes.InventoryItem) { return CardsHelper.IsEquipmentEquippable(CurrentItem, Hero); }
			return true;
		}

		void btnAction_OnButtonTap(object sender)
		{
			// The event is raised only when there are subscribers and an item is set.
			if (di != null && CurrentItem != null) { di(CurrentItem, DetailMode); }
		}

	}
}
