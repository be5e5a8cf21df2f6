/*
 * One cell of the level grid that holds an optional tile, item and character, and draws the action
 * highlight for that cell. The constructor stores the type and position and calls Init. Init
 * computes the cell rectangle shrunk by a margin, creates an empty highlight node, then
 * initializes the tile and item it holds. Setting HighlightStatus clears that node and adds the
 * sprite for the new status. The character, highlight path, move distance and node data are
 * excluded from serialization, so a loaded square needs Init again.
 */
using System;
using System.Collections.Generic;

using Cocos2D;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Items
{
	public class LevelSquare
	{
		public enum SquareTypes
		{
			Normal
		}
		
		public enum HighlightStatuses
		{
			None
			, Movement
			, EnemyMovement
			, Search
			, SearchFull
			, Disarm
			, Attack
			, RangeAttack
			, Spell
			, Item
			, ItemPass
			, EnemyRangedAttack
		}
		
		public SquareTypes SquareType;
		private HighlightStatuses _highlightStatus;
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public CCRect Location;
		
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public CCNode HighlightContainer;

		public int Row;
		public int Col;
		public LevelTile Tile;
		public LevelItem Item;
		
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public LevelCharacter Character;
		public bool IsVisibleToHeroes;
		
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public List<int[]> HighlightPath;
		[System.Xml.Serialization.XmlIgnore][JsonIgnore] public int MoveDistance;
		
		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public HighlightStatuses HighlightStatus
		{
			get 
			{ 
				return _highlightStatus; 
			}
			set
			{
				_highlightStatus = value;
				// Redraws at once. Before Init creates HighlightContainer, the value is only
				// stored.
				UpdateHighlightStatus();
			}
		}
		

		/// <summary>
		/// Used by serializers; call Init afterwards to rebuild Location and HighlightContainer.
		/// </summary>
		public LevelSquare()
		{
		}


		public LevelSquare(SquareTypes squareType, int row, int col)
		{
			this.SquareType = squareType;
			this.Row = row;
			this.Col = col;
			
			Init();
		}
		
		
		public void Init()
		{
			try
			{
				Location = LevelHelper.GetSquareLocation(Row, Col);
				
				if (SquareType == SquareTypes.Normal)
				{
					// Trims 6% of the size from each side: a 100x100 square with origin (0,500)
					// becomes origin (6,494) with size 88x88. Y is lowered because the origin is
					// the top edge.
					float marginX = Location.Size.Width * 0.06f;
					float marginY = Location.Size.Height * 0.06f;
					Location = new CCRect(Location.Origin.X + marginX, Location.Origin.Y - marginY,
						Location.Size.Width - marginX * 2f, Location.Size.Height - marginY * 2f);
					
					HighlightContainer = new CCNode();
					
					HighlightContainer.ContentSize = new CCSize(Location.Size.Width, Location.Size.Height);
					HighlightContainer.AnchorPoint = new CCPoint(0, 1);
					HighlightContainer.Position = new CCPoint(Location.Origin.X, Location.Origin.Y);
				}
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level square: " + ex);
			}
			
			// A separate try, so the tile and item still initialize when the square's own setup
			// fails.
			try
			{
				if (Tile != null)
					Tile.Init();
				if (Item != null)
					Item.Init();
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level square items: " + ex);
			}
		}


		private void UpdateHighlightStatus()
		{
			if (HighlightContainer != null)
			{
				// Clearing first means each assignment replaces the old highlight, and None simply
				// removes it.
				HighlightContainer.RemoveAllChildrenWithCleanup(true);

				string highlightImagePath = null;

				// Statuses with no case here (None, EnemyMovement, EnemyRangedAttack) leave the
				// container empty.
				switch (_highlightStatus)
				{
					case HighlightStatuses.Movement:
						highlightImagePath = "tl_hi_move";
						break;
					case HighlightStatuses.Search:
						highlightImagePath = "tl_hi_search";
						break;
					case HighlightStatuses.SearchFull:
						highlightImagePath = "tl_hi_search_full";
						break;
					case HighlightStatuses.Disarm:
						highlightImagePath = "tl_hi_disarm";
						break;
					case HighlightStatuses.Attack:
						highlightImagePath = "tl_hi_attack";
						break;
					case HighlightStatuses.RangeAttack:
						highlightImagePath = "tl_hi_attack_range";
						break;
					case HighlightStatuses.Spell:
						highlightImagePath = "tl_hi_spell";
						break;
					case HighlightStatuses.Item:
						highlightImagePath = "tl_hi_item";
						break;
					case HighlightStatuses.ItemPass:
						highlightImagePath = "tl_hi_item_pass";
						break;
				}

				if (highlightImagePath != null)
				{
					CCSprite highlightSprite = new CCSprite(UIHelper.CI("game/items/" + highlightImagePath));
					highlightSprite.Scale = HighlightContainer.ContentSize.Width / highlightSprite.ContentSize.Width;
					highlightSprite.AnchorPoint = new CCPoint(0, 1);
					// Uses the container's own coordinates, so a top-left anchor at (0, height)
					// lines the sprite up with the container's top-left corner.
					highlightSprite.Position = new CCPoint(0, HighlightContainer.ContentSize.Height);

					HighlightContainer.AddChild(highlightSprite);
				}
			}
		}
	}
}
