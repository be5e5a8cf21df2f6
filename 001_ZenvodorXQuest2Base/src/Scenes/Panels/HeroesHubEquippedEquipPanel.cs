/*
 * Shows a row of eight square slots, one per equipment category, holding a hero's equipped items,
 * and reports which slot is picked. The panel builds a category-to-equipment map from the hero's
 * equipment list, then creates one item node per category from left to right, each maxWidth/8
 * wide. Tapping an item calls back into the panel's SelectCategory, which clears every selection,
 * marks that item and raises ItemTapped with its category and equipment. Each item switches which
 * background sprite is visible from two things: whether it holds equipment and whether it is
 * selected. UpdateAndSelectSlot reloads the map and pushes each entry into its existing item
 * before selecting a slot.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
    /// <summary>
    /// Holds the contents of equipped items for the Heroes hub
    /// </summary>
    public class HeroesHubEquippedEquipPanel : CCNodeRGBA
    {
        /// <summary>
        /// Handlers receive the slot's category and its equipment, which is null for an empty slot.
        /// </summary>
        public delegate void ItemTappedDelegate(XQConsts.EquipCategories equipCategory, GameCardEquipment item);

        // Events

        /// <summary>
        /// Raised when an equip button is tapped
        /// </summary>
        public event ItemTappedDelegate ItemTapped
        {
            // Handlers are combined into the private dl field, so SelectCategory can invoke them
            // directly.
            add { dl += value; }
            remove { dl -= value; }
        }

        // Members

        private ItemTappedDelegate dl;                                                                          // A local delegate copy

        /// <summary>
        /// After LoadItems it has a key for each of the eight categories, with null where nothing
        /// is equipped.
        /// </summary>
        Dictionary<XQConsts.EquipCategories, GameCardEquipment> equippedItems;
        /// <summary>
        /// Filled once in CreateContents with the item node for each key of equippedItems, and
        /// reused by later updates.
        /// </summary>
        Dictionary<XQConsts.EquipCategories, HeroesHubEquippedEquipPanelItem> buttons;

        // Selected hero
        private Hero hero;

        // Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public HeroesHubEquippedEquipPanel(Hero hero, float maxWidth, float x, float y)
            : base()
        {
            this.hero = hero;

            // A top-left anchor makes (x, y) the panel's top-left corner.
            AnchorPoint = new CCPoint(0.0f, 1.0f);
            Position = new CCPoint(x, y);
            // Lets an opacity change on the panel carry through to its children.
            CascadeOpacityEnabled = true;

            // LoadItems must run first, because CreateContents walks the keys of equippedItems.
            LoadItems();
            CreateContents(maxWidth);
        }

        private void LoadItems()
        {
            // A new dictionary is built on each call, starting with every category empty.
            equippedItems = new Dictionary<XQConsts.EquipCategories, GameCardEquipment>();
            // CreateContents places the slots left to right in the order these keys are
            // enumerated.
            equippedItems.Add(XQConsts.EquipCategories.Weapon, null);
            equippedItems.Add(XQConsts.EquipCategories.Armor, null);
            equippedItems.Add(XQConsts.EquipCategories.Shield, null);
            equippedItems.Add(XQConsts.EquipCategories.Gloves, null);
            equippedItems.Add(XQConsts.EquipCategories.Helmet, null);
            equippedItems.Add(XQConsts.EquipCategories.Boots, null);
            equippedItems.Add(XQConsts.EquipCategories.Accessories, null);
            equippedItems.Add(XQConsts.EquipCategories.Belt, null);

            if (hero != null && hero.Equipments != null)
            {
                foreach (var equipment in hero.Equipments)
                {
                    // Assigning through the indexer means that a later equipment of the same
                    // category replaces an earlier one.
                    equippedItems[equipment.EquipmentCategory] = equipment;
                }
            }
        }

        // Methods

        private void CreateContents(float maxWidth)
        {
            //-- 8 slots
            float lSquareWh = maxWidth / 8.0f;
            // Example: a maxWidth of 400 gives 50-unit squares and a 400x50 panel.
            ContentSize = new CCSize(maxWidth, lSquareWh);
            // Items are anchored at their center, so with 50-unit squares x runs 25, 75, 125 and
            // so on, up to 375 for the eighth slot.
            float x = lSquareWh / 2.0f;  // on first button x is on the center
            float y = lSquareWh / 2.0f;  // on first button y is on the center

            buttons = new Dictionary<XQConsts.EquipCategories, HeroesHubEquippedEquipPanelItem>();

            HeroesHubEquippedEquipPanelItem button;
            foreach (var key in equippedItems.Keys)
            {
                // Each item gets a reference to this panel so that its tap can call
                // SelectCategory.
                button = new HeroesHubEquippedEquipPanelItem(this, key, equippedItems[key], lSquareWh, x, y);
                AddChild(button);

                buttons[key] = button;

                // Moves one square to the right for the next slot.
                x += lSquareWh;
            }
        }

        /// <summary>
        /// Unselects all items
        /// </summary>
        public void UnselectAll()
        {
            // Setting IsSelected also refreshes that item's background sprites.
            foreach (HeroesHubEquippedEquipPanelItem button in buttons.Values)
                button.IsSelected = false;
        }

        /// <summary>
        /// Selects the first category of the panel (Weapon)
        /// </summary>
        public void SelectFirstCategory()
        {
            // Weapon is one of the keys created in CreateContents, so this lookup finds a slot.
            SelectCategory(buttons[XQConsts.EquipCategories.Weapon]);
        }

        /// <summary>
        /// Selects the category indicated
        /// </summary>
        public void SelectCategory(XQConsts.EquipCategories category)
        {
            // The dictionary indexer throws for a category that has no slot.
            SelectCategory(buttons[category]);
        }

        /// <summary>
        /// Selects a category item and calls the delegate
        /// </summary>
        public void SelectCategory(HeroesHubEquippedEquipPanelItem item)
        {
            // Clear the previous selected item
            UnselectAll();

            // Select button clicked
            item.IsSelected = true;

            // Call delegate
            if (dl != null)
            {
                // Handlers run whenever a selection is made, including selections made from code
                // such as SelectFirstCategory and UpdateAndSelectSlot, not only after a tap.
                dl(item.EquipCategory, item.Equip);
            }
        }

        /// <summary>
        /// Returns the first selected slot found. When nothing is selected it returns Weapon, so
        /// callers cannot tell an unselected panel from a selected Weapon slot.
        /// </summary>
        public XQConsts.EquipCategories GetSelectedCategory()
        {
            foreach (var keyValue in buttons)
            {
                if (keyValue.Value.IsSelected)
                {
                    return keyValue.Key;
                }
            }

            // Default category
            return XQConsts.EquipCategories.Weapon;
        }

        /// <summary>
        /// Updates the holder with current 
        /// equipment and selects a slot
        /// </summary>
        public void UpdateAndSelectSlot(XQConsts.EquipCategories equipCategory)
        {
            // Reload items
            LoadItems();

            // Synchronize the slots
            foreach (var key in equippedItems.Keys)
            {
                // The existing item nodes are kept; only their equipment and images are replaced.
                buttons[key].SetEquipment(equippedItems[key]);
            }

            // Now select a slot
            SelectCategory(buttons[equipCategory]);
        }
    }

    /// <summary>
    /// Represents one item of the equipped items panel
    /// </summary>
    public class HeroesHubEquippedEquipPanelItem : CCNode
    {
        // Members

        // Our parent panel
        private HeroesHubEquippedEquipPanel parentPanel;

        // Background graphics
        private CCSprite holderSymbolBg;                                                    // The symbol graphics
        /// <summary>
        /// UpdateSelected leaves exactly one of these four backgrounds visible at a time, while the
        /// symbol sprite stays shown.
        /// </summary>
        private CCSprite holderBg;                                                          // The simple (unequipped) background
        private CCSprite holderSelectedBg;                                                  // The simple (unequipped) background when selected

        private CCNode equippedItemHolder;                                                  // The holder for the currently equipped item image
        private CCSprite equippedHolderBg;                                                  // The equipped background
        private CCSprite equippedHolderSelectedBg;                                          // The equipped background when selected

        /// <summary>
        /// Its tap handler sends the selection to the parent panel.
        /// </summary>
        private CDControlButton mainButton;                                                 // the main button

        // Properties

        /// <summary>
        /// True if this item is currently selected
        /// </summary>
        private bool _isSelected = false;
        /// <summary>
        /// The setter refreshes the sprites even when the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                UpdateSelected();
            }
        }

        // Members
        public XQConsts.EquipCategories EquipCategory;
        /// <summary>
        /// SetEquipment overwrites this field, and SelectCategory passes it to ItemTapped handlers.
        /// </summary>
        public GameCardEquipment Equip;

        // Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public HeroesHubEquippedEquipPanelItem(
            HeroesHubEquippedEquipPanel parentPanel,
            XQConsts.EquipCategories equipCategory,
            GameCardEquipment equip,
            float wh,
            float x,
            float y)
        {
            this.parentPanel = parentPanel;

            EquipCategory = equipCategory;
            Equip = equip;

            ContentSize = new CCSize(wh, wh);
            Position = new CCPoint(x, y);
            // A centered anchor makes the (x, y) given by the panel the slot's center.
            AnchorPoint = new CCPoint(0.5f, 0.5f);

            // CreateContents must run before SetEquipment, which uses equippedItemHolder and the
            // background sprites.
            CreateContents();
            SetEquipment(equip);
        }

        // Methods

        private void CreateContents()
        {
            // Create the main button (for the background)
            mainButton = UIHelper.CreateSquareSizeButton("backgrounds/bg-empty", ContentSize.Width, ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            mainButton.ZoomOnTouchDown = false;                         // Do not do auto zoom on down because we handle it
            mainButton.OnButtonTap += mainButton_OnButtonTap;
            AddChild(mainButton);
            
            // Holder bg (no shadow)
            holderBg = new CCSprite(UIHelper.CI("controls/equip-holder-normal"));
            // Scaling by the width ratio fits the texture to the slot. Example: a 100-wide texture
            // in a 50-unit slot gets a scale of 0.5. The scale is uniform, so the texture keeps
            // its aspect ratio.
            holderBg.Scale = ContentSize.Width / holderBg.ContentSize.Width;
            holderBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            holderBg.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            // All sprites hang off mainButton, and with equal z-order the later children draw on
            // top. The symbol therefore covers the holder backgrounds, and the equipped frames
            // draw over the item image.
            mainButton.AddChild(holderBg);

            // Holder selectedBg (no shadow)
            holderSelectedBg = new CCSprite(UIHelper.CI("controls/equip-holder-selected"));
            holderSelectedBg.Scale = ContentSize.Width / holderSelectedBg.ContentSize.Width;
            holderSelectedBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            holderSelectedBg.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            mainButton.AddChild(holderSelectedBg);

            // Holder symbol
            float szHolderSymbol = ContentSize.Width * (0.85f);
            // A category with no matching image name gives the path "controls/" alone.
            holderSymbolBg = new CCSprite(UIHelper.CI("controls/" + GetHolderImageName(EquipCategory)));
            // Example: a 50-unit slot gives a symbol 42.5 wide.
            holderSymbolBg.Scale = szHolderSymbol / holderSymbolBg.ContentSize.Width;
            holderSymbolBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            holderSymbolBg.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            mainButton.AddChild(holderSymbolBg);

            // A holder for the equipped item
            equippedItemHolder = new CCNode();
            // The holder matches the slot size, so an image centered in it is centered in the
            // slot.
            equippedItemHolder.ContentSize = ContentSize;
            equippedItemHolder.AnchorPoint = new CCPoint(0.5f, 0.5f);
            equippedItemHolder.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            // Keeping the item image in its own node lets SetEquipment clear only that image with
            // RemoveAllChildren.
            mainButton.AddChild(equippedItemHolder);

            // Holder Equip bg
            equippedHolderBg = new CCSprite(UIHelper.CI("controls/item-icon-holder-noshadow"));
            equippedHolderBg.Scale = ContentSize.Width / equippedHolderBg.ContentSize.Width;
            equippedHolderBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            equippedHolderBg.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            mainButton.AddChild(equippedHolderBg);

            // Holder Equip Selected bg
            equippedHolderSelectedBg = new CCSprite(UIHelper.CI("controls/item-icon-holder-selected"));
            equippedHolderSelectedBg.Scale = ContentSize.Width / equippedHolderSelectedBg.ContentSize.Width;
            equippedHolderSelectedBg.AnchorPoint = new CCPoint(0.5f, 0.5f);
            equippedHolderSelectedBg.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
            mainButton.AddChild(equippedHolderSelectedBg);
        }

        /// <summary>
        /// Shows the given equipment in this slot
        /// </summary>
        /// <param name="heroEquip"></param>
        public void SetEquipment(GameCardEquipment heroEquip)
        {
            // Equip is set before the try, so it changes even if loading the image fails.
            Equip = heroEquip;

            // An exception here is logged and not rethrown. UpdateSelected is then skipped, and
            // the sprite visibility stays as it was before.
            try
            {
                // clear previous item
                equippedItemHolder.RemoveAllChildren();

                // Load graphics
                if (Equip != null)
                {
                    string equipName = Equip.GetImageFileName();
                    // Example: a 50-unit slot gives an image 46 wide.
                    float szEquip = ContentSize.Width * 0.92f;
                    var imgEquip = new CCSprite(UIHelper.CI(equipName));
                    imgEquip.Scale = szEquip / imgEquip.ContentSize.Width;
                    imgEquip.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    imgEquip.Position = new CCPoint(ContentSize.Width / 2.0f, ContentSize.Height / 2.0f);
                    equippedItemHolder.AddChild(imgEquip);
                }

                // Update if it selected
                UpdateSelected();
            }
            catch (Exception e)
            {
                CCLog.Log("Error: " + e);
            }
        }

        /// <summary>
        /// Picks the visible background from two inputs: whether the slot holds equipment and
        /// whether it is selected.
        /// </summary>
        private void UpdateSelected()
        {
            // Update selected
            if (Equip == null)
            {
                // For an empty slot, the plain holder shows when unselected and the selected
                // holder shows when selected. The equipped frames stay hidden.
                holderBg.Visible = !_isSelected;
                holderSelectedBg.Visible = !holderBg.Visible;
                equippedHolderBg.Visible = false;
                equippedHolderSelectedBg.Visible = false;
            }
            else
            {
                // For an equipped slot, both plain holders are hidden and the two equipped frames
                // switch on the selection instead.
                holderBg.Visible = false;
                holderSelectedBg.Visible = false;
                equippedHolderBg.Visible = !_isSelected;
                equippedHolderSelectedBg.Visible = !equippedHolderBg.Visible;
            }
        }

        /// <summary>
        /// Registered on mainButton in CreateContents, so tapping the slot selects it through the
        /// panel.
        /// </summary>
        void mainButton_OnButtonTap(object sender)
        {
            parentPanel.SelectCategory(this);
        }

        /// <summary>
        /// Maps a category to its symbol image name under "controls/". Any other value returns an
        /// empty string.
        /// </summary>
        private string GetHolderImageName(XQConsts.EquipCategories key)
        {
            switch (key)
            {
                case XQConsts.EquipCategories.Weapon:
                    return "equip-holder-weapons";

                case XQConsts.EquipCategories.Armor:
                    return "equip-holder-armors";

                case XQConsts.EquipCategories.Shield:
                    return "equip-holder-shields";

                case XQConsts.EquipCategories.Gloves:
                    return "equip-holder-gloves";

                case XQConsts.EquipCategories.Helmet:
                    return "equip-holder-helmets";

                case XQConsts.EquipCategories.Boots:
                    return "equip-holder-boots";

                case XQConsts.EquipCategories.Accessories:
                    return "equip-holder-accessories";

                case XQConsts.EquipCategories.Belt:
                    return "equip-holder-belts";

                default:
                    return "";
            }
        }
    }
}
