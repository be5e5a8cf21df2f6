/*
 * Holds the floor tile under a grid cell and its sprites: the tileset image, a wall frame for room
 * tiles and a fog cover. The MapItem constructor copies the name, position and size, derives the
 * tile type from the image name and calls Init. The parameterless constructor leaves the rebuild
 * to a later Init, since sprites are not serialized. Making the tile visible to the heroes removes
 * the fog until Init runs again.
 */
using System;

using Cocos2D;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Items
{
	public class LevelTile
	{
		public XQConsts.LevelTileTypes TileType;
		
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public CCSprite Sprite;
		
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public CCSprite FogSprite;
		
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public CCSprite WallSprite;
		
		private bool _isVisibleToHeroes = false;
		
		public string ImagePath;
		public int Row;
		public int Col;
		public int HeightRows;
		public int WidthCols;
		
		public bool HasBeenSearched;
		public bool HasBeenSearchedTreasures;


		public LevelTile()
		{
		}


		public LevelTile(MapItem assetTile, int row, int col)
		{
			Init(assetTile, row, col);
		}
		
		
		private void Init(MapItem assetTile, int row, int col)
		{
			try
			{
				TileType = GetTileTypeByImage(assetTile.Tile.Name);
				ImagePath = assetTile.Tile.Name;
				Row = row;
				Col = col;
				HeightRows = assetTile.Tile.HRows;
				WidthCols = assetTile.Tile.WCols;
				
				HasBeenSearched = false;
				HasBeenSearchedTreasures = false;

				// A zero or negative size is clamped to one cell.
				if (HeightRows <= 0)
					HeightRows = 1;
				if (WidthCols <= 0)
					WidthCols = 1;

				Init();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level tile: " + ex);
			}
		}
		
		
		public void Init()
		{
			try
			{
				CCRect tileLocation = LevelHelper.GetTileLocation(Row, Col, HeightRows, WidthCols);
				
				// Tiles without an image get no main sprite but still get fog.
				if (ImagePath != null && ImagePath.Length > 0)
				{
					Sprite = new CCSprite(UIHelper.CI("game/tileset/" + ImagePath));
					// Uniform scale from the width, so the texture keeps its aspect ratio.
					Sprite.Scale = tileLocation.Size.Width / Sprite.ContentSize.Width;
					Sprite.AnchorPoint = new CCPoint(0, 1);
					Sprite.Position = new CCPoint(tileLocation.Origin.X, tileLocation.Origin.Y);
				}

				if (TileType == XQConsts.LevelTileTypes.room)
				{
					WallSprite = new CCSprite(UIHelper.CI("game/items/room_walls01"));
					// Wall and fog scale each axis separately so they cover the whole rectangle
					// even when its aspect differs from the texture's.
					WallSprite.ScaleX = tileLocation.Size.Width / WallSprite.ContentSize.Width;
					WallSprite.ScaleY = tileLocation.Size.Height / WallSprite.ContentSize.Height;
					WallSprite.AnchorPoint = new CCPoint(0, 1);
					WallSprite.Position = new CCPoint(tileLocation.Origin.X, tileLocation.Origin.Y);
				}
				
				// Fog is recreated on every Init, then removed right away below if the tile is
				// already visible.
				FogSprite = new CCSprite(UIHelper.CI("game/items/tl_fog"));
				FogSprite.ScaleX = tileLocation.Size.Width / FogSprite.ContentSize.Width;
				FogSprite.ScaleY = tileLocation.Size.Height / FogSprite.ContentSize.Height;
				FogSprite.AnchorPoint = new CCPoint(0, 1);
				FogSprite.Position = new CCPoint(tileLocation.Origin.X, tileLocation.Origin.Y);
				
				UpdateVisibleToHeroes();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level tile: " + ex);
			}
		}
		
		
		/// <summary>
		/// Tile type by the tileset image name ("room01", "path03", "empty").
		/// </summary>
		public static XQConsts.LevelTileTypes GetTileTypeByImage(string imageName)
		{
			string name = (imageName ?? "").ToLowerInvariant();
			// Null or "" gives empty, "Corridor2" gives path, and any other name, including
			// "room01", gives room.
			if (name.Length == 0 || name.StartsWith("empty"))
				return XQConsts.LevelTileTypes.empty;
			if (name.StartsWith("path") || name.StartsWith("corridor"))
				return XQConsts.LevelTileTypes.path;
			return XQConsts.LevelTileTypes.room;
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

		
		private void UpdateVisibleToHeroes()
		{
			// Empty tiles keep their fog even when visible. Once removed, FogSprite is null, and
			// setting the flag back to false does not recreate it.
			if (_isVisibleToHeroes && TileType != XQConsts.LevelTileTypes.empty && FogSprite != null)
			{
				FogSprite.RemoveFromParentAndCleanup(true);
				FogSprite = null;
			}
		}
	}
}
