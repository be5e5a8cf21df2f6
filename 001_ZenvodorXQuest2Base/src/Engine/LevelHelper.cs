/*
 * Converts between the level's doubled grid indexes and pixel rectangles, loads quests and levels
 * from zipped JSON resources, and supplies the movement rules and reward formulas that the game
 * scene consults. In the grid, a square with an even row and an even col is a table square. Odd
 * indexes are the wall or door lines between squares, so pixel positions use index/2 times the 64
 * px tile, and y grows negative as rows increase. Camera zoom limits come from how many tiles must
 * fit on the visible screen for the current screen-size class. All methods are static and keep no
 * state; randomness comes from the shared XQGameContext.Rnd, or from fresh Random instances when
 * default generator options are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvodor.XQuest2Base.Domain.Quest;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Game;

namespace Zenvodor.XQuest2Base.Engine
{
    public class LevelHelper
    {
        /// <summary>
        /// Edge length of one table square in pixels; every grid-to-pixel conversion multiplies
        /// index/2 by it, so changing it rescales all rectangles and the camera limits.
        /// </summary>
        const int tileSizePx = 64; // for 1080, is 64
        const float itemPaddingPct = 12f;
        /// <summary>
        /// Thickness of a wall or door line: vertical lines use it as width, horizontal lines as
        /// height, and doors shift by half of it (11 px).
        /// </summary>
        const int sepItemHeightPx = 22;
        const int sepItemWidthPx = 64;
        /// <summary>
        /// Side of the character rectangle; at 70 it is 6 px larger than a tile, so
        /// GetCharacterLocation computes a negative margin.
        /// </summary>
        public const float charSizePx = 70;

        /// <summary>
        /// Fewest tiles that must fit on screen per screen class; fewer tiles means a larger scale,
        /// so these set the closest zoom.
        /// </summary>
        private const int minTilesVisibleSmall = 4;
        private const int minTilesVisibleMedium = 5;
        private const int minTilesVisibleLarge = 6;

        /// <summary>
        /// Tiles fitted on screen at the starting zoom, per screen class.
        /// </summary>
        private const int defaultTilesVisibleSmall = 6;
        private const int defaultTilesVisibleMedium = 7;
        private const int defaultTilesVisibleLarge = 9;

        public static int GetDefaultTilesVisible()
        {
            // Large is tested first, so a context reporting both large and medium gets the large
            // count; anything else falls back to small.
            if (XQContext.IsLargeScreen)
                return defaultTilesVisibleLarge;
            else if (XQContext.IsMediumScreen)
                return defaultTilesVisibleMedium;
            return defaultTilesVisibleSmall;
        }
        public static int GetMinTilesVisible()
        {
            if (XQContext.IsLargeScreen)
                return minTilesVisibleLarge;
            else if (XQContext.IsMediumScreen)
                return minTilesVisibleMedium;
            return minTilesVisibleSmall;
        }
        public static float GetCameraDefaultScale(CCSize visibleSize)
        {
            return GetCameraScale(visibleSize, GetDefaultTilesVisible());
        }
        public static float GetCameraMaxScale(CCSize visibleSize)
        {
            return GetCameraScale(visibleSize, GetMinTilesVisible());
        }
        /// <summary>
        /// Scale at which visibleTiles tiles span the screen; the smaller axis ratio is kept so the
        /// count fits both ways. Example: a 1920x1080 view with 9 tiles gives 1920/576 = 3.33 and
        /// 1080/576 = 1.875, so 1.875.
        /// </summary>
        private static float GetCameraScale(CCSize visibleSize, int visibleTiles)
        {
            float scaleX = (float)(visibleSize.Width / (visibleTiles * tileSizePx));
            float scaleY = (float)(visibleSize.Height / (visibleTiles * tileSizePx));
            float scale = (float)System.Math.Min(scaleX, scaleY);
            return scale;
        }
        /// <summary>
        /// Furthest zoom-out. The level extent is capped at 1.5 screen widths and 2 screen heights,
        /// and the larger ratio wins, so neither axis shows more than its cap. Example: view
        /// 1920x1080, level 4000x1000 gives 2880 and 1000, ratios 0.667 and 1.08, so 1.08.
        /// </summary>
        public static float GetCameraMinScale(CCSize visibleSize, CCSize levelSize)
        {
            float maxLevelWidth = (float)System.Math.Min(levelSize.Width, visibleSize.Width * 1.5f);
            float maxLevelHeight = (float)System.Math.Min(levelSize.Height, visibleSize.Height * 2.0f);
            float scaleX = (visibleSize.Width / maxLevelWidth);
            float scaleY = (visibleSize.Height / maxLevelHeight);
            float scale = (float)System.Math.Max(scaleX, scaleY);
            return scale;
        }
        public static CCSize GetLevelSize(int rows, int cols)
        {
            // Integer division halves the doubled index count before adding one more tile; cols =
            // 7 gives 3 * 64 + 64 = 256.
            int width = cols / 2 * tileSizePx + tileSizePx; // 3 tiles + 2 x 0.5 tiles (walls)
            int height = rows / 2 * tileSizePx + tileSizePx; // 3 tiles + 2 x 0.5 tiles (walls)
            return new CCSize(width, height);
        }
        public static CCRect2 GetSquareLocation(int row, int col)
        {
            return new CCRect2(GetTileLocation(row, col, 1, 1));
        }

        /// <summary>
        /// row and col are doubled-grid indexes, so index/2 picks the square, and an odd index
        /// shares the position of the even index before it. y is negated so rows go down the
        /// screen: row 4, col 6 gives x = 192, y = -128. heightRows and widthCols are spans in
        /// whole tiles.
        /// </summary>
        public static CCRect GetTileLocation(int row, int col, int heightRows, int widthCols)
        {
            int x = col / 2 * tileSizePx;
            int y = -row / 2 * tileSizePx;
            int width = widthCols * tileSizePx;
            int height = heightRows * tileSizePx;
            return new CCRect(x, y, width, height);
        }

        // One square of a (rows x cols) level that represents game table
        // Origin is left-bottom
        public static CCRect GetCharacterLocation(int row, int col)
        {
            CCRect charLocation = GetTileLocation(row, col, 1, 1);
            // (64 - 70) / 2 = -3 with the current constants; the value goes to AddInnerMargin
            // unchanged, negative or not.
            float margin = (charLocation.Size.Width - charSizePx) / 2;
            ShapesHelper.AddInnerMargin(ref charLocation, margin, margin);
            return charLocation;
        }

        /// <summary>
        /// Facing angle for a step: along a row, right gives -90 and left gives 90; otherwise a
        /// larger row (lower on screen) gives 0 and a smaller row gives 180. If both row and col
        /// change, only the row decides. The same square yields 0.
        /// </summary>
        public static float GetCharacterRotation(int row, int col, int destRow, int destCol)
        {
            if (row == destRow)
            {
                if (destCol > col)
                    return -90f;
                else if (destCol < col)
                    return 90f;
            }
            else
            {
                if (destRow > row)
                    return 0f;
                else if (destRow < row)
                    return 180f;
            }
            return 0f;
        }

        public static float GetRandomCharacterRotation()
        {
            // Each of the four facings is equally likely, drawn from the shared XQGameContext.Rnd.
            float[] values = new float[] { 0f, 90f, -90f, 180f};
            int index = Zenvodor.XQuest2Base.Common.XQGameContext.Rnd.Next(values.Length);
            return values[index];
        }

        /// <summary>
        /// Chooses the rectangle by index parity. Even/even is a table square spanning heightRows x
        /// widthCols. An odd col is a vertical line; it is tested before row, so odd/odd also lands
        /// there. An odd row with an even col is a horizontal line. The spans are ignored for
        /// lines.
        /// </summary>
        public static CCRect GetItemLocation(Zenvodor.XQuest2Base.Common.XQConsts.LevelItemTypes itemType, int row, int col, int heightRows, int widthCols)
        {
            if (col % 2 == 0 && row % 2 == 0) // game table
            {
                var location = GetTileLocation(row, col, heightRows, widthCols);
                return location;
            }
            else if (col % 2 != 0) // vertical line
            {
                int width = sepItemHeightPx;
                int height = tileSizePx;
                // (col+1)/2 places the line at the next square's x: col 3 gives 128, the same x as
                // square col 4.
                int x = (col + 1) / 2 * tileSizePx;
                int y = -row / 2 * tileSizePx;
                if (itemType == XQConsts.LevelItemTypes.door || itemType == XQConsts.LevelItemTypes.secretDoor)
                {
                    // Doors and secret doors move back by half the thickness (11 px) so they
                    // straddle that x; other items start at it.
                    x -= width / 2;
                }
                return new CCRect(x, y, width, height);
            }
            else if (row % 2 != 0) // horizontal line
            {
                int width = tileSizePx;
                int height = sepItemHeightPx;
                int x = col / 2 * tileSizePx;
                // Here the minus applies to row+1 before dividing, so row 3 gives -4/2 = -2 and y
                // = -128, the same y as square row 4.
                int y = -(row + 1) / 2 * tileSizePx;
                if (itemType == XQConsts.LevelItemTypes.door || itemType == XQConsts.LevelItemTypes.secretDoor)
                {
                    // Door types move up by half the thickness (11 px) so they straddle that y.
                    y += height / 2;
                }
                return new CCRect(x, y, width, height);
            }
            return new CCRect();
        }

        /// <summary>
        /// Turns names like "start3" into a zero-based slot (2). Names without the "start" prefix
        /// give -1, and a non-numeric suffix makes Int32.Parse throw.
        /// </summary>
        public static int GetHeroAssetLocation(string assetCharType)
        {
            if (assetCharType.StartsWith("start"))
                return Int32.Parse(assetCharType.Substring("start".Length)) - 1;
            else
                return -1;
        }
        /// <summary>
        /// Parses the name case-insensitively against the current enum. If that throws, it tries
        /// the older enum and translates the result. If that also throws, it returns
        /// goblin_warrior, so an unknown or null name never escapes as an exception.
        /// </summary>
        public static XQConsts.EnemiesTypes GetEnemyTypeByImagePath(string imagePath)
        {
            try
            {
                return (XQConsts.EnemiesTypes)Enum.Parse(typeof(XQConsts.EnemiesTypes), imagePath, true);
            }
            catch
            {
                try
                {
                    var oldTypes = GetOldEnemyTypeByImagePath(imagePath);
                    return TranslateEnemyTypeToNew(oldTypes);
                }
                catch 
                {
                }
                return XQConsts.EnemiesTypes.goblin_warrior;
            }
        }

        public  static XQConsts.OldEnemiesTypes GetOldEnemyTypeByImagePath(string imagePath)
        {
            return (XQConsts.OldEnemiesTypes)Enum.Parse(typeof(XQConsts.OldEnemiesTypes), imagePath, true); 
        }
        /// <summary>
        /// Maps each listed older enemy name to a current type; any value without a case falls back
        /// to goblin_warrior.
        /// </summary>
        public static XQConsts.EnemiesTypes TranslateEnemyTypeToNew(XQConsts.OldEnemiesTypes oldType)
        {
            switch (oldType)
            {
                case XQConsts.OldEnemiesTypes.enemy_goblin: return XQConsts.EnemiesTypes.goblin_warrior;
                case XQConsts.OldEnemiesTypes.enemy_necromancer: return XQConsts.EnemiesTypes.necromancer;
                case XQConsts.OldEnemiesTypes.enemy_orc: return XQConsts.EnemiesTypes.orc_warrior;
                case XQConsts.OldEnemiesTypes.enemy_skeletonking: return XQConsts.EnemiesTypes.skeleton_warrior;
                case XQConsts.OldEnemiesTypes.enemy_wolfwarrior: return XQConsts.EnemiesTypes.gnoll;
                case XQConsts.OldEnemiesTypes.enemy_zombie_orc: return XQConsts.EnemiesTypes.zombie; // zombie_orc
                case XQConsts.OldEnemiesTypes.enemy_savage: return XQConsts.EnemiesTypes.ogre;
                case XQConsts.OldEnemiesTypes.enemy_daemon: return XQConsts.EnemiesTypes.cyclop;
                case XQConsts.OldEnemiesTypes.enemy_abomination: return XQConsts.EnemiesTypes.abomination;
                case XQConsts.OldEnemiesTypes.enemy_chaos_knight: return XQConsts.EnemiesTypes.burgbear;
                case XQConsts.OldEnemiesTypes.enemy_chaos_lord: return XQConsts.EnemiesTypes.chaos_warrior;
                case XQConsts.OldEnemiesTypes.enemy_harpy: return XQConsts.EnemiesTypes.devourer;
                case XQConsts.OldEnemiesTypes.enemy_witch: return XQConsts.EnemiesTypes.vampire;
                case XQConsts.OldEnemiesTypes.enemy_wolfshaman: return XQConsts.EnemiesTypes.orc_wizard;
                default:
                    return XQConsts.EnemiesTypes.goblin_warrior;
            }
        }
        /// <summary>
        /// Returns the enum name, which GetEnemyTypeByImagePath parses back to the same value.
        /// </summary>
        public static string GetImagePathByEnemyType(XQConsts.EnemiesTypes enemyType)
        {
            return enemyType.ToString();
        }

        /// <summary>
        /// Checks name prefixes in order and returns the first match; a null name skips every test
        /// and yields plain decoration. "awall_h" maps to wall, both "trap_block" and "trap" map to
        /// trapDamage, and "armory" maps to searchableDecoration. Only the listed decoration
        /// numbers are searchable; other decoration names fall through to decoration.
        /// </summary>
        public static XQConsts.LevelItemTypes GetItemTypeByAsset(EditorItem assetItem)
        {
            if (assetItem.Name != null && assetItem.Name.StartsWith("door"))
                return XQConsts.LevelItemTypes.door;
            if (assetItem.Name != null && assetItem.Name.StartsWith("awall_h")) // actually, exit to netxt levels is a wall
                return XQConsts.LevelItemTypes.wall;
            if (assetItem.Name != null && assetItem.Name.StartsWith("chest"))
                return XQConsts.LevelItemTypes.chest;
            if (assetItem.Name != null && assetItem.Name.StartsWith("special"))
                return XQConsts.LevelItemTypes.special;
            if (assetItem.Name != null && assetItem.Name.StartsWith("trap_block"))
                return XQConsts.LevelItemTypes.trapDamage;
            if (assetItem.Name != null && assetItem.Name.StartsWith("trap"))
                return XQConsts.LevelItemTypes.trapDamage;
            if (assetItem.Name != null && assetItem.Name.StartsWith("block"))
                return XQConsts.LevelItemTypes.block;
            if (assetItem.Name != null && assetItem.Name.StartsWith("armory"))
                return XQConsts.LevelItemTypes.searchableDecoration;
            if (assetItem.Name != null && assetItem.Name.StartsWith("exit"))
                return XQConsts.LevelItemTypes.exit;
            if (assetItem.Name != null && assetItem.Name.StartsWith("secretdoor"))
                return XQConsts.LevelItemTypes.secretDoor;
            if (assetItem.Name != null 
                && ( assetItem.Name.StartsWith("decoration01")
                || assetItem.Name.StartsWith("decoration02") 
                || assetItem.Name.StartsWith("decoration03") 
                || assetItem.Name.StartsWith("decoration04")
                || assetItem.Name.StartsWith("decoration05") 
                || assetItem.Name.StartsWith("decoration06") 
                || assetItem.Name.StartsWith("decoration19") 
                || assetItem.Name.StartsWith("decoration20")
                || assetItem.Name.StartsWith("decoration22")
                || assetItem.Name.StartsWith("decoration23")
                || assetItem.Name.StartsWith("decoration24")
                || assetItem.Name.StartsWith("decoration25")
                || assetItem.Name.StartsWith("decoration26")
                || assetItem.Name.StartsWith("decoration27")
                || assetItem.Name.StartsWith("decoration28")
                || assetItem.Name.StartsWith("decoration29")
                || assetItem.Name.StartsWith("decoration30")
                || assetItem.Name.StartsWith("decoration31")
                ))
                return XQConsts.LevelItemTypes.searchableDecoration;
            return XQConsts.LevelItemTypes.decoration;
        }

        /// <summary>
        /// The prefix "tile00" marks a path tile and "tile_empty" an empty one; every other name,
        /// including null, is a room tile.
        /// </summary>
        public static XQConsts.LevelTileTypes GetTileTypeByAsset(EditorItem assetTile)
        {
            if (assetTile.Name != null && assetTile.Name.StartsWith("tile00"))
                return XQConsts.LevelTileTypes.path;
            else if (assetTile.Name != null && assetTile.Name.StartsWith("tile_empty"))
                return XQConsts.LevelTileTypes.empty;
            else
                return XQConsts.LevelTileTypes.room;
        }

        public static EditorQuestInfo LoadQuest(string questFolder, string fileName)
        {
            // Opens the embedded archive Zenvodor.XQuest2Base.Res.Levels.<questFolder>.xqs; the
            // stream is disposed once the quest has been read.
            using (var input = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Zenvodor.XQuest2Base.Res.Levels." + questFolder + ".xqs"))
            {
                return LoadCompressedQuest(input);
            }
        }

        /// <summary>
        /// Scans the zip entries for "aquest.aqs" and deserializes it as JSON before the archive is
        /// disposed; returns null when no such entry exists.
        /// </summary>
        public static EditorQuestInfo LoadCompressedQuest(System.IO.Stream stream)
        {
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(stream))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    if (entry.Name == "aquest.aqs")
                    {
                        var strInput = zip.GetInputStream(entry);
                        EditorQuestInfo info = ObjectHelper<EditorQuestInfo>.JSonDeserialize(strInput);
                        return info;
                    }
                }
            }
            return null;
        }
        public static EditorLevelInfo LoadLevel(string questFolder, int levelNumber)
        {
            // Same embedded archive as LoadQuest, but one level entry is read from it.
            using (var input = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Zenvodor.XQuest2Base.Res.Levels." + questFolder + ".xqs"))
            {
                return LoadCompressedLevel(input, levelNumber);
            }
        }

        public static EditorLevelInfo LoadCompressedLevel(System.IO.Stream stream, int levelNumber)
        {
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(stream))
            {
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    // Level entries are named by number, for example "level3.aql" for level 3; a
                    // number with no entry makes the method return null.
                    if (entry.Name == "level" + levelNumber + ".aql")
                    {
                        var strInput = zip.GetInputStream(entry);
                        EditorLevelInfo info = ObjectHelper<EditorLevelInfo>.JSonDeserialize(strInput);
                        return info;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Decides whether a character may enter a square that holds an item; square.Item is
        /// dereferenced, so it must be non-null. An exit admits only heroes, only when it is not
        /// disabled, and only on the square whose row and col match the item's own. A trap is
        /// passable while heroes cannot see it. Everything else, including visible traps, blocks.
        /// </summary>
        public static bool IsItemMovementAllowed(Scenes.Game.Items.LevelSquare square, bool isHero)
        {
            if (square.Item.ItemType == XQConsts.LevelItemTypes.exit)
            {
                if (isHero && square.Item.IsExitDisabled == false)
                    return (square.Item.Row == square.Row && square.Item.Col == square.Col);
            }
            else if (IsItemTrap(square.Item))
            {
                if (!square.Item.IsVisibleToHeroes)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Indexes are doubled-grid positions, and out-of-range ones count as blocked; the col
        /// bound is checked per row because the array is jagged. The square is passable when its
        /// item is null, of type none, or a secret door visible to heroes; an item of type door
        /// returns false here.
        /// </summary>
        public static bool IsSquareAccessible(Scenes.Game.Items.LevelSquare[][] squares, int sepRow, int sepCol)
        {
            if (sepRow < 0 || sepCol < 0 || sepRow >= squares.Length || sepCol >= squares[sepRow].Length)
                return false;

            var item = squares[sepRow][sepCol].Item;
            return IsEmptyOrVisibleDoor(item);
        }
        /// <summary>
        /// Same bounds rule as IsSquareAccessible, returning false off the grid.
        /// </summary>
        public static bool IsSquareVisible(Scenes.Game.Items.LevelSquare[][] squares, int sepRow, int sepCol)
        {
            if (sepRow < 0 || sepCol < 0 || sepRow >= squares.Length || sepCol >= squares[sepRow].Length)
                return false;

            var square = squares[sepRow][sepCol];
            return square.IsVisibleToHeroes;
        }

        public static bool IsEmptyOrVisibleDoor(Scenes.Game.Items.LevelItem item)
        {
            return (item == null 
                || (item.ItemType == XQConsts.LevelItemTypes.none 
                || (item.ItemType == XQConsts.LevelItemTypes.secretDoor && item.IsVisibleToHeroes)));
        }

        public static bool IsItemSecretDoor(Scenes.Game.Items.LevelItem item)
        {
            return item != null && item.ItemType == XQConsts.LevelItemTypes.secretDoor;
        }

        public static bool IsItemTrap(Scenes.Game.Items.LevelItem item)
        {
            // This method has no null check, so item must be non-null.
            return item.ItemType == XQConsts.LevelItemTypes.trapDamage;
        }
        public static bool IsItemActiveTrap(Scenes.Game.Items.LevelItem item, Scenes.Game.Chars.LevelCharacter character)
        {
            // A trap is active for a character when no one is marked to trigger it, or when the
            // mark equals this character's id as a string.
            return IsItemTrap(item) && (string.IsNullOrEmpty(item.MarkedForTriggerByCharId) || character.CharId.ToString() == item.MarkedForTriggerByCharId);
        }

        public static bool IsSearchableItem(Scenes.Game.Items.LevelItem item)
        {
            // Armory counts alongside searchableDecoration, the type that GetItemTypeByAsset gives
            // armory assets.
            return (item != null &&
                (item.ItemType == XQConsts.LevelItemTypes.chest ||
                item.ItemType == XQConsts.LevelItemTypes.armory ||
                item.ItemType == XQConsts.LevelItemTypes.special ||
                item.ItemType == XQConsts.LevelItemTypes.searchableDecoration
                ));
        }
        public static bool IsItemAddedToInventory(XQConsts.ItemCardTypes itemType)
        {
            // The five listed card types return false, so they are not added to inventory; every
            // other type returns true.
            if (itemType == XQConsts.ItemCardTypes.EmptyChest
                || itemType == XQConsts.ItemCardTypes.GoldChest
                || itemType == XQConsts.ItemCardTypes.GoldPurse
                || itemType == XQConsts.ItemCardTypes.SpawnMonster
                || itemType == XQConsts.ItemCardTypes.TrapDamage
                )
                return false;
            return true;
        }

        public static XQConsts.EnemiesTypes GetRandomSpawnEnemyType()
        {
            // Next(100) gives 0 to 99, so the thresholds weight the draw as 25% goblin warrior,
            // 20% goblin archer, 15% each for skeleton warrior, zombie and orc warrior, and 10%
            // burgbear.
            int rndValue = XQGameContext.Rnd.Next(100);
            if (rndValue < 25)
                return XQConsts.EnemiesTypes.goblin_warrior;
            else if (rndValue < 45)
                return XQConsts.EnemiesTypes.goblin_archer;
            else if (rndValue < 60)
                return XQConsts.EnemiesTypes.skeleton_warrior;
            else if (rndValue < 75)
                return XQConsts.EnemiesTypes.zombie;
            else if (rndValue < 90)
                return XQConsts.EnemiesTypes.orc_warrior;
            else if (rndValue < 100)
                return XQConsts.EnemiesTypes.burgbear;
            return XQConsts.EnemiesTypes.goblin_warrior;
        }

        /// <summary>
        /// Fills level.MapItems with a generated map, using the level's own AutogenOptions if
        /// present and defaults otherwise. MaxRow and MaxCol are then forced to 59 on whichever
        /// object was chosen, so a level's stored options are changed in place.
        /// </summary>
        public static void LoadRandomLevel(EditorLevelInfo level)
        {
            Engine.Autogen.GeneratorOptions opts = null;
            if (level.AutogenOptions != null)
            {
                opts = level.AutogenOptions;
            }
            else
            {
                opts = new Engine.Autogen.GeneratorOptions();
                InitDefaultGeneratorOptions(opts);
            }

            opts.MaxRow = 59;
            opts.MaxCol = 59;
            Engine.Autogen.GeneratorEngine endless = new Engine.Autogen.GeneratorEngine(opts);
            endless.AutoGenerateLevel(opts);

            level.MapItems = endless.MapItems;
        }

        private static void InitDefaultGeneratorOptions(Engine.Autogen.GeneratorOptions opts)
        {
            int seDifficultyLevel = 1;
            // These draws use new Random instances rather than XQGameContext.Rnd; the upper bound
            // is exclusive, so rooms range from 9 to 16.
            int seRoomsCount = new Random().Next(9, 16 + 1);
            int seCorridorsFactor = 0;
            // Values run from 0 to 100: 41 to 100 (60 values) give factor 1, 21 to 40 (20 values)
            // give factor 2, and 0 to 20 (21 values) leave it 0.
            int rndCorridors = new Random().Next(0, 101);
            if (rndCorridors > 40)
                seCorridorsFactor = 1;
            else if (rndCorridors > 20)
                seCorridorsFactor = 2;
            
            bool seSeparateHeroes2 = false;
            bool seSeparateHeroes4 = false;

            opts.RoomsCount = seRoomsCount;
            opts.DifficultyLevel = seDifficultyLevel;
            opts.SeparateHeroes2 = seSeparateHeroes2;
            opts.SeparateHeroes4 = seSeparateHeroes4;
            opts.CorridorsFactor = seCorridorsFactor;
        }


        /// <summary>
        /// Computes a weighted average of living heroes' levels, rounded and clamped to 1..10,
        /// where higher-level heroes weigh more. Example: levels 1 and 5 weigh 1.0 and 1.8, giving
        /// (1 + 9) / 2.8 = 3.57, which rounds to 4.
        /// </summary>
        public static int GetDifficultyEnemiesLevel(List<Scenes.Game.Chars.LevelCharacter> heroes)
        {
            // 1 = 100%
            // the higher hero level, the stronger monsters it faces
            List<float> increaseByHeroLevel = new List<float>();
            increaseByHeroLevel.Add(1f);
            // Builds ten weights, 1.0, 1.2, … 2.8, by repeated float addition; they are indexed by
            // level minus one.
            for (int i = 1; i < 10; i++)
            {
                increaseByHeroLevel.Add(increaseByHeroLevel[increaseByHeroLevel.Count - 1] + 0.2f);
            }

            // detect level scale for all players

            float scaleLevelSum = 0;
            float scaleDividerSum = 0;
            
            foreach (Scenes.Game.Chars.LevelCharacter heroInstance in heroes)
            if (heroInstance.Status != Scenes.Game.Chars.LevelCharacter.CharStatuses.Dead)
            {
                float heroLevelScale = 1f;
                // Levels outside 1..10 keep weight 1; a level-0 hero adds 1 to the divider and 0
                // to the sum, lowering the average.
                if (heroInstance.CharLevel > 0 && heroInstance.CharLevel <= increaseByHeroLevel.Count)
                {
                    // each hero level has bonus 20%
                    heroLevelScale = increaseByHeroLevel[heroInstance.CharLevel - 1];
                }
                scaleLevelSum += heroInstance.CharLevel * heroLevelScale;
                scaleDividerSum += heroLevelScale;
            }

            // if all hero are dead
            if (scaleDividerSum == 0)
            {
                // With no living hero, or an empty list, the ratio becomes 1 instead of a division
                // by zero.
                scaleLevelSum = 1;
                scaleDividerSum = 1;
            }

            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            int retval = (int)System.Math.Round((double)(scaleLevelSum / scaleDividerSum), 0);
            if (retval < 1)
                retval = 1;
            if (retval > 10)
                retval = 10;
            return retval;
        }
		
        /// <summary>
        /// Difficulty 1 or below yields 50; higher values give 3 * 50 * (d - 1), so d = 2 gives 150
        /// and d = 3 gives 300.
        /// </summary>
        public static int GetBonusXPPerLevelCompleted(int levelDifficulty)
        {
            float bonusXpFirstLevel = 50;
            float bonusXp = bonusXpFirstLevel;
            float multiplierDiff = 3;

            if (levelDifficulty > 1)
            {
                bonusXp = (int)(multiplierDiff * bonusXpFirstLevel * (levelDifficulty - 1));
            }
            return (int)bonusXp;
        }

       
        /// <summary>
        /// The base is 150 for primary quests and 50 otherwise; above difficulty 1 it becomes 5 *
        /// base * (d - 1). A primary quest at d = 3 gives 1500; a side quest at d = 2 gives 250.
        /// </summary>
        public static int GetBonusXPPerQuestCompleted(int lastLevelDifficulty, 
            bool isPrimaryQuest)
        {
            float bonusXpFirstQuest = isPrimaryQuest ? 150 : 50;
            float bonusXp = bonusXpFirstQuest;
            float multiplierDiff = 5; 
            if (lastLevelDifficulty > 1)
            {
                bonusXp = (int)(multiplierDiff * bonusXpFirstQuest * (lastLevelDifficulty - 1));
            }
            return (int)(bonusXp);
        }
        /// <summary>
        /// Same curve as the level XP with base 75: d = 1 gives 75, d = 2 gives 225, d = 3 gives
        /// 450.
        /// </summary>
        public static int GetBonusGoldPerLevelCompleted(int levelDifficulty)
        {
            float bonusXpFirstLevel = 75; // for 1000x2 rand
            float bonusXp = bonusXpFirstLevel;
            float multiplierDiff = 3;

            if (levelDifficulty > 1)
            {
                bonusXp = (int)(multiplierDiff * bonusXpFirstLevel * (levelDifficulty - 1));
            }
            return (int)bonusXp;
        }

        /// <summary>
        /// The base is 750 for primary quests and 200 otherwise; the multiplier is 2.3 for both.
        /// Above difficulty 1 the result is 2.3 * base * (d - 1), truncated, so a primary quest at
        /// d = 2 yields about 1725.
        /// </summary>
        public static int GetBonusGoldPerQuestCompleted(int lastLevelDifficulty,
            bool isPrimaryQuest)
        {
            float bonusXpFirstQuest = isPrimaryQuest ? 750 : 200; // for 1000x2 rand
            float bonusXp = bonusXpFirstQuest;
            float multiplierDiff = isPrimaryQuest ? 2.3f : 2.3f;
            if (lastLevelDifficulty > 1)
            {
                bonusXp = (int)(multiplierDiff * bonusXpFirstQuest * (lastLevelDifficulty - 1));
            }
            return (int)(bonusXp);
        }
        /// <summary>
        /// The base is 8, or 12 * (d - 1) above difficulty 1; an automatic disarm pays 80% of that,
        /// truncated. Example: d = 3 gives 24, or 19 when auto-disarmed.
        /// </summary>
        public static int GetGoldPerDisarmTrap(int lastLevelDifficulty, bool isAutoDisarm)
        {
            float goldPerDisarmTrap = 8; // for 1000x2 rand
            float bonusXp = goldPerDisarmTrap;
            float multiplierDiff = 1.5f;
            if (lastLevelDifficulty > 1)
            {
                bonusXp = (int)(multiplierDiff * goldPerDisarmTrap * (lastLevelDifficulty - 1));
            }
            if (isAutoDisarm)
                bonusXp *= 0.8f;
            return (int)(bonusXp);
        }
        /// <summary>
        /// The base is 50, or 100 * (d - 1) above difficulty 1, then a uniform draw within ±20%.
        /// The +1 on the upper span makes the range inclusive, because Random.Next excludes its
        /// maximum: d = 1 gives 40 to 60, d = 3 gives 160 to 240.
        /// </summary>
        public static int GetGoldChestAmount(int levelDifficulty)
        {
            int baseAmountGold = 50;
            float multiplierDiff = 2f;
            if (levelDifficulty > 1)
            {
                baseAmountGold = (int)(multiplierDiff * baseAmountGold * (levelDifficulty - 1));
            }

            int goldMinSpan = (int)(baseAmountGold - baseAmountGold * 0.2f);
            int goldMaxSpan = (int)(baseAmountGold + baseAmountGold * 0.2f) + 1;
            int goldEarned = XQGameContext.Rnd.Next(goldMinSpan, goldMaxSpan);
            return goldEarned;
        }

        /// <summary>
        /// Same as GetGoldChestAmount with base 25: d = 1 gives 20 to 30, d = 2 gives 40 to 60.
        /// </summary>
        public static int GetGoldPurseAmount(int levelDifficulty)
        {
            int baseAmountGold = 25;
            float multiplierDiff = 2f;
            if (levelDifficulty > 1)
            {
                baseAmountGold = (int)(multiplierDiff * baseAmountGold * (levelDifficulty - 1));
            }

            int goldMinSpan = (int)(baseAmountGold - baseAmountGold * 0.2f);
            int goldMaxSpan = (int)(baseAmountGold + baseAmountGold * 0.2f) + 1;
            int goldEarned = XQGameContext.Rnd.Next(goldMinSpan, goldMaxSpan);
            return goldEarned;
        }

        /// <summary>
        /// A boss fights at +4 at "loc016" and +2 at any other location except "loc001", where it
        /// stays at the level value; boss results cap at 10. Non-bosses return the input uncapped.
        /// Example: a boss at loc016 on difficulty 8 gives 12, capped to 10.
        /// </summary>
        public static int GetEnemyDifficultyLevel(string locationId, bool isBoss, int levelDifficultyLevel)
        {
            if (isBoss)
            {
                if ("loc016" == locationId)
                {
                    int diffLevel = levelDifficultyLevel + 4;
                    if (diffLevel > 10)
                        diffLevel = 10;
                    return diffLevel;
                }
                if ("loc001" != locationId)
                {
                    int diffLevel = levelDifficultyLevel + 2;
                    if (diffLevel > 10)
                        diffLevel = 10;
                    return diffLevel;
                }
            }
            return levelDifficultyLevel;
        }

        public static int GetOnlineStartingGold(int difficulty)
        {
            // Difficulty 2 is the richest start; any value besides 1 and 2, negatives included,
            // takes the last branch.
            if (difficulty == 2)
                return 200000;
            else if (difficulty == 1) // medium
                return 75000;
            else // easy
                return 10000;
        }
        /// <summary>
        /// Uses the same difficulty mapping as GetOnlineStartingGold: 2 gives level 8, 1 gives 5,
        /// and anything else gives 2.
        /// </summary>
        public static int GetOnlineHeroLevel(int difficulty)
        {
            if (difficulty == 2)
                return 8;
            else if (difficulty == 1) // medium
                return 5;
            else // easy
                return 2;
        }

    }
}
