/*
 * Holds one placed object on the level grid and builds its Cocos2D sprites: the asset constructor
 * copies type, size and prize data from a MapItem, then Init() creates a scaled, hidden sprite
 * and, for exits, a disabled overlay. The property setters store the visibility flags and push
 * them to whatever sprites exist, and Init() re-applies them, so flags set before the sprites
 * exist still take effect.
 */
using System;

using Cocos2D;
using Zenvodor.Common.Cocos2d.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;

namespace Zenvodor.XQuest2Base.Scenes.Game.Items
{
	public class LevelItem
	{
		public XQConsts.LevelItemTypes ItemType;
		
		[System.Xml.Serialization.XmlIgnore]
		public CCSprite Sprite;
		
		[System.Xml.Serialization.XmlIgnore]
		public CCSprite ExitDisabledSprite;
		
		public string ImagePath;
		public int Row;
		public int Col;
		public int HeightRows;
		public int WidthCols;
		
		public int PrizeCardId;
		public int PrizeGold;
		public bool IsSpecial;
		public bool HasBeenSearched;
		
		private bool _isVisibleToHeroes = false;
		private bool _isExitDisabled = false;
		
		[System.Xml.Serialization.XmlIgnore] public string MarkedForTriggerByCharId = null;


		/// <summary>
		/// XmlSerializer needs this constructor; the sprites stay null until Init() is called.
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
				UpdateVisibleToHeroes();
			}
		}
		
		
		public bool IsExitDisabled
		{
			get 
			{ 
				return _isExitDisabled; 
			}
			set 
			{ 
				_isExitDisabled = value;
				UpdateExitDisabled();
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
				ItemType = LevelHelper.GetItemTypeByAsset(assetItem.Item);
				ImagePath = assetItem.Item.Name;
				Row = row;
				Col = col;
				HeightRows = assetItem.Item.HRows;
				WidthCols = assetItem.Item.WCols;

				PrizeCardId = assetItem.PrizeCardId;
				PrizeGold = assetItem.PrizeGold;
				IsSpecial = assetItem.IsSpecial;
				HasBeenSearched = false;
				
				_isExitDisabled = false;

				// Non-positive asset sizes are clamped to one cell, so the item always spans at
				// least one square.
				if (HeightRows <= 0)
					HeightRows = 1;
				if (WidthCols <= 0)
					WidthCols = 1;
					
				// Walls start visible; since Init() creates no sprite for walls, this only sets
				// the stored flag.
				if (ItemType == XQConsts.LevelItemTypes.wall)
					this.IsVisibleToHeroes = true;

				Init();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level item: " + ex);
			}
		}	
		
		
		public void Init()
		{
			try
			{
				// Walls and items with no image path get no sprites, so the updates below do
				// nothing for them.
				if (ItemType != XQConsts.LevelItemTypes.wall && ImagePath != null)
				if (ImagePath != null && ImagePath.Length > 0)
				{
					
					// Secret doors are drawn with the plain door images; the rewrite is stored in
					// ImagePath, so it also replaces the serialized name.
					if (ImagePath == "secretdoor01")
						ImagePath = "door01";
					else if (ImagePath == "secretdoor02")
						ImagePath = "door02";
					
					CCRect itemLocation = LevelHelper.GetItemLocation(ItemType, Row, Col, HeightRows, WidthCols);
					Sprite = new CCSprite(UIHelper.CI("game/items/" + ImagePath));
					// Uniform scale from width only: a 64-wide location and a 128-wide texture
					// give 0.5, and the height follows the texture's aspect ratio.
					Sprite.Scale = itemLocation.Size.Width / Sprite.ContentSize.Width;
					Sprite.AnchorPoint = new CCPoint(0, 1);
					Sprite.Position = new CCPoint(itemLocation.Origin.X, itemLocation.Origin.Y);
					Sprite.Visible = false;
					
					if (ItemType == XQConsts.LevelItemTypes.exit)
					{
						ExitDisabledSprite = new CCSprite(UIHelper.CI("game/items/tl_exit_disabled"));
						ExitDisabledSprite.Scale = itemLocation.Size.Width / ExitDisabledSprite.ContentSize.Width;
						ExitDisabledSprite.AnchorPoint = new CCPoint(0, 1);
						ExitDisabledSprite.Position = new CCPoint(itemLocation.Origin.X, itemLocation.Origin.Y);
						ExitDisabledSprite.Visible = false;
					}
				}
				
				UpdateVisibleToHeroes();
				UpdateExitDisabled();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level item: " + ex);
			}
		}


		private void UpdateVisibleToHeroes()
		{
			if (Sprite != null)
				Sprite.Visible = _isVisibleToHeroes;
			
			if (ExitDisabledSprite != null)
				ExitDisabledSprite.Visible = _isExitDisabled && _isVisibleToHeroes;
		}


		private void UpdateExitDisabled()
		{
			if (ExitDisabledSprite != null)
				ExitDisabledSprite.Visible = _isExitDisabled && _isVisibleToHeroes;
		}
	}
}
