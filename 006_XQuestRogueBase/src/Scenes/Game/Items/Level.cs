/*
 * Builds a board of squares with tiles and items, places two sides of characters on it, and runs
 * play there: building from a map or a plain room, placing the party, revealing squares near
 * heroes, finding paths, and running the player and CPU turns. Each square's Character link and
 * each character's Row/Col are kept in step by AddCharacterNode, RemoveCharacterFromBoard and the
 * movement callbacks. A new level goes through InitNewGame and then the turn methods. A loaded one
 * goes through InitAfterLoad and then InitSavedGame, because the JsonIgnore fields (node, game
 * layer, CPU queue) are not saved. The CPU turn is a loop in ContinueCpuTurnAction that returns
 * whenever a walk or a dialog starts and is re-entered after a move completes, while touches reach
 * HandleTouch through the nested LevelBoardLayer and are dispatched on each square's highlight
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Newtonsoft.Json;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Handlers;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Items
{
    /// <summary>
    /// The dungeon (or outdoor) board: a grid of squares with tiles and items, the party (heroes, mercenaries and
    /// evoked creatures) and the enemies. It runs the turns, the movements and the board side of the actions, and calls
    /// back the GameLayer for the dialogs. Saved with the level status (JSON), runtime nodes are rebuilt after loading.
    /// </summary>
    public class Level
    {
        /// <summary>
        /// Seconds passed to LevelCharacter.MoveCharacter for a walk; MoveAlongPath picks the FAST
        /// value when the settings ask for fast movements.
        /// </summary>
        private const float MOVEMENT_TIME_SEC_NORMAL = 0.34f;
        private const float MOVEMENT_TIME_SEC_FAST = 0.22f;
        /// <summary>
        /// Fallback returned by GetCurrentVisibleTiles when VisibleTiles holds zero or less.
        /// </summary>
        private const int DEFAULT_VISIBLE_TILES = 7;
        /// <summary>
        /// Half-width of the box of squares UpdateVisibility reveals around each playing hero, and
        /// the Manhattan limit within which a monster counts as seen.
        /// </summary>
        private const int SIGHT_DISTANCE = 5;
        /// <summary>
        /// Maximum reach, in squares, that GetRangedTargets scans along each of the four straight
        /// lines.
        /// </summary>
        private const int RANGED_ATTACK_DISTANCE = 6;
        /// <summary>
        /// Size of the room made by BuildEmptyRoom when the slot has no map.
        /// </summary>
        private const int DEFAULT_ROWS = 12;
        private const int DEFAULT_COLS = 12;

        /// <summary>
        /// Z orders for LevelNode children: tiles lowest, then items, then highlight containers,
        /// with characters drawn on top.
        /// </summary>
        private const int ZORDER_TILES = 0;
        private const int ZORDER_ITEMS = 5;
        private const int ZORDER_HIGHLIGHTS = 8;
        private const int ZORDER_CHARS = 10;

        #region Saved state
        /// <summary>
        /// Rows and Cols hold the board size; Squares is jagged and indexed [row][col], and
        /// IsInside checks each row's own length.
        /// </summary>
        public int Rows;
        public int Cols;
        public LevelSquare[][] Squares;
        /// <summary>
        /// Heroes holds the player's side, including Enemy instances added as mercenaries or
        /// hero-evoked creatures by SpawnCreature and EvokeCreature; Enemies holds the opposing
        /// side.
        /// </summary>
        public List<LevelCharacter> Heroes;
        public List<Enemy> Enemies;
        public int DifficultyLevel;
        /// <summary>
        /// CurrentTurn counts player turns started by BeginPlayerTurn; TurnsLimit is copied from
        /// the level info and is 0 when there is none.
        /// </summary>
        public int CurrentTurn;
        public int TurnsLimit;
        public bool HasFoundCrystal { get; set; }
        public bool IsSpecialItemSearched;
        public int VisibleTiles;
        #endregion

        #region Runtime
        /// <summary>
        /// The fields below are skipped by Json.NET and are rebuilt by the constructor taking a
        /// GameLayer or by InitAfterLoad.
        /// </summary>
        [JsonIgnore]
        public CCNode LevelNode;

        [JsonIgnore]
        private GameLayer gameLayer;

        [JsonIgnore]
        private CCRect viewRect;

        /// <summary>
        /// Enemies still waiting to act in the current CPU turn, taken from the front by
        /// ContinueCpuTurnAction; cpuCurrentEnemy is the one acting now.
        /// </summary>
        [JsonIgnore]
        private List<Enemy> cpuTurnEnemies;

        [JsonIgnore]
        private Enemy cpuCurrentEnemy;

        /// <summary>
        /// Set by StopAllGameActions and PauseAllGameActions and cleared only by
        /// ResumeAllGameActions; while it is set, touches are ignored and the CPU turn does not
        /// advance.
        /// </summary>
        [JsonIgnore]
        private bool isActionsPaused;
        #endregion

        /// <summary>
        /// Json.NET can create the level through this parameterless constructor; the runtime fields
        /// stay null until InitAfterLoad supplies them.
        /// </summary>
        public Level()
        {
            Heroes = new List<LevelCharacter>();
            Enemies = new List<Enemy>();
            VisibleTiles = DEFAULT_VISIBLE_TILES;
        }

        /// <summary>
        /// Constructor for a fresh level: the board layer is created here, but squares and
        /// characters come later from InitNewGame.
        /// </summary>
        public Level(GameLayer gameLayer, CCRect viewRect)
            : this()
        {
            this.gameLayer = gameLayer;
            this.viewRect = viewRect;
            this.LevelNode = new LevelBoardLayer(this);
        }

        #region Properties
        [JsonIgnore]
        public bool IsBossInPlay
        {
            // Only a boss that is playing and already seen by the heroes counts; UpdateVisibility
            // is what sets that flag.
            get { return Enemies.Any(x => x.IsBoss && x.IsPlaying && x.IsVisibleToHeroes); }
        }

        public int GetCurrentVisibleTiles()
        {
            return VisibleTiles > 0 ? VisibleTiles : DEFAULT_VISIBLE_TILES;
        }

        private IEnumerable<LevelCharacter> AllCharacters
        {
            // Yields Heroes first, then Enemies, evaluated lazily, so callers that add or remove
            // characters while iterating take a ToList copy first, as BuildNodes does.
            get { return Heroes.Concat(Enemies.Cast<LevelCharacter>()); }
        }

        private bool IsInside(int row, int col)
        {
            // Returns false while the board is unbuilt; the column is checked against that row's
            // own length, so ragged rows are handled.
            return Squares != null && row >= 0 && col >= 0 && row < Squares.Length && col < Squares[row].Length;
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// A new level from the current level info of the slot (drawn map, or a plain room when it has none).
        /// </summary>
        public void InitNewGame()
        {
            // Without a slot or level info, the level gets no turn limit and a 12 x 12 room.
            EditorLevelInfo levelInfo = XQContext.Slot != null ? XQContext.Slot.LevelInfo : null;
            TurnsLimit = levelInfo != null ? levelInfo.TurnsLimit : 0;
            CurrentTurn = 0;

            // A map with at least one row is built from the editor items; BuildFromMap also sets
            // the heroes' start square and fills pendingEnemies.
            if (levelInfo != null && levelInfo.MapItems != null && levelInfo.MapItems.Count > 0)
            {
                BuildFromMap(levelInfo.MapItems);
            }
            else
            {
                BuildEmptyRoom(DEFAULT_ROWS, DEFAULT_COLS);
            }

            List<LevelCharacter> party = XQContext.Slot != null && XQContext.Slot.LevelStatus != null
                ? XQContext.Slot.LevelStatus.Heroes : new List<LevelCharacter>();
            // Party placement must come before the difficulty line, which falls back to the
            // highest hero CharLevel. For example, with no autogen difficulty and heroes of level
            // 3 and 5 the result is 5, and an empty party gives 1.
            PlaceParty(party, heroesStartRow, heroesStartCol);

            DifficultyLevel = levelInfo != null && levelInfo.AutogenOptions != null && levelInfo.AutogenOptions.DifficultyLevel > 0
                ? levelInfo.AutogenOptions.DifficultyLevel
                : Math.Max(1, Heroes.Count > 0 ? Heroes.Max(x => x.CharLevel) : 1);

            // Map enemies are created only now because AddEnemyFromMap derives their levels from
            // DifficultyLevel; the list is emptied afterwards so a later call starts clean.
            foreach (PendingEnemy pending in pendingEnemies)
            {
                AddEnemyFromMap(pending);
            }
            pendingEnemies.Clear();

            // Nodes are built only after every character exists, and visibility is then computed
            // from the placed heroes.
            BuildNodes();
            UpdateVisibility();
        }

        /// <summary>
        /// Rebinds a level restored from JSON to the scene: runtime fields are recreated, null
        /// lists are replaced with empty ones, and each square is re-initialised before characters
        /// are placed.
        /// </summary>
        public void InitAfterLoad(GameLayer gameLayer, CCRect viewRect)
        {
            this.gameLayer = gameLayer;
            this.viewRect = viewRect;
            this.LevelNode = new LevelBoardLayer(this);
            if (Heroes == null) Heroes = new List<LevelCharacter>();
            if (Enemies == null) Enemies = new List<Enemy>();

            foreach (LevelSquare[] row in Squares)
            {
                foreach (LevelSquare square in row)
                {
                    square.Init();
                }
            }
            if (XQContext.Slot.LevelStatus.IsReturnToOutdoor)
            {
                // back from a dungeon: the party that left it takes the place of the hero who went in, next to that exit
                Hero exited = GetExitedHero();
                PlaceParty(XQContext.Slot.LevelStatus.Heroes, exited.Row, exited.Col);
            }
            else
            {
                // the party is the board's characters (saved twice, loaded as two copies), as in a new level
                List<LevelCharacter> party = XQContext.Slot.LevelStatus.Heroes;
                for (int i = 0; i < party.Count; i++)
                {
                    // IndexOf compares with Equals, so LevelCharacter's equality decides the
                    // match; each matched entry is swapped for the board instance so both lists
                    // refer to the same object.
                    int onBoard = Heroes.IndexOf(party[i]);
                    if (onBoard >= 0)
                        party[i] = Heroes[onBoard];
                }
            }
            // Every character on either side gets Init once the party has been settled.
            foreach (LevelCharacter c in AllCharacters)
            {
                c.Init();
            }
        }

        /// <summary>
        /// Heroes is replaced before the loop, so each placed member is already in AllCharacters
        /// and FindFreeSquareNear gives the next one a different square. For example, from start
        /// (10,6) with (10,6) and (9,6) free, the first member gets (10,6) and the second (9,6).
        /// </summary>
        private void PlaceParty(List<LevelCharacter> party, int row, int col)
        {
            Heroes = new List<LevelCharacter>();
            foreach (LevelCharacter member in party)
            {
                // Dead members are left off the board's party, and so is any member for whom no
                // free square is found.
                if (member.Status == LevelCharacter.CharStatuses.Dead)
                    continue;
                member.Init();
                member.InitForNewGame();
                int[] pos = FindFreeSquareNear(row, col);
                if (pos == null)
                    continue;
                member.Row = pos[0];
                member.Col = pos[1];
                Heroes.Add(member);
            }
        }

        /// <summary>
        /// For a loaded level, after InitAfterLoad: builds the scene nodes and refreshes what the
        /// heroes see.
        /// </summary>
        public void InitSavedGame()
        {
            BuildNodes();
            UpdateVisibility();
        }

        /// <summary>
        /// Clears selection flags and highlights so the saved squares and characters carry no UI
        /// state.
        /// </summary>
        public void PrepareForSave()
        {
            foreach (LevelCharacter c in AllCharacters)
            {
                c.IsSelected = false;
            }
            ClearTileHighlights();
        }

        /// <summary>
        /// Disposes each enemy's AI and drops the scene references; with gameLayer null,
        /// HandleTouch and ContinueCpuTurnAction return at once.
        /// </summary>
        public void CleanupReferences()
        {
            foreach (Enemy enemy in Enemies)
            {
                if (enemy.AI != null)
                    enemy.AI.Dispose();
            }
            cpuTurnEnemies = null;
            cpuCurrentEnemy = null;
            gameLayer = null;
            LevelNode = null;
        }
        #endregion

        #region Build
        /// <summary>
        /// An enemy found on the map, held until DifficultyLevel is known; Row and Col are its map
        /// cell.
        /// </summary>
        private class PendingEnemy
        {
            public MapItem Asset;
            public int Row;
            public int Col;
        }

        /// <summary>
        /// Filled by BuildFromMap and emptied by InitNewGame; heroesStartRow and heroesStartCol
        /// mark the square PlaceParty searches around.
        /// </summary>
        [JsonIgnore]
        private List<PendingEnemy> pendingEnemies = new List<PendingEnemy>();
        [JsonIgnore]
        private int heroesStartRow;
        [JsonIgnore]
        private int heroesStartCol;

        /// <summary>
        /// Every square gets a 1 x 1 room tile, and heroes start on the second-to-last row in the
        /// middle column, e.g. (10, 6) for 12 x 12.
        /// </summary>
        private void BuildEmptyRoom(int rows, int cols)
        {
            Rows = rows;
            Cols = cols;
            Squares = new LevelSquare[rows][];
            for (int r = 0; r < rows; r++)
            {
                Squares[r] = new LevelSquare[cols];
                for (int c = 0; c < cols; c++)
                {
                    LevelSquare square = new LevelSquare(LevelSquare.SquareTypes.Normal, r, c);
                    square.Tile = new LevelTile { TileType = XQConsts.LevelTileTypes.room, ImagePath = "room01", Row = r, Col = c, HeightRows = 1, WidthCols = 1 };
                    Squares[r][c] = square;
                }
            }
            heroesStartRow = rows - 2;
            heroesStartCol = cols / 2;
        }

        /// <summary>
        /// Cols is the longest map row, with a null row counting as 0, and cells past a shorter
        /// row's end stay as bare squares with no tile or item. The start defaults to the board
        /// centre, e.g. (5, 7) for 11 rows by 15 columns.
        /// </summary>
        private void BuildFromMap(List<List<MapItem>> mapItems)
        {
            Rows = mapItems.Count;
            Cols = mapItems.Max(x => x == null ? 0 : x.Count);
            Squares = new LevelSquare[Rows][];
            heroesStartRow = Rows / 2;
            heroesStartCol = Cols / 2;

            for (int r = 0; r < Rows; r++)
            {
                Squares[r] = new LevelSquare[Cols];
                for (int c = 0; c < Cols; c++)
                {
                    LevelSquare square = new LevelSquare(LevelSquare.SquareTypes.Normal, r, c);
                    Squares[r][c] = square;
                    MapItem asset = mapItems[r] != null && c < mapItems[r].Count ? mapItems[r][c] : null;
                    if (asset == null)
                        continue;

                    if (asset.Tile != null)
                    {
                        square.Tile = new LevelTile(asset, r, c);
                    }
                    if (asset.Item != null)
                    {
                        // Character items are not kept on the square. One whose lower-cased name
                        // starts with "hero" moves the start square, and the last such cell wins;
                        // any other becomes a pending enemy.
                        if (asset.Item.ItemType == EditorItem.EditorItemTypes.Character)
                        {
                            if (asset.Item.Name != null && asset.Item.Name.ToLowerInvariant().StartsWith("hero"))
                            {
                                heroesStartRow = r;
                                heroesStartCol = c;
                            }
                            else
                            {
                                pendingEnemies.Add(new PendingEnemy { Asset = asset, Row = r, Col = c });
                            }
                        }
                        else
                        {
                            // Every non-character item becomes a LevelItem on its own square.
                            square.Item = new LevelItem(asset, r, c);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a map character into an Enemy. The "char-enemy-" prefix is stripped and the rest
        /// is parsed case-insensitively as an enemy type, so "char-enemy-xyz" tries "xyz"; a name
        /// that does not parse gets a random type from EnemyStatsHelper. IsSpecial marks a boss,
        /// and the map's special name and any positive prize gold replace the defaults.
        /// </summary>
        private void AddEnemyFromMap(PendingEnemy pending)
        {
            XQConsts.EnemiesTypes enemyType;
            string name = pending.Asset.Item.Name ?? "";
            if (name.StartsWith("char-enemy-"))
                name = name.Substring("char-enemy-".Length);
            if (!Enum.TryParse(name, true, out enemyType))
            {
                enemyType = EnemyStatsHelper.GetRandomEnemyByStrength(1, DifficultyLevel);
            }
            bool isBoss = pending.Asset.IsSpecial;
            int charLevel = EnemyStatsHelper.GetEnemyDifficultyLevel(isBoss, false, DifficultyLevel);
            int equipLevel = EnemyStatsHelper.GetEnemyEquipmentLevel(isBoss, false, DifficultyLevel);
            Enemy enemy = new Enemy(enemyType, pending.Row, pending.Col, charLevel, equipLevel, isBoss, false, false);
            if (!string.IsNullOrEmpty(pending.Asset.SpecialCharName))
                enemy.Name = pending.Asset.SpecialCharName;
            if (pending.Asset.PrizeGold > 0)
                enemy.GoldPerKill = pending.Asset.PrizeGold;
            Enemies.Add(enemy);
        }

        /// <summary>
        /// Rebuilds LevelNode's children from the data: all old children are removed with cleanup,
        /// then tile, item and highlight nodes are re-added square by square. Square.Character is
        /// cleared first and set again by AddCharacterNode for playing characters only, so
        /// characters that are not playing leave their squares empty.
        /// </summary>
        private void BuildNodes()
        {
            if (LevelNode == null)
                LevelNode = new LevelBoardLayer(this);

            LevelNode.RemoveAllChildrenWithCleanup(true);
            LevelNode.ContentSize = LevelHelper.GetLevelSize(Rows, Cols);

            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                {
                    LevelSquare square = Squares[r][c];
                    square.Character = null;
                    if (square.Tile != null && square.Tile.Sprite != null)
                        LevelNode.AddChild(square.Tile.Sprite, ZORDER_TILES);
                    if (square.Item != null && square.Item.Sprite != null)
                        LevelNode.AddChild(square.Item.Sprite, ZORDER_ITEMS);
                    if (square.HighlightContainer != null)
                        LevelNode.AddChild(square.HighlightContainer, ZORDER_HIGHLIGHTS);
                }
            }

            foreach (LevelCharacter c in AllCharacters.Where(x => x.IsPlaying).ToList())
            {
                AddCharacterNode(c);
            }

            // Centres on the first playing hero, else on the first member of Heroes; with an empty
            // party the position is left unchanged.
            LevelCharacter hero = Heroes.FirstOrDefault(x => x.IsHero && x.IsPlaying) ?? Heroes.FirstOrDefault();
            if (hero != null)
                CenterOn(hero.Row, hero.Col);
        }

        /// <summary>
        /// Moves the board so that the square is in the middle of the view.
        /// </summary>
        private void CenterOn(int row, int col)
        {
            if (LevelNode == null)
                return;
            CCRect location = LevelHelper.GetTileLocation(row, col, 1, 1);
            // A view rectangle of zero size falls back to the window size.
            float viewW = viewRect.Size.Width > 0 ? viewRect.Size.Width : CCDirector.SharedDirector.WinSize.Width;
            float viewH = viewRect.Size.Height > 0 ? viewRect.Size.Height : CCDirector.SharedDirector.WinSize.Height;
            // The node position is the view centre minus the tile centre in board space. X adds
            // half the width to the origin and Y subtracts half the height, because rows run
            // towards negative Y, just as HandleTouch uses -Y for the row.
            LevelNode.Position = new CCPoint(
                viewW / 2f - (location.Origin.X + location.Size.Width / 2f),
                viewH / 2f - (location.Origin.Y - location.Size.Height / 2f));
        }

        /// <summary>
        /// Makes a character part of the scene: creates its container if missing, adds it to
        /// LevelNode once, records it on its square and subscribes the movement callbacks. Handlers
        /// are removed before being added, so repeated calls leave exactly one subscription each.
        /// </summary>
        private void AddCharacterNode(LevelCharacter c)
        {
            if (c.Container == null)
                c.InitAsset();
            if (c.Container.Parent == null && LevelNode != null)
                LevelNode.AddChild(c.Container, ZORDER_CHARS);
            if (IsInside(c.Row, c.Col))
                Squares[c.Row][c.Col].Character = c;
            c.MovementCompleted -= Character_MovementCompleted;
            c.MovementCompleted += Character_MovementCompleted;
            c.LocationChanged -= Character_LocationChanged;
            c.LocationChanged += Character_LocationChanged;
        }

        /// <summary>
        /// Clears the square only if this character is its occupant, so another character standing
        /// there stays linked. IsRemovedFromLevel is set to true, and callers that only need to
        /// vacate a square reset it afterwards.
        /// </summary>
        private void RemoveCharacterFromBoard(LevelCharacter c)
        {
            if (IsInside(c.Row, c.Col) && Squares[c.Row][c.Col].Character == c)
                Squares[c.Row][c.Col].Character = null;
            c.IsRemovedFromLevel = true;
        }
        #endregion

        #region Visibility
        /// <summary>
        /// The first pass reveals the (2 x SIGHT_DISTANCE + 1) box around each playing hero,
        /// clamped to the board; a hero at (2, 8) on 12 x 12 reveals rows 0-7 and columns 3-11.
        /// Revealing is one-way, since nothing here hides a square again.
        /// </summary>
        private void UpdateVisibility()
        {
            foreach (LevelCharacter hero in Heroes.Where(x => x.IsPlaying))
            {
                for (int r = Math.Max(0, hero.Row - SIGHT_DISTANCE); r <= Math.Min(Rows - 1, hero.Row + SIGHT_DISTANCE); r++)
                {
                    for (int c = Math.Max(0, hero.Col - SIGHT_DISTANCE); c <= Math.Min(Cols - 1, hero.Col + SIGHT_DISTANCE); c++)
                    {
                        LevelSquare square = Squares[r][c];
                        if (!square.IsVisibleToHeroes)
                        {
                            square.IsVisibleToHeroes = true;
                            if (square.Tile != null) square.Tile.IsVisibleToHeroes = true;
                            // Damage traps and secret doors are not revealed by sight; searching,
                            // stepping on them or DisarmTrapsByDistance reveals them.
                            if (square.Item != null && square.Item.ItemType != XQConsts.LevelItemTypes.trapDamage
                                && square.Item.ItemType != XQConsts.LevelItemTypes.secretDoor)
                                square.Item.IsVisibleToHeroes = true;
                        }
                    }
                }
            }

            foreach (Enemy enemy in Enemies.Where(x => x.IsPlaying))
            {
                // A monster is seen when its square is revealed and some playing hero is within
                // Manhattan distance 5. A hero at (0,0) sees (3,2) at distance 5 but not (3,3) at
                // distance 6, even though both lie in the revealed box.
                bool visible = IsInside(enemy.Row, enemy.Col) && Squares[enemy.Row][enemy.Col].IsVisibleToHeroes
                    && Heroes.Any(h => h.IsPlaying && Distance(h, enemy.Row, enemy.Col) <= SIGHT_DISTANCE);
                // The flag is only ever set, never cleared, so BossDiscovered fires once, on the
                // update where a boss is first seen. Non-monster Enemy instances, i.e. the party's
                // creatures, are always visible.
                if (visible && !enemy.IsVisibleToHeroes && enemy.IsMonster)
                {
                    enemy.IsVisibleToHeroes = true;
                    if (enemy.IsBoss && gameLayer != null)
                        gameLayer.BossDiscovered(enemy);
                }
                else if (!enemy.IsMonster)
                {
                    enemy.IsVisibleToHeroes = true;
                }
            }
        }

        /// <summary>
        /// Manhattan distance, counting orthogonal steps only: (1,1) to (3,4) is 5.
        /// </summary>
        private static int Distance(LevelCharacter c, int row, int col)
        {
            return Math.Abs(c.Row - row) + Math.Abs(c.Col - col);
        }
        #endregion

        #region Turns
        /// <summary>
        /// Counts only monsters the heroes have already seen; the result is passed to each
        /// character's BeginTurn.
        /// </summary>
        public bool HasPlayingEnemies()
        {
            return Enemies.Any(x => x.IsPlaying && x.IsMonster && x.IsVisibleToHeroes);
        }

        public bool IsAnyCharacterMoving()
        {
            return AllCharacters.Any(x => x.IsMoving());
        }

        /// <summary>
        /// Groups playing characters by row * 10000 + col, a key that stays unique while columns
        /// are below 10000; returns true when two characters share a square.
        /// </summary>
        public bool IsAnyCharacterOverOthers()
        {
            return AllCharacters.Where(x => x.IsPlaying)
                .GroupBy(x => x.Row * 10000 + x.Col)
                .Any(g => g.Count() > 1);
        }

        /// <summary>
        /// When resuming a saved game, the turn counter and each character's BeginTurn are skipped
        /// so the saved state stands, and only the selection is redone. A character whose turn is
        /// skipped has all its actions consumed at once.
        /// </summary>
        public void BeginPlayerTurn(bool isFromSavedGame)
        {
            if (!isFromSavedGame)
                CurrentTurn++;

            bool hasEnemies = HasPlayingEnemies();
            foreach (LevelCharacter c in Heroes.Where(x => x.IsPlaying).ToList())
            {
                if (!isFromSavedGame)
                {
                    c.BeginTurn(hasEnemies);
                    if (c.IsTurnSkipped())
                        c.ConsumeAllActions();
                }
            }

            // Selects the first playing hero, else the first playing party member such as a
            // mercenary.
            LevelCharacter first = Heroes.FirstOrDefault(x => x.IsHero && x.IsPlaying) ?? Heroes.FirstOrDefault(x => x.IsPlaying);
            if (first != null && gameLayer != null)
                gameLayer.SelectCharacter(first);
        }

        /// <summary>
        /// Ends each playing party member's turn, then clears the selection on both sides and every
        /// highlight before the CPU turn.
        /// </summary>
        public void EndPlayerTurn()
        {
            foreach (LevelCharacter c in Heroes.Where(x => x.IsPlaying))
            {
                c.EndTurn();
            }
            UnselectAllCharacters(true, true);
            ClearTileHighlights();
        }

        /// <summary>
        /// Allies in Heroes that are Enemy instances get BeginTurn here but are not queued; only
        /// playing enemies already seen by the heroes are queued, so unseen monsters do not act.
        /// Enemies with skipped turns are finished on the spot, and an AIEngine is created on first
        /// need. The loop then starts with no current enemy.
        /// </summary>
        public void BeginCpuTurn(bool isFromSavedGame)
        {
            bool hasEnemies = HasPlayingEnemies();
            cpuTurnEnemies = new List<Enemy>();

            // the party's mercenaries and evoked creatures act on their own too
            foreach (Enemy ally in Heroes.OfType<Enemy>().Where(x => x.IsPlaying))
            {
                ally.BeginTurn(hasEnemies);
            }

            foreach (Enemy enemy in Enemies.Where(x => x.IsPlaying && x.IsVisibleToHeroes))
            {
                enemy.BeginTurn(true);
                if (enemy.IsTurnSkipped())
                {
                    enemy.ConsumeAllActions();
                    enemy.EndTurn();
                    continue;
                }
                if (enemy.AI == null)
                    enemy.AI = new AIEngine(enemy);
                enemy.AI.BeginTurn();
                cpuTurnEnemies.Add(enemy);
            }
            cpuCurrentEnemy = null;
            ContinueCpuTurnAction();
        }

        /// <summary>
        /// Next step of the CPU turn: the current enemy's next AI action, or the next enemy, or back to the player.
        /// </summary>
        public void ContinueCpuTurnAction()
        {
            if (gameLayer == null || isActionsPaused)
                return;

            if (!gameLayer.IsGamePlaying())
                return;

            // Each pass either hands control to a walk or a dialog and returns, or loops to pick
            // the next action or the next enemy; Character_MovementCompleted re-enters this method
            // after a CPU move.
            while (true)
            {
                // A new enemy is taken when there is none, when the current one has stopped
                // playing, or when its AI reports Complete; the previous enemy's turn is ended
                // first.
                if (cpuCurrentEnemy == null || !cpuCurrentEnemy.IsPlaying || cpuCurrentEnemy.AI.Status == AIEngine.AIStatuses.Complete)
                {
                    if (cpuCurrentEnemy != null)
                        cpuCurrentEnemy.EndTurn();

                    // An empty queue means the CPU turn is over, and control passes to
                    // gameLayer.BeginPlayerTurn after the highlights are cleared.
                    if (cpuTurnEnemies == null || cpuTurnEnemies.Count == 0)
                    {
                        cpuCurrentEnemy = null;
                        ClearTileHighlights();
                        gameLayer.BeginPlayerTurn(false);
                        return;
                    }
                    cpuCurrentEnemy = cpuTurnEnemies[0];
                    cpuTurnEnemies.RemoveAt(0);
                    // An enemy killed while waiting in the queue is dropped without EndTurn.
                    if (!cpuCurrentEnemy.IsPlaying)
                    {
                        cpuCurrentEnemy = null;
                        continue;
                    }
                }

                Enemy enemy = cpuCurrentEnemy;
                enemy.AI.CalculateNextAction(this);
                // Highlights are cleared right after the AI's calculation, so none stay on screen
                // while the chosen action runs.
                ClearTileHighlights();

                switch (enemy.AI.Status)
                {
                    case AIEngine.AIStatuses.Move:
                        List<int[]> path = enemy.AI.GetMovePath();
                        // An empty or null path falls through to a new calculation for the same
                        // enemy.
                        if (path != null && path.Count > 0)
                        {
                            MoveAlongPath(enemy, path);
                            return;
                        }
                        continue;

                    case AIEngine.AIStatuses.Attack:
                        LevelCharacter target = enemy.AI.GetAttackTarget();
                        // The attack goes ahead only if the target still plays and is either
                        // adjacent by GetAdiacentChars or a valid ranged target; otherwise the AI
                        // is asked again.
                        if (target != null && target.IsPlaying
                            && (GetAdiacentChars(enemy, false).Contains(target) || (enemy.IsAttackRangedAllowed() && GetRangedTargets(enemy).Contains(target))))
                        {
                            enemy.RotateTowards(target);
                            enemy.SetHasAttacked(false);
                            gameLayer.OpenAttackDialog(enemy, target);
                            return;
                        }
                        continue;

                    case AIEngine.AIStatuses.Spell:
                        GameCardSpell spell = enemy.AI.GetCastingSpell();
                        if (spell != null)
                        {
                            // The magic cost and one cast are taken before casting, and Status is
                            // set to Complete so this enemy's turn ends once the spell resolves;
                            // the enemy is both caster and target here.
                            enemy.RemoveMagicPoints(spell.MagicCost);
                            spell.CurrentCastCount--;
                            enemy.AI.Status = AIEngine.AIStatuses.Complete;
                            gameLayer.CastSpell(enemy, enemy, spell);
                            return;
                        }
                        continue;

                    default:
                        // Any other AI status ends this enemy's turn.
                        enemy.AI.Status = AIEngine.AIStatuses.Complete;
                        continue;
                }
            }
        }

        /// <summary>
        /// Halts every running action on the board and on the characters and stops step sounds;
        /// isActionsPaused stays set afterwards.
        /// </summary>
        public void StopAllGameActions()
        {
            isActionsPaused = true;
            if (LevelNode != null)
                LevelNode.StopAllActions();
            foreach (LevelCharacter c in AllCharacters)
            {
                if (c.Container != null)
                    c.Container.StopAllActions();
                c.StopStepsSfx();
            }
        }

        /// <summary>
        /// Pause and resume only touch the flag and the sound effects; running node actions are not
        /// stopped here.
        /// </summary>
        public void PauseAllGameActions()
        {
            isActionsPaused = true;
            foreach (LevelCharacter c in AllCharacters)
            {
                c.PauseSoundEffects();
            }
        }

        public void ResumeAllGameActions()
        {
            isActionsPaused = false;
            foreach (LevelCharacter c in AllCharacters)
            {
                c.ResumeSoundEffects();
            }
        }
        #endregion

        #region Selection and highlights
        /// <summary>
        /// The heroes flag affects non-monster characters and the enemies flag affects monsters.
        /// </summary>
        public void UnselectAllCharacters(bool heroes, bool enemies)
        {
            foreach (LevelCharacter c in AllCharacters)
            {
                if ((heroes && !c.IsMonster) || (enemies && c.IsMonster))
                    c.IsSelected = false;
            }
        }

        /// <summary>
        /// Resets every square's status, path and move distance, then notifies the game layer;
        /// highlight state is stored only on squares.
        /// </summary>
        public void ClearTileHighlights()
        {
            if (Squares == null)
                return;
            foreach (LevelSquare[] row in Squares)
            {
                foreach (LevelSquare square in row)
                {
                    if (square.HighlightStatus != LevelSquare.HighlightStatuses.None)
                        square.HighlightStatus = LevelSquare.HighlightStatuses.None;
                    square.HighlightPath = null;
                    square.MoveDistance = 0;
                }
            }
            if (gameLayer != null)
                gameLayer.HighlightsCleared();
        }

        /// <summary>
        /// Shows what the character can do: reachable squares, enemies to attack, items to search, traps to disarm.
        /// </summary>
        public void HighlightPlayerActions(LevelCharacter character)
        {
            // Highlights are rebuilt from scratch, and a character that is not playing or is still
            // moving gets none.
            ClearTileHighlights();
            if (character == null || !character.IsPlaying || character.IsMoving())
                return;

            if (character.IsMovementAllowed())
            {
                // The player's search covers only revealed squares and never returns an occupied
                // one, so the attack marks below never clash with movement marks. MoveDistance
                // records the step count, e.g. 3 for a path of three squares.
                foreach (var reach in FindReachableSquares(character, character.CurrentMovementSteps, true))
                {
                    LevelSquare square = Squares[reach.Key[0]][reach.Key[1]];
                    square.HighlightStatus = LevelSquare.HighlightStatuses.Movement;
                    square.HighlightPath = reach.Value;
                    square.MoveDistance = reach.Value.Count;
                }
            }

            if (character.IsAttackAllowed())
            {
                foreach (LevelCharacter enemy in GetAdiacentChars(character, false))
                {
                    if (IsVisibleEnemy(enemy))
                        Squares[enemy.Row][enemy.Col].HighlightStatus = LevelSquare.HighlightStatuses.Attack;
                }
                // Ranged marks go only on squares still at None, so an adjacent target keeps its
                // Attack mark.
                if (character.IsAttackRangedAllowed())
                {
                    foreach (LevelCharacter enemy in GetRangedTargets(character))
                    {
                        if (Squares[enemy.Row][enemy.Col].HighlightStatus == LevelSquare.HighlightStatuses.None)
                            Squares[enemy.Row][enemy.Col].HighlightStatus = LevelSquare.HighlightStatuses.RangeAttack;
                    }
                }
            }

            // Item actions use all eight neighbours, diagonals included, and skip hidden items and
            // squares holding a character. A searchable item that needs a key is marked only when
            // the character carries a matching one; traps get Disarm and npc items get Item, and
            // the first matching rule wins.
            foreach (LevelSquare square in GetAdjacentSquares(character.Row, character.Col, true))
            {
                LevelItem item = square.Item;
                if (item == null || !item.IsVisibleToHeroes || square.Character != null)
                    continue;
                if (character.IsSearchAllowed() && LevelHelper.IsSearchableItem(item) && (item.RequiredKeyType <= 0 || character.GetItemByRequiredKey(item.RequiredKeyType) != null))
                    square.HighlightStatus = LevelSquare.HighlightStatuses.Search;
                else if (character.IsSearchAllowed() && LevelHelper.IsItemTrap(item))
                    square.HighlightStatus = LevelSquare.HighlightStatuses.Disarm;
                else if (item.ItemType == XQConsts.LevelItemTypes.npc)
                    square.HighlightStatus = LevelSquare.HighlightStatuses.Item;
            }
        }

        /// <summary>
        /// Highlights the characters the spell can target; when only the caster can be the target, returns it.
        /// </summary>
        public bool HighlightSpellTargets(LevelCharacter caster, GameCardSpell spell, out LevelCharacter target)
        {
            ClearTileHighlights();
            target = null;
            // Self-only spells set the target and highlight nothing, so the caller can cast at
            // once.
            if (spell.IsSelfCastableOnly)
            {
                target = caster;
                return true;
            }

            bool any = false;
            foreach (LevelCharacter c in AllCharacters.Where(x => x.IsPlaying))
            {
                // Side is judged by IsMonster, so the caster itself is highlighted when allies are
                // allowed, and opponents must also have been seen. Returns false when nothing can
                // be targeted.
                bool isAlly = c.IsMonster == caster.IsMonster;
                if ((isAlly && spell.IsAllowedCastOnAlly) || (!isAlly && spell.IsAllowedCastOnEnemy && IsVisibleEnemy(c)))
                {
                    Squares[c.Row][c.Col].HighlightStatus = LevelSquare.HighlightStatuses.Spell;
                    any = true;
                }
            }
            return any;
        }

        /// <summary>
        /// Highlights the squares an enemy reaches within the given steps, with the path to each (AI).
        /// Squares with a character of the other side are reachable as the path's last step.
        /// </summary>
        public void HighlightCharacterMovements(Enemy enemy, int steps)
        {
            ClearTileHighlights();
            // Passing steps + 1 lets the AI's path end on an opponent one square beyond its move
            // range; those opponent squares are included because isPlayer is false.
            foreach (var reach in FindReachableSquares(enemy, steps + 1, false))
            {
                LevelSquare square = Squares[reach.Key[0]][reach.Key[1]];
                square.HighlightStatus = LevelSquare.HighlightStatuses.EnemyMovement;
                square.HighlightPath = reach.Value;
            }
        }

        /// <summary>
        /// Marks the targets this enemy could shoot from where it stands.
        /// </summary>
        public void HighlightPlayerRangedAttacks(Enemy enemy)
        {
            ClearTileHighlights();
            foreach (LevelCharacter target in GetRangedTargets(enemy))
            {
                Squares[target.Row][target.Col].HighlightStatus = LevelSquare.HighlightStatuses.EnemyRangedAttack;
            }
        }

        private bool IsVisibleEnemy(LevelCharacter c)
        {
            // Only a monster Enemy can be hidden; heroes and the party's creatures always count as
            // visible.
            return !(c is Enemy) || !c.IsMonster || ((Enemy)c).IsVisibleToHeroes;
        }

        /// <summary>
        /// Scans four straight lines up to RANGED_ATTACK_DISTANCE, each stopping at the board edge,
        /// a blocking square or the first playing character. That character is a target only if it
        /// is an opponent, has been seen, and is at least two squares away, so an opponent at
        /// distance 1 blocks the line and is left to melee.
        /// </summary>
        private List<LevelCharacter> GetRangedTargets(LevelCharacter attacker)
        {
            List<LevelCharacter> targets = new List<LevelCharacter>();
            int[][] dirs = new int[][] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } };
            foreach (int[] d in dirs)
            {
                for (int i = 1; i <= RANGED_ATTACK_DISTANCE; i++)
                {
                    int r = attacker.Row + d[0] * i, c = attacker.Col + d[1] * i;
                    if (!IsInside(r, c) || IsBlockedByItem(Squares[r][c]))
                        break;
                    LevelCharacter other = Squares[r][c].Character;
                    if (other != null && other.IsPlaying)
                    {
                        if (other.IsMonster != attacker.IsMonster && i > 1 && IsVisibleEnemy(other))
                            targets.Add(other);
                        break;
                    }
                }
            }
            return targets;
        }
        #endregion

        #region Movement
        /// <summary>
        /// Shared by movement, ranged lines, placement and searching. An empty tile blocks and a
        /// square with no item is open; traps, exits and portals can be entered; doors block only
        /// when they need a key, secret doors block until revealed, and any other item blocks.
        /// </summary>
        private static bool IsBlockedByItem(LevelSquare square)
        {
            if (square.Tile != null && square.Tile.TileType == XQConsts.LevelTileTypes.empty)
                return true;
            LevelItem item = square.Item;
            if (item == null)
                return false;
            switch (item.ItemType)
            {
                case XQConsts.LevelItemTypes.trapDamage:
                case XQConsts.LevelItemTypes.exit:
                case XQConsts.LevelItemTypes.portal:
                    return false;
                case XQConsts.LevelItemTypes.door:
                    return item.RequiredKeyType > 0;
                case XQConsts.LevelItemTypes.secretDoor:
                    return !item.IsVisibleToHeroes;
            }
            return true;
        }

        /// <summary>
        /// Lazily yields the in-board neighbours: the four orthogonal ones, or all eight when
        /// diagonals are included.
        /// </summary>
        private IEnumerable<LevelSquare> GetAdjacentSquares(int row, int col, bool withDiagonals)
        {
            for (int dr = -1; dr <= 1; dr++)
            {
                for (int dc = -1; dc <= 1; dc++)
                {
                    if ((dr == 0 && dc == 0) || (!withDiagonals && dr != 0 && dc != 0))
                        continue;
                    if (IsInside(row + dr, col + dc))
                        yield return Squares[row + dr][col + dc];
                }
            }
        }

        /// <summary>
        /// Breadth-first search of the squares reachable within the steps, with the path (list of [row, col]) to each.
        /// </summary>
        private Dictionary<int[], List<int[]>> FindReachableSquares(LevelCharacter character, int steps, bool isPlayer)
        {
            // Keys of the result are fresh int[] arrays, which compare by reference, so callers
            // find a square by iterating the entries, as MoveCharacter does, rather than by
            // lookup.
            var result = new Dictionary<int[], List<int[]>>();
            var visited = new Dictionary<int, List<int[]>>();
            var queue = new Queue<int[]>();
            // visited maps row * 10000 + col to the path reaching that square. Paths exclude the
            // starting square, so a path's Count equals its number of steps.
            visited[character.Row * 10000 + character.Col] = new List<int[]>();
            queue.Enqueue(new[] { character.Row, character.Col });
            // A spell effect with PassAndDamageEnemies lets the search continue through opponents'
            // squares.
            bool passOverChars = character.SpellEffects != null && character.SpellEffects.Any(x => x.Effect.PassAndDamageEnemies > 0);

            while (queue.Count > 0)
            {
                int[] pos = queue.Dequeue();
                List<int[]> path = visited[pos[0] * 10000 + pos[1]];
                // Squares reached with the full step budget are not expanded: with steps 2 from
                // (0,0), the search reaches (2,0) and stops there.
                if (path.Count >= steps)
                    continue;

                foreach (LevelSquare next in GetAdjacentSquares(pos[0], pos[1], false))
                {
                    int key = next.Row * 10000 + next.Col;
                    // Revealed traps are avoided, while hidden ones stay walkable, which is how a
                    // character ends up stepping on one.
                    if (visited.ContainsKey(key) || IsBlockedByItem(next) || (LevelHelper.IsItemTrap(next.Item) && next.Item.IsVisibleToHeroes))
                        continue;
                    // The player's search never enters squares the heroes have not seen.
                    if (isPlayer && !next.IsVisibleToHeroes)
                        continue;

                    LevelCharacter other = next.Character;
                    List<int[]> nextPath = new List<int[]>(path);
                    nextPath.Add(new[] { next.Row, next.Col });
                    // An occupied square is marked visited too, so no later, longer path reaches
                    // it by another route.
                    visited[key] = nextPath;

                    // A player never gets an occupied square as a destination, while the AI gets
                    // opponents' squares as path ends. The search continues through allies'
                    // squares, or through any occupied square when the pass effect is active.
                    if (other != null && other.IsPlaying && other != character)
                    {
                        if (!isPlayer && other.IsMonster != character.IsMonster)
                        {
                            // AI: the target's square ends a path
                            result[new[] { next.Row, next.Col }] = nextPath;
                        }
                        if (passOverChars || other.IsMonster == character.IsMonster)
                            queue.Enqueue(new[] { next.Row, next.Col });
                        continue;
                    }

                    result[new[] { next.Row, next.Col }] = nextPath;
                    queue.Enqueue(new[] { next.Row, next.Col });
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the path stored by the last highlight when there is one; otherwise it searches
        /// again with the character's current steps, using player rules for non-monsters. An
        /// unreachable destination is ignored, and the path is copied so the walk does not share
        /// the square's list.
        /// </summary>
        public void MoveCharacter(LevelCharacter character, LevelSquare destination)
        {
            List<int[]> path = destination.HighlightPath;
            if (path == null || path.Count == 0)
            {
                var reach = FindReachableSquares(character, character.CurrentMovementSteps, !character.IsMonster);
                path = reach.Where(x => x.Key[0] == destination.Row && x.Key[1] == destination.Col).Select(x => x.Value).FirstOrDefault();
            }
            if (path == null || path.Count == 0)
                return;

            MoveAlongPath(character, new List<int[]>(path));
        }

        /// <summary>
        /// Vacates the start square, and RemoveCharacterFromBoard's IsRemovedFromLevel flag is
        /// reset straight away; the end square is claimed in Character_MovementCompleted.
        /// </summary>
        private void MoveAlongPath(LevelCharacter character, List<int[]> path)
        {
            RemoveCharacterFromBoard(character);
            character.IsRemovedFromLevel = false;
            float time = XQContext.Settings != null && XQContext.Settings.IsFastMovements ? MOVEMENT_TIME_SEC_FAST : MOVEMENT_TIME_SEC_NORMAL;
            character.MoveCharacter(path, time);
        }

        /// <summary>
        /// Called at each step of a walk, where returning false halts the rest of the path. A trap
        /// this character cannot pass over is revealed and handed to gameLayer.TriggerTrap.
        /// </summary>
        private bool Character_LocationChanged(LevelCharacter character, int prevRow, int prevCol)
        {
            UpdateVisibility();
            LevelSquare square = Squares[character.Row][character.Col];
            if (square.Item != null && LevelHelper.IsItemTrap(square.Item) && !character.CanPassOverTraps())
            {
                LevelItem trap = square.Item;
                trap.IsVisibleToHeroes = true;
                if (gameLayer != null)
                    gameLayer.TriggerTrap(character, trap);
                return false;
            }
            // a hero stops when an enemy shows up
            if (!character.IsMonster && HasNewVisibleEnemyNear(character))
                return false;
            return true;
        }

        /// <summary>
        /// True for any seen, playing monster within Manhattan distance 2 of the character.
        /// </summary>
        private bool HasNewVisibleEnemyNear(LevelCharacter character)
        {
            return Enemies.Any(x => x.IsPlaying && x.IsMonster && x.IsVisibleToHeroes && Distance(character, x.Row, x.Col) <= 2);
        }

        /// <summary>
        /// Claims the end square unless a playing character already holds it, then refreshes
        /// visibility. Moves by monsters, or by party Enemy instances during the CPU turn, resume
        /// the CPU loop after 0.15 s. A player's move checks exits and then, if the character is
        /// still selected and playing, recentres the view and refreshes its highlights.
        /// </summary>
        private void Character_MovementCompleted(LevelCharacter character)
        {
            if (IsInside(character.Row, character.Col))
            {
                LevelSquare square = Squares[character.Row][character.Col];
                if (square.Character == null || !square.Character.IsPlaying)
                    square.Character = character;
            }
            UpdateVisibility();

            if (character.IsMonster || (character is Enemy && gameLayer != null && gameLayer.Status == XQConsts.GameStatuses.CpuTurn))
            {
                if (gameLayer != null)
                    gameLayer.RunAction(new CCSequence(new CCDelayTime(0.15f), new CCCallFunc(ContinueCpuTurnAction)));
                return;
            }

            CheckLevel(character);
            if (gameLayer != null && character.IsSelected && character.IsPlaying)
            {
                CenterOn(character.Row, character.Col);
                HighlightPlayerActions(character);
                gameLayer.UpdateEnabledActions();
            }
        }

        /// <summary>
        /// After a move (or an exit confirmed): exits, portals and the end of the level.
        /// </summary>
        public void CheckLevel(LevelCharacter character)
        {
            if (gameLayer == null || character == null)
                return;

            // An exited character leaves the board, and only a hero leaving completes the level.
            if (character.Status == LevelCharacter.CharStatuses.Exited)
            {
                RemoveCharacterFromBoard(character);
                if (character.IsHero)
                    gameLayer.LevelCompleted();
                return;
            }

            // Only heroes standing on a board square trigger exits and portals; mercenaries and
            // creatures do not.
            if (!character.IsHero || !IsInside(character.Row, character.Col))
                return;

            LevelItem item = Squares[character.Row][character.Col].Item;
            if (item == null)
                return;

            // Without a quest status, the exit is treated as part of a dungeon-side quest.
            XQConsts.QuestTypes questType = XQContext.Slot != null && XQContext.Slot.QuestStatus != null
                ? XQContext.Slot.QuestStatus.QuestType : XQConsts.QuestTypes.DungeonSide;

            // A portal acts only while XQContext reports it open; otherwise standing on it does
            // nothing.
            if (item.ItemType == XQConsts.LevelItemTypes.portal)
            {
                if (XQContext.IsPortalOpen(item.PortalId))
                    gameLayer.ShowPortalConfirmation(item);
            }
            else if (item.ItemType == XQConsts.LevelItemTypes.exit)
            {
                // Outdoor quests use the exit to enter a dungeon, and the initial outdoor quest
                // uses it as a portal. A special dungeon exit leads back outdoors, and any other
                // exit is taken directly.
                if (questType == XQConsts.QuestTypes.Outdoor || questType == XQConsts.QuestTypes.OutdoorFinal)
                {
                    gameLayer.ShowEnterDungeonConfirmation(item);
                }
                else if (questType == XQConsts.QuestTypes.OutdoorInitial)
                {
                    if (XQContext.IsPortalOpen(item.PortalId))
                        gameLayer.ShowPortalConfirmation(item);
                }
                else if (item.IsSpecial)
                {
                    gameLayer.ShowExitToOutdoorConfirmation(item);
                }
                else
                {
                    // ExitDungeon is followed by a second CheckLevel, so the Exited branch above
                    // removes the hero and completes the level.
                    character.ExitDungeon(item);
                    CheckLevel(character);
                }
            }
        }

        /// <summary>
        /// Returns the first Hero with Exited status, else the first Hero, or null when Heroes
        /// holds no Hero.
        /// </summary>
        public Hero GetExitedHero()
        {
            return Heroes.OfType<Hero>().FirstOrDefault(x => x.Status == LevelCharacter.CharStatuses.Exited)
                ?? Heroes.OfType<Hero>().FirstOrDefault();
        }

        /// <summary>
        /// Searches rings of growing Manhattan distance from (row, col), up to max(Rows, Cols) - 1,
        /// and returns the first free square. Within a ring squares come in row-major order, so
        /// from (5,5) distance 1 tries (4,5), (5,4), (5,6), then (6,5). A free square is unblocked,
        /// holds no item other than a damage trap, and has no playing character by Row/Col; the
        /// result is null when none is found.
        /// </summary>
        private int[] FindFreeSquareNear(int row, int col)
        {
            if (Squares == null)
                return null;
            for (int dist = 0; dist < Math.Max(Rows, Cols); dist++)
            {
                for (int r = row - dist; r <= row + dist; r++)
                {
                    for (int c = col - dist; c <= col + dist; c++)
                    {
                        if (Math.Abs(r - row) + Math.Abs(c - col) != dist || !IsInside(r, c))
                            continue;
                        LevelSquare square = Squares[r][c];
                        if (IsBlockedByItem(square) || (square.Item != null && square.Item.ItemType != XQConsts.LevelItemTypes.trapDamage))
                            continue;
                        if (AllCharacters.Any(x => x.IsPlaying && x.Row == r && x.Col == c))
                            continue;
                        return new[] { r, c };
                    }
                }
            }
            return null;
        }
        #endregion

        #region Touches
        /// <summary>
        /// The board's layer: a tap on a square does the highlighted action there (move, attack, search, disarm,
        /// cast, talk) or selects the character on it.
        /// </summary>
        private class LevelBoardLayer : CCLayer
        {
            private readonly Level level;

            public LevelBoardLayer(Level level)
            {
                this.level = level;
                // Turns on touch handling, which Cocos2D registers through the
                // RegisterWithTouchDispatcher override below.
                this.TouchEnabled = true;
            }

            /// <summary>
            /// Any exception from the board is logged instead of propagating, and the touch is left
            /// unclaimed.
            /// </summary>
            public override bool TouchBegan(CCTouch touch)
            {
                try
                {
                    return level.HandleTouch(touch.Location);
                }
                catch (Exception ex)
                {
                    CCLog.Log("Error handling board touch: " + ex);
                }
                return false;
            }

            /// <summary>
            /// The last argument swallows the touches this layer claims, so once TouchBegan returns
            /// true later targeted handlers do not get the touch.
            /// </summary>
            public override void RegisterWithTouchDispatcher()
            {
                // after every control and dialog
                CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, int.MaxValue - 10, true);
            }
        }

        /// <summary>
        /// Ignores touches while paused or unbuilt, and in the bottom 16% of the window. The point
        /// is converted to board space, where columns grow with X and rows with -Y: with 64 px
        /// tiles, node-space (130, -70) is column 2, row 1. Returns true, claiming the touch, when
        /// it lands on a square.
        /// </summary>
        private bool HandleTouch(CCPoint location)
        {
            if (gameLayer == null || LevelNode == null || isActionsPaused || Squares == null)
                return false;

            // the action bar at the bottom of the screen
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            if (location.Y < winSize.Height * 0.16f)
                return false;

            CCPoint point = LevelNode.ConvertToNodeSpace(location);
            int col = (int)Math.Floor(point.X / LevelHelper.tileSizePx);
            int row = (int)Math.Floor(-point.Y / LevelHelper.tileSizePx);
            if (!IsInside(row, col))
                return false;

            HandleSquareTapped(Squares[row][col]);
            return true;
        }

        /// <summary>
        /// Outside the player's turn, with no selected hero, or while anyone is moving, a tap can
        /// only select a visible character. Otherwise the square's highlight status chooses the
        /// action, and a status not handled below falls back to selecting.
        /// </summary>
        private void HandleSquareTapped(LevelSquare square)
        {
            LevelCharacter selected = gameLayer.SelectedHero;
            if (!gameLayer.IsPlayerTurn() || selected == null || IsAnyCharacterMoving())
            {
                if (square.Character != null && square.Character.IsPlaying && IsVisibleEnemy(square.Character))
                    gameLayer.SelectCharacter(square.Character);
                return;
            }

            switch (square.HighlightStatus)
            {
                case LevelSquare.HighlightStatuses.Movement:
                    // The move goes through gameLayer.MoveCharacter rather than straight to this
                    // level's MoveCharacter.
                    gameLayer.MoveCharacter(square);
                    return;
                case LevelSquare.HighlightStatuses.Attack:
                case LevelSquare.HighlightStatuses.RangeAttack:
                    gameLayer.AttackEnemy(square.Character);
                    return;
                case LevelSquare.HighlightStatuses.Search:
                    // A chest left by DropItem is picked up here directly; any other searchable
                    // item goes through gameLayer.SearchItem.
                    if (square.Item.DroppedItem != null || square.Item.DroppedEquipment != null)
                        PickUpDroppedItem(selected, square.Item);
                    else
                        gameLayer.SearchItem(square.Item);
                    return;
                case LevelSquare.HighlightStatuses.Disarm:
                    gameLayer.DisarmTrap(square.Item);
                    return;
                case LevelSquare.HighlightStatuses.Spell:
                    gameLayer.CastSpellOnTarget(square.Character);
                    return;
                case LevelSquare.HighlightStatuses.Item:
                    gameLayer.SpeakToItem(square.Item);
                    return;
            }

            if (square.Character != null && square.Character.IsPlaying && IsVisibleEnemy(square.Character))
                gameLayer.SelectCharacter(square.Character);
        }

        /// <summary>
        /// A card left on the board goes to the character (equipment to the party's inventory).
        /// </summary>
        private void PickUpDroppedItem(LevelCharacter character, LevelItem item)
        {
            // Equipment always goes to XQContext. An item that is not kept in inventories only
            // opens its dialog, and an inventory item needs free space; without space nothing
            // changes and the chest stays. In every other case the chest is removed and the
            // highlights and actions are refreshed.
            if (item.DroppedEquipment != null)
            {
                XQContext.AddEquipment(item.DroppedEquipment, character, false);
                gameLayer.OpenEquipmentDialog(item.DroppedEquipment);
            }
            else if (item.DroppedItem != null)
            {
                if (!LevelHelper.IsItemAddedToInventory(item.DroppedItem.ItemType))
                {
                    gameLayer.OpenItemDialog(item.DroppedItem, true);
                }
                else if (character.HasSpaceForMoreItems())
                {
                    character.Items.Add(item.DroppedItem);
                    gameLayer.OpenItemDialog(item.DroppedItem, false);
                }
                else
                {
                    return;
                }
            }
            RemoveItem(item);
            HighlightPlayerActions(character);
            gameLayer.UpdateEnabledActions();
        }
        #endregion

        #region Combat
        /// <summary>
        /// Removes life from a character; returns true if it died. Unkillable characters keep 1 point.
        /// </summary>
        public bool RemoveCharacterLife(LevelCharacter target, LevelCharacter attacker, int amount)
        {
            if (target == null || !target.IsPlaying)
                return false;

            // Unkillable targets keep one point: at 5 HP a hit for 8 deals 4, and at 0 HP the
            // amount becomes 0.
            if (amount >= target.CurrentHealthPoints && target.IsUnkillable())
                amount = Math.Max(0, target.CurrentHealthPoints - 1);

            target.RemoveHealthPoints(attacker, amount);

            // A non-fatal hit returns false; the death check relies on RemoveHealthPoints setting
            // Dead.
            if (target.Status != LevelCharacter.CharStatuses.Dead)
                return false;

            RemoveCharacterFromBoard(target);

            // Kill rewards go only to a non-monster attacker slaying a monster, so a null attacker
            // from self-damage gets nothing. The reward drops on the dead enemy's square, and the
            // killer's passive abilities with IncreaseAttackDicesIfKill are applied.
            if (target is Enemy && target.IsMonster)
            {
                Enemy enemy = (Enemy)target;
                if (attacker != null && !attacker.IsMonster)
                {
                    ItemSearchHandlerResult reward = ItemSearchHandler.GetRewardForKill(attacker, this,
                        !enemy.IsBoss && !enemy.IsEnemyCaptain, enemy.IsEnemyCaptain, enemy.IsBoss);
                    DropRewardItem(enemy.Row, enemy.Col, reward);

                    foreach (GameCardSpell spell in attacker.Spells.Where(x => x.IsPassiveAbility && x.Effect.IncreaseAttackDicesIfKill != null && x.Effect.IncreaseAttackDicesIfKill.Count > 0))
                    {
                        attacker.AddSpellEffects(spell);
                    }
                }
            }
            else if (target.IsHero && gameLayer != null && !Heroes.Any(x => x.IsHero && x.IsPlaying))
            {
                // LevelFailed runs after 1.2 s; remaining mercenaries or creatures do not keep the
                // level going, only a playing hero does.
                gameLayer.RunAction(new CCSequence(new CCDelayTime(1.2f), new CCCallFunc(gameLayer.LevelFailed)));
            }
            return true;
        }

        /// <summary>
        /// After a hit, life and magic from all of the attacker's equipment are added. The defender
        /// may then be stunned with a chance of stunPct percent, so 25 needs a roll in [0,100)
        /// below 25, one chance in four. Finally, passive splash spells damage the defender's
        /// adjacent allies.
        /// </summary>
        public void HandleSuccessfulAttackEffects(LevelCharacter attacker, LevelCharacter defender, int damage)
        {
            if (attacker.Equipments != null)
            {
                int life = attacker.Equipments.Sum(x => x.Effect.IncreaseLifeOnAttack);
                int magic = attacker.Equipments.Sum(x => x.Effect.IncreaseMagicOnAttack);
                if (life > 0) attacker.IncreaseCurrentHealthPoints(life);
                if (magic > 0) attacker.IncreaseCurrentMagicPoints(magic);
            }

            float stunPct = attacker.GetAttackStunPct();
            if (stunPct > 0 && defender.IsPlaying && XQGameContext.Rnd.NextDouble() * 100 < stunPct)
                defender.Stun();

            if (attacker.Spells != null)
            {
                foreach (GameCardSpell spell in attacker.Spells.Where(x => x.IsPassiveAbility && x.Effect.DealPctDamageToNear > 0))
                {
                    // Splash damage is rounded: 7 damage at 30% gives 2.1, rounded to 2, while 1
                    // damage at 30% gives 0 and is skipped.
                    int nearDamage = (int)Math.Round(damage * spell.Effect.DealPctDamageToNear / 100f);
                    if (nearDamage <= 0)
                        continue;
                    // The neighbours are on the defender's own side, with diagonals depending on
                    // the defender's IsAttackDiagonalAllowed. The attacker is excluded, and the
                    // list is copied because kills change the board.
                    foreach (LevelCharacter near in GetAdiacentChars(defender, true).Where(x => x != attacker).ToList())
                    {
                        RemoveCharacterLife(near, attacker, nearDamage);
                    }
                }
            }
        }

        /// <summary>
        /// Applies an equipment special to the user and the target after combat. Percent gains are
        /// truncated but are at least 1, so 7 damage at 10% gives 0.7, raised to 1. Self-damage
        /// goes through RemoveCharacterLife with no attacker, so it can kill the user without any
        /// reward.
        /// </summary>
        public void HandleCombatSpecialEffects(LevelCharacter user, LevelCharacter target, int damage, GameCardEquipmentSpecial special)
        {
            if (special == null)
                return;
            if (special.IncreaseLifeAmount > 0)
                user.IncreaseCurrentHealthPoints(special.IncreaseLifeAmount);
            if (special.IncreaseMagicAmount > 0)
                user.IncreaseCurrentMagicPoints(special.IncreaseMagicAmount);
            if (special.IncreaseLifeEqualToDamagePct > 0 && damage > 0)
                user.IncreaseCurrentHealthPoints(Math.Max(1, (int)(damage * special.IncreaseLifeEqualToDamagePct / 100f)));
            if (special.IncreaseMagicEqualToDamagePct > 0 && damage > 0)
                user.IncreaseCurrentMagicPoints(Math.Max(1, (int)(damage * special.IncreaseMagicEqualToDamagePct / 100f)));
            if (special.IncreaseActions > 0)
                user.IncreaseCurrentAttackActions(special.IncreaseActions);
            if (special.IsTargetSkipTurn && target != null && target.IsPlaying)
                target.Stun();
            if (special.DecreaseLifeAmount > 0)
                RemoveCharacterLife(user, null, special.DecreaseLifeAmount);
            if (special.DecreaseMagicAmount > 0)
                user.RemoveMagicPoints(special.DecreaseMagicAmount);
        }

        /// <summary>
        /// Adds the casting bonuses from all of the caster's equipment, then refreshes visibility.
        /// </summary>
        public void HandleSuccessfulSpellEffects(LevelCharacter caster, LevelCharacter target)
        {
            if (caster.Equipments != null)
            {
                int life = caster.Equipments.Sum(x => x.Effect.IncreaseLifeOnSpell);
                int magic = caster.Equipments.Sum(x => x.Effect.IncreaseMagicOnSpell);
                if (life > 0) caster.IncreaseCurrentHealthPoints(life);
                if (magic > 0) caster.IncreaseCurrentMagicPoints(magic);
            }
            UpdateVisibility();
        }

        /// <summary>
        /// Playing characters within the distance: allies (same side) or opponents of the character.
        /// </summary>
        public List<LevelCharacter> GetCharsAtDistance(LevelCharacter character, int distance, bool allies)
        {
            // With allies true the character's own side is kept, and with false its opponents;
            // distance is Manhattan and the character itself is excluded.
            return AllCharacters
                .Where(x => x != character && x.IsPlaying && (x.IsMonster == character.IsMonster) == allies
                    && Distance(character, x.Row, x.Col) <= distance)
                .ToList();
        }

        public List<LevelCharacter> GetAdiacentChars(LevelCharacter character, bool allies)
        {
            // Returns neighbours at Chebyshev distance 1. Diagonal ones count only when the
            // character's IsAttackDiagonalAllowed is true, so from (4,4) the square (5,5) needs
            // it.
            return AllCharacters
                .Where(x => x != character && x.IsPlaying && (x.IsMonster == character.IsMonster) == allies
                    && Math.Max(Math.Abs(x.Row - character.Row), Math.Abs(x.Col - character.Col)) == 1
                    && (x.Row == character.Row || x.Col == character.Col || character.IsAttackDiagonalAllowed()))
                .ToList();
        }

        /// <summary>
        /// The caster jumps behind the target and strikes it.
        /// </summary>
        public void JumpAndBackstab(LevelCharacter caster, LevelCharacter target, int damage)
        {
            // The landing square is one past the target along the sign of the offset, so a caster
            // at (2,2) with a target at (3,4) lands on (4,5). If that square is outside, blocked
            // or occupied, the caster stays put, but the damage is dealt either way. The caster is
            // placed by setting its container's position, with no walk.
            int r = target.Row + Math.Sign(target.Row - caster.Row);
            int c = target.Col + Math.Sign(target.Col - caster.Col);
            if (IsInside(r, c) && !IsBlockedByItem(Squares[r][c]) && Squares[r][c].Character == null)
            {
                RemoveCharacterFromBoard(caster);
                caster.IsRemovedFromLevel = false;
                caster.Row = r;
                caster.Col = c;
                Squares[r][c].Character = caster;
                if (caster.Container != null)
                    caster.Container.Position = LevelHelper.GetCharacterLocation(r, c).Origin;
                caster.RotateTowards(target);
            }
            RemoveCharacterLife(target, caster, damage);
        }

        public bool IsNearEvokedCreature(LevelCharacter character)
        {
            // Manhattan distance 1 means an evoked creature orthogonally next to its evoker.
            return AllCharacters.Any(x => x.IsPlaying && x.EvokerCharId == character.CharId && Distance(character, x.Row, x.Col) <= 1);
        }
        #endregion

        #region Creatures
        /// <summary>
        /// Creates an Enemy on the free square nearest the given character, or returns null when
        /// none is free. A charLevel of 0 or less takes the level from DifficultyLevel, and a
        /// positive healthPoints overrides both base and current HP. Mercenaries join Heroes and
        /// others join Enemies, and the creature is visible at once.
        /// </summary>
        public Enemy SpawnCreature(LevelCharacter nearCharacter, XQConsts.EnemiesTypes enemyType, bool isBoss, bool isMercenary, int healthPoints, int charLevel)
        {
            int[] pos = FindFreeSquareNear(nearCharacter.Row, nearCharacter.Col);
            if (pos == null)
                return null;

            int level = charLevel > 0 ? charLevel : EnemyStatsHelper.GetEnemyDifficultyLevel(isBoss, false, DifficultyLevel);
            int equipLevel = EnemyStatsHelper.GetEnemyEquipmentLevel(isBoss, false, level);
            Enemy creature = new Enemy(enemyType, pos[0], pos[1], level, equipLevel, isBoss, isMercenary, false);
            if (healthPoints > 0)
            {
                creature.BaseHealthPoints = healthPoints;
                creature.CurrentHealthPoints = healthPoints;
            }

            if (isMercenary)
                Heroes.Add(creature);
            else
                Enemies.Add(creature);

            AddCharacterNode(creature);
            creature.IsVisibleToHeroes = true;
            return creature;
        }

        /// <summary>
        /// Summons a creature at the evoker's level (at least 1), linked by EvokerCharId and worth
        /// no gold, on the evoker's side. Nothing happens when no free square exists.
        /// </summary>
        public void EvokeCreature(LevelCharacter evoker, XQConsts.EnemiesTypes enemyType, int healthPoints)
        {
            int[] pos = FindFreeSquareNear(evoker.Row, evoker.Col);
            if (pos == null)
                return;

            int equipLevel = EnemyStatsHelper.GetEnemyEquipmentLevel(false, false, evoker.CharLevel);
            Enemy creature = new Enemy(enemyType, pos[0], pos[1], Math.Max(1, evoker.CharLevel), equipLevel, false, false, false);
            creature.IsHeroCreature = !evoker.IsMonster;
            creature.EvokerCharId = evoker.CharId;
            creature.GoldPerKill = 0;
            if (healthPoints > 0)
            {
                creature.BaseHealthPoints = healthPoints;
                creature.CurrentHealthPoints = healthPoints;
            }

            if (creature.IsHeroCreature)
                Heroes.Add(creature);
            else
                Enemies.Add(creature);

            AddCharacterNode(creature);
            creature.IsVisibleToHeroes = true;
        }

        /// <summary>
        /// Removes the creatures evoked by the character; returns their remaining health points.
        /// </summary>
        public int RemoveEvokedCreatures(string evokerCharId, bool isKilled)
        {
            // The result is the sum of the removed creatures' current HP, e.g. creatures with 4
            // and 6 give 10.
            int totalHp = 0;
            // GetEvokedCreatures returns a copied list, so removing from Heroes and Enemies inside
            // the loop is allowed. Killed creatures fade for 0.5 s before their node removes
            // itself; otherwise the node is removed at once.
            foreach (Enemy creature in GetEvokedCreatures(evokerCharId))
            {
                totalHp += creature.CurrentHealthPoints;
                creature.Status = LevelCharacter.CharStatuses.Dead;
                RemoveCharacterFromBoard(creature);
                if (creature.Container != null)
                {
                    if (isKilled)
                        creature.Container.RunAction(new CCSequence(new CCFadeOut(0.5f), new CCRemoveSelf(true)));
                    else
                        creature.Container.RemoveFromParentAndCleanup(true);
                }
                Heroes.Remove(creature);
                Enemies.Remove(creature);
            }
            return totalHp;
        }

        public List<Enemy> GetEvokedCreatures(string evokerCharId)
        {
            return AllCharacters.OfType<Enemy>().Where(x => x.IsPlaying && x.EvokerCharId == evokerCharId).ToList();
        }

        public void RemoveMercenaries()
        {
            // Removes every mercenary from the board, the scene and Heroes; the ToList copy allows
            // removing while iterating.
            foreach (LevelCharacter merc in Heroes.Where(x => x.IsMercenary).ToList())
            {
                RemoveCharacterFromBoard(merc);
                if (merc.Container != null)
                    merc.Container.RemoveFromParentAndCleanup(true);
                Heroes.Remove(merc);
            }
        }
        #endregion

        #region Traps and items
        /// <summary>
        /// Every trap within Manhattan distance of the character, hidden or not, is revealed and
        /// passed to gameLayer.AutoDisarmTrap, or removed directly when no game layer is bound.
        /// </summary>
        public void DisarmTrapsByDistance(LevelCharacter character, int distance)
        {
            foreach (LevelSquare[] row in Squares)
            {
                foreach (LevelSquare square in row)
                {
                    if (square.Item != null && LevelHelper.IsItemTrap(square.Item)
                        && Math.Abs(square.Row - character.Row) + Math.Abs(square.Col - character.Col) <= distance)
                    {
                        square.Item.IsVisibleToHeroes = true;
                        if (gameLayer != null)
                            gameLayer.AutoDisarmTrap(character, square.Item);
                        else
                            RemoveTrap(square.Item);
                    }
                }
            }
        }

        public void RemoveTrap(LevelItem item)
        {
            RemoveItem(item);
        }

        /// <summary>
        /// Unlinks the square only if it still holds this item, then removes the sprite from the
        /// scene; a null item is ignored.
        /// </summary>
        public void RemoveItem(LevelItem item)
        {
            if (item == null)
                return;
            if (IsInside(item.Row, item.Col) && Squares[item.Row][item.Col].Item == item)
                Squares[item.Row][item.Col].Item = null;
            if (item.Sprite != null)
                item.Sprite.RemoveFromParentAndCleanup(true);
            item.Sprite = null;
        }

        /// <summary>
        /// Searching the area around the character: the free squares where something may be found ([row, col] each).
        /// Secret doors and traps near the character show up.
        /// </summary>
        public List<int[]> SearchSecretsAndTreasures(LevelCharacter character)
        {
            List<int[]> found = new List<int[]>();
            foreach (LevelSquare square in GetAdjacentSquares(character.Row, character.Col, true))
            {
                if (square.Item != null && square.Item.ItemType == XQConsts.LevelItemTypes.secretDoor)
                    square.Item.IsVisibleToHeroes = true;
                if (LevelHelper.IsItemTrap(square.Item) && !square.Item.IsVisibleToHeroes)
                {
                    square.Item.IsVisibleToHeroes = true;
                    // The achievement counts only traps revealed by this search, not ones that
                    // were already visible.
                    Engine.Achievements.AchievementContext.TrapDiscovered();
                }
                // A free square yields a find only once, because HasBeenSearchedTreasures is set
                // on its tile, so repeated searches return fewer squares. Squares without a tile
                // never qualify.
                if (square.Item == null && square.Character == null && !IsBlockedByItem(square) && square.Tile != null
                    && !square.Tile.HasBeenSearchedTreasures)
                {
                    square.Tile.HasBeenSearchedTreasures = true;
                    found.Add(new[] { square.Row, square.Col });
                }
            }
            return found;
        }

        /// <summary>
        /// Equipment takes priority; otherwise an item card is dropped unless the result is Nothing
        /// or EmptyChest. A null result drops nothing.
        /// </summary>
        public void DropRewardItem(int row, int col, ItemSearchHandlerResult result)
        {
            if (result == null)
                return;
            if (result.IsEquipmentFound)
            {
                DropItem(row, col, null, new GameCardEquipment(result.FoundEquipmentType, result.IsEquipmentBaseVersion));
            }
            else if (result.FoundCardType != XQConsts.ItemCardTypes.Nothing && result.FoundCardType != XQConsts.ItemCardTypes.EmptyChest)
            {
                DropItem(row, col, new GameCardItem(result.FoundCardType, result.FoundGoldAmount), null);
            }
        }

        public void DropConsumableItem(int row, int col, GameCardItem item)
        {
            DropItem(row, col, item, null);
        }

        /// <summary>
        /// The character leaves an item of its inventory on its square (if free).
        /// </summary>
        public bool DropCharacterItem(int row, int col, GameCardItem item)
        {
            // The owner is looked up before dropping, and the item leaves that inventory only when
            // the drop succeeds; when nobody on that square holds it, no inventory changes.
            LevelCharacter owner = AllCharacters.FirstOrDefault(x => x.Row == row && x.Col == col && x.Items != null && x.Items.Contains(item));
            if (!DropItem(row, col, item, null))
                return false;
            if (owner != null)
                owner.Items.Remove(item);
            return true;
        }

        /// <summary>
        /// Drops on the requested square when it holds no item, even if a character stands there,
        /// and otherwise on a free neighbour. The drop is a chest-type LevelItem carrying the card,
        /// which HandleSquareTapped recognises by its DroppedItem or DroppedEquipment. Returns
        /// false when no square is found.
        /// </summary>
        private bool DropItem(int row, int col, GameCardItem item, GameCardEquipment equipment)
        {
            int[] pos = IsInside(row, col) && Squares[row][col].Item == null ? new[] { row, col } : FindFreeItemSquareNear(row, col);
            if (pos == null)
                return false;

            LevelItem dropped = new LevelItem();
            dropped.ItemType = XQConsts.LevelItemTypes.chest;
            dropped.ImagePath = "chest_drop";
            dropped.Row = pos[0];
            dropped.Col = pos[1];
            dropped.HeightRows = 1;
            dropped.WidthCols = 1;
            dropped.DroppedItem = item;
            dropped.DroppedEquipment = equipment;
            // Init runs before the Sprite check below, and the chest is shown to heroes at once.
            dropped.Init();
            dropped.IsVisibleToHeroes = true;
            Squares[pos[0]][pos[1]].Item = dropped;
            if (dropped.Sprite != null && LevelNode != null)
                LevelNode.AddChild(dropped.Sprite, ZORDER_ITEMS);
            return true;
        }

        /// <summary>
        /// Looks among the eight neighbours of (row, col) for a square with no item that is not
        /// blocked, and returns null when there is none.
        /// </summary>
        private int[] FindFreeItemSquareNear(int row, int col)
        {
            for (int dist = 1; dist <= 3; dist++)
            {
                foreach (LevelSquare square in GetAdjacentSquares(row, col, true).Where(x => Math.Max(Math.Abs(x.Row - row), Math.Abs(x.Col - col)) <= dist))
                {
                    if (square.Item == null && !IsBlockedByItem(square))
                        return new[] { square.Row, square.Col };
                }
            }
            return null;
        }

        public void SetSpecialItemSearched()
        {
            IsSpecialItemSearched = true;
        }
        #endregion
    }
}
