/*
 * Represents one object placed on the level grid, such as a door, chest, trap, exit or decoration,
 * and builds its sprite. The MapItem constructor copies the asset's name, size and prize data and
 * derives the item type from the image name. It keeps key and portal values only for the types
 * that use them, then calls the public Init, which creates the sprite hidden and applies the
 * stored visibility. Sprites are not serialized, so a loaded item needs Init again before
 * IsVisibleToHeroes can show or hide anything.
 */
using System;

using Cocos2D;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Items
{
	public class LevelItem
	{
		public XQConsts.LevelItemTypes ItemType;
		
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public CCSprite Sprite;
		
		public string ImagePath;
		public int Row;
		public int Col;
		public int HeightRows;
		public int WidthCols;
		
		public int PrizeCardId;
		public int PrizeGold;
		public bool IsSpecial;
		public bool HasBeenSearched;

		/// <summary>
		/// Exits and portals: where it leads (outdoor exit index, or the portal number in the base).
		/// </summary>
		public int PortalId;

		/// <summary>
		/// Locked chests and doors: the key type (1-4) needed to open it; 0 if none.
		/// </summary>
		public int RequiredKeyType;

		/// <summary>
		/// Card left on the board (dropped by a character or a killed enemy).
		/// </summary>
		public Zenvodor.XQuestRogueBase.Domain.Cards.GameCardItem DroppedItem;
		public Zenvodor.XQuestRogueBase.Domain.Cards.GameCardEquipment DroppedEquipment;
		
		/// <summary>
		/// Backing value for IsVisibleToHeroes. A sprite created later by Init is synced to it
		/// through UpdateVisibleToHeroes.
		/// </summary>
		private bool _isVisibleToHeroes = false;
		
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public string MarkedForTriggerByCharId = null;


		/// <summary>
		/// Serializers use this public parameterless constructor; nothing is set here, so Init must
		/// be called afterwards to rebuild the sprite.
		/// </summary>
		public LevelItem()
		{
		}


		public bool IsVisibleToHeroes
		{
			get 
			{ 
				return _isVisibleToHeroes; 
			}
			set 
			{ 
				_isVisibleToHeroes = value;
				// With no sprite yet, this only stores the value; Init applies it once the sprite
				// exists.
				UpdateVisibleToHeroes();
			}
		}


		public LevelItem(MapItem assetItem, int row, int col)
		{
			Init(assetItem, row, col);
		}
		
		
		private void Init(MapItem assetItem, int row, int col)
		{
			try
			{
				ItemType = GetItemTypeByImage(assetItem.Item.Name);
				ImagePath = assetItem.Item.Name;
				Row = row;
				Col = col;
				HeightRows = assetItem.Item.HRows;
				WidthCols = assetItem.Item.WCols;

				PrizeCardId = assetItem.PrizeCardId;
				// locks: the key type (1-4) that opens them, portals/exits: the destination
				RequiredKeyType = (ItemType == XQConsts.LevelItemTypes.chest || ItemType == XQConsts.LevelItemTypes.door) ? assetItem.RequiredKeyType : 0;
				PortalId = (ItemType == XQConsts.LevelItemTypes.exit || ItemType == XQConsts.LevelItemTypes.portal) ? assetItem.PortalId : 0;
				PrizeGold = assetItem.PrizeGold;
				IsSpecial = assetItem.IsSpecial;
				HasBeenSearched = false;

				// A zero or negative size in the asset is clamped to one square, e.g. 0x2 becomes
				// 1x2.
				if (HeightRows <= 0)
					HeightRows = 1;
				if (WidthCols <= 0)
					WidthCols = 1;
					
				// Walls get no sprite in Init, so for them this only records the flag.
				if (ItemType == XQConsts.LevelItemTypes.wall)
					this.IsVisibleToHeroes = true;

				Init();
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, leaving the item only partly filled.
				CCLog.Log("---> Error loading level item: " + ex);
			}
		}	
		
		
		public void Init()
		{
			try
			{
				// Walls and items without an image get no sprite, so setting their visibility has
				// no effect on screen.
				if (ItemType != XQConsts.LevelItemTypes.wall && !string.IsNullOrEmpty(ImagePath))
				{
					
					// Secret doors are drawn with the matching door image. ImagePath is
					// overwritten while ItemType stays secretDoor, so a later Init keeps drawing a
					// door.
					if (ImagePath == "secretdoor01")
						ImagePath = "door01";
					else if (ImagePath == "secretdoor02")
						ImagePath = "door02";
					
					CCRect itemLocation = LevelHelper.GetItemLocation(ItemType, Row, Col, HeightRows, WidthCols);
					Sprite = new CCSprite(UIHelper.CI("game/items/" + ImagePath));
					// Uniform scale taken from width alone: a 120-wide location and a 60-wide
					// texture give 2, which is also applied to the height.
					Sprite.Scale = itemLocation.Size.Width / Sprite.ContentSize.Width;
					// Top-left anchor, so the location's origin is treated as its top-left corner.
					Sprite.AnchorPoint = new CCPoint(0, 1);
					Sprite.Position = new CCPoint(itemLocation.Origin.X, itemLocation.Origin.Y);
					// Starts hidden until UpdateVisibleToHeroes below applies the stored flag.
					Sprite.Visible = false;
				}
				if (DroppedItem != null)
					DroppedItem.Init();
				if (DroppedEquipment != null)
					DroppedEquipment.Init();
				
				UpdateVisibleToHeroes();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level item: " + ex);
			}
		}


		/// <summary>
		/// Item type by the asset image name ("chest01", "trap02", "npc_shop"...).
		/// </summary>
		public static XQConsts.LevelItemTypes GetItemTypeByImage(string imageName)
		{
			// Case-insensitive prefix match where the first match wins. Null and unknown names
			// fall through to decoration: "Stairs02" gives exit and "barrel01" gives decoration.
			string name = (imageName ?? "").ToLowerInvariant();
			if (name.StartsWith("secretdoor")) return XQConsts.LevelItemTypes.secretDoor;
			if (name.StartsWith("door")) return XQConsts.LevelItemTypes.door;
			if (name.StartsWith("wall")) return XQConsts.LevelItemTypes.wall;
			if (name.StartsWith("chest")) return XQConsts.LevelItemTypes.chest;
			if (name.StartsWith("armory")) return XQConsts.LevelItemTypes.armory;
			if (name.StartsWith("trap")) return XQConsts.LevelItemTypes.trapDamage;
			if (name.StartsWith("exit") || name.StartsWith("stairs")) return XQConsts.LevelItemTypes.exit;
			if (name.StartsWith("portal")) return XQConsts.LevelItemTypes.portal;
			if (name.StartsWith("npc")) return XQConsts.LevelItemTypes.npc;
			if (name.StartsWith("special")) return XQConsts.LevelItemTypes.special;
			if (name.StartsWith("block")) return XQConsts.LevelItemTypes.block;
			if (name.StartsWith("search")) return XQConsts.LevelItemTypes.searchableDecoration;
			return XQConsts.LevelItemTypes.decoration;
		}

		private void UpdateVisibleToHeroes()
		{
			if (Sprite != null)
				Sprite.Visible = _isVisibleToHeroes;
		}
	}
}
