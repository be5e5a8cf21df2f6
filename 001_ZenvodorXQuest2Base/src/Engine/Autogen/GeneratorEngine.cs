/*
 * Builds a random dungeon level on a grid where even rows and columns are cells and odd ones are
 * separators that hold walls and doors. AutoGenerateLevel grows a chain of rooms and corridor
 * pieces outward from a random seed room. It then runs fixed passes in order: shift toward the
 * top-left, walls and floor, secret doors, start and exit, enemies and items, and trimming. A
 * multi-cell room stores its Tile only in its top-left cell, and every later pass rebuilds the
 * room's extent from WCols and HRows doubled. The passes share MapItems, HeroesPoints and
 * ExitPoint, so each pass depends on the output of the ones before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;

namespace Zenvodor.XQuest2Base.Engine.Autogen
{
    /// <summary>
    /// Keeps the shared random generator and the room and door catalogues for the life of the
    /// instance. Each AutoGenerateLevel call rebuilds MapItems and the Added lists from scratch.
    /// </summary>
    public class GeneratorEngine
    {
        /// <summary>
        /// Bounds the random column of the seed room in AutoGenerateLevel. The grid itself is sized
        /// from options.MaxRow and options.MaxCol, not from this value.
        /// </summary>
        public const int ROWS_COUNT = 30;

        /// <summary>
        /// Bounds the random row of the seed room and caps how many placement attempts in a row may
        /// fail before the growth loop gives up.
        /// </summary>
        public const int COLS_COUNT = 30;

        /// <summary>
        /// Side of an existing piece where a new piece is attached; also used to pick the wall side
        /// for a secret door. GetOpposite gives the reverse side for the back link.
        /// </summary>
        public enum Directions
        {
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Index into doors for a door on a separator row (even column), which selects door02.
        /// </summary>
        int DOOR_IDX_H = 1;
        /// <summary>
        /// Left at the int default of 0, so doors on a separator column (odd column) use door01.
        /// </summary>
        int DOOR_IDX_V;
        /// <summary>
        /// Index of secretdoor01, used when a secret door lands on an odd column.
        /// </summary>
        int SECRET_DOOR_IDX_V = 2;
        /// <summary>
        /// Index of secretdoor02, used when a secret door lands on an even column.
        /// </summary>
        int SECRET_DOOR_IDX_H = 3;

        /// <summary>
        /// Records which shadow sides AutoFit's first pass has already drawn on a cell, so PutTile
        /// can switch to a combined tile when a second side reaches the same cell.
        /// </summary>
        public class ShadowStatus
        {
            public bool Top;
            public bool Bottom;
            public bool Left;
            public bool Right;
        }

        /// <summary>
        /// Grid coordinate in MapItems indexes. HeroesPoints and ExitPoint hold the top-left cell
        /// of the room they mark.
        /// </summary>
        public class MapPoint
        {
            public int Row;
            public int Col;

            public MapPoint(int row, int col)
            {
                Row = row;
                Col = col;
            }

            /// <summary>
            /// List.Contains uses this Equals, so HeroesPoints lookups compare by Row and Col
            /// rather than by reference. Comparing against a null ExitPoint returns false, so no
            /// room is excluded as the exit before one is found.
            /// </summary>
            public override bool Equals(Object obj)
            {
                return obj != null && obj is MapPoint && Row == ((MapPoint)obj).Row && Col == ((MapPoint)obj).Col;
            }
        }

        /// <summary>
        /// Settings given to the constructor. Every pass reads these rather than the opts argument,
        /// except the growth loop's room count.
        /// </summary>
        private GeneratorOptions options;
        /// <summary>
        /// Row-major grid indexed [row][col], built at MaxRow by MaxCol in AutoGenerateLevel and
        /// shrunk by RemoveUnusedTiles at the end.
        /// </summary>
        public List<List<MapItem>> MapItems { get; set; }
        /// <summary>
        /// Room and corridor shapes, drawn uniformly at random. Repeated corridor entries raise the
        /// chance of drawing a corridor; for example, 12 corridors among 40 entries gives 30
        /// percent.
        /// </summary>
        List<EditorItem> rooms;
        /// <summary>
        /// Door catalogue in fixed order: door01, door02, secretdoor01, secretdoor02. The index
        /// fields above depend on this order.
        /// </summary>
        List<EditorItem> doors;
        /// <summary>
        /// Every random choice in the class comes from this single instance.
        /// </summary>
        Random rnd;
        /// <summary>
        /// Every placed room and corridor piece with its grid position and size. The growth loop
        /// picks attachment points from it and tests overlap against it.
        /// </summary>
        public List<GeneratorItem> AddedTiles;
        /// <summary>
        /// Doors created while growing the level, each also written into MapItems at its separator
        /// position.
        /// </summary>
        public List<GeneratorItem> AddedDoors;
        public List<GeneratorItem> AddedItems;
        /// <summary>
        /// Top-left cells of rooms that received start markers. PlaceEnemiesAndItems skips these
        /// rooms, and the exit search avoids them.
        /// </summary>
        public List<MapPoint> HeroesPoints;
        /// <summary>
        /// Top-left cell of the room that holds the exit item, set by PlaceEntranceAndExit.
        /// </summary>
        public MapPoint ExitPoint;
        /// <summary>
        /// Upper bound of the first enemy band in the list from GetAllowedEnemies. Bands are
        /// half-open index ranges passed to rnd.Next.
        /// </summary>
        int enemiesIdxMedium;
        /// <summary>
        /// Upper bound of the second enemy band, set together with the other bounds by
        /// GetAllowedEnemies.
        /// </summary>
        int enemiesIdxGood;
        /// <summary>
        /// Upper bound of the third enemy band. With no filter this is 12; with a filter it equals
        /// the list length.
        /// </summary>
        int enemiesIdxBest;
        /// <summary>
        /// Length of the allowed-enemy list, used as the exclusive top of the hardest bands.
        /// </summary>
        int enemiesIdxTotal;

        /// <summary>
        /// Builds the catalogues once here, so the corridor count follows options.CorridorsFactor
        /// as it stands at construction time.
        /// </summary>
        public GeneratorEngine(GeneratorOptions options)
        {
            this.options = options;
            rnd = new Random();
            LoadFeatures();
        }

        /// <summary>
        /// Fills rooms with fixed shapes, then appends corridor pieces, then fills doors. Each room
        /// entry is a file name with a width (WCols) and height (HRows) counted in cells.
        /// </summary>
        private void LoadFeatures()
        {
            rooms = new List<EditorItem>();
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_01", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_02", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_03", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_04", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile1_05", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_01", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_02", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_03", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_04", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile2_05", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_01", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_02", 2, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_03", 2, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_04", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_05", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile3_06", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_01", 4, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_02", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_03", 4, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_04", 3, 5));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile4_05", 4, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile5_01", 6, 6));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_01", 5, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_02", 3, 2));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_03", 3, 2));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_04", 5, 3));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_05", 3, 4));
            rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "tile6_06", 5, 4));
            // CorridorsFactor 1 gives 6 corridor pieces and 2 gives 12; any other value keeps 2.
            // With 28 rooms, factor 2 means 12 of 40 draws are corridors.
            int corridorsCount = 2;
            if (options.CorridorsFactor == 1)
            {
                corridorsCount = 6;
            }
            else if (options.CorridorsFactor == 2)
            {
                corridorsCount = 12;
            }
            for (int i = 0; i < corridorsCount; i++)
            {
                // Corridor pieces are all the same 2x2 entry, so the list holds several references
                // to equal but separate objects.
                rooms.Add(CreateEditorItem(EditorItem.EditorItemTypes.Tile, "xcorridor", 2, 2));
            }

            // The order here fixes what DOOR_IDX_H, DOOR_IDX_V and the secret door indices select.
            doors = new List<EditorItem>();
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "door01", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "door02", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "secretdoor01", 1, 1));
            doors.Add(CreateEditorItem(EditorItem.EditorItemTypes.Item, "secretdoor02", 1, 1));

        }

        /// <summary>
        /// Every catalogue entry, wall, tile and placed item is created through this method.
        /// Catalogue entries are then shared by reference across all map cells that show them.
        /// </summary>
        private EditorItem CreateEditorItem(EditorItem.EditorItemTypes itemType, string fileName, int wCols, int hRows)
        {
            EditorItem item = new EditorItem
            {
                ItemType = itemType,
                Name = fileName,
                WCols = wCols,
                HRows = hRows
            };
            return item;
        }

        /// <summary>
        /// Resets the output lists and grid, grows the room layout, then runs the finishing passes
        /// in the order below. Each pass relies on the one before, for example enemy placement
        /// skips the rooms recorded by the start and exit pass.
        /// </summary>
        public void AutoGenerateLevel(GeneratorOptions opts)
        {
            AddedTiles = new List<GeneratorItem>();
            AddedDoors = new List<GeneratorItem>();
            AddedItems = new List<GeneratorItem>();
            HeroesPoints = new List<MapPoint>();

            // Each MapItem knows whether it lies on a separator. An odd column marks IsHSep and an
            // odd row marks IsVSep, so (even, even) is a cell and every other combination is a
            // wall or door slot.
            MapItems = new List<List<MapItem>>(options.MaxRow);
            for (int r = 0; r < options.MaxRow; r++)
            {
                List<MapItem> row = new List<MapItem>();
                for (int c = 0; c < options.MaxCol; c++)
                {
                    row.Add(new MapItem
                    {
                        IsHSep = (c % 2 != 0),
                        IsVSep = (r % 2 != 0)
                    });
                }
                MapItems.Add(row);
            }

            int spawnBorderFreeCells = 7;
            // rnd.Next(7, 16) gives 7 to 15, and doubling keeps the position on an even cell. For
            // example, a draw of 10 puts the seed at row 20.
            int row2 = rnd.Next(spawnBorderFreeCells, COLS_COUNT - spawnBorderFreeCells * 2) * 2;
            int col2 = rnd.Next(spawnBorderFreeCells, ROWS_COUNT - spawnBorderFreeCells * 2) * 2;

            EditorItem selItem = null;
            // Redraws until the seed piece is not a corridor, so the first piece is always a real
            // room written into the map.
            while (selItem == null || selItem.Name.StartsWith("xcor"))
            {
                selItem = rooms[rnd.Next(rooms.Count)];
            }
            // Only this first piece goes straight into AddedTiles without a door. Later pieces
            // attach to it or to each other.
            AddedTiles.Add(AgCreateItem(selItem, col2, row2, true));

            // make base map
            int minStep = 4;
            // Stops once RoomsCount non-corridor rooms are built, or after 30 consecutive failed
            // attempts, because step is reset to 0 on every success.
            for (int step = 0, rBuilt = 0; rBuilt < opts.RoomsCount && step < COLS_COUNT; step++)
            {
                // Attaches to any piece placed so far, not only the newest one, so the layout
                // branches instead of forming a single line.
                GeneratorItem lastItem = AddedTiles[rnd.Next(AddedTiles.Count)];
                Directions directionForward = (Directions)rnd.Next(4);

                selItem = rooms[rnd.Next(rooms.Count)];
                // Only when the chosen anchor is a corridor and HasCorridorConnection reports
                // true, the draw is repeated until a room comes up.
                if (lastItem.item.Name.StartsWith("xcor"))
                {
                    if (lastItem.HasCorridorConnection())
                    {
                        while (selItem.Name.StartsWith("xcor"))
                        {
                            selItem = rooms[rnd.Next(rooms.Count)];
                        }
                    }
                }
                bool isFree = false;
                // Sizes in grid units: each cell takes two positions because of the separator
                // after it, so a 4x3 room spans 8 columns and 6 rows.
                int wNext = selItem.WCols * 2;
                int hNext = selItem.HRows * 2;
                int doorRow = 0;
                int doorCol = 0;
                switch (directionForward)
                {
                    // The new piece sits directly above the anchor, starting at a random cell
                    // column of the anchor. The door goes on the separator row just above the
                    // anchor at that column. For example, an anchor at (20,20) with w=4 and a
                    // 3-row room gives row 14, a column among 20 to 26, and door row 19.
                    case Directions.Top:
                        row2 = lastItem.row - hNext;
                        col2 = lastItem.col + rnd.Next(lastItem.w) * 2;
                        doorRow = lastItem.row - 1;
                        doorCol = col2;
                        break;

                    // The new piece starts just below the anchor's last cell row, and the door
                    // goes on the separator row between the two pieces.
                    case Directions.Bottom:
                        row2 = lastItem.row + lastItem.h * 2;
                        col2 = lastItem.col + rnd.Next(lastItem.w) * 2;
                        doorRow = row2 - 1;
                        doorCol = col2;
                        break;

                    // The new piece ends just left of the anchor, its top aligned to a random cell
                    // row of the anchor. The door sits on the separator column left of the anchor;
                    // that column is odd, so it becomes a vertical door.
                    case Directions.Left:
                        row2 = lastItem.row + rnd.Next(lastItem.h) * 2;
                        col2 = lastItem.col - wNext;
                        doorRow = row2;
                        doorCol = lastItem.col - 1;
                        break;

                    // The new piece starts right after the anchor's last cell column, and the door
                    // sits on the odd column between the two pieces.
                    case Directions.Right:
                        row2 = lastItem.row + rnd.Next(lastItem.h) * 2;
                        col2 = lastItem.col + lastItem.w * 2;
                        doorRow = row2;
                        doorCol = col2 - 1;
                        break;
                }

                // Keeps a margin of more than 4 grid positions from every edge. For example, with
                // MaxRow 60, a 3-row room (hNext 6) needs 4 < row2 and row2 + 6 < 56.
                if (row2 > minStep && row2 + hNext < options.MaxRow - minStep && col2 > minStep && col2 + wNext < options.MaxCol - minStep)
                {

                    isFree = true;
                    // Rectangle intersection in grid units against every placed piece, corridors
                    // included. Edges that only touch do not count as overlap, so pieces may share
                    // a border.
                    foreach (GeneratorItem addedTile in AddedTiles)
                    {
                        if (row2 < addedTile.row + addedTile.h * 2
                            && row2 + hNext > addedTile.row
                            && col2 < addedTile.col + addedTile.w * 2
                            && col2 + wNext > addedTile.col)
                        {
                            isFree = false;
                            break;
                        }
                    }
                    if (isFree)
                    {
                        bool isCorridor = false;
                        if (selItem.Name.StartsWith("xcor"))
                        {
                            isCorridor = true;
                        }
                        // Corridor pieces are recorded in AddedTiles and block later overlaps, but
                        // they are not written into MapItems here. Rooms are written as a single
                        // Tile in their top-left cell.
                        GeneratorItem gi = AgCreateItem(selItem, row2, col2, !isCorridor);
                        // Links both pieces in both directions. The new piece notes the side it
                        // was attached from, and the anchor stores the opposite side.
                        gi.Connections.Add(new GenConnection
                        {
                            Direction = directionForward,
                            Item = lastItem
                        });
                        lastItem.Connections.Add(new GenConnection
                        {
                            Direction = GetOpposite(directionForward),
                            Item = gi
                        });
                        AddedTiles.Add(gi);
                        // A door is created unless both ends are corridors, so connected corridor
                        // pieces form an open passage.
                        if (!lastItem.item.Name.StartsWith("xcor") || !selItem.Name.StartsWith("xcor"))
                        {
                            AddedDoors.Add(AgCreateDoor(doorRow, doorCol));
                        }
                        // Only rooms count toward RoomsCount, so a high corridor share makes the
                        // loop run longer rather than produce fewer rooms.
                        if (!selItem.Name.StartsWith("xcor"))
                        {
                            rBuilt++;
                        }
                        step = 0;
                    }
                }
            }

            // shift level
            // top - left
            ShiftLevelTopLeft();

            // fill empty cells (corner angles)
            AutoFit();

            // put secret doors
            PlaceSecretDoors();

            // put winning and start
            PlaceEntranceAndExit();

            // put enemies and items
            PlaceEnemiesAndItems();

            // remove unused blackness
            RemoveUnusedTiles();
        }

        
        /// <summary>
        /// For each room with at most one door across all four sides, a 61-in-101 roll may add one
        /// secret door toward a non-empty neighbour. The scan runs in row-major order, so a secret
        /// door added for one room counts as an existing door for its neighbour.
        /// </summary>
        private void PlaceSecretDoors()
        {
            for (int rMap = 0; rMap < MapItems.Count; rMap++)
            {
                for (int cMap = 0; cMap < MapItems[rMap].Count; cMap++)
                {
                    // Only top-left room cells hold a room Tile; floor tiles (tile00…) and filler
                    // (tile_empty…) are skipped by the name test.
                    if (MapItems[rMap][cMap].Tile != null)
                    {
                        if (!MapItems[rMap][cMap].Tile.Name.StartsWith("tile00") && !MapItems[rMap][cMap].Tile.Name.StartsWith("tile_empty"))
                        {
                            // Room
                            int[] countDoorsAround = GetCountDoorsAround(rMap, cMap, MapItems[rMap][cMap].Tile.WCols, MapItems[rMap][cMap].Tile.HRows);
                            // Counts come back as [top, bottom, left, right]. Rooms with two or
                            // more doors never get a secret door.
                            if (countDoorsAround[0] + countDoorsAround[1] + countDoorsAround[2] + countDoorsAround[3] <= 1)
                            {
                                // not too many doors
                                int rnd1 = rnd.Next(101);
                                // rnd.Next(101) yields 0 to 100, so the values 0 to 60 give 61
                                // chances out of 101.
                                if (rnd1 <= 60)
                                {
                                    List<Directions> possibleDirs = new List<Directions>();
                                    // A side qualifies when it has no door and the cell beyond the
                                    // room's top-left corner on that side holds some Tile.
                                    // PlaceSecretDoor then searches the whole side.
                                    if (countDoorsAround[0] == 0 && !IsTileEmptyOrOutOfBounds(rMap - 2, cMap))
                                    {
                                        possibleDirs.Add(Directions.Top);
                                    }
                                    // The row just past the room's last cell row is rMap +
                                    // 2·HRows; for example, a 3-row room at row 4 checks row 10.
                                    if (countDoorsAround[1] == 0 && !IsTileEmptyOrOutOfBounds(rMap + MapItems[rMap][cMap].Tile.HRows * 2, cMap))
                                    {
                                        possibleDirs.Add(Directions.Bottom);
                                    }
                                    if (countDoorsAround[2] == 0 && !IsTileEmptyOrOutOfBounds(rMap, cMap - 2))
                                    {
                                        possibleDirs.Add(Directions.Left);
                                    }
                                    if (countDoorsAround[3] == 0 && !IsTileEmptyOrOutOfBounds(rMap, cMap + MapItems[rMap][cMap].Tile.WCols * 2))
                                    {
                                        possibleDirs.Add(Directions.Right);
                                    }
                                    if (possibleDirs.Count > 0)
                                    {
                                        // One side is chosen at random among those that qualified.
                                        Directions placeDir = possibleDirs[rnd.Next(possibleDirs.Count)];
                                        PlaceSecretDoor(MapItems[rMap][cMap].Tile, rMap, cMap, placeDir);
                                    }

                                }

                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Gathers every separator on the given side whose outer cell holds a Tile, then writes one
        /// randomly chosen secret door there.
        /// </summary>
        private void PlaceSecretDoor(EditorItem tile, int tileRow, int tileCol, Directions dir)
        {
            List<int[]> lstDoorPlaces = new List<int[]>();
            if (dir == Directions.Top)
            {
                // The row of cells above the room; the door slot is one row lower, on the
                // separator between them.
                int rowToCheck = tileRow - 2;
                if (rowToCheck >= 0)
                {
                    // Steps over the room's cell columns only, so door slots land on even columns
                    // of a separator row.
                    for (int c = tileCol; c < tileCol + tile.WCols * 2; c += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(rowToCheck, c))
                        {
                            // Only cells that hold a Tile object count: the top-left of another
                            // room or a 1x1 floor tile. The inner cells of a neighbouring room
                            // hold null and are passed over.
                            lstDoorPlaces.Add(new int[] { rowToCheck + 1, c });
                        }
                    }
                }
            }
            else if (dir == Directions.Bottom)
            {
                // First cell row below the room; its separator is one row up.
                int rowToCheck = tileRow + tile.HRows * 2;
                if (rowToCheck < this.MapItems.Count)
                {
                    for (int c = tileCol; c < tileCol + tile.WCols * 2; c += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(rowToCheck, c))
                        {
                            lstDoorPlaces.Add(new int[] { rowToCheck - 1, c });
                        }
                    }
                }
            }
            else if (dir == Directions.Left)
            {
                // Cell column left of the room; the slot is the odd column between them.
                int colToCheck = tileCol - 2;
                if (colToCheck >= 0)
                {
                    for (int r = tileRow; r < tileRow + tile.HRows * 2; r += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, colToCheck))
                        {
                            lstDoorPlaces.Add(new int[] { r, colToCheck + 1 });
                        }
                    }
                }
            }
            else if (dir == Directions.Right)
            {
                // First cell column right of the room; it is checked against the width of
                // tileRow's row.
                int colToCheck = tileCol + tile.WCols * 2;
                if (colToCheck < this.MapItems[tileRow].Count)
                {
                    for (int r = tileRow; r < tileRow + tile.HRows * 2; r += 2)
                    {
                        if (!IsTileEmptyOrOutOfBounds(r, colToCheck))
                        {
                            lstDoorPlaces.Add(new int[] { r, colToCheck - 1 });
                        }
                    }
                }
            }
            // When no slot qualifies, nothing is written and the room stays as it was.
            if (lstDoorPlaces.Count > 0)
            {
                int[] doorPosition = lstDoorPlaces[rnd.Next(lstDoorPlaces.Count)];
                // Left and right slots have odd columns and become secretdoor01. Top and bottom
                // slots have even columns and become secretdoor02.
                bool isVertical = !(doorPosition[1] % 2 == 0);
                EditorItem doorItem = null;
                if (isVertical)
                {
                    doorItem = doors[SECRET_DOOR_IDX_V];
                }
                else
                {
                    doorItem = doors[SECRET_DOOR_IDX_H];
                }
                // Assigning Item replaces any wall AutoFit left on that separator, which turns a
                // wall slot into the secret door.
                this.MapItems[doorPosition[0]][doorPosition[1]].Item = doorItem;
            }

        }

        /// <summary>
        /// Treats off-grid positions, cells with no Tile and filler tiles as empty. Because only a
        /// room's top-left cell stores its Tile, the inner cells of a multi-cell room also count as
        /// empty here.
        /// </summary>
        private bool IsTileEmptyOrOutOfBounds(int row, int col)
        {
            if (row >= 0 && row < this.MapItems.Count && col >= 0 && col < this.MapItems[row].Count)
            {
                if (this.MapItems[row][col].Tile == null || this.MapItems[row][col].Tile.Name.StartsWith("tile_empty"))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Walks every room cell in row-major order (t is the row, r the column), skipping start
        /// and exit rooms, and stocks each with enemies, a possible boss, chests, traps and
        /// furniture. Size and difficulty set the counts, and rooms visited later draw from harder
        /// enemy bands. Afterwards it scatters enemies, chests and traps on free 1x1 floor tiles.
        /// </summary>
        private void PlaceEnemiesAndItems()
        {
            int heroCount = 0;
            int heroidx1 = 0;
            int heroidx2 = 0;
            // Called first because it also sets the enemiesIdx band bounds used below.
            List<EditorItem> allowedEnemies = GetAllowedEnemies();
            bool alreadyHasBoss = false;
            for (int t = 0; t < this.MapItems.Count; t++)
            {
                for (int r = 0; r < this.MapItems[t].Count; r++)
                {
                    // Accepts only top-left room cells that are neither floor, filler, a start
                    // room nor the exit room.
                    if (this.MapItems[t][r].Tile != null
                        && !this.MapItems[t][r].Tile.Name.StartsWith("tile00")
                        && !this.MapItems[t][r].Tile.Name.StartsWith("tile_empty")
                        && !HeroesPoints.Contains(new MapPoint(t, r))
                        && !new MapPoint(t, r).Equals(ExitPoint)
                        )
                    {
                        bool placeBoss = false;
                        int minEnemies = 0;
                        int maxEnemies;
                        int minChests = 0;
                        int maxChests = 1;
                        int minTraps = 0;
                        int maxTraps = 0;
                        bool placeFurnitureMedium = false;
                        bool placeFurnitureBig = false;
                        // Buckets use the shorter side: below 3, below 4, below 5, or 5 and more.
                        // Larger buckets raise the minimum and maximum counts of enemies, chests
                        // and traps.
                        if (this.MapItems[t][r].Tile.WCols < 3 || this.MapItems[t][r].Tile.HRows < 3)
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                maxEnemies = 1;
                            }
                            else
                            {
                                maxEnemies = 2;
                            }
                            maxTraps = 1;
                            placeFurnitureMedium = rnd.Next(0, 100) <= 40;
                        }
                        else if (this.MapItems[t][r].Tile.WCols < 4 || this.MapItems[t][r].Tile.HRows < 4)
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                maxEnemies = 2;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                maxEnemies = 2;
                            }
                            else
                            {
                                minEnemies = 1;
                                maxEnemies = 3;
                            }
                            maxTraps = 1;
                            placeFurnitureMedium = true;
                        }
                        else if (this.MapItems[t][r].Tile.WCols < 5 || this.MapItems[t][r].Tile.HRows < 5)
                        {
                            if (options.DifficultyLevel < 2)
                            {
                                minEnemies = 1;
                                maxEnemies = 3;
                            }
                            else
                            {
                                minEnemies = 2;
                                maxEnemies = 4;
                            }
                            minChests = 1;
                            maxTraps = 2;
                            placeFurnitureBig = true;
                        }
                        else
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                minEnemies = 2;
                                maxEnemies = 4;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                minEnemies = 2;
                                maxEnemies = 5;
                            }
                            else
                            {
                                minEnemies = 3;
                                maxEnemies = 6;
                            }
                            minChests = 1;
                            maxTraps = 2;
                            placeFurnitureBig = true;
                        }
                        // Inclusive count: for example, min 1 and max 3 gives 1, 2 or 3 enemies.
                        int enemyCount = rnd.Next(minEnemies, maxEnemies + 1);
                        // take care of advanced difficulty
                        heroidx1 = 0;
                        heroidx2 = 0;
                        // heroCount counts stocked rooms, and RoomsCount/4 splits them into
                        // quarters. With RoomsCount 10 the limits are 2, 4 and 6: rooms 0–1, 2–3
                        // and 4–5 use the first three bands, and room 6 onward the last one.
                        if (heroCount < options.RoomsCount / 4)
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxMedium;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxMedium;
                            }
                            else
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxGood;
                            }
                        }
                        else if (heroCount < options.RoomsCount / 4 * 2)
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxMedium;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxGood;
                            }
                            else
                            {
                                heroidx1 = 1;
                                heroidx2 = enemiesIdxBest;
                            }
                        }
                        else if (heroCount < options.RoomsCount / 4 * 3)
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                heroidx1 = 0;
                                heroidx2 = enemiesIdxGood;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                heroidx1 = enemiesIdxMedium;
                                heroidx2 = enemiesIdxBest;
                            }
                            else
                            {
                                heroidx1 = enemiesIdxGood;
                                heroidx2 = enemiesIdxTotal;
                            }
                        }
                        else
                        {
                            if (options.DifficultyLevel < 1)
                            {
                                heroidx1 = enemiesIdxMedium;
                                heroidx2 = enemiesIdxBest;
                            }
                            else if (options.DifficultyLevel < 2)
                            {
                                heroidx1 = enemiesIdxGood;
                                heroidx2 = enemiesIdxTotal;
                            }
                            else
                            {
                                heroidx1 = enemiesIdxGood;
                                heroidx2 = enemiesIdxTotal;
                            }
                            // if goes to advanced difficulty - increase chest count
                            minChests = 1;
                            // Only rooms in the last band can hold the boss. Each such room tries
                            // until one placement succeeds, and after that no further boss is
                            // tried.
                            if (!alreadyHasBoss)
                            {
                                // this is the last(biggest) room
                                // place the boss
                                if (!string.IsNullOrEmpty(options.BossEnemyType))
                                {
                                    placeBoss = true;
                                }
                            }
                        }
                        // The boss goes in before the ordinary enemies, so it gets first pick of
                        // free cells. Passing options marks the cell as special, with the boss
                        // name and gold.
                        if (placeBoss)
                        {
                            EditorItem boss = CreateEditorItem(EditorItem.EditorItemTypes.Character, options.BossEnemyType, 1, 1);
                            if (PlaceItemInRoom(this.MapItems[t][r].Tile, boss, t, r, false, false, options))
                            {
                                // successfully placed boss so far
                                alreadyHasBoss = true;
                            }
                        }
                        // Makes an empty or reversed band usable. For example, when a filtered
                        // list makes enemiesIdxGood equal enemiesIdxTotal, [good, total) becomes
                        // the single index total−1.
                        if (heroidx1 >= heroidx2)
                        { // invalid
                            heroidx1 = heroidx2 - 1;
                        }
                        // Each enemy is drawn independently from the band, so repeats are allowed.
                        // A failed placement just drops that enemy.
                        for (int enemIdx = 0; enemIdx < enemyCount; enemIdx++)
                        {
                            int rndEnemyIdx = rnd.Next(heroidx1, heroidx2);
                            EditorItem enemie = allowedEnemies[rndEnemyIdx];
                            PlaceItemInRoom(this.MapItems[t][r].Tile, enemie, t, r);
                        }
                        // Chests are corner-only, and their names run chest01 to chest07.
                        int chestCount = rnd.Next(minChests, maxChests + 1);
                        for (int chestIdx = 0; chestIdx < chestCount; chestIdx++)
                        {
                            // rnd.Next(1, 8) yields 1 to 7, and the "00" format makes names like
                            // chest03.
                            EditorItem chest = CreateEditorItem(EditorItem.EditorItemTypes.Item, "chest" + rnd.Next(1, 8).ToString("00"), 1, 1);
                            PlaceItemInRoom(this.MapItems[t][r].Tile, chest, t, r, true, false);
                        }
                        // Traps use random positions, with no corner or wall preference.
                        if (maxTraps > 0)
                        {
                            int trapCount = rnd.Next(minTraps, maxTraps + 1);
                            for (int trapIdx = 0; trapIdx < trapCount; trapIdx++)
                            {
                                EditorItem trap = CreateEditorItem(EditorItem.EditorItemTypes.Item, "trap_dmg", 1, 1);
                                PlaceItemInRoom(this.MapItems[t][r].Tile, trap, t, r);
                            }
                        }
                        // furniture
                        if (placeFurnitureMedium || placeFurnitureBig)
                        {
                            // Up to 10 random furniture picks, each tried along a wall, stopping
                            // at the first one that fits. A small room may end up with none.
                            for (int fAttempt = 0; fAttempt < 10; fAttempt++)
                            {
                                List<string> slist = GetAutogenFurniture(placeFurnitureBig);
                                string furnitureName = slist[rnd.Next(slist.Count)];
                                int[] itemSize = GetItemSizeByName(furnitureName);
                                EditorItem furniture = CreateEditorItem(EditorItem.EditorItemTypes.Item, furnitureName, itemSize[0], itemSize[1]);
                                if (PlaceItemInRoom(this.MapItems[t][r].Tile, furniture, t, r, false, true))
                                {
                                    break;
                                }
                            }
                        }
                        // Counted only for rooms that reach this block, so skipped start and exit
                        // rooms do not advance the bands.
                        heroCount++;
                    }
                }
            }
            // empty corridors items
            {
                // Corridor enemies number from heroCount/2 up to heroCount−1. For example, 10
                // rooms gives 5 to 9.
                int nCorridorItems = rnd.Next(heroCount / 2, heroCount);
                List<MapPoint> corridorsPoints = GetRandomEmptyCorridorsPoints(nCorridorItems);
                // Corridor enemies use a fixed band by difficulty alone, not by position in the
                // scan.
                if (options.DifficultyLevel < 1)
                {
                    heroidx1 = 0;
                    heroidx2 = enemiesIdxMedium;
                }
                else if (options.DifficultyLevel < 2)
                {
                    heroidx1 = 0;
                    heroidx2 = enemiesIdxGood;
                }
                else
                {
                    heroidx1 = 0;
                    heroidx2 = enemiesIdxBest;
                }
                foreach (MapPoint point in corridorsPoints)
                {
                    int rndAIdx = rnd.Next(heroidx1, heroidx2);
                    EditorItem enemie = allowedEnemies[rndAIdx];
                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, enemie, point.Row, point.Col);
                }
                // chests
                nCorridorItems = rnd.Next((int)(heroCount * 0.2), (int)(heroCount * 0.5));
                // Chests between 20 and 50 percent of the room count, exclusive of the top; 10
                // rooms gives 2 to 4. The eligible points are recomputed, so cells filled by
                // enemies are excluded.
                corridorsPoints = GetRandomEmptyCorridorsPoints(nCorridorItems);
                foreach (MapPoint point in corridorsPoints)
                {
                    EditorItem chest = CreateEditorItem(EditorItem.EditorItemTypes.Item, "chest" + rnd.Next(1, 8).ToString("00"), 1, 1);
                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, chest, point.Row, point.Col);
                }
                // traps
                nCorridorItems = rnd.Next((int)(heroCount * 0.2), (int)(heroCount));
                // Traps between 20 percent and heroCount−1; 10 rooms gives 2 to 9.
                corridorsPoints = GetRandomEmptyCorridorsPoints(nCorridorItems);
                foreach (MapPoint point in corridorsPoints)
                {
                    EditorItem trap = CreateEditorItem(EditorItem.EditorItemTypes.Item, "trap_dmg", 1, 1);
                    PlaceItemInRoom(this.MapItems[point.Row][point.Col].Tile, trap, point.Row, point.Col);
                }
            }
        }

        /// <summary>
        /// Returns up to count distinct free floor tiles with no door on any side. Duplicates are
        /// redrawn up to 10 times and dropped after that, so the result can be shorter than count.
        /// </summary>
        private List<MapPoint> GetRandomEmptyCorridorsPoints(int count)
        {
            List<MapPoint> lstEligible = new List<MapPoint>();
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    // Only 1x1 floor tiles (names starting tile00) qualify, since corridor floor
                    // is built from them.
                    if (this.MapItems[r][c].Tile != null && this.MapItems[r][c].Tile.Name.StartsWith("tile00") && this.MapItems[r][c].Item == null && !HasDoorsAround(r, c, 1, 1))
                    {
                        lstEligible.Add(new MapPoint(r, c));
                    }
                }
            }
            List<MapPoint> res = new List<MapPoint>();
            for (int step = 0; step < count; step++)
            {
                int stop = 0;
                MapPoint cItem = lstEligible[rnd.Next(0, lstEligible.Count)];
                // List.Contains uses MapPoint.Equals, so two draws of the same coordinates count
                // as a duplicate.
                while (stop < 10 && res.Contains(cItem))
                {
                    cItem = lstEligible[rnd.Next(0, lstEligible.Count)];
                    stop++;
                }
                // stop reaches 10 only when every redraw was a duplicate. In that case this slot
                // is skipped instead of adding a repeat.
                if (stop < 10)
                {
                    res.Add(cItem);
                }
            }
            return res;

        }

        /// <summary>
        /// Shortcut for random placement anywhere in the room, not marked as special.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem enemy, int row, int col)
        {
            return PlaceItemInRoom(room, enemy, row, col, false, false);
        }

        /// <summary>
        /// Shortcut without boss data; the cell is not marked as special.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem enemy, int row, int col, bool isCornerOnly, bool isAlongWall)
        {
            return PlaceItemInRoom(room, enemy, row, col, isCornerOnly, isAlongWall, null);
        }

        /// <summary>
        /// Tries up to 20 positions for item inside the room whose top-left cell is (row, col),
        /// using the corner, wall or random rule. It writes the item into the top-left cell of the
        /// first free spot with no door on its border. A non-null bossOptions also stamps the boss
        /// name and gold onto that cell.
        /// </summary>
        private bool PlaceItemInRoom(EditorItem room, EditorItem item, int row, int col, bool isCornerOnly, bool isAlongWall,
            GeneratorOptions bossOptions)
        {
            int nAttempt;
            int rowPlace;
            int colPlace;
            int itemWCols;
            int itemHRows;
            itemWCols = item.WCols;
            itemHRows = item.HRows;
            for (nAttempt = 0; nAttempt < 20; nAttempt++)
            {
                rowPlace = 0;
                colPlace = 0;
                // Corners put the item's far edge on the room's far edge. For a 4x3 room at (4,4)
                // and a 1x1 item, NE is (4,10), SW is (8,4) and SE is (8,10).
                if (isCornerOnly)
                {
                    int corner = rnd.Next(4);
                    if (corner == 0) // NW
                    {
                        rowPlace = row;
                        colPlace = col;
                    }
                    else if (corner == 1) // NE
                    {
                        rowPlace = row;
                        // Shifts right by the room's extra width: 2·(room.WCols − item.WCols).
                        colPlace = col - (itemWCols - 1) * 2 + (room.WCols - 1) * 2;
                    }
                    else if (corner == 2) // SW
                    {
                        colPlace = col;
                        rowPlace = row - (itemHRows - 1) * 2 + (room.HRows - 1) * 2;
                    }
                    else
                    { // SE
                        rowPlace = row - (itemHRows - 1) * 2 + (room.HRows - 1) * 2;
                        colPlace = col - (itemWCols - 1) * 2 + (room.WCols - 1) * 2;
                    }
                }
                else if (isAlongWall)
                {
                    // Rejects items that do not fit, or that would leave at most one spare cell
                    // both ways, and gives up at once instead of retrying.
                    if (itemHRows > room.HRows || itemWCols > room.WCols || (room.HRows - itemHRows <= 1 && room.WCols - itemWCols <= 1))
                    {
                        // invalid
                        break;
                    }
                    int eligibleWall;
                    // Wider items go on the top or bottom wall (0 or 1), taller ones on the left
                    // or right wall (2 or 3), and square ones on any wall.
                    if (itemWCols > itemHRows)
                    {
                        eligibleWall = rnd.Next(2);
                    }
                    else if (itemHRows > itemWCols)
                    {
                        eligibleWall = rnd.Next(2, 4);
                    }
                    else
                    {
                        eligibleWall = rnd.Next(4);
                    }

                    if (eligibleWall == 0 || eligibleWall == 1)
                    {
                        if (eligibleWall == 0)
                        {
                            rowPlace = row;
                        }
                        else
                        {
                            rowPlace = row - (itemHRows - 1) * 2 + (room.HRows - 1) * 2;
                        }
                        // Random column from the room's left edge to the last column where the
                        // item still fits. An odd result is rounded down to a cell column. For
                        // example, a 3x2 item in a 4x4 room at col 4 draws 4 to 6, and 5 becomes
                        // 4.
                        colPlace = rnd.Next(col, col - (itemWCols - 1) * 2 + (room.WCols - 1) * 2 + 1);
                        if (colPlace % 2 != 0)
                        {
                            colPlace--;
                        }
                    }
                    else
                    {
                        if (eligibleWall == 2)
                        {
                            colPlace = col;
                        }
                        else
                        {
                            colPlace = col - (itemWCols - 1) * 2 + (room.WCols - 1) * 2;
                        }
                        // Same range for rows on a side wall, rounded down to an even cell row.
                        rowPlace = rnd.Next(row, row - (itemHRows - 1) * 2 + (room.HRows - 1) * 2 + 1);
                        if (rowPlace % 2 != 0)
                        {
                            rowPlace--;
                        }

                    }
                }
                else
                {
                    // Any cell of the room; for a multi-cell item this can stick out past the
                    // room's edge.
                    rowPlace = row + rnd.Next(room.HRows) * 2;
                    colPlace = col + rnd.Next(room.WCols) * 2;
                }
                // The door test covers the item's whole border, so items touching a room wall keep
                // clear of doorways. Walls inside rooms were cleared by AutoFit, so inner
                // separators do not block.
                if (IsEmptySpot(rowPlace, colPlace, itemWCols, itemHRows) && !HasDoorsAround(rowPlace, colPlace, itemWCols, itemHRows))
                {
                    this.MapItems[rowPlace][colPlace].Item = item;
                    // Only boss placements pass options through, which sets the special name, flag
                    // and gold.
                    if (bossOptions != null)
                    {
                        this.MapItems[rowPlace][colPlace].SpecialCharName = bossOptions.BossName;
                        this.MapItems[rowPlace][colPlace].IsSpecial = true;
                        this.MapItems[rowPlace][colPlace].PrizeGold = bossOptions.BossPrizeGold;
                    }
                    return true;
                }
                else
                {
                    // A 1x1 room has one possible spot, so a failure there stops retrying.
                    if (room.HRows == 1 && room.WCols == 1)
                    {
                        // only 1 cell room
                        break;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Looks for any Item at every position in the footprint, separators included. A 2x2 item
        /// at (4,4) checks rows and columns 4 to 6.
        /// </summary>
        private bool IsEmptySpot(int row, int col, int wCols, int hRows)
        {
            for (int r = row; r <= row + (hRows - 1) * 2; r++)
            {
                for (int c = col; c <= col + (wCols - 1) * 2; c++)
                {
                    if (this.MapItems[r][c].Item != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fixed order of enemy types. GetAllowedEnemies keeps this order, so the bands are ranges
        /// of positions in it.
        /// </summary>
        public static List<string> GetSortedEnemyTypes()
        {
            List<string> res = new List<string>();
            res.Add(XQConsts.EnemiesTypes.goblin_warrior.ToString());
            res.Add(XQConsts.EnemiesTypes.goblin_archer.ToString());
            res.Add(XQConsts.EnemiesTypes.orc_warrior.ToString());
            res.Add(XQConsts.EnemiesTypes.orc_wizard.ToString());
            res.Add(XQConsts.EnemiesTypes.skeleton_warrior.ToString());
            res.Add(XQConsts.EnemiesTypes.zombie.ToString());
            res.Add(XQConsts.EnemiesTypes.burgbear.ToString());
            res.Add(XQConsts.EnemiesTypes.gnoll.ToString());
            res.Add(XQConsts.EnemiesTypes.devourer.ToString());
            res.Add(XQConsts.EnemiesTypes.necromancer.ToString());
            res.Add(XQConsts.EnemiesTypes.ogre.ToString());
            res.Add(XQConsts.EnemiesTypes.cyclop.ToString());
            res.Add(XQConsts.EnemiesTypes.vampire.ToString());
            res.Add(XQConsts.EnemiesTypes.abomination.ToString());
            res.Add(XQConsts.EnemiesTypes.chaos_warrior.ToString());
            return res;
        }

        /// <summary>
        /// Builds the enemy list and sets the four band bounds. With no filter all 15 types are
        /// used with bounds 4, 7, 12 and 15. With a filter, the kept types keep their order and the
        /// bounds scale with the list length.
        /// </summary>
        private List<EditorItem> GetAllowedEnemies()
        {
            List<EditorItem> als = new List<EditorItem>();
            List<string> sortedEnemTypes = GetSortedEnemyTypes();
            if (options.AllowedEnemiesTypes == null || options.AllowedEnemiesTypes.Count == 0)
            {
                // add all
                foreach (string eType in sortedEnemTypes)
                {
                    als.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, eType, 1, 1));
                }
                enemiesIdxMedium = 4;
                enemiesIdxGood = 7;
                enemiesIdxBest = 12;
                enemiesIdxTotal = als.Count;
            }
            else
            {
                foreach (string eType in sortedEnemTypes)
                {
                    if (options.AllowedEnemiesTypes.Contains(eType))
                    {
                        als.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, eType, 1, 1));
                    }
                }

                // x + (1 − x mod 1) lifts a fractional product to the next whole number before
                // truncation. For 10 types, 3.3 + 0.7 = 4 and 6.6 + 0.4 = 7, so the bands start at
                // 0, 4 and 7.
                enemiesIdxMedium = (int)((double)als.Count * 0.33 + (1 - (double)als.Count * 0.33 % 1));
                enemiesIdxGood = (int)((double)als.Count * 0.66 + (1 - (double)als.Count * 0.66 % 1));
                enemiesIdxBest = als.Count;
                enemiesIdxTotal = als.Count;
                // Keeps the first two bands from being empty when the list is very short.
                if (enemiesIdxMedium == 0)
                {
                    enemiesIdxMedium = 1;
                }
                if (enemiesIdxGood == 0)
                {
                    enemiesIdxGood = 1;
                }
            }
            return als;
        }

        /// <summary>
        /// Places the four start markers, then the exit, then the walls around the exit. Start
        /// rooms are searched from the top-left and the exit room from the bottom-right, and
        /// HeroesPoints keeps both searches from reusing a start room.
        /// </summary>
        private void PlaceEntranceAndExit()
        {
            bool isPlaced = false;
            // Entrance part
            List<EditorItem> allowedHeroes = new List<EditorItem>();
            allowedHeroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start01", 1, 1));
            allowedHeroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start02", 1, 1));
            allowedHeroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start03", 1, 1));
            allowedHeroes.Add(CreateEditorItem(EditorItem.EditorItemTypes.Character, "start04", 1, 1));
            // Each pass finds the first free qualifying room in row-major order, fills it, and
            // removes the placed markers. It stops when all four are placed or when a pass finds
            // no room.
            while (allowedHeroes.Count > 0)
            {
                bool ok = false;
                isPlaced = false;
                for (int r = 0; r < this.MapItems.Count; r++)
                {
                    for (int c = 0; c < this.MapItems[r].Count; c++)
                    {
                        // A room normally needs at least 3x3 cells. When heroes are split, 2x2
                        // rooms also qualify, which lets 3x2 and 2x3 shapes in.
                        if (this.MapItems[r][c].Tile != null && !this.MapItems[r][c].Tile.Name.StartsWith("tile00")
                            && !this.MapItems[r][c].Tile.Name.StartsWith("tile_empty")
                               && (
                                (this.MapItems[r][c].Tile.WCols > 2 && this.MapItems[r][c].Tile.HRows > 2)
                                || ((options.SeparateHeroes4 || options.SeparateHeroes2) && (this.MapItems[r][c].Tile.WCols > 1 && this.MapItems[r][c].Tile.HRows > 1))
                                )
                                )
                        {
                            // Rooms with a side of 6 or more cells, such as the 6x6 shape, are
                            // never used for a start or an exit.
                            if (this.MapItems[r][c].Tile.WCols < 6 && this.MapItems[r][c].Tile.HRows < 6)
                            {
                                if (!HeroesPoints.Contains(new MapPoint(r, c)))
                                {
                                    EditorItem tile = this.MapItems[r][c].Tile;
                                    // Markers per room: 4 together, 2 with SeparateHeroes2 (which
                                    // wins if both flags are set), or 1 with SeparateHeroes4.
                                    int heroesPerRoom = 4;
                                    if (options.SeparateHeroes2)
                                    {
                                        heroesPerRoom = 2;
                                    }
                                    else if (options.SeparateHeroes4)
                                    {
                                        heroesPerRoom = 1;
                                    }
                                    bool placed = PlaceHeroesInRoom(tile, allowedHeroes, heroesPerRoom, r, c);
                                    if (placed)
                                    {
                                        // Removes the first heroesPerRoom markers from the highest
                                        // index down, so each removal leaves the earlier indices
                                        // in place. For 2 per room this removes index 1 and then
                                        // index 0.
                                        for (int i = heroesPerRoom - 1; i >= 0; i--)
                                        {
                                            allowedHeroes.RemoveAt(i);
                                        }
                                        ok = true;
                                        HeroesPoints.Add(new MapPoint(r, c));
                                        isPlaced = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (isPlaced)
                    {
                        break;
                    }
                }
                // No qualifying room was left, so any remaining markers stay unplaced.
                if (!ok)
                {
                    break;
                }
            }
            // exit part
            isPlaced = false;
            // Scans from the last row and column backward, so the exit lands in the lowest and
            // rightmost qualifying room.
            for (int r = this.MapItems.Count - 1; r >= 0; r--)
            {
                for (int c = this.MapItems[r].Count - 1; c >= 0; c--)
                {
                    if (this.MapItems[r][c].Tile != null
                        && !this.MapItems[r][c].Tile.Name.StartsWith("tile00")
                        && !this.MapItems[r][c].Tile.Name.StartsWith("tile_empty")
                        && this.MapItems[r][c].Tile.WCols > 2 && this.MapItems[r][c].Tile.HRows > 2
                        && this.MapItems[r][c].Tile.WCols < 6 && this.MapItems[r][c].Tile.HRows < 6
                        && !HeroesPoints.Contains(new MapPoint(r, c))
                        )
                    {
                        EditorItem tile = this.MapItems[r][c].Tile;
                        EditorItem exit = CreateEditorItem(EditorItem.EditorItemTypes.Item, "exit01", 2, 2);
                        // The exit takes a 2x2 block. A room with no door-free position fails, and
                        // the scan moves on to the next room.
                        bool placed = PlaceExitInRoom(tile, exit, r, c);
                        if (placed)
                        {
                            ExitPoint = new MapPoint(r, c);
                            isPlaced = true;
                            break;
                        }

                    }
                }
                if (isPlaced)
                {
                    break;
                }
            }
            // Runs over the whole map, so it walls every exit item present, wherever it sits.
            FixExitWalls();
        }

        /// <summary>
        /// Writes the markers into the room's top-left 2x2 cells without checking occupancy, and
        /// always returns true. For 4, the lower row gets markers 0 and 1 and the upper row gets 2
        /// and 3. For 2, they go side by side on the top row.
        /// </summary>
        private bool PlaceHeroesInRoom(EditorItem room, List<EditorItem> heroes, int heroesPerRooms, int row, int col)
        {
            if (heroesPerRooms == 1)
            {
                this.MapItems[row][col].Item = heroes[0];
            }
            else if (heroesPerRooms == 2)
            {
                this.MapItems[row][col].Item = heroes[0];
                this.MapItems[row][col + 2].Item = heroes[1];
            }
            else if (heroesPerRooms == 4)
            {
                this.MapItems[row + 2][col].Item = heroes[0];
                this.MapItems[row + 2][col + 2].Item = heroes[1];
                this.MapItems[row][col].Item = heroes[2];
                this.MapItems[row][col + 2].Item = heroes[3];
            }
            return true;

        }

        /// <summary>
        /// Tries 2x2 positions from the bottom-right toward the top-left, never on the room's top
        /// cell row, and takes the first one with no door on its border. For a 3x3 room at (10,10),
        /// r is only 12 and c runs 12 then 10, so the exit fills the bottom two cell rows.
        /// </summary>
        private bool PlaceExitInRoom(EditorItem room, EditorItem exit, int row, int col)
        {
            // exit leads only from S+E is only possible
            for (int r = row + (room.HRows - 1) * 2 - 2; r >= row + 2; r -= 2)
            {
                for (int c = col + (room.WCols - 1) * 2 - 2; c >= col; c -= 2)
                {
                    if (!HasDoorsAround(r, c, 2, 2))
                    {
                        MapItems[r][c].Item = exit;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Puts walls on eight separator slots around each exit's 2x2 block: vertical walls on the
        /// left, the middle and the right of its top cells; vertical walls on the left and right of
        /// its bottom cells; horizontal walls below both bottom cells; and one above its top-right
        /// cell. PutWall leaves any existing door or item in place.
        /// </summary>
        private void FixExitWalls()
        {
            for (int rMap = 0; rMap < this.MapItems.Count; rMap++)
            {
                for (int cMap = 0; cMap < this.MapItems[rMap].Count; cMap++)
                {
                    if (this.MapItems[rMap][cMap].Item != null)
                    {
                        if (this.MapItems[rMap][cMap].Item.Name.StartsWith("exit"))
                        {
                            PutWall(rMap, cMap - 1, true);
                            PutWall(rMap, cMap + 1, true);
                            PutWall(rMap, cMap + 3, true);
                            PutWall(rMap + 2, cMap - 1, true);
                            PutWall(rMap + 2, cMap + 3, true);
                            PutWall(rMap + 3, cMap, false);
                            PutWall(rMap + 3, cMap + 2, false);
                            PutWall(rMap - 1, cMap + 2, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any of the four sides of the w by h rectangle has a door or secret door on its
        /// separator.
        /// </summary>
        private bool HasDoorsAround(int row, int col, int w, int h)
        {
            return HasDoorsAround(row, col, w, h, true, true, true, true);
        }

        /// <summary>
        /// Always counts all four sides, whatever flags are passed.
        /// </summary>
        private bool HasDoorsAround(int row, int col, int w, int h, bool checkTop, bool checkBottom, bool checkLeft, bool checkRight)
        {
            int[] res = GetCountDoorsAround(row, col, w, h, true, true, true, true);
            return res[0] + res[1] + res[2] + res[3] > 0;
        }

        private int[] GetCountDoorsAround(int row, int col, int w, int h)
        {
            return GetCountDoorsAround(row, col, w, h, true, true, true, true);
        }

        /// <summary>
        /// Returns door counts [top, bottom, left, right] for the separators just outside a w by h
        /// cell rectangle. Only names starting door or secretdoor count. Sides that would fall off
        /// the top, bottom, left or right of the grid are skipped.
        /// </summary>
        private int[] GetCountDoorsAround(int row, int col, int w, int h, bool checkTop, bool checkBottom, bool checkLeft, bool checkRight)
        {
            int[] resDoorsSums = new int[4];
            if (checkTop)
            {
                if (row > 0)
                {
                    // One slot per cell column: for w=2 at col 6, it checks columns 6 and 8 on
                    // row−1.
                    for (int c = col; c < col + w * 2; c += 2)
                    {
                        if (this.MapItems[row - 1][c].Item != null)
                        {
                            if (this.MapItems[row - 1][c].Item.Name.StartsWith("door") || this.MapItems[row - 1][c].Item.Name.StartsWith("secretdoor"))
                            {
                                resDoorsSums[0]++;
                            }
                        }
                    }
                }
            }
            if (checkBottom)
            {
                // The separator after the last cell row. For h=3 at row 4, that is 4 + 4 + 1 = 9.
                int nextRow = row + (h - 1) * 2 + 1;
                if (nextRow < this.MapItems.Count)
                {
                    for (int c = col; c < col + w * 2; c += 2)
                    {

                        if (this.MapItems[nextRow][c].Item != null)
                        {
                            if (this.MapItems[nextRow][c].Item.Name.StartsWith("door") || this.MapItems[nextRow][c].Item.Name.StartsWith("secretdoor"))
                            {
                                resDoorsSums[1]++;
                            }
                        }
                    }
                }
            }
            if (checkLeft)
            {
                if (col > 0)
                {
                    for (int r = row; r < row + h * 2; r += 2)
                    {
                        if (this.MapItems[r][col - 1].Item != null)
                        {
                            if (this.MapItems[r][col - 1].Item.Name.StartsWith("door") || this.MapItems[r][col - 1].Item.Name.StartsWith("secretdoor"))
                            {
                                resDoorsSums[2]++;
                            }
                        }
                    }
                }
            }
            if (checkRight)
            {
                // The separator after the last cell column. For w=2 at col 6, that is 6 + 2 + 1 =
                // 9.
                int nextCol = col + (w - 1) * 2 + 1;
                if (nextCol < this.MapItems[row].Count)
                {
                    for (int r = row; r < row + h * 2; r += 2)
                    {
                        if (this.MapItems[r][nextCol].Item != null)
                        {
                            if (this.MapItems[r][nextCol].Item.Name.StartsWith("door") || this.MapItems[r][nextCol].Item.Name.StartsWith("secretdoor"))
                            {
                                resDoorsSums[3]++;
                            }
                        }
                    }
                }
            }

            return resDoorsSums;
        }

        /// <summary>
        /// Gives the side of the anchor that faces a newly attached piece. The default branch is
        /// reached only by values outside the four declared ones.
        /// </summary>
        private Directions GetOpposite(Directions dir)
        {
            switch (dir)
            {
                case Directions.Bottom:
                    return Directions.Top;
                case Directions.Top:
                    return Directions.Bottom;
                case Directions.Left:
                    return Directions.Right;
                case Directions.Right:
                    return Directions.Left;
                default:
                    return Directions.Top;
            }
        }

        /// <summary>
        /// Moves every tile and item so the topmost tile row and the leftmost tile column both end
        /// up at 4. The Added lists get the same offsets. Nothing moves unless both offsets are
        /// positive.
        /// </summary>
        private void ShiftLevelTopLeft()
        {
            int minRow = -1;
            int minCol = -1;
            int r, c;
            for (r = 0; r < MapItems.Count; r++)
            {
                for (c = 0; c < MapItems[r].Count; c++)
                {
                    if (MapItems[r][c].Tile != null)
                    {
                        if (minRow < 0 || r < minRow)
                        {
                            minRow = r;
                        }
                        if (minCol < 0 || c < minCol)
                        {
                            minCol = c;
                        }
                    }
                }
            }

            // For example, a topmost tile row of 18 and a leftmost tile column of 12 give offsets
            // 14 and 8, so a tile at (18,12) moves to (4,4). Tile positions are even, so the
            // offsets are even and the separator flags still match.
            int shiftDiffRow = minRow - 4;
            int shiftDiffCol = minCol - 4;
            if (shiftDiffRow > 0 && shiftDiffCol > 0)
            {
                foreach (GeneratorItem gi in AddedTiles)
                {
                    gi.row = gi.row - shiftDiffRow;
                    gi.col = gi.col - shiftDiffCol;
                }
                foreach (GeneratorItem gi in AddedDoors)
                {
                    gi.row = gi.row - shiftDiffRow;
                    gi.col = gi.col - shiftDiffCol;
                }
                foreach (GeneratorItem gi in AddedItems)
                {
                    gi.row = gi.row - shiftDiffRow;
                    gi.col = gi.col - shiftDiffCol;
                }
                // Each destination comes earlier in the row-major scan than its source, so any
                // content it held inside the scanned region has already been moved out before it
                // is overwritten.
                for (r = minRow; r < MapItems.Count; r++)
                {
                    for (c = minCol; c < MapItems[r].Count; c++)
                    {
                        MapItems[r - shiftDiffRow][c - shiftDiffCol].Tile = MapItems[r][c].Tile;
                        MapItems[r - shiftDiffRow][c - shiftDiffCol].Item = MapItems[r][c].Item;
                        MapItems[r][c].Tile = null;
                        MapItems[r][c].Item = null;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a catalogue entry with its position and size for the growth bookkeeping. When
        /// addToMap is true it also writes the entry into MapItems.
        /// </summary>
        private GeneratorItem AgCreateItem(EditorItem selItem, int row, int col, bool addToMap)
        {
            GeneratorItem item = new GeneratorItem();
            item.item = selItem;
            item.row = row;
            item.col = col;
            item.w = selItem.WCols;
            item.h = selItem.HRows;
            if (addToMap)
            {
                // A corridor placed on the map becomes four 1x1 floor tiles, tile001 to tile003 at
                // random, on its 2x2 cells at offsets (0,0), (2,0), (0,2) and (2,2).
                if (selItem.Name.StartsWith("xcor"))
                {
                    for (int t = 0; t < 4; t++)
                    {
                        string tName = "tile00" + rnd.Next(1, 4);
                        int lrow = row;
                        int lcol = col;
                        if (t == 1)
                        {
                            lrow += 2;
                        }
                        else if (t == 2)
                        {
                            lcol += 2;
                        }
                        else if (t == 3)
                        {
                            lrow += 2;
                            lcol += 2;
                        }
                        MapItems[lrow][lcol].Tile = new EditorItem
                        {
                            ItemType = EditorItem.EditorItemTypes.Tile,
                            Name = tName,
                            WCols = 1,
                            HRows = 1
                        };
                    }
                }
                else if (item.item.ItemType == EditorItem.EditorItemTypes.Item)
                {
                    // Doors and other items go into the Item slot, so walls added later by PutWall
                    // skip these positions.
                    MapItems[row][col].Item = item.item;
                }
                else if (item.item.ItemType == EditorItem.EditorItemTypes.Tile)
                {
                    MapItems[row][col].Tile = item.item;
                }
            }
            return item;
        }

        /// <summary>
        /// An odd column is a separator column between side-by-side pieces, which takes the
        /// vertical door. An even column is on a separator row, which takes the horizontal door.
        /// </summary>
        private GeneratorItem AgCreateDoor(int row, int col)
        {
            bool isVert = !(col % 2 == 0);
            EditorItem selItem = null;
            if (isVert)
            {
                selItem = doors[DOOR_IDX_V];
            }
            else
            {
                selItem = doors[DOOR_IDX_H];
            }

            return AgCreateItem(selItem, row, col, true);

        }

        /// <summary>
        /// First, each room gets walls on its outer separators and a shadow tile in every cell just
        /// outside its edges, with ShadowStatus recording which sides were applied. Then floor is
        /// cleared from inside rooms, plain floor is added next to the shadow ring, rooms are
        /// cleared again, holes are filled with filler, and the grid is cut past the outermost
        /// tile.
        /// </summary>
        private void AutoFit()
        {
            // pass 1, fit corner angles
            List<List<ShadowStatus>> shadowStatuses = new List<List<ShadowStatus>>();
            for (int r = 0; r < MapItems.Count; r++)
            {
                List<ShadowStatus> row = new List<ShadowStatus>();
                for (int c = 0; c < MapItems[r].Count; c++)
                {
                    row.Add(null);
                }
                shadowStatuses.Add(row);
            }
            // Only room top-left cells trigger this; their extent comes from WCols and HRows.
            for (int r = 0; r < MapItems.Count; r++)
            {
                for (int c = 0; c < MapItems[r].Count; c++)
                {
                    if (MapItems[r][c] != null && MapItems[r][c].Tile != null && !MapItems[r][c].Tile.Name.StartsWith("tile00") && !MapItems[r][c].Tile.Name.StartsWith("tile_empty"))
                    {
                        // meet the room
                        int colWidth = MapItems[r][c].Tile.WCols;
                        int rowHeight = MapItems[r][c].Tile.HRows;
                        // ->
                        int maxWCol = c + colWidth * 2;
                        // ->
                        int maxHRow = r + rowHeight * 2;
                        // UP - ^
                        for (int col = c; col < maxWCol; col += 2)
                        {
                            // Horizontal wall on the separator row above the room, one per cell
                            // column. PutWall keeps existing doors, so growth doors remain as
                            // gaps.
                            PutWall(r - 1, col, false);
                        }
                        // DOWN - v
                        for (int col = c; col < maxWCol; col += 2)
                        {
                            // maxHRow − 1 is the separator after the room's last cell row; for a
                            // 3-row room at row 4 that is row 9.
                            PutWall(maxHRow - 1, col, false);
                        }
                        // LEFT - <
                        for (int row = r; row < maxHRow; row += 2)
                        {
                            // Vertical wall on the odd column left of the room, one per cell row.
                            PutWall(row, c - 1, true);
                        }
                        // RIGHT - >
                        for (int row = r; row < maxHRow; row += 2)
                        {
                            // maxWCol − 1 is the separator after the last cell column; for a
                            // 4-wide room at col 4 that is column 11.
                            PutWall(row, maxWCol - 1, true);
                        }
                        // NW -< ^
                        for (int col = c; col < maxWCol; col += 2)
                        {
                            // The cells above the room get the bottom-shadow flag, since the room
                            // lies below them.
                            PutTile(r - 2, col, true, false, false, false, shadowStatuses);
                        }
                        // SW - v <
                        for (int col = c; col < maxWCol; col += 2)
                        {
                            // The cells below the room get the top-shadow flag.
                            PutTile(maxHRow, col, false, true, false, false, shadowStatuses);
                        }
                        // NE - ^ >
                        for (int row = r; row < maxHRow; row += 2)
                        {
                            // The cells left of the room get the right-shadow flag.
                            PutTile(row, c - 2, false, false, false, true, shadowStatuses);
                        }
                        // SE - v >
                        for (int row = r; row < maxHRow; row += 2)
                        {
                            // The cells right of the room get the left-shadow flag.
                            PutTile(row, maxWCol, false, false, true, false, shadowStatuses);
                        }
                    }
                }

            }
            // Neighbouring rooms touch, so one room's shadow ring lands on another room's inner
            // cells, whose Tile is null. This removes those tiles and any walls between inner
            // cells.
            ClearTilesAndWallsInRooms();
            // fill large  holes (diagonally)
            for (int r = 0; r < MapItems.Count; r += 2)
            {
                for (int c = 0; c < MapItems[r].Count; c += 2)
                {
                    // Adds plain floor in empty cells within one cell, diagonals included, of a
                    // shadow tile. This also drops floor into room interiors, which the next
                    // cleanup removes.
                    if (MapItems[r][c].Tile == null && IsNearShadowPath(r, c))
                    {
                        // has to draw
                        PutTile(r, c, false, false, false, false, null);
                    }
                }
            }
            // cleanup 2
            ClearTilesAndWallsInRooms();
            // Fills the remaining holes with filler tiles and walls off borders between filler and
            // anything else.
            FitHoles();
            // Cuts tiles and items past the outermost non-filler extent, before secret doors and
            // contents are placed.
            ClearOutOfRoomBoundsAndMakeWallsAround();
        }

        /// <summary>
        /// Checks the 3x3 block of cells around the position for a first-pass shadow tile. Those
        /// are the only floor names with an underscore, either tile00k_type or tile004_n.
        /// </summary>
        private bool IsNearShadowPath(int row, int col)
        {
            for (int r = row - 2; r <= row + 2; r += 2)
            {
                for (int c = col - 2; c <= col + 2; c += 2)
                {
                    if (r >= 0 && r < this.MapItems.Count && c >= 0 && c < this.MapItems[r].Count)
                    {
                        if (this.MapItems[r][c].Tile != null)
                        {
                            if (this.MapItems[r][c].Tile.Name.StartsWith("tile00") && this.MapItems[r][c].Tile.Name.Contains("_"))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes a wall only on an in-grid slot that has no item, so doors, secret doors and
        /// existing walls are never replaced. A vertical wall uses awall_h_05 and a horizontal wall
        /// uses awall_h_06.
        /// </summary>
        private void PutWall(int row, int col, bool vertical)
        {
            if (row >= 0 && row < MapItems.Count && col >= 0 && col < MapItems[row].Count && MapItems[row][col].Item == null)
            {
                string wallId = vertical ? "awall_h_05" : "awall_h_06";
                // Each wall is a fresh EditorItem, so later removals only clear the reference held
                // in that cell.
                EditorItem wall = CreateEditorItem(EditorItem.EditorItemTypes.Item, wallId, 1, 1);
                MapItems[row][col].Item = wall;
            }
        }

        /// <summary>
        /// Draws a floor tile. With shadowStatuses null it is a plain tile00 variant. Otherwise the
        /// name reflects the requested shadow side combined with the sides already recorded for
        /// that cell, and the new side is then recorded.
        /// </summary>
        private void PutTile(int row, int col, bool shadowBottom, bool shadowTop, bool shadowLeft, bool shadowRight, List<List<ShadowStatus>> shadowStatuses)
        {
            if (row >= 0 && row < MapItems.Count && col >= 0 && col < MapItems[row].Count)
            {
                // Writes into empty cells, or cells already drawn in this pass. Room top-left
                // cells are left alone. The hole-filling call passes null only for cells whose
                // Tile is null, so the second test is not reached then.
                if (MapItems[row][col].Tile == null || shadowStatuses[row][col] != null)
                {
                    int shadowType = 0; // corners
                    int type = 0;
                    // For example, a cell above a room first gets type 1 and status Bottom. If it
                    // is also right of another room, the later left-shadow call sees Bottom and
                    // picks shadowType 2, so the tile becomes tile004_2.
                    if (shadowBottom)
                    {
                        // shadowBottom
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            // Shadows from opposite sides (top and bottom) share type 5, and left
                            // and right share type 6.
                            type = 5;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            shadowType = 2;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            shadowType = 3;
                        }
                        else
                        {
                            type = 1;
                        }
                    }
                    else if (shadowRight)
                    {
                        // shadowRight
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            type = 6;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            shadowType = 3;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            shadowType = 4;
                        }
                        else
                        {
                            type = 2;
                        }
                    }
                    else if (shadowTop)
                    {
                        // shadowTop
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            type = 5;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Left)
                        {
                            shadowType = 1;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            shadowType = 4;
                        }
                        else
                        {
                            type = 3;
                        }
                    }
                    else if (shadowLeft)
                    {
                        // shadowLeft
                        if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Right)
                        {
                            type = 6;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Bottom)
                        {
                            shadowType = 2;
                        }
                        else if (shadowStatuses[row][col] != null && shadowStatuses[row][col].Top)
                        {
                            shadowType = 1;
                        }
                        else
                        {
                            type = 4;
                        }
                    }
                    string tileFileName = null;
                    // Plain floor draws 1 to 3 for the variant, and shadow floor appends the
                    // computed type after an underscore.
                    if (shadowStatuses == null)
                    {
                        tileFileName = "tile00" + rnd.Next(1, 4);
                    }
                    else
                    {
                        if (shadowType > 0)
                        {
                            tileFileName = "tile004_" + shadowType;
                        }
                        else
                        {
                            tileFileName = "tile00" + rnd.Next(1, 4) + "_" + type;
                        }
                    }
                    this.MapItems[row][col].Tile = CreateEditorItem(EditorItem.EditorItemTypes.Tile, tileFileName, 1, 1);
                    // Only one flag is set per call. The status object is created on first use and
                    // shared by later calls on the same cell.
                    if (shadowStatuses != null)
                    {
                        ShadowStatus ss = shadowStatuses[row][col];
                        if (ss == null)
                        {
                            ss = new ShadowStatus();
                        }
                        if (shadowBottom)
                        {
                            ss.Bottom = true;
                        }
                        else if (shadowRight)
                        {
                            ss.Right = true;
                        }
                        else if (shadowTop)
                        {
                            ss.Top = true;
                        }
                        else if (shadowLeft)
                        {
                            ss.Left = true;
                        }
                        shadowStatuses[row][col] = ss;
                    }

                }
            }
        }

        /// <summary>
        /// Fills only empty in-grid cells, choosing tile_empty01 to tile_empty04 at random.
        /// </summary>
        private void PutEmptyTile(int row, int col)
        {
            if (row >= 0 && row < MapItems.Count && col >= 0 && col < MapItems[row].Count && MapItems[row][col].Tile == null)
            {
                string emptyId = "tile_empty" + rnd.Next(1, 5).ToString("00");
                this.MapItems[row][col].Tile = CreateEditorItem(EditorItem.EditorItemTypes.Tile, emptyId, 1, 1);
            }
        }

        /// <summary>
        /// For every room, removes floor and filler tiles from its cells and walls from its inner
        /// separators. The room's own outer border is left, because the wall loop stops before
        /// maxHRow − 1 and maxWCol − 1.
        /// </summary>
        private void ClearTilesAndWallsInRooms()
        {
            // clean up tiles and walls inside rooms
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if (this.MapItems[r][c].Tile != null)
                    {
                        if (!MapItems[r][c].Tile.Name.StartsWith("tile00") && !MapItems[r][c].Tile.Name.StartsWith("tile_empty"))
                        {
                            int colWidth = MapItems[r][c].Tile.WCols;
                            int rowHeight = MapItems[r][c].Tile.HRows;
                            // ->
                            int maxWCol = c + colWidth * 2;
                            // ->
                            int maxHRow = r + rowHeight * 2;
                            // Steps over cell positions only. The room's own top-left Tile
                            // survives because its name is not floor or filler.
                            for (int row = r; row < maxHRow; row += 2)
                            {
                                for (int col = c; col < maxWCol; col += 2)
                                {
                                    if (row < this.MapItems.Count && col < this.MapItems[row].Count)
                                    {
                                        if (this.MapItems[row][col].Tile != null)
                                        {
                                            if (this.MapItems[row][col].Tile.Name.StartsWith("tile00") || this.MapItems[row][col].Tile.Name.StartsWith("tile_empty"))
                                            {
                                                this.MapItems[row][col].Tile = null;
                                            }
                                        }
                                    }
                                }
                            }
                            // Covers every position from the room's corner up to, but not
                            // including, the last border separator. For a 4x3 room at (4,4) that
                            // is rows 4 to 8 and columns 4 to 10.
                            for (int row = r; row < maxHRow - 1; row++)
                            {
                                for (int col = c; col < maxWCol - 1; col++)
                                {
                                    if (row < this.MapItems.Count && col < this.MapItems[row].Count)
                                    {
                                        if (this.MapItems[row][col].Item != null)
                                        {
                                            if (this.MapItems[row][col].Item.Name.StartsWith("awall"))
                                            {
                                                this.MapItems[row][col].Item = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the furthest extent of any tile: the last separator of a room, or the position of
        /// a floor or filler tile. Every empty cell up to that extent gets filler, plus walls
        /// toward non-filler neighbours. Filler laid inside rooms is removed again at the end.
        /// </summary>
        private void FitHoles()
        {
            int maxRow = 0;
            int maxCol = 0;
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if (this.MapItems[r][c].Tile != null)
                    {
                        int rr = r;
                        int cc = c;
                        // Rooms extend to r + 2·HRows − 1; for a 3-row room at row 4 that is 9. A
                        // 1x1 floor tile counts only at its own row and column.
                        if (!MapItems[r][c].Tile.Name.StartsWith("tile00") && !MapItems[r][c].Tile.Name.StartsWith("tile_empty"))
                        {
                            int colWidth = this.MapItems[r][c].Tile.WCols;
                            int rowHeight = this.MapItems[r][c].Tile.HRows;
                            cc = c + colWidth * 2 - 1;
                            rr = r + rowHeight * 2 - 1;
                        }
                        if (rr > maxRow)
                        {
                            maxRow = rr;
                        }
                        if (cc > maxCol)
                        {
                            maxCol = cc;
                        }
                    }
                }
            }
            // find holes
            for (int r = 0; r <= maxRow; r += 2)
            {
                for (int c = 0; c <= maxCol; c += 2)
                {
                    if (r < this.MapItems.Count && c < this.MapItems[r].Count && MapItems[r][c].Tile == null)
                    {
                        // Filler is placed before the neighbour tests, so a hole next to an
                        // earlier filled hole sees filler there and gets no wall between them.
                        PutEmptyTile(r, c);
                        // + walls
                        if (r >= 2 && this.MapItems[r - 2][c].Tile != null && !MapItems[r - 2][c].Tile.Name.StartsWith("tile_empty"))
                        {
                            // Walls go only between this filler and a neighbour with a real tile,
                            // so open filler areas stay without inner walls.
                            PutWall(r - 1, c, false);
                        }
                        if (r < this.MapItems.Count - 2 && this.MapItems[r + 2][c].Tile != null && !MapItems[r + 2][c].Tile.Name.StartsWith("tile_empty"))
                        {
                            PutWall(r + 1, c, false);
                        }
                        if (c >= 2 && this.MapItems[r][c - 2].Tile != null && !MapItems[r][c - 2].Tile.Name.StartsWith("tile_empty"))
                        {
                            PutWall(r, c - 1, true);
                        }
                        if (c < this.MapItems[r].Count - 2 && this.MapItems[r][c + 2].Tile != null && !MapItems[r][c + 2].Tile.Name.StartsWith("tile_empty"))
                        {
                            PutWall(r, c + 1, true);
                        }
                    }
                }
            }
            // Needed because room inner cells hold null and were filled above. This removes that
            // filler and the walls built against the room's own top-left tile.
            ClearTilesAndWallsInRooms();
        }

        /// <summary>
        /// Finds the furthest extent of any floor or room tile, then removes every tile and item
        /// from that row down and from that column right. It adds no walls.
        /// </summary>
        private void ClearOutOfRoomBoundsAndMakeWallsAround()
        {
            int maxRow = 0;
            int maxCol = 0;
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    if (this.MapItems[r][c].Tile != null)
                    {
                        if (!MapItems[r][c].Tile.Name.StartsWith("tile_empty"))
                        {
                            int colWidth = this.MapItems[r][c].Tile.WCols;
                            int rowHeight = this.MapItems[r][c].Tile.HRows;
                            // A 1x1 tile at (20,30) yields 21 and 31, so rows 21 and beyond and
                            // columns 31 and beyond are emptied. Tile rows and columns are even,
                            // so the cut falls on a separator line.
                            int cc = c + colWidth * 2 - 1;
                            int rr = r + rowHeight * 2 - 1;
                            if (rr > maxRow)
                            {
                                maxRow = rr;
                            }
                            if (cc > maxCol)
                            {
                                maxCol = cc;
                            }
                        }
                    }
                }
            }
            // remove outside ones
            for (int r = maxRow; r < this.MapItems.Count; r++)
            {
                for (int c = 0; c < this.MapItems[r].Count; c++)
                {
                    this.MapItems[r][c].Tile = null;
                    this.MapItems[r][c].Item = null;
                }
            }
            // remove outside ones
            for (int r = 0; r < this.MapItems.Count; r++)
            {
                for (int c = maxCol; c < this.MapItems[r].Count; c++)
                {
                    this.MapItems[r][c].Tile = null;
                    this.MapItems[r][c].Item = null;
                }
            }
                
        }

        /// <summary>
        /// Shrinks MapItems to the rows and columns that tiles still cover, dropping trailing
        /// separators and anything on them.
        /// </summary>
        private void RemoveUnusedTiles()
        {
            int usedRowsCount = getUsedRowsCount();
            int usedColsCount = getUsedColsCount();
            int r;
            // Removes from the end so earlier indices stay valid.
            for (r = MapItems.Count - 1; r >= usedRowsCount; r--)
            {
                MapItems.RemoveAt(r);
            }
            int c;
            foreach (List<MapItem> row in MapItems)
            {
                for (c = row.Count - 1; c >= usedColsCount; c--)
                {
                    row.RemoveAt(c);
                }
            }
        }

        /// <summary>
        /// Returns one past the last cell column any tile reaches. A 4-wide room at col 4 reaches 4
        /// + 6 = 10, so 11 columns are kept.
        /// </summary>
        private int getUsedColsCount()
        {
            int r;
            int c;
            int maxC = 0;
            for (r = 0; r < MapItems.Count; r++)
            {
                for (c = 0; c < MapItems[r].Count; c++)
                {
                    if (MapItems[r][c].Tile != null)
                    {
                        // Uses (WCols − 1) · 2, the last cell column, not the separator after it.
                        int cc = c + (MapItems[r][c].Tile.WCols - 1) * 2;
                        if (cc > maxC)
                        {
                            maxC = cc;
                        }
                    }
                }
            }
            return maxC + 1;
        }

        /// <summary>
        /// Same as the column count but for rows. A tile at row 20 with HRows 1 means 21 rows are
        /// kept.
        /// </summary>
        private int getUsedRowsCount()
        {
            int r;
            int c;
            int maxR = 0;
            for (r = 0; r < MapItems.Count; r++)
            {
                for (c = 0; c < MapItems[r].Count; c++)
                {
                    if (MapItems[r][c].Tile != null)
                    {
                        int rr = r + (MapItems[r][c].Tile.HRows - 1) * 2;
                        if (rr > maxR)
                        {
                            maxR = rr;
                        }
                    }
                }
            }
            return maxR + 1;
        }

        /// <summary>
        /// Returns {width, height} in cells for known furniture and exit names, and 1x1 for any
        /// other name. Prefix matching means longer names starting with a listed prefix get the
        /// same size.
        /// </summary>
        private int[] GetItemSizeByName(string itemName)
        {
            int[] size = new int[2];
            size[0] = 1;
            size[1] = 1;
            if (itemName.StartsWith("armory01"))
            {
                size[0] = 3;
                size[1] = 2;
            }
            else if (itemName.StartsWith("armory02"))
            {
                size[0] = 2;
                size[1] = 3;
            }
            else if (itemName.StartsWith("decoration01"))
            {
                size[0] = 3;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration02"))
            {
                size[0] = 2;
                size[1] = 3;
            }
            else if (itemName.StartsWith("decoration03"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration04"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration05"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration06"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration10"))
            {
                size[0] = 3;
                size[1] = 3;
            }
            else if (itemName.StartsWith("decoration11"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration12"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration13"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration14"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration15"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration22"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration23"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration24"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration25"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration26"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration27"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("decoration28"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration29"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration30"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("decoration31"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("special01"))
            {
                size[0] = 2;
                size[1] = 1;
            }
            else if (itemName.StartsWith("special02"))
            {
                size[0] = 1;
                size[1] = 2;
            }
            else if (itemName.StartsWith("exit"))
            {
                size[0] = 2;
                size[1] = 2;
            }
            return size;
        }

        /// <summary>
        /// Lists the furniture names for random picks. With includeBig it adds decoration01 and
        /// decoration02, then always adds decoration03 to decoration06 and decoration22 to
        /// decoration31. That is 16 names with big pieces and 14 without.
        /// </summary>
        public List<string> GetAutogenFurniture(bool includeBig)
        {
            List<string> res = new List<string>();
            if (includeBig)
            {
                for (int t = 0; t < 2; t++)
                {
                    res.Add("decoration" + (t + 1).ToString("00"));
                }
            }
            for (int t = 2; t < 6; t++)
            {
                res.Add("decoration" + (t + 1).ToString("00"));
            }
            for (int t = 21; t < 31; t++)
            {
                res.Add("decoration" + (t + 1).ToString("00"));
            }
            return res;
        }
    }
}
