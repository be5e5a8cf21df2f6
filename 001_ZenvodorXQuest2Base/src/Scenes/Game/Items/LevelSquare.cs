/*
 * Represents one grid cell of the level, linking its tile, item and character and drawing action
 * highlights. Init() computes the cell's screen rectangle from its row and column, insets it for
 * normal squares and creates a highlight container there. It then re-initializes the tile and item
 * so their sprites exist after deserialization. Setting HighlightStatus clears the container and
 * adds at most one highlight sprite; separator squares have no container, so highlights on them
 * change only the stored status.
 */
using System;
using System.Collections.Generic;

using Cocos2D;
using Zenvodor.Common.Cocos2d.Common;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Game.Items
{
	public class LevelSquare
	{
		public enum SquareTypes
		{
			Normal
			, Separator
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
			, EnemySpell
		}
		
		public SquareTypes SquareType;
		private HighlightStatuses _highlightStatus;
		public CCRect2 Location;
		
		[System.Xml.Serialization.XmlIgnore] public CCNode HighlightContainer;

		public int Row;
		public int Col;
		public LevelTile Tile;
		public LevelItem Item;
		
		[System.Xml.Serialization.XmlIgnore] public LevelCharacter Character;
		public bool IsVisibleToHeroes;
		
		[System.Xml.Serialization.XmlIgnore] public List<int[]> HighlightPath;
		[System.Xml.Serialization.XmlIgnore] public int MoveDistance;
		
		[System.Xml.Serialization.XmlIgnore]
		public HighlightStatuses HighlightStatus
		{
			get 
			{ 
				return _highlightStatus; 
			}
			set
			{
				_highlightStatus = value;
				UpdateHighlightStatus();
			}
		}
		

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
					// Normal squares get their rectangle inset by AddInnerMarginPct(6, 6) before
					// the container is sized to it; separator squares keep the full rectangle and
					// get no highlight container.
					ShapesHelper.AddInnerMarginPct(ref Location, 6f, 6f);
					
					HighlightContainer = new CCNode();
					
					HighlightContainer.ContentSize = new CCSize(Location.Width, Location.Height);
					HighlightContainer.AnchorPoint = new CCPoint(0, 1);
					// With anchor (0,1), Location.Y is taken as the top edge of the container.
					HighlightContainer.Position = new CCPoint(Location.X, Location.Y);
				}
			}
			catch (Exception ex)
			{
				CCLog.Log("---> Error loading level square: " + ex);
			}
			
			// Separate try block: a layout failure above still lets the tile and item rebuild
			// their sprites.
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
				// Each status change replaces the previous highlight, so setting None clears it.
				HighlightContainer.RemoveAllChildrenWithCleanup(true);

				string highlightImagePath = null;

				// None, EnemyMovement, EnemyRangedAttack and EnemySpell have no case, so they
				// leave the path null and the container empty.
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
					// Scaled by width only; placed at (0, height) in container coordinates so,
					// with anchor (0,1), the sprite's top-left meets the container's top-left.
					highlightSprite.Scale = HighlightContainer.ContentSize.Width / highlightSprite.ContentSize.Width;
					highlightSprite.AnchorPoint = new CCPoint(0, 1);
					highlightSprite.Position = new CCPoint(0, HighlightContainer.ContentSize.Height);

					HighlightContainer.AddChild(highlightSprite);
				}
			}
		}
	}
}
