/*
 * Builds a vertically scrolling list of game cards and reports which card was tapped.
 * GameCardsListPanel sizes itself once from the window size and the card count. It then serves as
 * both data source and delegate of its CCTableViewCustom. For each requested index it builds a
 * CardsListPanelSpell for spell cards, or a CardsListPanelItem otherwise, and places it in a new
 * or recycled cell whose Tag holds the index. The last row is taller by a bottom padding, so the
 * cell size and the content placement must stay in step on that.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Cocos2D;
using CocosDenshion;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Panels;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameCardsListPanel<T> : CCLayer,	ICCTableViewDataSource, ICCTableViewDelegate where T : GameCard
	{

		public delegate void CardTappedDelegate(T item, int idx);

		public event CardTappedDelegate ItemTapped;

		/// <summary>
		/// The list is held by reference and read on demand for count and entries, but the panel's
		/// size is computed only once, in the constructor.
		/// </summary>
		List<T> items;

		CCTableViewCustom listPanel;
		CCSize listItemSize;
		float listItemMarginY;
		float paddingBottom;
		/// <summary>
		/// Set on the first tap that reaches a subscriber and never cleared, so the panel reports
		/// at most one tap in its lifetime.
		/// </summary>
		bool isClosing;

		public GameCardsListPanel(List<T> items)
		{
			this.items = items;
			CreateContents();
		}

		void CreateContents()
		{
			CCSize ws = CCDirector.SharedDirector.WinSize;

			float listPanelWidth = ws.Width*0.48f;
			float listPanelHeight = ws.Height;

			// The typeof test is exact, so only T equal to GameCardSpell gets the wider panel; a
			// subclass of it keeps 48%.
			if (typeof(T) == typeof(GameCardSpell))
			{
				listPanelWidth = ws.Width * 0.58f;
			}

			// Margin and row height are fractions of the window height: on a 480-high window a row
			// is 105.6 high and the margin 24.
			listItemMarginY = listPanelHeight * 0.05f;
			listItemSize = new CCSize(listPanelWidth, listPanelHeight*0.22f);
			paddingBottom = ws.Height * 0.01f;

			// Panel height shrinks to fit the cards, at 129.6 per card in the 480-high example.
			// Two cards give 259.2; four would need 518.4 and are capped at 480, so the table
			// scrolls. An empty list gives height 0.
			float requiredHeight = (listItemSize.Height+listItemMarginY)*items.Count;
			listPanelHeight = Math.Min(listPanelHeight, requiredHeight);


			this.ContentSize = new CCSize(listPanelWidth, listPanelHeight);
			listPanel = new CCTableViewCustom(this, ContentSize);
			listPanel.Direction = CCScrollViewDirection.Vertical;
			listPanel.Delegate = this;
			// TopDown fill puts index 0 at the top of the table.
			listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.TopDown;
			AddChild(listPanel);
		}

		/// <summary>
		/// The last row is paddingBottom taller, so the list ends with a gap. TableCellAtIndex
		/// raises that row's content by the same amount, leaving the gap beneath the card.
		/// </summary>
		public CCSize TableCellSizeForIndex(CCTableView table, int idx)
		{
			if (items != null && idx == items.Count - 1)
			{
				return new CCSize(listItemSize.Width, listItemSize.Height + paddingBottom);
			}
			else
			{
				return listItemSize;
			}
		}

		public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
		{
			// DequeueCell gives either a recycled cell still holding the previous row's node,
			// which is removed with cleanup, or null, in which case a new cell is made.
			CCTableViewCell cell = table.DequeueCell();
			T item = items[idx];

			if (cell == null)
			{
				cell = new CCTableViewCell();
			}
			else
			{
				cell.RemoveAllChildrenWithCleanup(true);
			}

			CCNode contentNode = null;
			// The row node type is chosen from the runtime type of the card, not from T.
			if (item is GameCardSpell)
			{
				GameCardSpell spell = item as GameCardSpell;
				contentNode = new CardsListPanelSpell(spell, idx, listItemSize);
			}
			else
			{
				GameCardItem it = item as GameCardItem;
				contentNode = new CardsListPanelItem(it, idx, listItemSize);
			}

			if (items != null && idx == items.Count - 1)
			{
				// Row nodes draw centred on their own origin, so placing them at half the row size
				// fills the cell; the last row is raised by paddingBottom to sit above the gap.
				contentNode.Position = new CCPoint(listItemSize.Width / 2f, paddingBottom+ listItemSize.Height / 2f);
			}
			else
			{
				contentNode.Position = new CCPoint(listItemSize.Width / 2f, listItemSize.Height / 2f);
			}
			cell.AddChild(contentNode);

			// The Tag maps the cell back to its entry in items when it is touched.
			cell.Tag = idx;

			return cell;
		}

		public int NumberOfCellsInTableView(CCTableView table)
		{
			if (items == null)
			{
				return 0;
			}
			else
			{
				return items.Count;
			}
		}

		public void TableCellTouched(CCTableView table, CCTableViewCell cell)
		{
			if (!isClosing)
			{
				// Without a subscriber the tap is dropped and isClosing stays false, so a later
				// subscriber can still receive one tap.
				if (ItemTapped != null)
				{
					isClosing = true;
					int idx = cell.Tag;
					ItemTapped(items[idx], idx);
				}
			}
		}

		public void TableCellHighlight(CCTableView table, CCTableViewCell cell)
		{

		}

		public void TableCellUnhighlight(CCTableView table, CCTableViewCell cell)
		{

		}

		public void TableCellWillRecycle(CCTableView table, CCTableViewCell cell)
		{

		}

		public void ScrollViewDidScroll(CCScrollView view)
		{

		}

		public void ScrollViewDidZoom(CCScrollView view)
		{

		}
	}
		


	/// <summary>
	/// Row node for item cards: a background stretched to the row, the icon in a holder at the
	/// left, the name, an optional description and an optional dice panel.
	/// </summary>
	public class CardsListPanelItem : CCNode
	{
		public CardsListPanelItem(GameCardItem item, int idx, CCSize itemSize)
		{
			CreateContents(item, idx, itemSize);
		}

		void CreateContents(GameCardItem item, int idx, CCSize itemSize)
		{
			ContentSize = itemSize;

			CCNode contents = new CCNode();
			contents.ContentSize = itemSize;
			contents.AnchorPoint = new CCPoint(0f, 0f);
			// The child is anchored bottom-left and shifted by minus half the size, so this node's
			// origin is the row's centre.
			contents.Position = new CCPoint(-itemSize.Width / 2f, -itemSize.Height / 2f);
			AddChild(contents);

			CCSprite bg = new CCSprite(UIHelper.CI("game/controls/item-info-bg"));
			// Separate X and Y scales stretch the background to the exact row size without keeping
			// its aspect ratio.
			bg.ScaleX = itemSize.Width / bg.ContentSize.Width;
			bg.ScaleY = itemSize.Height / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0f, 0f);
			contents.AddChild(bg);

			float x, y;

			// The holder frame takes 70% of the row height and the icon 85% of that, both sharing
			// one centre. For a 230 by 105.6 row: imgSize 73.92, icon 62.83, x = 23 + 36.96 =
			// 59.96.
			float imgSize = itemSize.Height * 0.7f;
			float imgIconSize = imgSize * 0.85f;

			x = itemSize.Width * 0.1f + imgSize/2f;
			y = itemSize.Height / 2f;
			CCSprite icon = new CCSprite(UIHelper.CI(item.GetImageFileName()));
			icon.Scale = imgIconSize / icon.ContentSize.Height;
			icon.AnchorPoint = new CCPoint(0.5f, 0.5f);
			icon.Position = new CCPoint(x, y);
			contents.AddChild(icon);

			CCSprite iconHolder = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
			iconHolder.Scale = imgSize / iconHolder.ContentSize.Height;
			iconHolder.AnchorPoint = new CCPoint(0.5f, 0.5f);
			iconHolder.Position = new CCPoint(x, y);
			contents.AddChild(iconHolder);

			float pad = itemSize.Width * 0.03f;

			// The text column starts right of the holder plus the pad and is 80% of the width
			// minus the holder and the pad.
			float textWidth = itemSize.Width * 0.8f - imgSize - pad;
			float nameHeight = itemSize.Height * 0.14f;

			x = x + (imgSize / 2f) + pad;
			y = itemSize.Height * 0.8f;
			// A null or empty name becomes a single space, so the label is never built from an
			// empty string.
			CCLabelBMFontFit labelName = new CCLabelBMFontFit(string.IsNullOrEmpty(item.Name) ? " " : item.Name, "fonts/" + XQConsts.MainFont, textWidth, nameHeight);
			labelName.AnchorPoint = new CCPoint(0f, 1f);
			labelName.Position = new CCPoint(x, y);
			labelName.Color = new CCColor3B(25, 25, 80);
			contents.AddChild(labelName);

			if (!String.IsNullOrWhiteSpace(item.Description))
			{
				y = itemSize.Height * 0.65f;

				// The scale is set so that a fixed 27-character sample spans textWidth. Every
				// description therefore gets the same glyph size, whatever its own length.
				CCLabelBMFont sampleText = new CCLabelBMFont(new string('A', 7) + new string('a',20), "fonts/" + XQConsts.SpacedFont);
				float descScale = textWidth / sampleText.ContentSize.Width;

				CCLabelBMFont labelDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(item.Description), "fonts/" + XQConsts.SpacedFont, textWidth);
				labelDesc.Scale = descScale;
				labelDesc.AnchorPoint = new CCPoint(0f, 1f);
				labelDesc.Position = new CCPoint(x, y);
				labelDesc.Color = new CCColor3B(15, 0, 0);
				contents.AddChild(labelDesc);
			}


			XQConsts.DiceTypes diceType;

			// GetDiceParameter returns the dice colours and sets diceType; null means the card
			// shows no dice panel.
			var diceColors = item.GetDiceParameter(out diceType);
			if (diceColors != null)
			{
				x = itemSize.Width * 0.7f;
				y = itemSize.Height * 0.45f;
				float px = itemSize.Width * 0.9f;
				float py = itemSize.Height * 0.09f;

				// Item cards always pass the "+" prefix. Spell cards pass it only when their
				// effect is magic.
				var stDice = new StatsDicePanel(x, y, px, py, false, false, "+", diceType,
					diceColors, null
					);
			
				stDice.AnchorPoint = new CCPoint(1f, 0f);
				contents.AddChild(stDice);
			}

		}
	}

	/// <summary>
	/// Row node for spell cards, laid out centred like CardsListPanelItem. A left column shows the
	/// magic cost and, for spells with a cast limit, the current cast count. The icon moves to 20%
	/// of the width to leave room for that column.
	/// </summary>
	public class CardsListPanelSpell : CCNode
	{
		public CardsListPanelSpell(GameCardSpell spell, int idx, CCSize itemSize)
		{
			CreateContents(spell, idx, itemSize);
		}

		void CreateContents(GameCardSpell spell, int idx, CCSize itemSize)
		{
			ContentSize = itemSize;

			CCNode contents = new CCNode();
			contents.ContentSize = itemSize;
			contents.AnchorPoint = new CCPoint(0f, 0f);
			contents.Position = new CCPoint(-itemSize.Width / 2f,-itemSize.Height / 2f);
			AddChild(contents);

			CCSprite bg = new CCSprite(UIHelper.CI("game/controls/item-info-bg"));
			bg.ScaleX = itemSize.Width / bg.ContentSize.Width;
			bg.ScaleY = itemSize.Height / bg.ContentSize.Height;
			bg.AnchorPoint = new CCPoint(0f, 0f);
			contents.AddChild(bg);

			float x, y;
			// Stat icons take the smaller of 6% of the width and 30% of the height, so they fit
			// wide rows as well as short ones.
			float statIconSize = Math.Min(itemSize.Width * 0.06f, itemSize.Height*0.3f);
			float statTextWidth = itemSize.Width * 0.08f;

			y = itemSize.Height * 0.85f;

			CCSprite iconMp = new CCSprite(UIHelper.CI("controls/stats-mp"));
			iconMp.Scale = statIconSize / iconMp.ContentSize.Height;
			iconMp.AnchorPoint = new CCPoint(0f, 1f);
			iconMp.Position = new CCPoint(statTextWidth, y);
			contents.AddChild(iconMp);

			// The value label sits just right of the icon and is centred on the icon's height,
			// both taken from the icon's ContentSizeInPixels.
			x = statTextWidth + iconMp.ContentSizeInPixels.Width + itemSize.Width * 0.01f;
			y = y - iconMp.ContentSizeInPixels.Height / 2f;

			float statFontWidth = itemSize.Width * 0.06f;
			float statFontHeight = iconMp.ContentSizeInPixels.Height*0.75f;

			CCLabelBMFontFit labelStatMp = new CCLabelBMFontFit(spell.MagicCost.ToString(), "fonts/" + XQConsts.MainFont, statFontWidth, statFontHeight);
			labelStatMp.AnchorPoint = new CCPoint(0f, 0.5f);
			labelStatMp.Position = new CCPoint(x, y);
			labelStatMp.Color = new CCColor3B(0, 0, 0);
			contents.AddChild(labelStatMp);


			// A CastMaxCount of zero or less hides the cast-count row entirely.
			if (spell.CastMaxCount > 0)
			{
				x = statTextWidth;
				y = itemSize.Height * 0.5f;
				CCSprite iconCount = new CCSprite(UIHelper.CI("controls/spell-stats-times"));
				iconCount.Scale = statIconSize / iconCount.ContentSize.Height;
				iconCount.AnchorPoint = new CCPoint(0f, 1f);
				iconCount.Position = new CCPoint(x, y);
				contents.AddChild(iconCount);
		
				x = x + iconCount.ContentSizeInPixels.Width + itemSize.Width * 0.01f;
				y = y - iconCount.ContentSizeInPixels.Height / 2f;

				CCLabelBMFontFit labelCount = new CCLabelBMFontFit(spell.CurrentCastCount.ToString(), "fonts/" + XQConsts.MainFont, statFontWidth, statFontHeight);
				labelCount.AnchorPoint = new CCPoint(0f, 0.5f);
				labelCount.Position = new CCPoint(x, y);
				labelCount.Color = new CCColor3B(0, 0, 0);
				contents.AddChild(labelCount);
			}



			float imgSize = itemSize.Height * 0.7f;
			float imgIconSize = imgSize * 0.85f;

			x = itemSize.Width * 0.2f + imgSize / 2f;
			y = itemSize.Height / 2f;
			CCSprite icon = new CCSprite(UIHelper.CI(spell.GetImageFileName()));
			icon.Scale = imgIconSize / icon.ContentSize.Height;
			icon.AnchorPoint = new CCPoint(0.5f, 0.5f);
			icon.Position = new CCPoint(x, y);
			contents.AddChild(icon);

			CCSprite iconHolder = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
			iconHolder.Scale = imgSize / iconHolder.ContentSize.Height;
			iconHolder.AnchorPoint = new CCPoint(0.5f, 0.5f);
			iconHolder.Position = new CCPoint(x, y);
			contents.AddChild(iconHolder);

			float pad = itemSize.Width * 0.015f;

			float textWidth = itemSize.Width * 0.7f - imgSize - pad;
			float nameHeight = itemSize.Height * 0.14f;

			x = x + (imgSize / 2f) + pad;
			y = itemSize.Height * 0.8f;
			// The spell level is appended to the name; a null name yields a leading space before
			// the level.
			CCLabelBMFontFit labelName = new CCLabelBMFontFit((spell.Name ?? "") + " " + spell.SpellLevel, "fonts/" + XQConsts.MainFont, textWidth, nameHeight);
			labelName.AnchorPoint = new CCPoint(0f, 1f);
			labelName.Position = new CCPoint(x, y);
			labelName.Color = new CCColor3B(25, 25, 80);
			contents.AddChild(labelName);

			if (!String.IsNullOrWhiteSpace(spell.Description))
			{
				y = itemSize.Height * 0.65f;

				CCLabelBMFont sampleText = new CCLabelBMFont(new string('A', 7) + new string('a', 20), "fonts/" + XQConsts.SpacedFont);
				float descScale = textWidth / sampleText.ContentSize.Width;

				CCLabelBMFont labelDesc = new CCLabelBMFont(UIHelper.FormatStringForUI(spell.Description), "fonts/" + XQConsts.SpacedFont, textWidth);
				labelDesc.Scale = descScale;
				labelDesc.AnchorPoint = new CCPoint(0f, 1f);
				labelDesc.Position = new CCPoint(x, y);
				labelDesc.Color = new CCColor3B(15,0,0);
				contents.AddChild(labelDesc);
			}


			XQConsts.DiceTypes diceType;
			bool isMagic = false;

			// Dice data comes from the spell's effect. isMagic chooses between the "+" prefix and
			// none.
			var diceColors = spell.Effect.GetDiceParameter(out diceType, out isMagic);
			if (diceColors != null)
			{
				x = itemSize.Width * 0.7f;
				y = itemSize.Height * 0.45f;
				float px = itemSize.Width * 0.9f;
				float py = itemSize.Height * 0.09f;

				var stDice = new StatsDicePanel(x, y, px, py, false, false,
					isMagic?"+":null, diceType,
					diceColors, null
				);

				stDice.AnchorPoint = new CCPoint(1f, 0f);
				contents.AddChild(stDice);
			}

		}
	}

}
