/*
 * Shows one game card item in a Cocos2D panel: its name and quantity, its image, an optional
 * description and dice stats, plus buttons that depend on a display mode. The constructor builds a
 * stretched background and an empty contents node once. SetCurrentItem stores the item and mode,
 * then calls CreateContents, which clears the contents node and lays the elements out from the top
 * down using a running y value derived from the panel size. Button taps raise UseItemTapped,
 * DropItemTapped or ActionTapped with the current item and mode. IsTouchInside lets a caller test
 * a touch against the enabled buttons.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
	public class GameItemDetailsPanel : CCNodeRGBA
	{
		#region Events & Delegates

		public delegate void UseItemTappedDelegate(GameCardItem item, GameItemDetailsModes detailMode);
		public event UseItemTappedDelegate UseItemTapped;

		public delegate void DropItemTappedDelegate(GameCardItem item, GameItemDetailsModes detailMode);
		public event DropItemTappedDelegate DropItemTapped;

		public delegate void ActionTappedDelegate(GameCardItem item, GameItemDetailsModes detailMode);
		public event ActionTappedDelegate ActionTapped;

		#endregion

		#region Properties

		/// <summary>
		/// Assigning these public fields directly does not rebuild the display; only SetCurrentItem
		/// triggers CreateContents.
		/// </summary>
		public GameCardItem CurrentItem;
		public GameItemDetailsModes DetailMode;
		#endregion

		#region Member vars

		/// <summary>
		/// Holds every per-item child, so CreateContents can clear them without touching the
		/// background sprite added before it.
		/// </summary>
		private CCNodeRGBA contentsPanel;

		/// <summary>
		/// These stay null until CreateContents runs in a mode that creates them.
		/// </summary>
		private CDControlButton btnUseItem;
		private CDControlButton btnDropItem;
		private CDControlButton btnBuySellItem;

		#endregion

		/// <summary>
		/// Anchor (0,1) makes (x, y) the panel's top-left corner, and cascading opacity lets fades
		/// reach the children.
		/// </summary>
		public GameItemDetailsPanel (float width, float height, float x, float y)
		{
			ContentSize = new CCSize (width, height);
			AnchorPoint = new CCPoint (0f, 1f);
			Position = new CCPoint (x, y);
			CascadeOpacityEnabled = true;

			CreatePanels ();
		}

		#region Public Methods

		/// <summary>
		/// Returns true only for a touch on a non-null, enabled button; any exception thrown by the
		/// checks is swallowed and gives false.
		/// </summary>
		public bool IsTouchInside (CCTouch touch)
		{
			try
			{
				if ((btnUseItem != null && btnUseItem.Enabled && btnUseItem.IsTouchInside (touch))
					|| (btnDropItem != null && btnDropItem.Enabled && btnDropItem.IsTouchInside (touch))
					|| (btnBuySellItem != null && btnBuySellItem.Enabled && btnBuySellItem.IsTouchInside (touch)))
				{
					return true;
				}
			} 
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// A null item leaves the contents node empty, because CreateContents clears it before
		/// testing the item.
		/// </summary>
		public void SetCurrentItem(GameCardItem item, GameItemDetailsModes detailMode)
		{
			CurrentItem = item;
			DetailMode = detailMode;
			CreateContents ();
		}

		#endregion


		#region Utility Methods

		private void CreatePanels()
		{
			var spriteBackground = new CCSprite(UIHelper.CI("controls/pnl-large"));

			// Stretches the background to the panel size; for example, a 400-wide panel over a
			// 200-wide sprite gives ScaleX 2.
			spriteBackground.ScaleX = ContentSize.Width / spriteBackground.ContentSize.Width;
			spriteBackground.ScaleY = ContentSize.Height / spriteBackground.ContentSize.Height;
			spriteBackground.AnchorPoint = new CCPoint(0f, 0f);
			AddChild(spriteBackground);

			contentsPanel = new CCNodeRGBA
			{
				ContentSize = ContentSize,
				AnchorPoint = new CCPoint(0f, 0f),
				CascadeOpacityEnabled = true
			};
			AddChild(contentsPanel);
		}

		private void CreateContents()
		{
			// Passing true also stops actions and scheduled work on the removed children.
			contentsPanel.RemoveAllChildrenWithCleanup(true);

			if (CurrentItem != null)
			{
				// setup reference values
				var fullSize = ContentSize;

				// All layout is proportional; for a 500-high panel currTop starts at 470 and
				// fontHeight is 30, so after the title currTop drops by 30 + 10 to 430.
				float leftMargin = ContentSize.Width * 0.08f;
				float centerX = ContentSize.Width / 2f;
				float currTop = ContentSize.Height * 0.94f;
				float fontWidth = ContentSize.Width - leftMargin * 2f;
				float fontHeight = ContentSize.Height * 0.06f;

				// title string display
				var staticDisplayString = !string.IsNullOrEmpty(CurrentItem.Name) ? CurrentItem.Name : " ";
				// A positive quantity is appended, giving a title such as "Potion (3)".
				if (CurrentItem.CardsQuantity > 0)
					staticDisplayString += " (" + CurrentItem.CardsQuantity + ")";

				var labelTitle = new CCLabelBMFontFit(staticDisplayString, "fonts/std-main-font-export.fnt", fontWidth, fontHeight, CCTextAlignment.Center)
				{
					AnchorPoint = new CCPoint(0.5f, 1f),
					Position = new CCPoint(centerX, currTop),
					Color = new CCColor3B(243, 213, 50)
				};
				contentsPanel.AddChild(labelTitle);
				// Move down for item image
				currTop -= fontHeight + ContentSize.Height * 0.02f;

				// item image
				float itemImageWidth = 0f;

				// item image display
				if (DetailMode == GameItemDetailsModes.SellShopItem || DetailMode == GameItemDetailsModes.BuyShopItem)
				{
					// In the shop modes the image is left-aligned at the margin, and the price is
					// drawn at the right.
					centerX = leftMargin;
					// The image is the smaller of a quarter of the width and a fifth of the
					// height; a 400x500 panel gives min(100, 100) = 100.
					itemImageWidth = Math.Min(ContentSize.Width * 0.25f, ContentSize.Height * 0.2f);
					var spriteImage = new CCSprite(UIHelper.CI(CurrentItem.GetImageFileName()));
					// An image with zero width is neither scaled nor added, which avoids dividing
					// by zero.
					if (spriteImage.ContentSize.Width > 0f)
					{
						spriteImage.Scale = itemImageWidth / spriteImage.ContentSize.Width;
						spriteImage.AnchorPoint = new CCPoint(0f, 1f);
						spriteImage.Position = new CCPoint(centerX, currTop);
						contentsPanel.AddChild(spriteImage);
					}

					// icon holder
					var spriteIconHolder = new CCSprite("controls/icon-holder");
					spriteIconHolder.Scale = itemImageWidth / spriteIconHolder.ContentSize.Width;
					spriteIconHolder.AnchorPoint = new CCPoint(0f, 1f);
					spriteIconHolder.Position = new CCPoint(centerX, currTop);
					contentsPanel.AddChild(spriteIconHolder);

					var costTextWidth = itemImageWidth * 0.55f;
					var costTextHeight = itemImageWidth * 0.43f;

					var costFontWidth = ContentSize.Width * 0.32f;
					centerX = ContentSize.Width - leftMargin;
					currTop -= itemImageWidth;

					var labelDisplayCost = new CCLabelBMFontFit (GetItemAmount (), "fonts/std-main-font-export.fnt", costFontWidth, costTextHeight)
					{
						AnchorPoint = new CCPoint (1f, 0f),
						Position = new CCPoint (centerX, currTop)
					};
					contentsPanel.AddChild (labelDisplayCost);

					// The cost label is right-anchored, so the icon's right edge moves left by the
					// label's pixel width plus a 1% gap to sit just before the number.
					centerX -= labelDisplayCost.ContentSizeInPixels.Width + ContentSize.Width * 0.01f;

					var spriteDisplayCostIcon = new CCSprite (UIHelper.CI("controls/icon-gold"));
					spriteDisplayCostIcon.Scale = costTextWidth / spriteDisplayCostIcon.ContentSize.Width;
					spriteDisplayCostIcon.AnchorPoint = new CCPoint (1f, 0f);
					spriteDisplayCostIcon.Position = new CCPoint (centerX, currTop);
					contentsPanel.AddChild (spriteDisplayCostIcon);

					currTop += itemImageWidth;
				}
				else
				{
					itemImageWidth = Math.Min(ContentSize.Width * 0.25f, ContentSize.Height * 0.2f);
					var spriteImage = new CCSprite(UIHelper.CI(CurrentItem.GetImageFileName()));
					if (spriteImage.ContentSize.Width > 0f)
					{
						spriteImage.Scale = itemImageWidth / spriteImage.ContentSize.Width;
						spriteImage.AnchorPoint = new CCPoint(0.5f, 1f);
						spriteImage.Position = new CCPoint(centerX, currTop);
						contentsPanel.AddChild(spriteImage);
					}

					var spriteIconHolder = new CCSprite("controls/icon-holder");
					spriteIconHolder.Scale = itemImageWidth / spriteIconHolder.ContentSize.Width;
					spriteIconHolder.AnchorPoint = new CCPoint(0.5f, 1f);
					spriteIconHolder.Position = new CCPoint(centerX, currTop);
					contentsPanel.AddChild(spriteIconHolder);
				}

				// Add/Calculate Description text
				// Move down for description text
				if (!string.IsNullOrWhiteSpace(CurrentItem.Description))
				{
					// The description starts below the image plus a 2% gap.
					currTop -= itemImageWidth + fullSize.Height * 0.02f;

					centerX = fullSize.Width * 0.5f;

					// first create a template for our size request
					var templateBMLabelWidth = string.Empty.PadLeft(5, 'A') + string.Empty.PadLeft(18, 'a');
					var templateBMLabel = new CCLabelBMFont(templateBMLabelWidth, "fonts/std-spaced-font-export.fnt");

					float scaleFactor = fontWidth / templateBMLabel.ContentSize.Width;

					// Create BMLabel and scale it to the template width
					var labelDescription = new CCLabelBMFont(UIHelper.FormatStringForUI(CurrentItem.Description), "fonts/std-spaced-font-export.fnt", fontWidth, CCTextAlignment.Center)
					{
						AnchorPoint = new CCPoint(0.5f, 1f),
						Scale = scaleFactor,
						Position = new CCPoint(centerX, currTop)
					};
					contentsPanel.AddChild(labelDescription);
				}

				// The dice panel sits at a fixed 42% of the height regardless of the description,
				// and it is added only when the item returns a dice parameter.
				var diceParameter = CurrentItem.GetDiceParameter(out XQConsts.DiceTypes diceType);

				if (diceParameter != null)
				{
					fontWidth = fullSize.Width - leftMargin * 2f;
					fontHeight = fullSize.Height * 0.18f;
					centerX = fullSize.Width * 0.5f;
					currTop = fullSize.Height * 0.42f;

					var statsDicePanel = new StatsDicePanel(fontWidth, fontHeight, centerX, currTop,
						false, false, "+", diceType, diceParameter, null);
					// Using the smaller ratio fits both dimensions while keeping the aspect ratio.
					statsDicePanel.Scale = Math.Min(fontWidth / statsDicePanel.ContentSize.Width, fontHeight / statsDicePanel.ContentSize.Height);
					statsDicePanel.AnchorPoint = new CCPoint(0.5f, 1f);

					contentsPanel.AddChild(statsDicePanel);

				}

				// The buttons are centred 6% above the bottom plus half their height; leftMargin
				// is reused here as the button's x centre.
				fontWidth = fullSize.Width * 0.43f;
				fontHeight = fullSize.Height * 0.15f;
				leftMargin = fullSize.Width / 2f;
				currTop = fullSize.Height * 0.06f + fontHeight / 2;

				// The OK button is wired to the use handler, so tapping it raises UseItemTapped;
				// WheelItem mode gets no button.
				if (DetailMode == GameItemDetailsModes.DisplayItem)
				{
					fontWidth = ContentSize.Width * 0.7f;
					btnUseItem = UIHelper.CreateFixedSizeButton("controls/button-std", fontWidth, fontHeight, leftMargin, currTop, XRes.stdOK);
					btnUseItem.OnButtonTap += btnUseItem_OnButtonTap;
					contentsPanel.AddChild(btnUseItem);
				}
				else if (DetailMode == GameItemDetailsModes.BuyShopItem)
				{
					fontWidth = ContentSize.Width * 0.7f;
					btnBuySellItem = UIHelper.CreateFixedSizeButton("controls/button-std", fontWidth, fontHeight, leftMargin, currTop, XRes.itemPurchase);
					btnBuySellItem.OnButtonTap += btnBuySellItem_OnButtonTap;
					contentsPanel.AddChild(btnBuySellItem);
				}
				else if (DetailMode == GameItemDetailsModes.SellShopItem)
				{
					fontWidth = ContentSize.Width * 0.7f;
					btnBuySellItem = UIHelper.CreateFixedSizeButton("controls/button-std", fontWidth, fontHeight, leftMargin, currTop, XRes.itemSell);
					btnBuySellItem.OnButtonTap += btnBuySellItem_OnButtonTap;
					contentsPanel.AddChild(btnBuySellItem);
				}
				else if (DetailMode == GameItemDetailsModes.InventoryItem)
				{
					if (!CurrentItem.IsUnusable)
					{
						// A usable item shows two buttons about the middle; with width 400 and
						// fontWidth 172, Use is centred at 208 + 86 = 294 and Drop at 192 - 86 =
						// 106, while an unusable item gets a single Drop button centred at 200.
						leftMargin = fullSize.Width * 0.52f + fontWidth / 2f;
						btnUseItem = UIHelper.CreateFixedSizeButton("controls/button-std", fontWidth, fontHeight, leftMargin, currTop, XRes.gameInventoryUse);
						btnUseItem.OnButtonTap += btnUseItem_OnButtonTap;
						contentsPanel.AddChild(btnUseItem);

						leftMargin = fullSize.Width * 0.48f - fontWidth / 2f;
					}
					else
					{
						btnUseItem = null;
					}

					btnDropItem = UIHelper.CreateFixedSizeButton("controls/button-std", fontWidth, fontHeight, leftMargin, currTop, XRes.gameInventoryDrop);
					btnDropItem.OnButtonTap += btnDropItem_OnButtonTap;
					contentsPanel.AddChild(btnDropItem);

					// fade in the panel
					contentsPanel.Opacity = 0;
					var actionFadeIn = new CCFadeIn(0.6f);
					contentsPanel.RunAction(actionFadeIn);
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Buy and sell both raise ActionTapped, so subscribers tell them apart by the mode
		/// argument.
		/// </summary>
		private void btnBuySellItem_OnButtonTap(object sender)
		{
			if (ActionTapped != null && CurrentItem != null)
			{
				ActionTapped(CurrentItem, DetailMode);
			}
		}

		private void btnDropItem_OnButtonTap(object sender)
		{
			if (DropItemTapped != null && CurrentItem != null)
			{
				DropItemTapped(CurrentItem, DetailMode);
			}
		}

		private void btnUseItem_OnButtonTap(object sender)
		{
			if (UseItemTapped != null && CurrentItem != null)
			{
				UseItemTapped(CurrentItem, DetailMode);
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Sell mode shows GetSellCost and every other mode shows GoldCost; "#,##0" adds group
		/// separators in the current culture, so 12345 prints as "12,345" under an English culture.
		/// </summary>
		private string GetItemAmount()
		{
			int resultInt = 0;

			if (DetailMode == GameItemDetailsModes.SellShopItem)
				resultInt = CurrentItem.GetSellCost (); 
			else
				resultInt = CurrentItem.GoldCost;

			return resultInt.ToString ("#,##0");
		}

		#endregion

		#region Enums

		public enum GameItemDetailsModes
		{
			InventoryItem,
			BuyShopItem,
			SellShopItem,
			DisplayItem,
			WheelItem
		}

		#endregion
	}
}
