/*
 * Builds one slot of the item grid, centred on its own origin. Every slot gets a holder frame. A
 * slot with a card also gets a tappable icon, a hidden highlight, and optional overlays for spell
 * level, gray-out, equipped state and quantity. Tapping the icon raises ItemTapped with the slot's
 * flat index, and the owning list then sets IsSelected to show or hide the highlight. Empty slots
 * have no icon button and no highlight, so they never raise ItemTapped.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
  public class GameItemsListPaneltem : CCNode
  {
    public delegate void ItemTappedDelegate(int idx);
    public event ItemTappedDelegate ItemTapped;

    public LevelCharacter Hero;
    public int ItemIndex;
    private CCSprite iconSelected;
    
    private bool _isSelected;
    /// <summary>
    /// The setter acts only on a real change. The constructor sets this after CreateContents, so
    /// iconSelected already exists. Since the field starts false and the sprite starts hidden,
    /// passing false needs no update.
    /// </summary>
    public bool IsSelected
    {
      get { return this._isSelected; }
      set
      { 
        if (this._isSelected != value)
        {
          this._isSelected = value;
          this.UpdateSelected();
        }
      }
    }

    public GameItemsListPaneltem(LevelCharacter hero, GameCard item,
      CCSize itemSize,
      int idx, bool isSelected, 
      bool isGrayed,
      bool isEquippedShown)
    {
      this.Hero = hero;

      this.ItemIndex = idx;
      this.CreateContents(item, itemSize, idx, isGrayed, isEquippedShown);

      this.IsSelected = isSelected;
    }

    private void UpdateSelected()
    {
      // iconSelected stays null for empty slots.
      if (this.iconSelected != null)
      {
         this.iconSelected.Visible = this._isSelected;
      }
    }

    private void CreateContents(GameCard item, CCSize itemSize, int idx, bool isGrayed, bool isEquippedShown)
    {
      // Icon panel
      try
      {
        this.ContentSize = itemSize;

        float posX = 0, posY = 0;
        if (item != null)
        {
          // The highlight is 1.4 times the tile width, so it spreads past the tile edges. It is
          // added first so that it draws beneath the icon.
          float iconSelectedSize = itemSize.Width * 1.4f;
          this.iconSelected = new CCSprite(UIHelper.CI("controls/icon-highlight"));
          this.iconSelected.ScaleX = iconSelectedSize / this.iconSelected.ContentSize.Width;
          this.iconSelected.ScaleY = iconSelectedSize / this.iconSelected.ContentSize.Height;
          this.iconSelected.AnchorPoint = new CCPoint(0.5f, 0.5f);
          this.iconSelected.Position = new CCPoint(posX, posY);
          this.iconSelected.Visible = false;
          this.AddChild(this.iconSelected);

          CDControlButton iconItem = UIHelper.CreateSquareSizeButton(item.GetImageFileName(), itemSize.Width, posX, posY);
          iconItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
          iconItem.ZoomOnTouchDown = false;
          iconItem.OnButtonTap += new CCButtonTapDelegate(iconItem_OnButtonTap);
          iconItem.TouchPriority = -150;
          this.AddChild(iconItem);

          // Spell level
          if (item is GameCardSpell)
          {
            float innerWidth = itemSize.Width * 0.5f;
            float innerHeight = itemSize.Height * 0.28f;
            // The spell level is anchored at its top-right corner, 0.45 width and 0.48 height from
            // the centre, and is fitted into half the width and 28% of the height.
            float labelX = itemSize.Width * 0.45f;
            float labelY = itemSize.Height * 0.48f;
            CCLabelBMFontFit label = new CCLabelBMFontFit((((GameCardSpell)item).SpellLevel).ToString(),
                "fonts/std-main-font-export.fnt", innerWidth, innerHeight);
            label.AnchorPoint = new CCPoint(1, 1);
            label.Position = new CCPoint(labelX, labelY);
            label.Color = new CCColor3B(245, 210, 70);
            this.AddChild(label);
          }

          if (isGrayed)
          {
            // A black square at opacity 150 of 255 dims the icon when the card is grayed out.
            CCSprite otherItem = new CCSprite(UIHelper.CI("backgrounds/bg-black"));
            otherItem.ScaleX = itemSize.Width / otherItem.ContentSize.Width;
            otherItem.ScaleY = itemSize.Height / otherItem.ContentSize.Height;
            otherItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
            otherItem.Position = new CCPoint(posX, posY);
            otherItem.Opacity = 150;
            this.AddChild(otherItem);
          }
        }

        // Holder
        CCSprite holderItem = new CCSprite("controls/icon-holder");
        // The holder is added after the icon and the dim overlay, at the same z order, so it is
        // drawn over them.
        holderItem.ScaleX = itemSize.Width / holderItem.ContentSize.Width;
        holderItem.ScaleY = itemSize.Height / holderItem.ContentSize.Height;
        holderItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
        holderItem.Position = new CCPoint(posX, posY);
        this.AddChild(holderItem);

        if (item != null)
        {
          // Equipped
          if (isEquippedShown && item is GameCardEquipment)
          {
            // The cast to Hero happens only when IsHero is true, so other characters never show
            // the equipped marker.
            if (this.Hero.IsHero)
            {
              if (((Hero)this.Hero).IsEquipped((GameCardEquipment) item))
              {
                // The marker is 60% of the tile width, with its bottom-right corner at (0.6w,
                // -0.6h). This places it past the tile's lower-right edge.
                float width = itemSize.Width * 0.6f;
                posX = itemSize.Width * 0.6f;
                posY = -itemSize.Height * 0.6f;
                CCSprite equippedItem = new CCSprite("controls/icon-equipped");
                equippedItem.Scale = width / equippedItem.ContentSize.Width;

                equippedItem.AnchorPoint = new CCPoint(1f, 0f);
                equippedItem.Position = new CCPoint(posX, posY);
                this.AddChild(equippedItem);
              }
            }
          }
        }

        // Quantity
        if (item != null && item is GameCardItem)
        {
          GameCardItem itemCard = (GameCardItem)item;
          // The quantity is shown only when it is above zero.
          if (itemCard.CardsQuantity > 0)
          {
            float width = itemSize.Width * 0.8f;
            float height = itemSize.Height * 0.4f;
            posX = 0;
            posY = -itemSize.Height * 0.49f;
            CCLabelBMFontFit quantityLabel = new CCLabelBMFontFit(itemCard.CardsQuantity.ToString(),
                "fonts/std-main-font-export.fnt",
                width, height, CCTextAlignment.Center);
            quantityLabel.AnchorPoint = new CCPoint(0.5f, 0f);
            quantityLabel.Position = new CCPoint(posX, posY);
            this.AddChild(quantityLabel, 1);

            // The shadow is offset 1% right and 1% down and copies the fitted label's scale. At z
            // 0 it draws under the label at z 1.
            posX = itemSize.Width * 0.01f;
            posY = -itemSize.Height * 0.5f;
            CCLabelBMFontFit labelShadow = new CCLabelBMFontFit(itemCard.CardsQuantity.ToString(),
                "fonts/std-main-font-export.fnt",
                width, height, CCTextAlignment.Center);
            labelShadow.Scale = quantityLabel.Scale;
            labelShadow.AnchorPoint = new CCPoint(0.5f, 0f);
            labelShadow.Position = new CCPoint(posX, posY);
            labelShadow.Color = new CCColor3B(0, 0, 0);
            this.AddChild(labelShadow, 0);
          }
        }
      }
      catch (Exception ex)
      {
        // On an error the message is only logged, and the tile keeps whatever was built before the
        // failure.
        CCLog.Log("Error: " + ex);
      }
    }

    private void iconItem_OnButtonTap(object sender)
    {
      if (this.ItemTapped != null)
      {
        this.ItemTapped(this.ItemIndex);
      }
    }
  }
}
