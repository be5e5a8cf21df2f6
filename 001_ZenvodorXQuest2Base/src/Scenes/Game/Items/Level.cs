/*
 * Holds the dungeon board state and runs play on it. InitNewGame builds squares, tiles, items,
 * enemies and hero positions from the current level info, while InitAfterLoad restores the same
 * lookups and scene nodes for an instance filled by XML deserialisation. Both paths run
 * BuildLookups before anything that reads tileAt or items, then BuildNode and UpdateExitsStatus.
 * During play, taps on the touch layer become highlight-driven requests to the GameLayer, and
 * movement comes back through Character_LocationChanged and Character_MovementCompleted. The CPU
 * turn advances one enemy action at a time through delayed calls to ContinueCpuTurnAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Scenes.Game.Items
{
	// The dungeon board: squares (even row/col) and separators (odd row/col) built from the level info,
	// the characters on it, the turns and the highlighting of the player's actions.
	// It is serialised with the dungeon status (XML): squares, enemies and counters are kept, the nodes are rebuilt.
	public class Level
	{
		/// <summary>
		/// Draw order inside levelNode: tiles, then walls, items, highlights and characters, with
		/// fog placed above everything else.
		/// </summary>
		private const int ZORDER_TILES = 0;
		private const int ZORDER_WALLS = 1;
		private const int ZORDER_ITEMS = 2;
		private const int ZORDER_HIGHLIGHTS = 3;
		private const int ZORDER_CHARS = 10;
		private const int ZORDER_FOG = 20;

		/// <summary>
		/// Delay in seconds before the first enemy acts in a CPU turn.
		/// </summary>
		private const float CPU_THINK_TIME_SEC = 0.4f;
		/// <summary>
		/// Touch movement on either axis beyond which a touch is treated as a camera drag instead
		/// of a tap.
		/// </summary>
		private const float TAP_MAX_DISTANCE = 20f;

		/// <summary>
		/// Public fields are what XmlSerializer writes with the dungeon status. Rows and Cols count
		/// grid indices, squares and separators together, so a 5 × 5 grid holds 3 × 3 walkable
		/// squares.
		/// </summary>
		public int Rows;
		public int Cols;
		public int DifficultyLevel;
		public int CurrentTurn;
		public int TurnsLimit;
		public bool IsBossInPlay;
		public bool IsBossKilled;
		public bool IsSpecialItemSearched;
		/// <summary>
		/// Saved so that a CPU turn restored from a save resumes at the same enemy. BeginCpuTurn
		/// resets them only for a fresh turn.
		/// </summary>
		public int CpuCharIdx;
		public bool IsCpuCharTurnStarted;

		/// <summary>
		/// Squares[row][col] exists for every grid index. An item covering several squares is
		/// referenced from each of them.
		/// </summary>
		public LevelSquare[][] Squares;
		/// <summary>
		/// Also receives the creatures spawned or evoked during play.
		/// </summary>
		public List<Enemy> Enemies;

		/// <summary>
		/// These scene-side fields are set again by InitAfterLoad rather than saved. After
		/// CleanupOnExit gameLayer is null, and most methods then take their branches without a
		/// game layer.
		/// </summary>
		private GameLayer gameLayer;
		private CCRect viewRect;
		private CCNode levelNode;
		/// <summary>
		/// The tile covering each grid index, with room tiles taking precedence; built by
		/// BuildLookups.
		/// </summary>
		private LevelTile[][] tileAt;
		/// <summary>
		/// Each distinct item once, in the order of grid scanning.
		/// </summary>
		private List<LevelItem> items;
		private bool isFollowingEnemy;
		/// <summary>
		/// Set when a CPU continuation is due. ContinueCpuTurnAction clears it on entry, so stale
		/// or repeated calls do nothing.
		/// </summary>
		private bool isAwaitingCpuContinue;
		/// <summary>
		/// Saved at touch start so that TouchEnded can measure a drag.
		/// </summary>
		private CCPoint touchStartLocation;
		private CCPoint touchStartNodePosition;

		[XmlIgnore]
		public CCNode LevelNode
		{
			get { return levelNode; }
		}

		/// <summary>
		/// Read from the current slot's playing dungeon status on every access. It yields an empty
		/// list when any link in that chain is missing, so callers never get null.
		/// </summary>
		[XmlIgnore]
		public IEnumerable<Hero> Heroes
		{
			get
			{
				var dungeon = (XQContext.Slot != null && XQContext.Slot.CurrentQuestStatus != null)
					? XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus : null;
				return (dungeon != null && dungeon.Heroes != null) ? dungeon.Heroes : new List<Hero>();
			}
		}

		/// <summary>
		/// Parameterless constructor for XmlSerializer; the scene fields stay null until
		/// InitAfterLoad.
		/// </summary>
		public Level()
		{
			Enemies = new List<Enemy>();
		}

		public Level(GameLayer gameLayer, CCRect viewRect)
			: this()
		{
			this.gameLayer = gameLayer;
			this.viewRect = viewRect;
		}

		#region Build

		/// <summary>
		/// When the quest has no level info, an empty EditorLevelInfo is stored; when it has no map
		/// items, a random layout is loaded into it.
		/// </summary>
		public void InitNewGame()
		{
			var questStatus = XQContext.Slot.CurrentQuestStatus;
			var levelInfo = questStatus.CurrentLevelInfo;
			if (levelInfo == null)
			{
				levelInfo = new EditorLevelInfo();
				questStatus.CurrentLevelInfo = levelInfo;
			}
			if (levelInfo.MapItems == null || levelInfo.MapItems.Count == 0)
				LevelHelper.LoadRandomLevel(levelInfo);

			TurnsLimit = levelInfo.TurnsLimit;
			CurrentTurn = 0;
			CpuCharIdx = 0;
			Enemies = new List<Enemy>();

			// Every hero is reset and taken off the board first; only heroes with IsPlaying are
			// placed again below.
			var heroes = Heroes.ToList();
			foreach (var hero in heroes)
			{
				hero.InitForNewGame();
				hero.IsRemovedFromLevel = true;
			}
			DifficultyLevel = LevelHelper.GetDifficultyEnemiesLevel(heroes.Cast<LevelCharacter>().ToList());
			XQContext.StatsSetLevelDifficulty(DifficultyLevel);

			string locationId = questStatus.Quest != null ? questStatus.Quest.LocationId : null;
			var mapItems = levelInfo.MapItems;
			Rows = mapItems.Count;
			// Cols is the length of the longest map row, so shorter rows leave trailing squares
			// without a tile.
			Cols = mapItems.Count > 0 ? mapItems.Max(x => x.Count) : 0;

			Squares = new LevelSquare[Rows][];
			for (int r = 0; r < Rows; r++)
			{
				Squares[r] = new LevelSquare[Cols];
				for (int c = 0; c < Cols; c++)
				{
					// An even row with an even column is a walkable square; every other index is a
					// separator between squares.
					var type = (r % 2 == 0 && c % 2 == 0) ? LevelSquare.SquareTypes.Normal : LevelSquare.SquareTypes.Separator;
					Squares[r][c] = new LevelSquare(type, r, c);
				}
			}

			// Start position for each hero asset index. If two starts share an index, the one
			// scanned last wins.
			var heroStarts = new Dictionary<int, int[]>();
			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < mapItems[r].Count; c++)
				{
					var mapItem = mapItems[r][c];
					if (mapItem == null)
						continue;

					if (mapItem.Tile != null && mapItem.Tile.Name != null)
						Squares[r][c].Tile = new LevelTile(mapItem, r, c);

					if (mapItem.Item != null && mapItem.Item.Name != null)
					{
						if (mapItem.Item.ItemType == EditorItem.EditorItemTypes.Character)
						{
							int heroIdx = LevelHelper.GetHeroAssetLocation(mapItem.Item.Name);
							if (heroIdx >= 0)
								heroStarts[heroIdx] = new int[] { r, c };
							else
							{
								bool isBoss = mapItem.IsSpecial;
								// IsSpecial on the map item marks the boss, which gets its own
								// enemy level.
								int enemyLevel = LevelHelper.GetEnemyDifficultyLevel(locationId, isBoss, DifficultyLevel);
								Enemies.Add(new Enemy(mapItem, r, c, enemyLevel));
							}
						}
						else
						{
							var item = new LevelItem(mapItem, r, c);
							// Every square under a multi-square item points to the same LevelItem
							// instance.
							foreach (var sq in GetCoveredSquares(item.Row, item.Col, item.HeightRows, item.WidthCols))
								sq.Item = item;
						}
					}
				}
			}

			// Must run before hero placement, because IsFreeWalkableSquare reads tiles through
			// GetTile.
			BuildLookups();

			// Heroes at their starting squares (or the nearest free square)
			var placed = new List<int[]>();
			for (int i = 0; i < heroes.Count; i++)
			{
				if (!heroes[i].IsPlaying)
					continue;
				int[] pos;
				// Fallback when a hero has no usable start. The search begins at the first
				// recorded start, or else at the first hero already placed, or else at any free
				// square. If the search finds nothing, the hero is put on that reference square
				// itself.
				if (!heroStarts.TryGetValue(i, out pos) || !IsFreeWalkableSquare(pos[0], pos[1], true))
				{
					int[] from = heroStarts.Count > 0 ? heroStarts.Values.First() : (placed.Count > 0 ? placed[0] : FindAnyWalkableSquare());
					pos = FindNearestFreeSquare(from[0], from[1], true) ?? from;
				}
				heroes[i].IsRemovedFromLevel = false;
				heroes[i].Row = pos[0];
				heroes[i].Col = pos[1];
				heroes[i].InitAsset(null, pos[0], pos[1]);
				heroes[i].SpriteRotation = 0f;
				Squares[pos[0]][pos[1]].Character = heroes[i];
				placed.Add(pos);
			}

			// BuildNode needs the heroes in place, since it adds their nodes and centres on the
			// first playing one. UpdateExitsStatus needs the items list from BuildLookups.
			BuildNode();
			UpdateExitsStatus();

			// Heroes that are not playing are skipped inside RevealFrom.
			foreach (var hero in heroes)
				RevealFrom(hero);
		}

		/// <summary>
		/// Restores an instance filled by XmlSerializer. Visibility flags come from the save, so
		/// nothing is revealed again here.
		/// </summary>
		public void InitAfterLoad(GameLayer gameLayer, CCRect viewRect)
		{
			this.gameLayer = gameLayer;
			this.viewRect = viewRect;
			if (Enemies == null)
				Enemies = new List<Enemy>();

			// One instance for the squares covered by the same item (the XML keeps one copy per square)
			var unique = new Dictionary<string, LevelItem>();
			foreach (var sq in AllSquares())
			{
				if (sq.Item != null)
				{
					// Copies are matched by type and anchor square: a two-square item anchored at
					// (4,6) gets a key ending in _4_6 on both squares, and both squares then share
					// the first copy found.
					string key = sq.Item.ItemType + "_" + sq.Item.Row + "_" + sq.Item.Col;
					LevelItem item;
					if (unique.TryGetValue(key, out item))
						sq.Item = item;
					else
						unique[key] = sq.Item;
				}
			}
			foreach (var sq in AllSquares())
				sq.Init();

			BuildLookups();

			foreach (var enemy in Enemies)
				enemy.Init();
			foreach (var hero in Heroes)
			{
				if (hero.IsPlaying)
					hero.InitAsset();
			}

			BuildNode();
			UpdateExitsStatus();
		}

		/// <summary>
		/// Only re-centres the camera; it does nothing when no hero is playing.
		/// </summary>
		public void InitSavedGame()
		{
			var hero = Heroes.FirstOrDefault(x => x.IsPlaying);
			if (hero != null)
				CenterOnCharacter(hero);
		}

		/// <summary>
		/// A tile spanning HeightRows × WidthCols squares covers (HeightRows−1)×2 rows and
		/// (WidthCols−1)×2 columns beyond its anchor, separators included, clipped to the grid. For
		/// example, a 2 × 3 tile at (2,4) covers rows 2–4 and columns 4–8.
		/// </summary>
		private void BuildLookups()
		{
			tileAt = new LevelTile[Rows][];
			for (int r = 0; r < Rows; r++)
				tileAt[r] = new LevelTile[Cols];

			items = new List<LevelItem>();
			for (int r = 0; r < Rows; r++)
			{
				for (int c = 0; c < Cols; c++)
				{
					var sq = Squares[r][c];
					if (sq.Tile != null)
					{
						int maxRow = Math.Min(Rows - 1, r + (sq.Tile.HeightRows - 1) * 2);
						int maxCol = Math.Min(Cols - 1, c + (sq.Tile.WidthCols - 1) * 2);
						for (int tr = r; tr <= maxRow; tr++)
							for (int tc = c; tc <= maxCol; tc++)
								if (tileAt[tr][tc] == null || tileAt[tr][tc].TileType != XQConsts.LevelTileTypes.room)
									tileAt[tr][tc] = sq.Tile;
					}
					if (sq.Item != null && !items.Contains(sq.Item))
						items.Add(sq.Item);
				}
			}
		}

		/// <summary>
		/// Creates a new touch layer on each call and attaches every sprite to it. The node is
		/// anchored at its top-left corner and rows run towards negative Y, which TouchEnded and
		/// CenterOnCharacter rely on.
		/// </summary>
		private void BuildNode()
		{
			levelNode = new LevelTouchLayer(this);
			levelNode.AnchorPoint = new CCPoint(0, 1);

			foreach (var sq in AllSquares())
			{
				if (sq.Tile != null)
				{
					if (sq.Tile.Sprite != null)
						levelNode.AddChild(sq.Tile.Sprite, ZORDER_TILES);
					if (sq.Tile.WallSprite != null)
						levelNode.AddChild(sq.Tile.WallSprite, ZORDER_WALLS);
					if (sq.Tile.FogSprite != null)
						levelNode.AddChild(sq.Tile.FogSprite, ZORDER_FOG);
				}
				if (sq.HighlightContainer != null)
					levelNode.AddChild(sq.HighlightContainer, ZORDER_HIGHLIGHTS);
			}
			foreach (var item in items)
			{
				if (item.Sprite != null)
					levelNode.AddChild(item.Sprite, ZORDER_ITEMS);
				if (item.ExitDisabledSprite != null)
					levelNode.AddChild(item.ExitDisabledSprite, ZORDER_ITEMS);
			}

			foreach (var character in AllCharacters())
				AddCharacterNode(character);

			levelNode.Scale = LevelHelper.GetCameraDefaultScale(viewRect.Size);
			var firstHero = Heroes.FirstOrDefault(x => x.IsPlaying);
			if (firstHero != null)
				CenterOnCharacter(firstHero);
		}

		/// <summary>
		/// Removing each handler before adding it keeps exactly one subscription when the same
		/// character is added again.
		/// </summary>
		private void AddCharacterNode(LevelCharacter character)
		{
			character.MovementCompleted -= Character_MovementCompleted;
			character.MovementCompleted += Character_MovementCompleted;
			character.LocationChanged -= Character_LocationChanged;
			character.LocationChanged += Character_LocationChanged;

			if (character.IsPlaying)
			{
				// A container that already has a parent is not added a second time.
				if (character.Container != null && character.Container.Parent == null)
					levelNode.AddChild(character.Container, ZORDER_CHARS);
				RefreshSquareCharacter(character.Row, character.Col);
			}
		}

		#endregion

		#region Queries

		private IEnumerable<LevelSquare> AllSquares()
		{
			if (Squares == null)
				yield break;
			foreach (var row in Squares)
				foreach (var sq in row)
					if (sq != null)
						yield return sq;
		}

		/// <summary>
		/// Heroes come first, then Enemies; GetCharacterAt's tie-breaking and the hero cycling
		/// depend on this order.
		/// </summary>
		private IEnumerable<LevelCharacter> AllCharacters()
		{
			foreach (var hero in Heroes)
				yield return hero;
			foreach (var enemy in Enemies)
				yield return enemy;
		}

		private IEnumerable<LevelCharacter> PlayerCharacters()
		{
			return AllCharacters().Where(x => !x.IsMonster);
		}

		/// <summary>
		/// Takes the rectangle's size in squares and steps one grid index at a time, so separators
		/// inside it are included. Sizes below 1 count as 1, and the rectangle is clipped at the
		/// bottom and right edges.
		/// </summary>
		private IEnumerable<LevelSquare> GetCoveredSquares(int row, int col, int heightRows, int widthCols)
		{
			int maxRow = row + (Math.Max(1, heightRows) - 1) * 2;
			int maxCol = col + (Math.Max(1, widthCols) - 1) * 2;
			for (int r = row; r <= maxRow && r < Rows; r++)
				for (int c = col; c <= maxCol && c < Cols; c++)
					yield return Squares[r][c];
		}

		private bool IsInside(int row, int col)
		{
			return row >= 0 && col >= 0 && row < Rows && col < Cols;
		}

		private LevelTile GetTile(int row, int col)
		{
			return IsInside(row, col) ? tileAt[row][col] : null;
		}

		private LevelTile GetRoom(int row, int col)
		{
			var tile = GetTile(row, col);
			return (tile != null && tile.TileType == XQConsts.LevelTileTypes.room) ? tile : null;
		}

		/// <summary>
		/// A character passing through an ally's square shares that position with it. The one not
		/// moving is preferred, so the square reports its standing occupant; among equals the first
		/// in AllCharacters wins.
		/// </summary>
		private LevelCharacter GetCharacterAt(int row, int col)
		{
			LevelCharacter found = null;
			foreach (var character in AllCharacters())
			{
				if (character.IsPlaying && !character.IsRemovedFromLevel && character.Row == row && character.Col == col)
				{
					if (found == null || (found.IsMoving() && !character.IsMoving()))
						found = character;
				}
			}
			return found;
		}

		private void RefreshSquareCharacter(int row, int col)
		{
			if (IsInside(row, col))
				Squares[row][col].Character = GetCharacterAt(row, col);
		}

		// A separator is open when empty, a door or a found secret door
		private bool IsSeparatorOpen(int sepRow, int sepCol)
		{
			if (LevelHelper.IsSquareAccessible(Squares, sepRow, sepCol))
				return true;
			return IsInside(sepRow, sepCol) && Squares[sepRow][sepCol].Item != null
				&& Squares[sepRow][sepCol].Item.ItemType == XQConsts.LevelItemTypes.door;
		}

		/// <summary>
		/// Two characters are on the same side when both are monsters or both are not.
		/// </summary>
		private bool IsAlly(LevelCharacter a, LevelCharacter b)
		{
			return a.IsMonster == b.IsMonster;
		}

		/// <summary>
		/// Non-monsters are always visible; a monster becomes visible once its IsVisibleToHeroes
		/// flag is set.
		/// </summary>
		private bool IsVisibleCharacter(LevelCharacter character)
		{
			return !character.IsMonster || ((Enemy)character).IsVisibleToHeroes;
		}

		// Can a character step from a square to the orthogonally adjacent square (through the separator between them)?
		private bool CanStep(LevelCharacter character, int row, int col, int dr, int dc, bool ignoreOccupation, out bool isBlockedByChar)
		{
			// Checks in this order: destination inside the grid, open separator, destination tile
			// present and not empty, destination item allowing this side to move, then occupation.
			// A closed wall separator can still be crossed when CanPassWalls holds. An ally on the
			// destination sets isBlockedByChar but still allows the step; an opponent there
			// forbids it.
			isBlockedByChar = false;
			int sepRow = row + dr;
			int sepCol = col + dc;
			int destRow = row + dr * 2;
			int destCol = col + dc * 2;
			if (!IsInside(destRow, destCol))
				return false;

			if (!IsSeparatorOpen(sepRow, sepCol))
			{
				var sepItem = Squares[sepRow][sepCol].Item;
				if (!(character.CanPassWalls() && sepItem != null && sepItem.ItemType == XQConsts.LevelItemTypes.wall))
					return false;
			}

			var tile = GetTile(destRow, destCol);
			if (tile == null || tile.TileType == XQConsts.LevelTileTypes.empty)
				return false;

			var dest = Squares[destRow][destCol];
			if (dest.Item != null && !LevelHelper.IsItemMovementAllowed(dest, !character.IsMonster))
				return false;

			if (!ignoreOccupation)
			{
				var other = GetCharacterAt(destRow, destCol);
				if (other != null && other != character)
				{
					isBlockedByChar = true;
					if (!IsAlly(character, other))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unit offsets up, down, left and right. Doubled they reach the next square; taken once
		/// they reach the separator.
		/// </summary>
		private static readonly int[][] Directions = new int[][] { new[] { -1, 0 }, new[] { 1, 0 }, new[] { 0, -1 }, new[] { 0, 1 } };

		// Breadth-first search of the squares a character reaches within the steps; returns the path to each square
		// (start excluded, destination included). Squares of allies are passed through; opponents stop the search.
		private Dictionary<int, List<int[]>> FindPaths(LevelCharacter character, int maxSteps, bool includeOpponents)
		{
			// Breadth-first order makes the first path found to a square a shortest one, and each
			// square is recorded once. From (2,2) with maxSteps 2 and an open corridor to the
			// right, (2,4) gets [(2,4)] and (2,6) gets [(2,4),(2,6)].
			var paths = new Dictionary<int, List<int[]>>();
			var queue = new Queue<int[]>();
			paths[Key(character.Row, character.Col)] = new List<int[]>();
			queue.Enqueue(new int[] { character.Row, character.Col });

			while (queue.Count > 0)
			{
				var cur = queue.Dequeue();
				var curPath = paths[Key(cur[0], cur[1])];
				// Squares at the step limit are kept as destinations but not expanded; maxSteps 0
				// gives an empty result.
				if (curPath.Count >= maxSteps)
					continue;

				foreach (var dir in Directions)
				{
					int nr = cur[0] + dir[0] * 2;
					int nc = cur[1] + dir[1] * 2;
					if (!IsInside(nr, nc) || paths.ContainsKey(Key(nr, nc)))
						continue;

					bool isBlockedByChar;
					// CanStep ignores occupation here and it is handled below: ally squares are
					// expanded and passed through, while opponent squares are never expanded.
					if (CanStep(character, cur[0], cur[1], dir[0], dir[1], true, out isBlockedByChar))
					{
						var other = GetCharacterAt(nr, nc);
						var newPath = new List<int[]>(curPath);
						newPath.Add(new int[] { nr, nc });

						if (other != null && other != character && !IsAlly(character, other))
						{
							if (includeOpponents)
								paths[Key(nr, nc)] = newPath;
							continue;
						}

						paths[Key(nr, nc)] = newPath;
						queue.Enqueue(new int[] { nr, nc });
					}
				}
			}

			// The start square was only the seed of the search.
			paths.Remove(Key(character.Row, character.Col));
			return paths;
		}

		/// <summary>
		/// Encodes a position as row × 10000 + col, so (4,6) becomes 40006. Callers decode with /
		/// and %, which works while col stays below 10000.
		/// </summary>
		private int Key(int row, int col)
		{
			return row * 10000 + col;
		}

		/// <summary>
		/// Orthogonal neighbours are two indices apart with an open separator between them. A
		/// diagonal counts when either L-shaped route has both separators open: for (2,2) to (4,4)
		/// the routes are (2,3)+(3,4) or (3,2)+(4,3). Only separators are checked, not the corner
		/// square.
		/// </summary>
		private bool IsAdjacent(LevelCharacter a, int row, int col, bool allowDiagonal)
		{
			int dr = Math.Abs(a.Row - row);
			int dc = Math.Abs(a.Col - col);
			if ((dr == 2 && dc == 0) || (dr == 0 && dc == 2))
				return IsSeparatorOpen((a.Row + row) / 2, (a.Col + col) / 2);
			if (allowDiagonal && dr == 2 && dc == 2)
			{
				// the diagonal is open if one of the two corners is reachable
				return (IsSeparatorOpen(a.Row, (a.Col + col) / 2) && IsSeparatorOpen((a.Row + row) / 2, col))
					|| (IsSeparatorOpen((a.Row + row) / 2, a.Col) && IsSeparatorOpen(row, (a.Col + col) / 2));
			}
			return false;
		}

		// Squares seen in straight lines from a square, through open separators
		private List<LevelSquare> GetLineOfSightSquares(int row, int col)
		{
			// The start square is excluded. A line stops at the grid edge, at a closed separator
			// or at a missing or empty tile. A square holding a block item is included but ends
			// its line, and characters never stop a line.
			var result = new List<LevelSquare>();
			foreach (var dir in Directions)
			{
				int r = row;
				int c = col;
				while (true)
				{
					int sepRow = r + dir[0];
					int sepCol = c + dir[1];
					int nr = r + dir[0] * 2;
					int nc = c + dir[1] * 2;
					if (!IsInside(nr, nc) || !IsSeparatorOpen(sepRow, sepCol))
						break;
					var tile = GetTile(nr, nc);
					if (tile == null || tile.TileType == XQConsts.LevelTileTypes.empty)
						break;
					result.Add(Squares[nr][nc]);
					var item = Squares[nr][nc].Item;
					if (item != null && item.ItemType == XQConsts.LevelItemTypes.block)
						break;
					r = nr;
					c = nc;
				}
			}
			return result;
		}

		// The squares of a character's room, or what the character sees from a corridor
		private List<LevelSquare> GetAreaSquares(int row, int col)
		{
			// In a room, every walkable square of the room tile with separators filtered out; in a
			// corridor, the lines of sight plus the square itself.
			var room = GetRoom(row, col);
			if (room != null)
			{
				return GetCoveredSquares(room.Row, room.Col, room.HeightRows, room.WidthCols)
					.Where(x => x.SquareType == LevelSquare.SquareTypes.Normal).ToList();
			}
			var area = GetLineOfSightSquares(row, col);
			area.Add(Squares[row][col]);
			return area;
		}

		/// <summary>
		/// Not symmetric. A character in a corridor matches anyone on its lines of sight, even
		/// someone standing in a room, while a character in a room matches only characters in the
		/// same room tile.
		/// </summary>
		private bool IsInSameArea(LevelCharacter a, LevelCharacter b)
		{
			var room = GetRoom(a.Row, a.Col);
			if (room != null)
				return room == GetRoom(b.Row, b.Col);
			return GetAreaSquares(a.Row, a.Col).Any(x => x.Row == b.Row && x.Col == b.Col);
		}

		/// <summary>
		/// Lists only playing characters still on the board, and monsters only once visible. The
		/// character itself is listed when allies are requested, because it counts as its own ally.
		/// </summary>
		public List<LevelCharacter> GetCharsInSameRoom(LevelCharacter character, bool isAllies, bool isEnemies)
		{
			var result = new List<LevelCharacter>();
			foreach (var other in AllCharacters())
			{
				if (!other.IsPlaying || other.IsRemovedFromLevel)
					continue;
				if (other.IsMonster && !((Enemy)other).IsVisibleToHeroes)
					continue;
				bool ally = IsAlly(character, other);
				if ((ally && isAllies) || (!ally && isEnemies))
				{
					if (other == character || IsInSameArea(character, other))
						result.Add(other);
				}
			}
			return result;
		}

		/// <summary>
		/// Cycles through playing non-monster characters after current, wrapping around, and
		/// returns null when current is the only one. If current is not in the list, IndexOf gives
		/// −1 and the search starts at the first entry. For [A,B,C] with current C: (2+1+3) % 3 =
		/// 0, giving A.
		/// </summary>
		public LevelCharacter GetNextPlayingHero(LevelCharacter current)
		{
			var list = PlayerCharacters().Where(x => x.IsPlaying).ToList();
			if (list.Count == 0)
				return null;
			int idx = list.IndexOf(current);
			for (int i = 1; i <= list.Count; i++)
			{
				var next = list[(idx + i + list.Count) % list.Count];
				if (next != current)
					return next;
			}
			return null;
		}

		public int GetHeroesPlayingCount()
		{
			return PlayerCharacters().Count(x => x.IsPlaying);
		}

		/// <summary>
		/// Counts only monsters already in play, not those still undiscovered.
		/// </summary>
		public bool HasPlayingEnemies()
		{
			return Enemies.Any(x => x.IsMonster && x.IsPlaying && x.IsInPlay);
		}

		public bool IsAnyCharacterMoving()
		{
			return AllCharacters().Any(x => IsCharacterMoving(x));
		}

		private bool IsCharacterMoving(LevelCharacter character)
		{
			return character.Status == LevelCharacter.CharStatuses.Moving || character.IsMoving();
		}

		/// <summary>
		/// True while a moving character shares its square with another playing character.
		/// </summary>
		public bool IsAnyCharacterOverOthers()
		{
			foreach (var character in AllCharacters())
			{
				if (character.IsPlaying && character.IsMoving())
				{
					if (AllCharacters().Any(x => x != character && x.IsPlaying && x.Row == character.Row && x.Col == character.Col))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Near means at most one square away in any direction, diagonals included; separators are
		/// not checked.
		/// </summary>
		public bool IsNearEvokedCreature(LevelCharacter character)
		{
			return Enemies.Any(x => x.IsHeroCreature && x.IsPlaying && x != character
				&& Math.Abs(x.Row - character.Row) <= 2 && Math.Abs(x.Col - character.Col) <= 2);
		}

		/// <summary>
		/// Rooms allow two searches, secrets and treasures, while corridors allow only the secrets
		/// search. The flags live on the tile, so one search covers all of its squares.
		/// </summary>
		public bool IsSearchSecretsOrTreasuresAllowed(LevelCharacter character)
		{
			var tile = GetTile(character.Row, character.Col);
			if (tile == null)
				return false;
			if (tile.TileType == XQConsts.LevelTileTypes.room)
				return !tile.HasBeenSearched || !tile.HasBeenSearchedTreasures;
			return !tile.HasBeenSearched;
		}

		/// <summary>
		/// Check-and-set: it marks the tile and returns true only on the first request of each
		/// kind. Treasure searches are refused outside rooms.
		/// </summary>
		public bool IsInRoomSearchableAndSet(LevelCharacter character, bool isTreasures)
		{
			var tile = GetTile(character.Row, character.Col);
			if (tile == null)
				return false;
			if (isTreasures)
			{
				if (tile.TileType != XQConsts.LevelTileTypes.room || tile.HasBeenSearchedTreasures)
					return false;
				tile.HasBeenSearchedTreasures = true;
				return true;
			}
			if (tile.HasBeenSearched)
				return false;
			tile.HasBeenSearched = true;
			return true;
		}

		#endregion

		#region Visibility

		/// <summary>
		/// A hero in a room sees the whole room plus the straight lines from its own square; in a
		/// corridor it sees only those lines. Duplicate squares in the list do no harm.
		/// </summary>
		private void RevealFrom(LevelCharacter hero)
		{
			if (!hero.IsPlaying)
				return;

			var seen = new List<LevelSquare>();
			var room = GetRoom(hero.Row, hero.Col);
			if (room != null)
				seen.AddRange(GetAreaSquares(hero.Row, hero.Col));
			seen.AddRange(GetLineOfSightSquares(hero.Row, hero.Col));
			seen.Add(Squares[hero.Row][hero.Col]);

			foreach (var sq in seen)
				RevealSquare(sq);
		}

		/// <summary>
		/// The square and its tile are marked before recursing, which ends the recursion. The first
		/// revealed square of a room reveals every square the room covers, and each of those finds
		/// the tile already visible.
		/// </summary>
		private void RevealSquare(LevelSquare sq)
		{
			if (!sq.IsVisibleToHeroes)
			{
				sq.IsVisibleToHeroes = true;
				var tile = GetTile(sq.Row, sq.Col);
				if (tile != null && !tile.IsVisibleToHeroes)
				{
					tile.IsVisibleToHeroes = true;
					if (tile.TileType == XQConsts.LevelTileTypes.room)
					{
						foreach (var roomSq in GetCoveredSquares(tile.Row, tile.Col, tile.HeightRows, tile.WidthCols))
							RevealSquare(roomSq);
					}
				}
			}

			// items on the square and on its borders (traps and secret doors stay hidden until searched)
			for (int dr = -1; dr <= 1; dr++)
			{
				for (int dc = -1; dc <= 1; dc++)
				{
					if (!IsInside(sq.Row + dr, sq.Col + dc))
						continue;
					var item = Squares[sq.Row + dr][sq.Col + dc].Item;
					if (item != null && !item.IsVisibleToHeroes && !LevelHelper.IsItemTrap(item) && !LevelHelper.IsItemSecretDoor(item))
						item.IsVisibleToHeroes = true;
				}
			}

			// Runs even for squares that are already visible, so an enemy standing on a seen
			// square is discovered here too.
			foreach (var enemy in Enemies)
			{
				if (enemy.IsPlaying && enemy.Row == sq.Row && enemy.Col == sq.Col && !enemy.IsVisibleToHeroes)
					DiscoverEnemy(enemy);
			}
		}

		/// <summary>
		/// Returns true when the enemy was not in play before. BossDiscovered fires only on the
		/// boss's first discovery and never after the boss has been killed.
		/// </summary>
		private bool DiscoverEnemy(Enemy enemy)
		{
			enemy.IsVisibleToHeroes = true;
			bool isNew = !enemy.IsInPlay;
			enemy.IsInPlay = true;

			if (enemy.IsBoss && !IsBossInPlay && !IsBossKilled)
			{
				IsBossInPlay = true;
				if (gameLayer != null)
					gameLayer.BossDiscovered(enemy);
			}
			return isNew;
		}

		/// <summary>
		/// Exits stay disabled while a boss exists that is not Dead (unless IsBossKilled) or while
		/// a special item is still unsearched (unless IsSpecialItemSearched). Needs items, so it
		/// can run only after BuildLookups.
		/// </summary>
		private void UpdateExitsStatus()
		{
			bool hasBossAlive = Enemies.Any(x => x.IsBoss && x.Status != LevelCharacter.CharStatuses.Dead) && !IsBossKilled;
			bool hasSpecialToSearch = items.Any(x => x.IsSpecial && !x.HasBeenSearched) && !IsSpecialItemSearched;
			foreach (var item in items.Where(x => x.ItemType == XQConsts.LevelItemTypes.exit))
				item.IsExitDisabled = hasBossAlive || hasSpecialToSearch;
		}

		public void SetBossKilled()
		{
			IsBossKilled = true;
			IsBossInPlay = false;
			UpdateExitsStatus();
			if (gameLayer != null)
				gameLayer.StopBossMusic();
		}

		public void SetSpecialItemSearched()
		{
			IsSpecialItemSearched = true;
			UpdateExitsStatus();
		}

		/// <summary>
		/// Reveals traps and secret doors on and around every square of the character's area. It
		/// sets no searched flag; IsInRoomSearchableAndSet handles that.
		/// </summary>
		public void SearchSecrets(LevelCharacter character)
		{
			foreach (var sq in GetAreaSquares(character.Row, character.Col))
			{
				for (int dr = -1; dr <= 1; dr++)
				{
					for (int dc = -1; dc <= 1; dc++)
					{
						if (!IsInside(sq.Row + dr, sq.Col + dc))
							continue;
						var item = Squares[sq.Row + dr][sq.Col + dc].Item;
						if (item != null && !item.IsVisibleToHeroes
							&& (LevelHelper.IsItemTrap(item) || LevelHelper.IsItemSecretDoor(item)))
						{
							item.IsVisibleToHeroes = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Distance is the sum of the row and column gaps in grid indices, halved: (2,2) and a trap
		/// at (6,4) are (4+2)/2 = 3 squares apart. The list is copied first because removing traps
		/// changes items.
		/// </summary>
		public void DisarmTrapsByDistance(LevelCharacter character, int distance)
		{
			var traps = items.Where(x => LevelHelper.IsItemTrap(x)
				&& (Math.Abs(x.Row - character.Row) + Math.Abs(x.Col - character.Col)) / 2 <= distance).ToList();
			foreach (var trap in traps)
			{
				trap.IsVisibleToHeroes = true;
				if (gameLayer != null)
					gameLayer.AutoDisarmTrap(character, trap);
				else
					RemoveTrap(trap);
			}
		}

		/// <summary>
		/// A multi-square item sits on several squares, so every square referencing it is cleared.
		/// Exits are recomputed afterwards because their conditions depend on items.
		/// </summary>
		public void RemoveItem(LevelItem item)
		{
			foreach (var sq in AllSquares())
			{
				if (sq.Item == item)
					sq.Item = null;
			}
			items.Remove(item);
			if (item.Sprite != null)
				item.Sprite.RemoveFromParentAndCleanup(true);
			if (item.ExitDisabledSprite != null)
				item.ExitDisabledSprite.RemoveFromParentAndCleanup(true);
			UpdateExitsStatus();
		}

		public void RemoveTrap(LevelItem item)
		{
			RemoveItem(item);
		}

		#endregion

		#region Highlights

		public void ClearTileHighlights()
		{
			foreach (var sq in AllSquares())
			{
				if (sq.HighlightStatus != LevelSquare.HighlightStatuses.None)
					sq.HighlightStatus = LevelSquare.HighlightStatuses.None;
				sq.HighlightPath = null;
				sq.MoveDistance = 0;
			}
			if (gameLayer != null)
				gameLayer.HighlightsCleared();
		}

		/// <summary>
		/// MoveDistance is the path length in steps, or 0 without a path.
		/// </summary>
		private void SetHighlight(int row, int col, LevelSquare.HighlightStatuses status, List<int[]> path)
		{
			var sq = Squares[row][col];
			sq.HighlightStatus = status;
			sq.HighlightPath = path;
			sq.MoveDistance = path != null ? path.Count : 0;
		}

		/// <summary>
		/// Nothing is highlighted while the character moves, isn't playing, or when it is not the
		/// player's turn. Ranged and search/disarm highlights only fill squares that are still
		/// unhighlighted, so movement and melee attack marks are kept.
		/// </summary>
		public void HighlightPlayerActions(LevelCharacter character)
		{
			ClearTileHighlights();
			if (character == null || !character.IsPlaying || IsCharacterMoving(character)
				|| (gameLayer != null && !gameLayer.IsPlayerTurn()))
				return;

			// movements
			if (character.IsMovementAllowed())
			{
				foreach (var pair in FindPaths(character, character.CurrentMovementSteps, false))
				{
					int row = pair.Key / 10000;
					int col = pair.Key % 10000;
					// Squares reached only by passing through allies are reachable but are not
					// valid places to stop.
					if (GetCharacterAt(row, col) == null)
						SetHighlight(row, col, LevelSquare.HighlightStatuses.Movement, pair.Value);
				}
			}

			bool hasSearchOrDisarm = false;
			if (character.HasAttackOrSearchActions())
			{
				// attacks
				foreach (var enemy in Enemies.Where(x => x.IsMonster && x.IsPlaying && x.IsVisibleToHeroes))
				{
					if (IsAdjacent(character, enemy.Row, enemy.Col, character.IsAttackDiagonalAllowed()))
						SetHighlight(enemy.Row, enemy.Col, LevelSquare.HighlightStatuses.Attack, null);
				}
				if (character.IsAttackRangedAllowed())
					HighlightRangedTargets(character, LevelSquare.HighlightStatuses.RangeAttack);

				// searchable items and traps next to the character
				if (!character.IsMonster)
				{
					// Only the four orthogonal neighbours behind open separators are checked. A
					// trap there is offered for disarming rather than searching.
					foreach (var dir in Directions)
					{
						int nr = character.Row + dir[0] * 2;
						int nc = character.Col + dir[1] * 2;
						if (!IsInside(nr, nc) || !IsSeparatorOpen(character.Row + dir[0], character.Col + dir[1]))
							continue;
						var item = Squares[nr][nc].Item;
						if (item == null || !item.IsVisibleToHeroes || Squares[nr][nc].HighlightStatus != LevelSquare.HighlightStatuses.None)
							continue;
						if (LevelHelper.IsItemTrap(item))
						{
							SetHighlight(nr, nc, LevelSquare.HighlightStatuses.Disarm, null);
							hasSearchOrDisarm = true;
						}
						else if (LevelHelper.IsSearchableItem(item) && !item.HasBeenSearched)
						{
							SetHighlight(nr, nc, LevelSquare.HighlightStatuses.Search, null);
							hasSearchOrDisarm = true;
						}
					}
				}
			}

			if (hasSearchOrDisarm && gameLayer != null)
				gameLayer.HighlighteSearchOrDisarm();
		}

		/// <summary>
		/// Targets are visible opponents on the lines of sight; squares that already carry a
		/// highlight keep it.
		/// </summary>
		private bool HighlightRangedTargets(LevelCharacter character, LevelSquare.HighlightStatuses status)
		{
			bool found = false;
			foreach (var sq in GetLineOfSightSquares(character.Row, character.Col))
			{
				var other = GetCharacterAt(sq.Row, sq.Col);
				if (other != null && !IsAlly(character, other) && IsVisibleCharacter(other)
					&& sq.HighlightStatus == LevelSquare.HighlightStatuses.None)
				{
					SetHighlight(sq.Row, sq.Col, status, null);
					found = true;
				}
			}
			return found;
		}

		public void HighlightPlayerRangedAttacks(LevelCharacter character)
		{
			ClearTileHighlights();
			HighlightRangedTargets(character, character.IsMonster ? LevelSquare.HighlightStatuses.EnemyRangedAttack : LevelSquare.HighlightStatuses.RangeAttack);
		}

		/// <summary>
		/// Preview of an enemy's reach: opponent squares are kept as targets, while squares held by
		/// the enemy's allies are not.
		/// </summary>
		public void HighlightCharacterMovements(Enemy enemy, int movementSteps)
		{
			ClearTileHighlights();
			foreach (var pair in FindPaths(enemy, movementSteps, true))
			{
				int row = pair.Key / 10000;
				int col = pair.Key % 10000;
				var other = GetCharacterAt(row, col);
				if (other == null || !IsAlly(enemy, other))
					SetHighlight(row, col, LevelSquare.HighlightStatuses.EnemyMovement, pair.Value);
			}
		}

		/// <summary>
		/// Targets are the room or area members the spell allows, plus any allowed character on the
		/// caster's lines of sight not already listed. Returns whether any target was highlighted.
		/// </summary>
		public bool HighlightSpellTargets(LevelCharacter caster, GameCardSpell spell)
		{
			ClearTileHighlights();
			bool found = false;
			var targets = new List<LevelCharacter>();
			if (spell.IsAllowedCastOnEnemy)
				targets.AddRange(GetCharsInSameRoom(caster, false, true));
			if (spell.IsAllowedCastOnAlly)
				targets.AddRange(GetCharsInSameRoom(caster, true, false));
			foreach (var los in GetLineOfSightSquares(caster.Row, caster.Col))
			{
				var other = GetCharacterAt(los.Row, los.Col);
				if (other != null && IsVisibleCharacter(other) && !targets.Contains(other)
					&& ((IsAlly(caster, other) && spell.IsAllowedCastOnAlly) || (!IsAlly(caster, other) && spell.IsAllowedCastOnEnemy)))
					targets.Add(other);
			}
			foreach (var target in targets)
			{
				SetHighlight(target.Row, target.Col, LevelSquare.HighlightStatuses.Spell, null);
				found = true;
			}
			return found;
		}

		/// <summary>
		/// Passing works only with heroes orthogonally adjacent through an open separator. The
		/// character's own square gets the Item highlight only when at least one such hero exists.
		/// </summary>
		public bool HighlightItemTargets(LevelCharacter character)
		{
			ClearTileHighlights();
			bool hasPassTargets = false;
			foreach (var hero in Heroes)
			{
				if (hero != character && hero.IsPlaying && IsAdjacent(character, hero.Row, hero.Col, false))
				{
					SetHighlight(hero.Row, hero.Col, LevelSquare.HighlightStatuses.ItemPass, null);
					hasPassTargets = true;
				}
			}
			if (hasPassTargets)
				SetHighlight(character.Row, character.Col, LevelSquare.HighlightStatuses.Item, null);
			return hasPassTargets;
		}

		public void UnselectAllCharacters(bool isHeroes, bool isEnemies)
		{
			foreach (var character in AllCharacters())
			{
				if ((!character.IsMonster && isHeroes) || (character.IsMonster && isEnemies))
					character.IsSelected = false;
			}
		}

		#endregion

		#region Movement

		/// <summary>
		/// Value handed to LevelCharacter.MoveCharacter: 0.15 when fast movements are set,
		/// otherwise 0.28.
		/// </summary>
		private float GetMovementTime()
		{
			return (XQContext.Settings != null && XQContext.Settings.IsFastMovements) ? 0.15f : 0.28f;
		}

		/// <summary>
		/// Accepts only squares highlighted for movement, and copies the stored path so later
		/// trimming leaves the square's path intact.
		/// </summary>
		public void MoveCharacter(LevelCharacter character, LevelSquare square)
		{
			var path = square.HighlightPath;
			if (path == null || path.Count == 0 || square.HighlightStatus != LevelSquare.HighlightStatuses.Movement)
				return;
			MoveCharacterByPath(character, new List<int[]>(path));
		}

		/// <summary>
		/// Trims the path to the remaining steps, then drops trailing squares held by any character
		/// so the move ends on a free square. A 4-step path with 3 steps left keeps 3, and ends
		/// after 2 if the third square holds an ally. Returns false when nothing is left.
		/// </summary>
		private bool MoveCharacterByPath(LevelCharacter character, List<int[]> path)
		{
			if (path.Count > character.CurrentMovementSteps)
				path = path.Take(character.CurrentMovementSteps).ToList();
			while (path.Count > 0 && GetCharacterAt(path[path.Count - 1][0], path[path.Count - 1][1]) != null)
				path.RemoveAt(path.Count - 1);
			if (path.Count == 0)
				return false;

			// hidden traps on the path are triggered by this character
			foreach (var step in path)
			{
				// A trap already marked by another character keeps that mark.
				var item = Squares[step[0]][step[1]].Item;
				if (item != null && LevelHelper.IsItemTrap(item) && string.IsNullOrEmpty(item.MarkedForTriggerByCharId))
					item.MarkedForTriggerByCharId = character.CharId;
			}

			character.MoveCharacter(path, GetMovementTime());
			return true;
		}

		/// <summary>
		/// Called as a character enters a square; returning false stops the rest of its movement.
		/// It refreshes both squares' occupants, handles traps, and for heroes handles revealing
		/// and exits.
		/// </summary>
		private bool Character_LocationChanged(LevelCharacter character, int prevRow, int prevCol)
		{
			RefreshSquareCharacter(prevRow, prevCol);
			RefreshSquareCharacter(character.Row, character.Col);

			if (isFollowingEnemy && character.IsMonster)
				CenterOnCharacter(character);

			var sq = Squares[character.Row][character.Col];
			bool isContinue = true;

			// traps
			if (sq.Item != null && LevelHelper.IsItemTrap(sq.Item) && LevelHelper.IsItemActiveTrap(sq.Item, character))
			{
				var trap = sq.Item;
				trap.IsVisibleToHeroes = true;
				// A hero that can pass over traps disarms the trap and keeps walking; anyone else
				// triggers it and stops. Without a game layer, the trap costs one life point and
				// is removed.
				if (!character.IsMonster && character.CanPassOverTraps())
				{
					if (gameLayer != null)
						gameLayer.AutoDisarmTrap(character, trap);
					else
						RemoveTrap(trap);
				}
				else
				{
					if (gameLayer != null)
						gameLayer.TriggerTrap(character, trap);
					else
					{
						RemoveCharacterLife(character, null, 1);
						RemoveTrap(trap);
					}
					isContinue = false;
				}
			}
			ClearTrapMarks(character);

			if (!character.IsPlaying)
				return false;

			if (!character.IsMonster)
			{
				// what the hero sees now: stop when a new enemy shows up
				var hidden = Enemies.Where(x => x.IsMonster && x.IsPlaying && !x.IsInPlay).ToList();
				RevealFrom(character);
				if (hidden.Any(x => x.IsInPlay))
					isContinue = false;

				// exit
				if (character.IsHero && sq.Item != null && sq.Item.ItemType == XQConsts.LevelItemTypes.exit
					&& !sq.Item.IsExitDisabled && sq.Item.Row == sq.Row && sq.Item.Col == sq.Col)
				{
					character.ExitDungeon();
					character.IsRemovedFromLevel = true;
					RefreshSquareCharacter(character.Row, character.Col);
					if (gameLayer != null)
						gameLayer.UnselectCharacter(character);
					return false;
				}
			}
			else if (Squares[character.Row][character.Col].IsVisibleToHeroes)
			{
				DiscoverEnemy((Enemy)character);
			}

			return isContinue;
		}

		/// <summary>
		/// Drops this character's trap marks, except on a square IsMovementDestination reports and
		/// on the square it occupies while still moving.
		/// </summary>
		private void ClearTrapMarks(LevelCharacter character)
		{
			foreach (var item in items)
			{
				if (item.MarkedForTriggerByCharId == character.CharId && !character.IsMovementDestination(item.Row, item.Col)
					&& !(character.IsMoving() && item.Row == character.Row && item.Col == character.Col))
					item.MarkedForTriggerByCharId = null;
			}
		}

		/// <summary>
		/// Once the character stops, all of its trap marks are cleared. A monster finishing a move
		/// during the CPU turn resumes that turn after 0.2 s.
		/// </summary>
		private void Character_MovementCompleted(LevelCharacter character)
		{
			foreach (var item in items.Where(x => x.MarkedForTriggerByCharId == character.CharId))
				item.MarkedForTriggerByCharId = null;

			if (character.IsMonster)
			{
				if (gameLayer != null && gameLayer.Status == XQConsts.GameStatuses.CpuTurn)
					ScheduleCpuContinue(0.2f);
				return;
			}

			// An exited hero may end the level. Otherwise, if no hero is selected, the next
			// playing one is selected.
			if (character.Status == LevelCharacter.CharStatuses.Exited)
			{
				CheckLevelEnd();
				if (gameLayer != null && gameLayer.IsGamePlaying() && gameLayer.SelectedHero == null)
				{
					var next = GetNextPlayingHero(character);
					if (next != null)
						gameLayer.SelectCharacter(next);
				}
				return;
			}

			if (gameLayer != null && character.IsSelected && gameLayer.IsPlayerTurn())
			{
				HighlightPlayerActions(character);
				gameLayer.UpdateEnabledActions();
			}
		}

		/// <summary>
		/// Solves Position + p × scale + anchor × (1 − scale) = view centre, where p is the
		/// character's centre in node space. With scale 1 the anchor term drops out and Position =
		/// view centre − p.
		/// </summary>
		public void CenterOnCharacter(LevelCharacter character)
		{
			if (levelNode == null)
				return;
			var location = LevelHelper.GetCharacterLocation(character.Row, character.Col);
			float scale = levelNode.Scale;
			float cx = location.Origin.X + location.Size.Width / 2f;
			float cy = location.Origin.Y - location.Size.Height / 2f;
			// the layer is placed by its corner and scaled about its anchor point
			var anchor = new CCPoint(levelNode.AnchorPoint.X * levelNode.ContentSize.Width, levelNode.AnchorPoint.Y * levelNode.ContentSize.Height);
			levelNode.Position = new CCPoint(
				viewRect.Origin.X + viewRect.Size.Width / 2f - cx * scale - anchor.X * (1 - scale),
				viewRect.Origin.Y + viewRect.Size.Height / 2f - cy * scale - anchor.Y * (1 - scale));
		}

		/// <summary>
		/// While set, the camera centres on each monster that changes square and on each enemy as
		/// its turn starts.
		/// </summary>
		public void StartFollowingEnemy()
		{
			isFollowingEnemy = true;
		}

		public void StopFollowingEnemy()
		{
			isFollowingEnemy = false;
		}

		#endregion

		#region Turns

		/// <summary>
		/// For a restored save, BeginTurn is skipped so characters keep their saved actions.
		/// Characters whose turn is skipped lose all their actions, and nobody is selected when no
		/// hero is still playing.
		/// </summary>
		public void BeginPlayerTurn(bool isFromSavedGame)
		{
			bool hasEnemies = HasPlayingEnemies();
			foreach (var character in PlayerCharacters().ToList())
			{
				if (!character.IsPlaying)
					continue;
				if (!isFromSavedGame)
				{
					character.BeginTurn(hasEnemies);
					if (character.IsTurnSkipped())
						character.ConsumeAllActions();
				}
			}

			if (!CheckLevelEnd())
				return;

			var first = PlayerCharacters().FirstOrDefault(x => x.IsPlaying);
			if (first != null && gameLayer != null)
			{
				gameLayer.SelectCharacter(first);
				CenterOnCharacter(first);
			}
		}

		public void EndPlayerTurn()
		{
			ClearTileHighlights();
			foreach (var character in PlayerCharacters())
			{
				if (character.IsPlaying)
					character.EndTurn();
			}
			if (gameLayer != null && gameLayer.SelectedHero != null)
				gameLayer.UnselectCharacter(gameLayer.SelectedHero);
			UnselectAllCharacters(true, true);

			// CurrentTurn counts completed player turns.
			CurrentTurn++;
			XQContext.StatsIncreaseTurns();
		}

		/// <summary>
		/// A fresh CPU turn restarts at the first enemy; a restored one keeps the saved CpuCharIdx
		/// and IsCpuCharTurnStarted.
		/// </summary>
		public void BeginCpuTurn(bool isFromSavedGame)
		{
			ClearTileHighlights();
			UnselectAllCharacters(true, true);
			if (!isFromSavedGame)
			{
				CpuCharIdx = 0;
				IsCpuCharTurnStarted = false;
			}
			isFollowingEnemy = gameLayer != null && gameLayer.IsFollowTargetSelected();
			ScheduleCpuContinue(CPU_THINK_TIME_SEC);
		}

		/// <summary>
		/// The continuation runs as an action on levelNode, so pausing or stopping that node's
		/// actions delays or cancels it. Without a levelNode only the flag is set.
		/// </summary>
		private void ScheduleCpuContinue(float delay)
		{
			isAwaitingCpuContinue = true;
			if (levelNode != null)
				levelNode.RunAction(new CCSequence(new CCDelayTime(delay), new CCCallFunc(ContinueCpuTurnAction)));
		}

		/// <summary>
		/// Advances the CPU turn until it must wait for a spell or attack handed to the game layer,
		/// or for a movement. The flag is set again before a hand-off so the next call proceeds,
		/// and a finished move resumes through Character_MovementCompleted. Count is reread on each
		/// pass, so creatures added during the turn also act.
		/// </summary>
		public void ContinueCpuTurnAction()
		{
			if (!isAwaitingCpuContinue)
				return;
			isAwaitingCpuContinue = false;

			if (gameLayer != null && (!gameLayer.IsGamePlaying() || gameLayer.Status != XQConsts.GameStatuses.CpuTurn))
				return;
			if (!CheckLevelEnd())
				return;

			while (CpuCharIdx < Enemies.Count)
			{
				var enemy = Enemies[CpuCharIdx];
				// Non-monsters, enemies no longer playing and enemies not yet discovered are
				// skipped.
				if (!enemy.IsMonster || !enemy.IsPlaying || !enemy.IsInPlay)
				{
					NextCpuChar();
					continue;
				}

				// Setup runs once per enemy, and the AI is created on first use. An enemy whose
				// turn is skipped, or who stops playing in BeginTurn, ends its turn at once.
				if (!IsCpuCharTurnStarted)
				{
					IsCpuCharTurnStarted = true;
					enemy.BeginTurn(true);
					if (enemy.AI == null)
						enemy.AI = new AIEngine(enemy);
					enemy.AI.BeginTurn();
					if (enemy.IsTurnSkipped() || !enemy.IsPlaying)
					{
						enemy.EndTurn();
						NextCpuChar();
						continue;
					}
					if (isFollowingEnemy)
						CenterOnCharacter(enemy);
				}

				// The next action is recalculated on every pass for the same enemy until it has
				// nothing left to do.
				enemy.AI.CalculateNextAction(this);
				ClearTileHighlights();

				if (enemy.AI.Status == AIEngine.AIStatuses.Spell && enemy.AI.GetCastingSpell() != null)
				{
					isAwaitingCpuContinue = true;
					if (gameLayer != null)
						gameLayer.CastSpell(enemy, enemy, enemy.AI.GetCastingSpell());
					return;
				}
				if (enemy.AI.Status == AIEngine.AIStatuses.Attack)
				{
					var target = enemy.AI.GetAttackTarget();
					// The attack goes ahead only if the target is still in melee reach or, for a
					// ranged attacker, on a line of sight; otherwise the enemy's turn ends.
					if (target != null && target.IsPlaying
						&& (IsAdjacent(enemy, target.Row, target.Col, enemy.IsAttackDiagonalAllowed())
							|| (enemy.IsAttackRangedAllowed() && GetLineOfSightSquares(enemy.Row, enemy.Col).Any(x => x.Row == target.Row && x.Col == target.Col))))
					{
						isAwaitingCpuContinue = true;
						if (gameLayer != null)
							gameLayer.AttackEnemy(enemy, target);
						return;
					}
					enemy.EndTurn();
					NextCpuChar();
					continue;
				}
				if (enemy.AI.Status == AIEngine.AIStatuses.Move && enemy.AI.GetMovePath() != null && enemy.AI.GetMovePath().Count > 0)
				{
					// A started move waits for MovementCompleted. If the trimmed path is empty,
					// the loop asks the AI again for the same enemy.
					if (MoveCharacterByPath(enemy, new List<int[]>(enemy.AI.GetMovePath())))
						return;
					continue;
				}

				enemy.EndTurn();
				NextCpuChar();
			}

			EndCpuTurn();
		}

		private void NextCpuChar()
		{
			CpuCharIdx++;
			IsCpuCharTurnStarted = false;
		}

		/// <summary>
		/// Resets the CPU counters and hands control back to the player.
		/// </summary>
		private void EndCpuTurn()
		{
			CpuCharIdx = 0;
			IsCpuCharTurnStarted = false;
			ClearTileHighlights();
			if (gameLayer != null)
				gameLayer.BeginPlayerTurn(false);
		}

		// Returns true while the game goes on; otherwise tells the game layer the dungeon is won or lost
		private bool CheckLevelEnd()
		{
			if (PlayerCharacters().Any(x => x.IsHero && x.IsPlaying))
				return true;

			// A win means at least one hero has the Exited status.
			if (gameLayer != null && gameLayer.IsGamePlaying())
			{
				if (Heroes.Any(x => x.Status == LevelCharacter.CharStatuses.Exited))
					gameLayer.LevelCompleted();
				else
					gameLayer.LevelFailed();
			}
			return false;
		}

		#endregion

		#region Combat

		/// <summary>
		/// Returns true only when this call leaves the character Dead. Its square's occupant is
		/// then refreshed, exits recomputed and the level end checked.
		/// </summary>
		public bool RemoveCharacterLife(LevelCharacter character, LevelCharacter attacker, int amount)
		{
			if (character == null || !character.IsPlaying)
				return false;

			character.RemoveHealthPoints(attacker, amount);
			if (character.Status != LevelCharacter.CharStatuses.Dead)
				return false;

			character.IsSelected = false;
			RefreshSquareCharacter(character.Row, character.Col);
			if (gameLayer != null)
				gameLayer.UnselectCharacter(character);
			UpdateExitsStatus();
			CheckLevelEnd();
			return true;
		}

		public void HandleSuccessfulAttackEffects(LevelCharacter attacker, LevelCharacter defender, int damage)
		{
			if (attacker.Equipments == null || !attacker.IsPlaying)
				return;
			// Bonuses from all equipment effects add up: effects of 1 and 2 life on attack give 3.
			int life = attacker.Equipments.Where(x => x.Effect != null).Sum(x => x.Effect.IncreaseLifeOnAttack);
			int magic = attacker.Equipments.Where(x => x.Effect != null).Sum(x => x.Effect.IncreaseMagicOnAttack);
			if (life > 0)
				attacker.IncreaseCurrentHealthPoints(life);
			if (magic > 0)
				attacker.IncreaseCurrentMagicPoints(magic);
		}

		public void HandleSuccessfulSpellEffects(LevelCharacter caster, LevelCharacter target)
		{
			if (caster == null || caster.Equipments == null || !caster.IsPlaying)
				return;
			int life = caster.Equipments.Where(x => x.Effect != null).Sum(x => x.Effect.IncreaseLifeOnSpell);
			int magic = caster.Equipments.Where(x => x.Effect != null).Sum(x => x.Effect.IncreaseMagicOnSpell);
			if (life > 0)
				caster.IncreaseCurrentHealthPoints(life);
			if (magic > 0)
				caster.IncreaseCurrentMagicPoints(magic);
		}

		public void HandleCombatSpecialEffects(LevelCharacter character, LevelCharacter opponent, int damage, GameCardEquipmentSpecial special)
		{
			if (special == null || character == null || !character.IsPlaying)
				return;
			// Percentages apply to the absolute damage and round up: 7 damage at 30% gives
			// ceil(2.1) = 3.
			int absDamage = Math.Abs(damage);
			if (special.IncreaseLifeEqualToDamagePct > 0)
				character.IncreaseCurrentHealthPoints((int)Math.Ceiling(absDamage * special.IncreaseLifeEqualToDamagePct / 100f));
			if (special.IncreaseMagicEqualToDamagePct > 0)
				character.IncreaseCurrentMagicPoints((int)Math.Ceiling(absDamage * special.IncreaseMagicEqualToDamagePct / 100f));
			if (special.IncreaseLifeAmount > 0)
				character.IncreaseCurrentHealthPoints(special.IncreaseLifeAmount);
			if (special.IncreaseMagicAmount > 0)
				character.IncreaseCurrentMagicPoints(special.IncreaseMagicAmount);
			if (special.IncreaseActions > 0)
				character.IncreaseCurrentAttackActions(special.IncreaseActions);
			if (opponent != null && opponent.IsPlaying)
			{
				if (special.IsTargetSkipTurn)
					opponent.Stun();
				if (special.DecreaseMagicAmount > 0)
					opponent.RemoveMagicPoints(special.DecreaseMagicAmount);
				// Uses RemoveCharacterLife so a kill is handled like any other death.
				if (special.DecreaseLifeAmount > 0)
					RemoveCharacterLife(opponent, character, special.DecreaseLifeAmount);
			}
		}

		/// <summary>
		/// Each creature uses the level's difficulty and its default health.
		/// </summary>
		public void SpawnCreature(LevelCharacter nearCharacter, XQConsts.EnemiesTypes enemyType, bool isHeroCreature, int count)
		{
			for (int i = 0; i < count; i++)
				CreateCreature(nearCharacter, enemyType, isHeroCreature, DifficultyLevel, 0);
		}

		/// <summary>
		/// The creature uses the caster's level, takes healthPoints as base and current health when
		/// above 0, and records the caster as its evoker.
		/// </summary>
		public void EvokeCreature(LevelCharacter caster, XQConsts.EnemiesTypes enemyType, int healthPoints)
		{
			var creature = CreateCreature(caster, enemyType, true, caster.CharLevel, healthPoints);
			if (creature != null)
				creature.EvokerCharId = caster.CharId;
		}

		/// <summary>
		/// Returns null when no free square is reachable from nearCharacter. Hero creatures are
		/// visible and in play at once; the others go through DiscoverEnemy like any discovered
		/// enemy.
		/// </summary>
		private Enemy CreateCreature(LevelCharacter nearCharacter, XQConsts.EnemiesTypes enemyType, bool isHeroCreature, int charLevel, int healthPoints)
		{
			var pos = FindNearestFreeSquare(nearCharacter.Row, nearCharacter.Col, false);
			if (pos == null)
				return null;

			var creature = new Enemy(enemyType, pos[0], pos[1], charLevel, isHeroCreature);
			if (healthPoints > 0)
			{
				creature.BaseHealthPoints = healthPoints;
				creature.CurrentHealthPoints = healthPoints;
			}
			Enemies.Add(creature);
			if (levelNode != null)
				AddCharacterNode(creature);
			else
				RefreshSquareCharacter(pos[0], pos[1]);
			if (isHeroCreature)
			{
				creature.IsVisibleToHeroes = true;
				creature.IsInPlay = true;
			}
			else
				DiscoverEnemy(creature);
			return creature;
		}

		#endregion

		#region Free squares

		/// <summary>
		/// Free means a walkable square (even row and column) on a non-empty tile, with no item and
		/// no character.
		/// </summary>
		private bool IsFreeWalkableSquare(int row, int col, bool isHero)
		{
			if (!IsInside(row, col) || row % 2 != 0 || col % 2 != 0)
				return false;
			var tile = GetTile(row, col);
			if (tile == null || tile.TileType == XQConsts.LevelTileTypes.empty)
				return false;
			var sq = Squares[row][col];
			if (sq.Item != null)
				return false;
			return GetCharacterAt(row, col) == null;
		}

		/// <summary>
		/// Falls back to (0,0) when no square is free.
		/// </summary>
		private int[] FindAnyWalkableSquare()
		{
			foreach (var sq in AllSquares())
			{
				if (IsFreeWalkableSquare(sq.Row, sq.Col, true))
					return new int[] { sq.Row, sq.Col };
			}
			return new int[] { 0, 0 };
		}

		/// <summary>
		/// Breadth-first search from the given square through open separators over non-empty tiles;
		/// items and characters limit the result but not the search. Returns the start itself when
		/// it is free, and null when nothing free is reachable.
		/// </summary>
		private int[] FindNearestFreeSquare(int row, int col, bool isHero)
		{
			var visited = new HashSet<int>();
			var queue = new Queue<int[]>();
			queue.Enqueue(new int[] { row, col });
			visited.Add(Key(row, col));
			while (queue.Count > 0)
			{
				var cur = queue.Dequeue();
				if (IsFreeWalkableSquare(cur[0], cur[1], isHero))
					return cur;
				foreach (var dir in Directions)
				{
					int nr = cur[0] + dir[0] * 2;
					int nc = cur[1] + dir[1] * 2;
					if (!IsInside(nr, nc) || visited.Contains(Key(nr, nc)))
						continue;
					visited.Add(Key(nr, nc));
					var tile = GetTile(nr, nc);
					if (tile != null && tile.TileType != XQConsts.LevelTileTypes.empty
						&& IsSeparatorOpen(cur[0] + dir[0], cur[1] + dir[1]))
						queue.Enqueue(new int[] { nr, nc });
				}
			}
			return null;
		}

		#endregion

		#region Touches

		private bool TouchBegan(CCTouch touch)
		{
			touchStartLocation = touch.Location;
			// The drag is applied once, on release, relative to the node position saved here.
			touchStartNodePosition = levelNode.Position;
			return true;
		}

		private void TouchEnded(CCTouch touch)
		{
			var end = touch.Location;
			float dx = end.X - touchStartLocation.X;
			float dy = end.Y - touchStartLocation.Y;
			if (Math.Abs(dx) > TAP_MAX_DISTANCE || Math.Abs(dy) > TAP_MAX_DISTANCE)
			{
				// drag: move the camera
				levelNode.Position = new CCPoint(touchStartNodePosition.X + dx, touchStartNodePosition.Y + dy);
				return;
			}

			var local = levelNode.ConvertTouchToNodeSpace(touch);
			// Tap to square: local X and −Y are divided by the X origin LevelHelper gives for
			// column index 2, and the floor is doubled, so the result is always an even square
			// index.
			int col = (int)Math.Floor(local.X / (LevelHelper.GetTileLocation(0, 2, 1, 1).Origin.X)) * 2;
			int row = (int)Math.Floor(-local.Y / (LevelHelper.GetTileLocation(0, 2, 1, 1).Origin.X)) * 2;
			if (IsInside(row, col))
				SquareTapped(Squares[row][col]);
		}

		private void SquareTapped(LevelSquare square)
		{
			if (gameLayer == null || !gameLayer.IsGamePlaying())
				return;

			var character = GetCharacterAt(square.Row, square.Col);
			// Outside the player's turn, or while anything moves, a tap can only select a visible
			// character.
			if (!gameLayer.IsPlayerTurn() || IsAnyCharacterMoving())
			{
				if (character != null && IsVisibleCharacter(character))
					gameLayer.SelectCharacter(character);
				return;
			}

			switch (square.HighlightStatus)
			{
				case LevelSquare.HighlightStatuses.Movement:
					gameLayer.MoveCharacter(square);
					break;
				case LevelSquare.HighlightStatuses.Attack:
				case LevelSquare.HighlightStatuses.RangeAttack:
					if (character != null)
						gameLayer.AttackEnemy(character);
					break;
				case LevelSquare.HighlightStatuses.Search:
				case LevelSquare.HighlightStatuses.SearchFull:
					if (square.Item != null)
						gameLayer.SearchItem(square.Item);
					break;
				case LevelSquare.HighlightStatuses.Disarm:
					if (square.Item != null)
						gameLayer.DisarmTrap(square.Item);
					break;
				case LevelSquare.HighlightStatuses.Spell:
					if (character != null)
						gameLayer.CastSpellOnTarget(character);
					break;
				case LevelSquare.HighlightStatuses.Item:
					if (character != null)
						gameLayer.UseItemOnTarget(character);
					break;
				case LevelSquare.HighlightStatuses.ItemPass:
					if (character != null)
						gameLayer.PassItemToTarget(character);
					break;
				// On an unhighlighted square, a tap selects a visible character there, or else
				// redraws the selected hero's options.
				default:
					if (character != null && IsVisibleCharacter(character))
						gameLayer.SelectCharacter(character);
					else if (gameLayer.SelectedHero != null)
						HighlightPlayerActions(gameLayer.SelectedHero);
					break;
			}
		}

		private class LevelTouchLayer : CCLayer
		{
			private readonly Level level;

			public LevelTouchLayer(Level level)
			{
				this.level = level;
				TouchEnabled = true;
			}

			public override void RegisterWithTouchDispatcher()
			{
				// Priority 100 with swallowing off, so touches still reach other handlers.
				CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, 100, false);
			}

			public override bool TouchBegan(CCTouch touch)
			{
				return level.TouchBegan(touch);
			}

			public override void TouchEnded(CCTouch touch)
			{
				level.TouchEnded(touch);
			}
		}

		#endregion

		#region Pause and save

		public void PauseAllGameActions()
		{
			// Pausing levelNode also holds any pending CPU continuation.
			if (levelNode != null)
				levelNode.PauseSchedulerAndActions();
			foreach (var character in AllCharacters())
			{
				if (character.Container != null)
				{
					character.Container.PauseSchedulerAndActions();
					if (character.WalkSprite != null)
						character.WalkSprite.PauseSchedulerAndActions();
				}
				character.PauseSoundEffects();
			}
		}

		public void ResumeAllGameActions()
		{
			if (levelNode != null)
				levelNode.ResumeSchedulerAndActions();
			foreach (var character in AllCharacters())
			{
				if (character.Container != null)
				{
					character.Container.ResumeSchedulerAndActions();
					if (character.WalkSprite != null)
						character.WalkSprite.ResumeSchedulerAndActions();
				}
				character.ResumeSoundEffects();
			}
		}

		public void StopAllGameActions()
		{
			// Cleared first, so a ContinueCpuTurnAction call arriving after the stop does nothing.
			isAwaitingCpuContinue = false;
			if (levelNode != null)
				levelNode.StopAllActions();
			foreach (var character in AllCharacters())
			{
				if (character.Container != null)
					character.Container.StopAllActions();
				if (character.WalkSprite != null)
					character.WalkSprite.StopAllActions();
				character.StopStepsSfx();
			}
		}

		/// <summary>
		/// Highlights and paths are dropped from the saved data, while MoveDistance is left as it
		/// is. For each character with a container and walk sprite, the current rotation is copied
		/// into SpriteRotation so the save matches the screen.
		/// </summary>
		public void PrepareForSave()
		{
			foreach (var sq in AllSquares())
			{
				sq.HighlightPath = null;
				if (sq.HighlightStatus != LevelSquare.HighlightStatuses.None)
					sq.HighlightStatus = LevelSquare.HighlightStatuses.None;
			}
			foreach (var character in AllCharacters())
			{
				if (character.Container != null && character.WalkSprite != null)
					character.SpriteRotation = character.GetCurrentRotation();
			}
		}

		/// <summary>
		/// Afterwards the handlers are detached, the AIs disposed, the node removed and gameLayer
		/// set to null. Later calls on this instance then take their branches without a game layer.
		/// </summary>
		public void CleanupOnExit()
		{
			StopAllGameActions();
			foreach (var character in AllCharacters())
			{
				character.MovementCompleted -= Character_MovementCompleted;
				character.LocationChanged -= Character_LocationChanged;
				if (character.IsMonster && ((Enemy)character).AI != null)
					((Enemy)character).AI.Dispose();
			}
			if (levelNode != null)
				levelNode.RemoveFromParentAndCleanup(true);
			gameLayer = null;
		}

		#endregion
	}
}
