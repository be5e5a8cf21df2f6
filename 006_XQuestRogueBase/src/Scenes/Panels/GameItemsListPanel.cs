/*
 * Shows game cards in a vertical CCTableView grid of four cards per row, for inventory and market
 * screens. A SetCurrentMode overload stores the list type and merges the given cards into one
 * GameCard list, with consumables first and then equipment or spells. It then pads that list with
 * null empty slots and reloads the table. The panel is its own data source and delegate, and each
 * row cell keeps one child node that is refilled with GameItemsListPaneltem tiles. Tapping a tile
 * sets selectedIndex, refreshes the highlights in the built cells, and raises the two tap events.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Common;
using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
  public class GameItemsListPanel : CCNode, ICCTableViewDataSource, ICCTableViewDelegate, ICCScrollViewDelegate
  {
    private const int ITEMS_PER_ROW = 4;
	  private const int MIN_ROWS = 5;
    public delegate void ItemCardTappedDelegate(GameCard card);
    public delegate void ItemIndexTappedDelegate(int idx);
    public event ItemCardTappedDelegate ItemCardTapped;
    public event ItemIndexTappedDelegate ItemIndexTapped;

    public LevelCharacter Hero;
    public enum ItemsListTypes { InventoryConsumables, InventoryEquipment, InventorySpells, MarketEquipmentPurchase, MarketEquipmentSell, MarketSpellsPurchase, MarketSpellsSell };
    private ItemsListTypes listType;
    private List<GameCard> items;
    private CCTableView listPanel;
    private CCSize listItemSize;
    private CCSize listSingleItemSize;
    private float listItemMarginX;
    private float listItemMarginY;
    /// <summary>
    /// A flat index into items, not a row index. -1 means nothing is selected.
    /// </summary>
    private int selectedIndex;

    public GameItemsListPanel(LevelCharacter hero, float width, float height, float x, float y)
    {
      this.Hero = hero;
      this.ContentSize = new CCSize(width, height);
      this.Position = new CCPoint(x, y);

      this.selectedIndex = -1;

      this.CreateContents();
    }

    public void SetCurrentMode(ItemsListTypes listType, List<GameCardItem> origItems)
    {
      // The list type must be set before SetItems, because PrepareItems reads it to choose the
      // padding rule.
      this.listType = listType;

      this.SetItems(origItems);
      this.LoadItemsList();
    }

    public void SetCurrentMode(ItemsListTypes listType, List<GameCardEquipment> origEquips, List<GameCardItem> origItems)
    {
      this.listType = listType;

      this.SetItems(origEquips, origItems);
      this.LoadItemsList();
    }

    public void SetCurrentMode(ItemsListTypes listType, List<GameCardSpell> origSpells, List<GameCardItem> origItems)
    {
      this.listType = listType;

      this.SetItems(origSpells, origItems);
      this.LoadItemsList();
    }

    public void SetItems(List<GameCardItem> origItems)
    {
      // Unlike the other overloads, this one has no null check, so origItems must not be null.
      items = new List<GameCard>();
      foreach (GameCardItem item in origItems)
      {
        items.Add((GameCard)item);
      }

      this.PrepareItems();
    }

    public void SetItems(List<GameCardEquipment> origEquips, List<GameCardItem> origItems)
    {
      items = new List<GameCard>();

      if (origItems != null)
      {
        foreach (GameCardItem item in origItems)
        {
          items.Add((GameCard)item);
        }
      }

      // origEquips must not be null. Consumable cards are added first, so they come before the
      // equipment.
      foreach (GameCardEquipment equip in origEquips)
      {
        items.Add((GameCard)equip);
      }

      this.PrepareItems();
    }

    public void SetItems(List<GameCardSpell> origSpells, List<GameCardItem> origItems)
    {
      items = new List<GameCard>();
      if (origItems != null)
      {
        foreach (GameCardItem item in origItems)
        {
          items.Add((GameCard)item);
        }
      }

      foreach (GameCardSpell spell in origSpells)
      {
        items.Add((GameCard)spell);
      }

      this.PrepareItems();
    }

    /// <summary>
    /// Consumables mode pads to max(hero capacity, count); for example, capacity 8 with 5 cards
    /// adds 3 nulls, and this count need not be a multiple of four. Other modes fill out the last
    /// row and then pad to at least 20 slots. For example, 9 cards get 3 nulls to reach 12 and then
    /// 8 more to reach 20, while 22 cards get 2 to reach 24 and no more.
    /// </summary>
    private void PrepareItems()
    {
      if (this.listType == ItemsListTypes.InventoryConsumables)
      {
        int itemsCount = Math.Max(Hero.GetCurrentMaxItemsCount(), items.Count);
        int missingCount = itemsCount - items.Count;
        if (missingCount > 0)
        {
          for (int i = 0; i < missingCount; i++)
          {
            items.Add(null);
          }
        }
      }
      else
      {
        int rowsCount;

        // Complete last row
        if (items.Count % ITEMS_PER_ROW != 0)
        {
          // Despite its name, rowsCount holds the number of empty slots missing from the last row.
          rowsCount = ITEMS_PER_ROW - (items.Count % ITEMS_PER_ROW);
          for(int i = 0; i < rowsCount; i++)
          {
            items.Add(null);
          }
        }

        // Complete total rows
        int minTotalCount = MIN_ROWS * ITEMS_PER_ROW;
        int missingCount = minTotalCount - items.Count;
        if (missingCount > 0)
        {
          for (int i = 0; i < missingCount; i++)
          {
            items.Add(null);
          }
        }
      }
    }

    private void LoadItemsList()
    {
      listPanel.ReloadData();
      // The highlight is cleared after the reload, so a selection from the previous content does
      // not carry over.
      UnselectAll();
    }

    public void RefreshList()
    {
      UIHelper.RefreshList(listPanel);
    }

    #region Creation methods

    private void CreateContents()
    {
      float totalWidth = this.ContentSize.Width;
      float totalHeight = this.ContentSize.Height;

      // Background
      CCSprite bgGradient = new CCSprite("controls/pnl-large");
      bgGradient.ScaleX = totalWidth / bgGradient.ContentSize.Width;
      bgGradient.ScaleY = totalHeight / bgGradient.ContentSize.Height;
      bgGradient.AnchorPoint = new CCPoint(0, 0);
      bgGradient.Position = new CCPoint(0, 0);
      this.AddChild(bgGradient);

      float posX, posY;

      // List
      posX = totalWidth * 0.07f;
      // The same absolute padding, 7% of the width, is used on every side.
      posY = posX;
      this.listItemMarginX = totalWidth * 0.03f;
      this.listItemMarginY = this.listItemMarginX;

      // Four tiles share the inner width together with five gaps: one before each tile and one
      // after the last. For example, a width of 400 gives padding 28 and margin 12, so (400 - 56 -
      // 60) / 4 = 71.
      float itemWidth = (totalWidth - posX * 2 - this.listItemMarginX * 5) / 4;

      float width = totalWidth - posX * 2;
      float height = totalHeight - posY * 2;

      this.listSingleItemSize = new CCSize(itemWidth, itemWidth);
      // A row spans the full list width. Its height is one tile plus one margin, using the
      // horizontal margin.
      this.listItemSize = new CCSize(width, this.listSingleItemSize.Height + this.listItemMarginX);

      this.listPanel = new CCTableView(this, new CCSize(width, height));
      this.listPanel.Direction = CCScrollViewDirection.Vertical;
      this.listPanel.Delegate = this;
      this.listPanel.VerticalFillOrder = CCTableViewVerticalFillOrder.FillTopDown;
      this.listPanel.ClippingToBounds = true;
      this.listPanel.Position = new CCPoint(posX, posY);
      this.listPanel.TouchPriority = -200;
      this.AddChild(this.listPanel);
    }

    public CCSize TableCellSizeForIndex(CCTableView table, int idx)
    {
      return this.listItemSize;
    }

    public CCTableViewCell TableCellAtIndex(CCTableView table, int idx)
    {
      // Recycled cells already hold the row node as their first child. That node is emptied and
      // refilled, because the cell may now show a different row.
      CCTableViewCell cell = table.DequeueCell();

      if (cell == null)
      {
        cell = new CCTableViewCell();

        CCNode itemPanel = new CCNode();
        // The row node sits at half the row height, and tiles sit at y 0 with a centre anchor, so
        // tiles are centred vertically.
        itemPanel.Position = new CCPoint(0, this.listItemSize.Height / 2);
        itemPanel.AnchorPoint = new CCPoint(0, 0.5f);
        CreateRowItems(itemPanel, idx);
        cell.AddChild(itemPanel);
      }
      else
      {
        CCNode itemPanel = cell.Children[0];
        itemPanel.RemoveAllChildrenWithCleanup(true);

        CreateRowItems(itemPanel, idx);
      }

      return cell;
    }

    private void CreateRowItems(CCNode itemPanel, int idx)
    {
      try
      {
        // The first tile's centre is one margin plus half a tile from the left, and each next tile
        // moves one tile plus one margin. With 71 and 12 the centres are 47.5, 130.5, 213.5 and
        // 296.5.
        float x = this.listItemMarginX + this.listSingleItemSize.Width / 2;
        float y = 0;

        int firstIdx = idx * ITEMS_PER_ROW;
        // Clamping is needed because in consumables mode the last row can be partial.
        int lastIdx = Math.Min(firstIdx + ITEMS_PER_ROW, items.Count);
        for (int i = firstIdx; i < lastIdx; i++)
        {
          bool isGrayed = false;

          if (items[i] != null)
          {
            if (this.listType == ItemsListTypes.MarketEquipmentPurchase ||
              this.listType == ItemsListTypes.MarketSpellsPurchase)
            {
                // In purchase modes, a card is grayed out when the player's gold is below its
                // cost. Empty slots are never grayed.
                isGrayed = XQContext.Slot.LevelStatus.PlayerGold < items[i].GoldCost;
            }
          }

          // The last argument turns on the equipped marker only for inventory equipment and market
          // sell lists.
          GameItemsListPaneltem item = new GameItemsListPaneltem(Hero,
            items[i], 
            this.listSingleItemSize,
            i,
            i == selectedIndex,
            isGrayed,
            this.listType == ItemsListTypes.InventoryEquipment ||
              this.listType == ItemsListTypes.MarketEquipmentSell);
          item.Position = new CCPoint(x, y);
          // Each new tile subscribes here. Old tiles on a recycled row were removed with cleanup
          // just before.
          item.ItemTapped += new GameItemsListPaneltem.ItemTappedDelegate(item_ItemTapped);
          itemPanel.AddChild(item);

          x += this.listSingleItemSize.Width + this.listItemMarginX;
        }

      }
      catch (Exception ex)
      {
        XQHelper.HandleCommonError(ex, this);
      }
    }

    private void item_ItemTapped(int idx)
    {
      try
      {
        this.selectedIndex = idx;
        this.UpdateSelectedIndex();

        if (this.ItemCardTapped != null)
        {
          // Empty padding slots do not raise ItemCardTapped, but they still become selected and
          // still raise ItemIndexTapped.
          if (idx < items.Count && items[idx] != null)
          {
            this.ItemCardTapped(items[idx]);
          }
        }

        if (this.ItemIndexTapped != null)
        {
          this.ItemIndexTapped(idx);
        }
      }
      catch (Exception ex)
      {
        XQHelper.HandleCommonError(ex, this);
      }
    }

    public void UnselectAll()
    {
      this.selectedIndex = -1;
      this.UpdateSelectedIndex();
    }

    /// <summary>
    /// Selects only when the first slot holds a card, and raises the same events as a tap. Returns
    /// false for an empty list or an empty first slot.
    /// </summary>
    public bool SelectFirstItem()
    {
      if (items.Count > 0 && items[0] != null)
      {
        this.item_ItemTapped(0);
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Rows without a built cell give null and are skipped. They show the correct highlight when
    /// TableCellAtIndex rebuilds them from selectedIndex.
    /// </summary>
    private void UpdateSelectedIndex()
    {
      int n = this.NumberOfCellsInTableView(this.listPanel);

      for (int i = 0; i < n; i++)
      {
        CCTableViewCell cell = this.listPanel.CellAtIndex(i);
        if (cell != null && cell.Children.Count > 0)
        {
          CCNode itemPanel = cell.Children[0];

          // The cast in this loop assumes every child of a row node is a tile, which is how
          // CreateRowItems builds them.
          foreach (GameItemsListPaneltem o in itemPanel.Children)
          {
            o.IsSelected = o.ItemIndex == this.selectedIndex;
          }
        }
      }
    }

    /// <summary>
    /// Rows = ceil(count / 4), so 10 cards give 3 rows. A null or empty list gives 0.
    /// </summary>
    public int NumberOfCellsInTableView(CCTableView table)
    {
      if (items != null && items.Count > 0)
      {
        int idx = items.Count / ITEMS_PER_ROW;
        if (items.Count % ITEMS_PER_ROW > 0)
        {
          // 1 piu' per le rimanenti
          idx++;
        }
        return idx;
      }

      return 0;
    }

    public void TableCellTouched(CCTableView table,
      CCTableViewCell cell)
    {
    }

    public void TableCellHighlight(CCTableView table,
      CCTableViewCell cell)
    {
    }

    public void TableCellUnhighlight(CCTableView table,
      CCTableViewCell cell)
    {
    }

    public void TableCellWillRecycle(CCTableView table,
      CCTableViewCell cell)
    {
    }

    public void ScrollViewDidScroll(CCScrollView view)
    {
    }

    public void ScrollViewDidZoom(CCScrollView view)
    {
    }

    #endregion

    public virtual bool IsTouchInside(CCTouch touch)
    {
      CCPoint touchPosition = touch.Location;
      // BoundingBox is in the parent's coordinates, so the touch is converted into that space
      // first.
      touchPosition = this.Parent.ConvertToNodeSpace(touchPosition);

      return this.BoundingBox.ContainsPoint(touchPosition);
    }

  }
}
