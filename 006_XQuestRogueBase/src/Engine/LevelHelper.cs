/*
 * Computes board geometry in pixels from row/column grid positions, with 64-pixel tiles and y
 * growing negative as rows go down. It reads quest and level JSON from zip archives embedded as
 * assembly resources and classifies level items for searching, inventory and traps. It derives an
 * NPC's role or talk index from its image name and works out gold rewards. Random choices
 * (rotation, spawned enemy, gold amounts) all draw from XQGameContext.Rnd, so they follow that
 * shared generator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Engine
{
    public class LevelHelper
    {
        public const int tileSizePx = 64;
        /// <summary>
        /// Characters are drawn slightly smaller than a tile and centred in it by
        /// GetCharacterLocation.
        /// </summary>
        public const float charSizePx = 60;

        /// <summary>
        /// Embedded resource names are this prefix plus the quest folder plus
        /// XQConsts.QUEST_ZIP_EXTENSION.
        /// </summary>
        private const string LEVELS_RESOURCE_PREFIX = "Zenvodor.XQuestRogueBase.Res.Levels.";

        // NPC items (by image name)
        private const string NPC_SHOP_ITEMS = "npc_shop";
        private const string NPC_SHOP_SPELLS = "npc_spells";
        private const string NPC_MERCENARIES = "npc_mercs";
        private const string NPC_STORYTELLER = "npc_story";
        private const string NPC_TALK = "npc_talk";

        #region Locations
        /// <summary>
        /// One square of the level; origin is left-top, rows go down.
        /// </summary>
        public static CCRect GetSquareLocation(int row, int col)
        {
            return GetTileLocation(row, col, 1, 1);
        }

        public static CCRect GetTileLocation(int row, int col, int heightRows, int widthCols)
        {
            // Row 2, column 3 gives origin (192, -128) and a 64x64 size; a 2x3 tile from there is
            // 192 wide and 128 high.
            float x = col * tileSizePx;
            float y = -row * tileSizePx;
            return new CCRect(x, y, widthCols * tileSizePx, heightRows * tileSizePx);
        }

        public static CCSize GetLevelSize(int rows, int cols)
        {
            return new CCSize(cols * tileSizePx, rows * tileSizePx);
        }

        public static CCRect GetCharacterLocation(int row, int col)
        {
            CCRect location = GetTileLocation(row, col, 1, 1);
            // (64 - 60) / 2 = 2: the origin moves 2 px right and 2 px down, which is y - 2 in this
            // downward-negative space.
            float margin = (location.Size.Width - charSizePx) / 2f;
            return new CCRect(location.Origin.X + margin, location.Origin.Y - margin, charSizePx, charSizePx);
        }

        public static CCRect GetItemLocation(XQConsts.LevelItemTypes itemType, int row, int col, int heightRows, int widthCols)
        {
            // Sizes below one tile are raised to one, so a zero height or width still occupies a
            // square.
            return GetTileLocation(row, col, Math.Max(1, heightRows), Math.Max(1, widthCols));
        }

        public static float GetCharacterRotation(int row, int col, int destRow, int destCol)
        {
            // Moving along a row: right gives -90 and left gives 90. Any change of row is handled
            // in the else branch, so a diagonal move takes its vertical direction.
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
            // Reached when the destination equals the current square.
            return 0f;
        }

        public static float GetRandomCharacterRotation()
        {
            float[] values = new float[] { 0f, 90f, -90f, 180f };
            // Each of the four facings has equal chance.
            return values[XQGameContext.Rnd.Next(values.Length)];
        }
        #endregion

        #region Quests and levels files
        private static byte[] ReadQuestEntry(string questFolder, string entryName)
        {
            // A missing resource gives a null stream and a null result, which LoadQuest and
            // LoadLevel pass on as null.
            using (var input = typeof(LevelHelper).Assembly.GetManifestResourceStream(LEVELS_RESOURCE_PREFIX + questFolder + XQConsts.QUEST_ZIP_EXTENSION))
            {
                if (input == null)
                {
                    return null;
                }
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(input))
                {
                    foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                    {
                        // The name must match exactly, including case and any folder path inside
                        // the zip; the first matching entry wins.
                        if (entry.Name == entryName)
                        {
                            using (var entryStream = zip.GetInputStream(entry))
                            using (var mem = new MemoryStream())
                            {
                                // The whole entry is copied into memory before the zip and
                                // resource streams are disposed.
                                entryStream.CopyTo(mem);
                                return mem.ToArray();
                            }
                        }
                    }
                }
            }
            return null;
        }

        public static EditorQuestInfo LoadQuest(string questFolder)
        {
            byte[] data = ReadQuestEntry(questFolder, XQConsts.QUEST_FILE_NAME);
            return data == null ? null : ObjectHelper<EditorQuestInfo>.JSonDeserialize(data);
        }

        public static EditorLevelInfo LoadLevel(string questFolder, int levelNumber)
        {
            // The entry name is LEVEL_FILE_NAME, then the level number, then LEVEL_FILE_EXTENSION;
            // a level absent from the archive yields null.
            byte[] data = ReadQuestEntry(questFolder, XQConsts.LEVEL_FILE_NAME + levelNumber + XQConsts.LEVEL_FILE_EXTENSION);
            return data == null ? null : ObjectHelper<EditorLevelInfo>.JSonDeserialize(data);
        }
        #endregion

        #region Items
        public static bool IsItemAddedToInventory(XQConsts.ItemCardTypes itemType)
        {
            // These outcomes act at once (gold, an empty result, a spawned monster or trap
            // damage); every other type, including unknown ones, goes into the inventory.
            if (itemType == XQConsts.ItemCardTypes.Nothing
                || itemType == XQConsts.ItemCardTypes.EmptyChest
                || itemType == XQConsts.ItemCardTypes.GoldChest
                || itemType == XQConsts.ItemCardTypes.GoldPurse
                || itemType == XQConsts.ItemCardTypes.SpawnMonster
                || itemType == XQConsts.ItemCardTypes.TrapDamage)
                return false;
            return true;
        }

        /// <summary>
        /// Items that stay on the board after being searched (a chest that is part of the scenery, an armory).
        /// </summary>
        public static bool IsItemHolder(LevelItem item)
        {
            // A chest counts only when it needs a key (RequiredKeyType above 0); plain chests are
            // excluded.
            return item != null && (item.ItemType == XQConsts.LevelItemTypes.armory
                || (item.ItemType == XQConsts.LevelItemTypes.chest && item.RequiredKeyType > 0)
                || item.IsSpecial);
        }

        public static bool IsSearchableItem(LevelItem item)
        {
            // Once HasBeenSearched is set the item is no longer searchable, whatever its type.
            return item != null && !item.HasBeenSearched &&
                (item.ItemType == XQConsts.LevelItemTypes.chest ||
                 item.ItemType == XQConsts.LevelItemTypes.armory ||
                 item.ItemType == XQConsts.LevelItemTypes.special ||
                 item.ItemType == XQConsts.LevelItemTypes.searchableDecoration);
        }

        public static bool IsItemTrap(LevelItem item)
        {
            return item != null && item.ItemType == XQConsts.LevelItemTypes.trapDamage;
        }

        public static XQConsts.EnemiesTypes GetRandomSpawnEnemyType()
        {
            // Chances out of 100: 25 goblin warrior, 20 goblin archer, 15 skeleton warrior, 15
            // zombie, 15 orc warrior, 10 for the last type.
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
            return XQConsts.EnemiesTypes.burgbear;
        }
        #endregion

        #region NPCs
        public static XQConsts.NpcTypes GetNpcType(LevelItem item)
        {
            // A null item or image path becomes an empty string, which matches no prefix and falls
            // through to talknpc.
            string image = item != null && item.ImagePath != null ? item.ImagePath.ToLowerInvariant() : "";
            if (image.StartsWith(NPC_SHOP_ITEMS))
                return XQConsts.NpcTypes.shopItems;
            if (image.StartsWith(NPC_SHOP_SPELLS))
                return XQConsts.NpcTypes.spells;
            if (image.StartsWith(NPC_MERCENARIES))
                return XQConsts.NpcTypes.mercenaries;
            if (image.StartsWith(NPC_STORYTELLER))
                return XQConsts.NpcTypes.storyteller;
            return XQConsts.NpcTypes.talknpc;
        }

        /// <summary>
        /// Index of a talking NPC ("npc_talk3" = 3); 1 is the wheel of fortune keeper. 0 if none.
        /// </summary>
        public static int GetNpcTalkIndex(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
                return 0;

            string image = imagePath.ToLowerInvariant();
            if (!image.StartsWith(NPC_TALK))
                return 0;

            // Only the digits right after the prefix count: "npc_talk12_b" gives 12, and
            // "npc_talk" alone gives an empty string and 0.
            string digits = new string(image.Substring(NPC_TALK.Length).TakeWhile(char.IsDigit).ToArray());
            int index;
            return int.TryParse(digits, out index) ? index : 0;
        }

        public static string GetNpcText(int npcTalkIndex)
        {
            try
            {
                // Exceptions are swallowed; a missing key also yields null from
                // ResourceManager.GetString.
                return XNPCRes.ResourceManager.GetString("npgTalk" + npcTalkIndex, XNPCRes.Culture);
            }
            catch
            {
            }
            return null;
        }
        #endregion

        #region Gold
        public static int GetGoldPerSpinAmount(int levelDifficulty)
        {
            // Difficulty 1 or below gives 100; difficulty 3 gives 100 + 50 * 2 = 200; difficulty 4
            // gives 250.
            int amount = 100 + 50 * Math.Max(0, levelDifficulty - 1);
            return amount - (amount % 25);
        }

        public static int GetGoldPerDisarmTrap(LevelCharacter character, int levelDifficulty, bool isAutoDisarm)
        {
            float gold = 8;
            if (levelDifficulty > 1)
            {
                // Difficulty 2 gives 12 and difficulty 3 gives 1.5 * 8 * 2 = 24; difficulty 1 or
                // below keeps 8.
                gold = 1.5f * gold * (levelDifficulty - 1);
            }
            if (isAutoDisarm)
            {
                gold *= 0.8f;
            }
            if (character != null && character.SpellEffects != null)
            {
                foreach (var effect in character.SpellEffects)
                {
                    // Each active effect with a positive factor multiplies in, so two effects of
                    // 1.5 give 2.25 times the gold.
                    if (effect.Effect.IncreaseDisarmGoldFactor > 0)
                    {
                        gold *= effect.Effect.IncreaseDisarmGoldFactor;
                    }
                }
            }
            // Truncated only at the end. Difficulty 3 with auto-disarm: 24 * 0.8 = 19.2, which
            // becomes 19.
            return (int)gold;
        }

        public static int GetGoldChestAmount(int levelDifficulty)
        {
            return GetRandomGold(50, levelDifficulty);
        }

        public static int GetGoldPurseAmount(int levelDifficulty)
        {
            return GetRandomGold(25, levelDifficulty);
        }

        private static int GetRandomGold(int baseAmountGold, int levelDifficulty)
        {
            if (levelDifficulty > 1)
            {
                // Difficulty 3 turns a base of 50 into 2 * 50 * 2 = 200.
                baseAmountGold = (int)(2f * baseAmountGold * (levelDifficulty - 1));
            }
            int goldMinSpan = (int)(baseAmountGold - baseAmountGold * 0.2f);
            // The + 1 makes the upper bound reachable, since Random.Next excludes its maximum. A
            // chest at difficulty 1 yields 40 to 60; at difficulty 3 it yields 160 to 240.
            int goldMaxSpan = (int)(baseAmountGold + baseAmountGold * 0.2f) + 1;
            return XQGameContext.Rnd.Next(goldMinSpan, goldMaxSpan);
        }
        #endregion
    }
}
