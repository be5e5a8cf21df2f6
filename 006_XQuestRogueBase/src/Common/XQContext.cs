/*
 * Static holder of the game's shared state and of the adventure's flow. Initialize loads settings,
 * help messages, the saved-slot index, unlocked items and global results, sets the UI culture and
 * works out whether ads show. One adventure lives in Slot: each move between base room, outdoor,
 * dungeon and level (StartQuest, EnterPortal, EnterDungeonFromOutdoor, EnterNextLevel and the
 * returns) builds a fresh QuestStatus and LevelStatus whose party is copied from the level being
 * left, and the public moves then save with SaveCurrentSlot. Shop, party and item methods change
 * gold, equipment and spells in Slot.LevelStatus until ConfirmStatusToSlot copies them into the
 * slot's own lists, which HandleGameOver falls back to. Nearly every method dereferences Slot
 * without a check, so a slot must be created or loaded first.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Domain;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.Common.Services.PhoneService;
using Zenvodor.Common.Services.Store;

#endregion

namespace Zenvodor.XQuestRogueBase.Common
{
    /// <summary>
    /// The adventure: settings, the saved slot and its flow between the base, the portals' outdoors and the dungeons.
    /// While playing, the working copy of the party (heroes and mercenaries, gold, equipment, spells) is the slot's
    /// LevelStatus; the slot's own lists are the last confirmed state (after a primary dungeon completed with its crystal),
    /// which a game over returns to.
    /// </summary>
    public class XQContext
    {
        #region Public Flags

        /// <summary>
        /// Computed in LoadAll: true unless some purchased product removes ads.
        /// </summary>
        public static bool IsAdsEnabled;
        public static bool IsDemoVersion;
        public static bool IsPaidVersion;
        public static bool IsDisplay43;
        public static bool IsTestAutoStart;
        /// <summary>
        /// UI culture name of the thread, captured by InitLanguage when asked to; it fills an empty
        /// AppLanguage setting.
        /// </summary>
        public static string OriginalCultureId;

        public static float SceneTransitionTime = 0.7f;

        #endregion Public Flags

        #region Games

        public static GameSettings Settings;
        public static HelpMessages HelpMsgs;
        public static GameGlobalResults GlobalResults;
        public static GameUnlockedItems UnlockedItems;
        public static bool IsInterstitialRequested;
        public static string MusicFilePlaying;

        /// <summary>
        /// Index of the saved slots on disk; after a new slot's first save it holds that slot's
        /// entry alone.
        /// </summary>
        public static GameSlots Slots;
        /// <summary>
        /// The adventure in play; null after CleanupSlot.
        /// </summary>
        public static SaveSlotStatus Slot;

        public static int TmpGameMode;
        /// <summary>
        /// Filled by StoreTmpQuestStats from an ObjectHelper clone of the current quest's stats, or
        /// with an empty SlotStats when the clone is null.
        /// </summary>
        public static SlotStats TmpQuestStats;

        public class GameModes
        {
            public const int Adventure = 0;
        }

        #endregion Games

        #region Platform Services

        public static IGamerService GamerService;

        #endregion

        /// <summary>
        /// Rogue is played alone (no online play).
        /// </summary>
        public static bool IsSinglePlay
        {
            get { return true; }
        }

        #region Language Methods

        /// <summary>
        /// Works out the language in three steps: optionally remember the thread's culture, fall
        /// back to it when the setting is empty, then turn an empty value or any English variant
        /// into en-US; the result is stored back in the settings and applied to all five resource
        /// classes. Example: a device on en-GB with no setting ends as en-US, while one on it-IT
        /// keeps it-IT.
        /// </summary>
        public static void InitLanguage(bool loadOrigCulture)
        {
            try
            {
                if (loadOrigCulture)
                {
                    OriginalCultureId = Thread.CurrentThread.CurrentUICulture.Name;
                }
                if (string.IsNullOrEmpty(Settings.AppLanguage))
                {
                    Settings.AppLanguage = OriginalCultureId;
                }
                if (string.IsNullOrEmpty(Settings.AppLanguage) || Settings.AppLanguage.ToLower().StartsWith("en"))
                {
                    Settings.AppLanguage = "en-US";
                }

                // An unknown culture name throws here; the catch logs it and leaves the resource
                // cultures as they were, while AppLanguage keeps the value written above.
                CultureInfo culture = new CultureInfo(Settings.AppLanguage);

                XRes.Culture = culture;
                XAchievRes.Culture = culture;
                XCardsRes.Culture = culture;
                XHelpRes.Culture = culture;
                XNPCRes.Culture = culture;
            }
            catch (Exception ex)
            {
                CCLog.Log("Error loading language: " + ex);
            }
        }

        #endregion Language Methods

        #region Load Data Methods

        /// <summary>
        /// Startup entry point: persisted data and language first, then the store and phone-service
        /// helpers.
        /// </summary>
        public static void Initialize()
        {
            LoadAll();
            StoreHelper.Init();
            PhoneServiceHelper.Init();
        }

        /// <summary>
        /// Order matters: InitLanguage reads Settings and the ads flag reads UnlockedItems, so both
        /// must be loaded before those lines run.
        /// </summary>
        private static void LoadAll()
        {
            Settings = GameSettings.Load();
            HelpMsgs = HelpMessages.Load();
            Slots = GameSlots.Load();
            UnlockedItems = GameUnlockedItems.Load();
            GlobalResults = GameGlobalResults.Load();

            InitLanguage(loadOrigCulture: true);

            AchievementContext.Load();

            // Ads are shown unless a product that removes them has been bought
            IsAdsEnabled = !UnlockedItems.IAPProducts.Any(IAPHelper.IsProductRemovingAds);
        }

        /// <summary>
        /// Null-tolerant, so it answers false before LoadAll has filled UnlockedItems.
        /// </summary>
        public static bool IsProductPurchased(string productId)
        {
            return (UnlockedItems != null && UnlockedItems.IAPProducts != null && UnlockedItems.IAPProducts.Contains(productId));
        }

        #endregion Load Data Methods

        #region Game Slot Methods

        /// <summary>
        /// A new adventure with a new hero: it replaces the saved one.
        /// </summary>
        public static void CreateNewGameSlot(int gameMode, XQConsts.HeroesTypes heroType, int skinIndex)
        {
            // QuestStatus.Delete runs before the new slot exists. Nothing is written here:
            // IsNewSlot makes the next SaveCurrentSlot delete every older save and register this
            // one. The hero must be in Slot.Heroes before StartQuest, because with no source level
            // status the base room's party is copied from the slot.
            QuestStatus.Delete();

            Slot = new SaveSlotStatus();
            Slot.IsNewSlot = true;
            Slot.SlotIndex = 0;
            Slot.GameMode = gameMode;
            Slot.LoadTime = DateTime.Now;
            Slot.PlayerGold = XQConsts.INITIAL_PLAYER_GOLD;

            Hero hero = new Hero(heroType);
            hero.SkinIndex = skinIndex;
            Slot.Heroes.Add(hero);

            Slot.InitPortals();
            StartQuest(XQConsts.Quests.BaseRoom, XQConsts.QuestTypes.OutdoorInitial, 0, null);
        }

        public static void SaveCurrentSlot()
        {
            if (Slot == null)
            {
                return;
            }

            SaveSlotInfo si = null;
            // A new slot wipes every saved slot file and index entry, then gets an index entry
            // with a fresh GUID-based file name, so afterwards the index holds only this slot.
            if (Slot.IsNewSlot)
            {
                DeleteSavedSlots();

                si = new SaveSlotInfo();
                si.SlotIndex = Slot.SlotIndex;
                si.SlotId = Guid.NewGuid().ToString();
                si.FileName = SaveSlotStatus.PREF_NAME_PREFIX + "_" + si.SlotId + ".xqss";
                si.GameMode = Slot.GameMode;
                Slots.SavedSlotsInfos.Add(si);
            }
            else
            {
                // If the index has lost this slot's entry, the slot is saved as new instead; the
                // recursion stops after one call because the new-slot branch does not recurse.
                si = Slots.GetSlotByIndex(Slot.SlotIndex);
                if (si == null)
                {
                    Slot.IsNewSlot = true;
                    SaveCurrentSlot();
                    return;
                }
            }

            si.Title = Slot.QuestStatus != null ? Slot.QuestStatus.QuestSystemFileName : "";
            si.HasFoundCrystal = Slot.HasFoundCrystal;
            si.HasSavedLevelStatus = Slot.HasSavedLevelStatus;
            si.IsGameCompleted = Slot.IsGameCompleted;
            // New GemStatus objects are written into the index entry, so later changes to the
            // slot's gems do not alter the saved info until the next save.
            si.GemStatuses = Slot.GemStatuses.Select(g => new GemStatus { GemId = g.GemId, IsCompleted = g.IsCompleted }).ToList();

            // Total PlayTime
            TimeSpan ts = DateTime.Now.Subtract(Slot.LoadTime);
            // Only spans under ten days count, and LoadTime is reset below, so each save adds just
            // the time since the previous save or load. Example: loaded at 10:00 and saved at
            // 10:30 adds 30 minutes; saved again at 10:45 adds 15 more.
            if (ts.TotalDays < 10)
            {
                si.TotalPlayTimeTicks += ts.Ticks;
            }

            si.SaveTime = DateTime.Now;
            Slot.IsNewSlot = false;
            Slot.LoadTime = DateTime.Now;
            // The index is saved before the slot's own file, which is written together with its
            // index entry.
            Slots.Save();

            Slot.Save(si);
        }

        /// <summary>
        /// LoadTime restarts at load so time spent outside the game is not counted. A slot with no
        /// quest in progress is put into the base room, which is not written until the next
        /// SaveCurrentSlot.
        /// </summary>
        public static void LoadSavedSlot(SaveSlotInfo slotInfo)
        {
            Slot = SaveSlotStatus.Load(slotInfo);
            Slot.InitAfterLoad();
            Slot.LoadTime = DateTime.Now;
            if (Slot.QuestStatus == null)
            {
                StartQuest(XQConsts.Quests.BaseRoom, XQConsts.QuestTypes.OutdoorInitial, 0, null);
            }
        }

        /// <summary>
        /// Each file is deleted inside its own try, so one failure is logged and the rest are still
        /// removed; the index is emptied and saved even when some deletions failed.
        /// </summary>
        private static void DeleteSavedSlots()
        {
            foreach (SaveSlotInfo old in Slots.SavedSlotsInfos)
            {
                try
                {
                    if (!string.IsNullOrEmpty(old.FileName) && Zenvodor.Common.Common.StorageEngine.FileExists(GameSlots.PREF_FOLDER, old.FileName))
                    {
                        Zenvodor.Common.Common.StorageEngine.DeleteFile(GameSlots.PREF_FOLDER, old.FileName);
                    }
                }
                catch (Exception ex)
                {
                    CCLog.Log("Error deleting slot: " + ex);
                }
            }
            Slots.SavedSlotsInfos.Clear();
            Slots.Save();
        }

        /// <summary>
        /// Leaving the game screen: the slot stays saved on disk.
        /// </summary>
        public static void CleanupSlot()
        {
            // Changes made since the last SaveCurrentSlot are not written here.
            Slot = null;
            XQGameContext.Lvl = null;
        }

        public static void CleanupGameCache()
        {
            // Dropping the level reference before GC.Collect lets that collection reclaim the
            // level when nothing else holds it.
            XQGameContext.Lvl = null;
            GC.Collect();
        }

        public static void CleanupUnusuedTextures()
        {
            CCTextureCache.SharedTextureCache.RemoveUnusedTextures();
        }

        /// <summary>
        /// Prefers the first Hero of the working party in Slot.LevelStatus and falls back to the
        /// first Hero of the slot's confirmed party; null when there is no slot or neither party
        /// holds a Hero.
        /// </summary>
        public static Hero GetPlayerHero()
        {
            if (Slot == null)
            {
                return null;
            }
            if (Slot.LevelStatus != null && Slot.LevelStatus.Heroes != null)
            {
                Hero hero = Slot.LevelStatus.Heroes.OfType<Hero>().FirstOrDefault();
                if (hero != null)
                {
                    return hero;
                }
            }
            return Slot.Heroes.OfType<Hero>().FirstOrDefault();
        }

        /// <summary>
        /// The heroes offered for a new adventure.
        /// </summary>
        public static List<Hero> GetAvailableHeroes()
        {
            // Fresh Hero objects, one per HeroesTypes member, in declaration order.
            List<Hero> heroes = new List<Hero>();
            foreach (XQConsts.HeroesTypes heroType in Enum.GetValues(typeof(XQConsts.HeroesTypes)))
            {
                heroes.Add(new Hero(heroType));
            }
            return heroes;
        }

        #endregion Game Slot Methods

        #region World flow

        /// <summary>
        /// Every quest starts at level 1 with no level completed, its party taken from the given
        /// level status or, when that is null, from the slot's confirmed state. HasSavedLevelStatus
        /// is cleared because the new level status has no level of its own yet. Nothing is saved
        /// here; the public callers save afterwards.
        /// </summary>
        private static void StartQuest(string fileName, XQConsts.QuestTypes questType, int portalId, LevelStatus from)
        {
            QuestStatus qs = new QuestStatus();
            qs.QuestSystemFileName = fileName;
            qs.QuestType = questType;
            qs.PortalId = portalId;
            qs.LastCompletedLevelNumber = 0;
            qs.LevelStatus = CreateLevelStatus(1, portalId, from);
            Slot.QuestStatus = qs;
            Slot.HasSavedLevelStatus = false;
            qs.InitAfterLoad();
        }

        /// <summary>
        /// A level to play with the party of the given level status (the slot's confirmed party when null).
        /// </summary>
        private static LevelStatus CreateLevelStatus(int levelNumber, int portalId, LevelStatus from)
        {
            // Gold, party, equipment and spells all come from the same source; a null clone of the
            // equipment or spell list becomes an empty list so later Add calls work.
            LevelStatus ls = new LevelStatus();
            ls.LevelNumber = levelNumber;
            ls.PortalId = portalId;
            ls.GameStatus = XQConsts.GameStatuses.PlayerTurn;
            if (from != null)
            {
                ls.PlayerGold = from.PlayerGold;
                ls.Heroes = CloneParty(from.Heroes, false);
                ls.Equipments = ObjectHelper<List<GameCardEquipment>>.Clone(from.Equipments) ?? new List<GameCardEquipment>();
                ls.Spells = ObjectHelper<List<GameCardSpell>>.Clone(from.Spells) ?? new List<GameCardSpell>();
            }
            else
            {
                ls.PlayerGold = Slot.PlayerGold;
                ls.Heroes = CloneParty(Slot.Heroes, false);
                ls.Equipments = ObjectHelper<List<GameCardEquipment>>.Clone(Slot.Equipments) ?? new List<GameCardEquipment>();
                ls.Spells = ObjectHelper<List<GameCardSpell>>.Clone(Slot.Spells) ?? new List<GameCardSpell>();
            }
            return ls;
        }

        /// <summary>
        /// Copies the living party (a dead mercenary does not follow); the hero always does.
        /// </summary>
        private static List<LevelCharacter> CloneParty(List<LevelCharacter> party, bool heroesOnly)
        {
            // With heroesOnly false, heroes and living mercenaries pass; with true, only heroes
            // do. PrepareForSave(heroesOnly) runs on each member of the list returned by the
            // clone, and a null clone gives an empty party.
            List<LevelCharacter> members = new List<LevelCharacter>();
            if (party != null)
            {
                foreach (LevelCharacter c in party)
                {
                    if (c is Hero || (!heroesOnly && c.IsMercenary && c.Status != LevelCharacter.CharStatuses.Dead))
                    {
                        members.Add(c);
                    }
                }
            }
            List<LevelCharacter> clone = ObjectHelper<List<LevelCharacter>>.Clone(members) ?? new List<LevelCharacter>();
            foreach (LevelCharacter c in clone)
            {
                c.PrepareForSave(heroesOnly);
            }
            return clone;
        }

        public static bool IsPlayingBaseRoom()
        {
            // Identified by quest type alone, since in this class only the base room is started as
            // OutdoorInitial.
            return Slot != null && Slot.QuestStatus != null && Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorInitial;
        }

        /// <summary>
        /// Portals open one after the other: the first always, each next one once the crystal of the previous portal
        /// is secured, and the final portal once all the crystals are.
        /// </summary>
        public static bool IsPortalOpen(int portalId)
        {
            // Ids of 1 or less are open even with no slot. Ids 2 to PORTAL_CRYSTALS_COUNT need the
            // completed gem whose id is one less, so portal 3 opens once gem 2 is completed; any
            // higher id needs at least PORTAL_CRYSTALS_COUNT completed gems, 4 with the current
            // value.
            if (portalId <= 1)
            {
                return true;
            }
            if (Slot == null)
            {
                return false;
            }
            if (portalId > XQConsts.PORTAL_CRYSTALS_COUNT)
            {
                return Slot.GemStatuses.Count(g => g.IsCompleted) >= XQConsts.PORTAL_CRYSTALS_COUNT;
            }
            return Slot.GemStatuses.Any(g => g.GemId == portalId - 1 && g.IsCompleted);
        }

        /// <summary>
        /// From the base through a portal to its outdoor (the final outdoor for the last portal).
        /// </summary>
        public static void EnterPortal(int portalId)
        {
            QuestStatus.Delete();
            // The party leaving the base is the working copy in Slot.LevelStatus.
            LevelStatus from = Slot.LevelStatus;
            // Past the crystal portals, or past the portal quests the slot holds, the final
            // outdoor is used; otherwise Math.Max maps portal id 0 to the first quest, like portal
            // 1.
            if (portalId > XQConsts.PORTAL_CRYSTALS_COUNT || portalId > Slot.PortalsQuests.Count)
            {
                StartQuest(XQConsts.Quests.OutdoorFinal, XQConsts.QuestTypes.OutdoorFinal, portalId, from);
            }
            else
            {
                PortalQuest pq = Slot.PortalsQuests[Math.Max(portalId, 1) - 1];
                StartQuest(pq.FileName, XQConsts.QuestTypes.Outdoor, portalId, from);
            }
            SaveCurrentSlot();
        }

        /// <summary>
        /// From an outdoor exit into a dungeon: the outdoor (with its level, already in the level status) is kept aside
        /// to come back to it.
        /// </summary>
        public static void EnterDungeonFromOutdoor(int exitIndex, bool isPrimary)
        {
            QuestStatus outdoor = Slot.QuestStatus;
            // The outdoor is saved before Slot.QuestStatus is replaced, so that
            // ReturnOutdoorFromDungeon can read it back with QuestStatus.Load.
            outdoor.Save();

            int portalId = outdoor.PortalId;
            LevelStatus from = outdoor.LevelStatus;
            // A negative exit index counts as 0. Dungeons are picked modulo the list sizes, so
            // those lists must not be empty; for example exit 5 with 3 side dungeons opens dungeon
            // index 2.
            int idx = Math.Max(exitIndex, 0);
            // In the final outdoor a side exit picks both the portal quest and its side dungeon
            // from the exit index: exit 5 with 4 portal quests uses quest index 1.
            if (outdoor.QuestType == XQConsts.QuestTypes.OutdoorFinal || portalId > Slot.PortalsQuests.Count)
            {
                if (isPrimary)
                {
                    StartQuest(XQConsts.Quests.DungeonFinal, XQConsts.QuestTypes.DungeonFinal, portalId, from);
                }
                else
                {
                    PortalQuest pq = Slot.PortalsQuests[idx % Slot.PortalsQuests.Count];
                    StartQuest(pq.DungeonsFileNames[idx % pq.DungeonsFileNames.Count], XQConsts.QuestTypes.DungeonSide, portalId, from);
                }
            }
            else
            {
                PortalQuest pq = Slot.PortalsQuests[Math.Max(portalId, 1) - 1];
                if (isPrimary)
                {
                    StartQuest(pq.DungeonFinalFileName, XQConsts.QuestTypes.DungeonPrimary, portalId, from);
                }
                else
                {
                    StartQuest(pq.DungeonsFileNames[idx % pq.DungeonsFileNames.Count], XQConsts.QuestTypes.DungeonSide, portalId, from);
                }
            }
            SaveCurrentSlot();
        }

        /// <summary>
        /// Down the stairs to the next level of the dungeon.
        /// </summary>
        public static void EnterNextLevel()
        {
            QuestStatus qs = Slot.QuestStatus;
            // The level being left is recorded as completed before GetNextLevelNumber is asked,
            // and the party is carried over from that level.
            qs.LastCompletedLevelNumber = qs.LevelStatus.LevelNumber;
            qs.LevelStatus = CreateLevelStatus(qs.GetNextLevelNumber(), qs.PortalId, qs.LevelStatus);
            Slot.HasSavedLevelStatus = false;
            qs.InitAfterLoad();
            SaveCurrentSlot();
        }

        /// <summary>
        /// Up the stairs to the previous level of the dungeon.
        /// </summary>
        public static void ReturnToPreviousDungeon()
        {
            QuestStatus qs = Slot.QuestStatus;
            // The completed count drops by one, never below 0, and GetNextLevelNumber then picks
            // the level from that count.
            qs.LastCompletedLevelNumber = Math.Max(0, qs.LastCompletedLevelNumber - 1);
            qs.LevelStatus = CreateLevelStatus(qs.GetNextLevelNumber(), qs.PortalId, qs.LevelStatus);
            Slot.HasSavedLevelStatus = false;
            qs.InitAfterLoad();
            SaveCurrentSlot();
        }

        /// <summary>
        /// Back to the outdoor the dungeon was entered from, with the party as it leaves the dungeon.
        /// When rewarded (dungeon completed) the dungeon's stats join the outdoor's.
        /// </summary>
        public static void ReturnOutdoorFromDungeon(bool isRewarded)
        {
            QuestStatus dungeon = Slot.QuestStatus;
            // The outdoor saved by EnterDungeonFromOutdoor is read back; when it or its level
            // status is missing, a fresh outdoor for the dungeon's portal is started instead,
            // chosen the same way as in EnterPortal.
            QuestStatus outdoor = QuestStatus.Load();
            if (outdoor == null || outdoor.LevelStatus == null)
            {
                int portalId = dungeon.PortalId;
                if (portalId > XQConsts.PORTAL_CRYSTALS_COUNT || portalId > Slot.PortalsQuests.Count)
                {
                    StartQuest(XQConsts.Quests.OutdoorFinal, XQConsts.QuestTypes.OutdoorFinal, portalId, dungeon.LevelStatus);
                }
                else
                {
                    StartQuest(Slot.PortalsQuests[Math.Max(portalId, 1) - 1].FileName, XQConsts.QuestTypes.Outdoor, portalId, dungeon.LevelStatus);
                }
                outdoor = Slot.QuestStatus;
            }
            else
            {
                // A saved outdoor keeps its level and SavesCount but takes the party as it leaves
                // the dungeon; HasSavedLevelStatus is set only when that level exists.
                LevelStatus back = CreateLevelStatus(outdoor.LevelStatus.LevelNumber, outdoor.PortalId, dungeon.LevelStatus);
                back.Level = outdoor.LevelStatus.Level;
                back.SavesCount = outdoor.LevelStatus.SavesCount;
                outdoor.LevelStatus = back;
                Slot.QuestStatus = outdoor;
                Slot.HasSavedLevelStatus = back.Level != null;
                outdoor.InitAfterLoad();
            }

            // Set on both paths, once the outdoor is the slot's current quest.
            outdoor.LevelStatus.IsReturnToOutdoor = true;
            // Dungeon stats are added only on a rewarded return, and the outdoor's Stats must then
            // be set.
            if (isRewarded && dungeon.Stats != null)
            {
                outdoor.Stats.Increase(dungeon.Stats);
            }
            SaveCurrentSlot();
        }

        /// <summary>
        /// Back to the base room with the party.
        /// </summary>
        public static void ReturnToBase()
        {
            QuestStatus.Delete();
            StartQuest(XQConsts.Quests.BaseRoom, XQConsts.QuestTypes.OutdoorInitial, 0, Slot.LevelStatus);
            SaveCurrentSlot();
        }

        public static bool IsCurrentLevelLastInQuest()
        {
            // A quest with no level list counts as being on its last level. Otherwise the level
            // number is compared with the number of level files: with 3 files, level 3 or higher
            // is the last.
            QuestStatus qs = Slot.QuestStatus;
            if (qs.Quest == null || qs.Quest.QuestInfo == null || qs.Quest.QuestInfo.LevelsFileNames == null)
            {
                return true;
            }
            return qs.LevelStatus.LevelNumber >= qs.Quest.QuestInfo.LevelsFileNames.Count;
        }

        public static bool IsDungeonAlreadyCompleted()
        {
            return Slot.CompletedQuestsFileNames.Contains(Slot.QuestStatus.QuestSystemFileName);
        }

        /// <summary>
        /// Keeps each quest file name at most once.
        /// </summary>
        public static void StoreDungeonCompleted()
        {
            if (!IsDungeonAlreadyCompleted())
            {
                Slot.CompletedQuestsFileNames.Add(Slot.QuestStatus.QuestSystemFileName);
            }
        }

        /// <summary>
        /// Gold prize for a dungeon completed for the first time: it grows with the difficulty and the dungeon's levels,
        /// and doubles for a primary dungeon completed with its crystal.
        /// </summary>
        public static void AssignPrizeForDungeonCompleted(int levelDifficulty, bool isPrimaryWithCrystal)
        {
            // The prize is 50 times the difficulty times the current level number, each at least
            // 1, doubled for a primary dungeon with its crystal: difficulty 2 on level 3 gives
            // 300, or 600 doubled. TotalBonusGold is set to the prize, not added to, and the
            // first-time condition is not checked in this method.
            int levels = Math.Max(1, Slot.LevelStatus.LevelNumber);
            int prize = 50 * Math.Max(1, levelDifficulty) * levels;
            if (isPrimaryWithCrystal)
            {
                prize *= 2;
            }
            Slot.LevelStatus.PlayerGold += prize;
            Slot.QuestStatus.Stats.TotalBonusGold = prize;
        }

        public static void StoreTmpQuestStats()
        {
            TmpQuestStats = ObjectHelper<SlotStats>.Clone(Slot.QuestStatus.Stats) ?? new SlotStats();
        }

        /// <summary>
        /// A portal crystal picked up: it counts once its primary dungeon is completed (ConfirmStatusToSlot).
        /// </summary>
        public static void HandleCrystalFound(int crystalId)
        {
            // Each crystal id is added once and starts uncompleted; picking the same crystal up
            // again changes nothing.
            if (!Slot.GemStatuses.Any(g => g.GemId == crystalId))
            {
                Slot.GemStatuses.Add(new GemStatus { GemId = crystalId, IsCompleted = false });
            }
        }

        /// <summary>
        /// The party's progress becomes the slot's confirmed state, which a game over returns to.
        /// </summary>
        public static void ConfirmStatusToSlot()
        {
            // Only heroes are copied back (heroesOnly true), so mercenaries do not enter the
            // confirmed state; Init is then called on each copied hero.
            LevelStatus ls = Slot.LevelStatus;
            if (ls != null)
            {
                Slot.PlayerGold = ls.PlayerGold;
                Slot.Heroes = CloneParty(ls.Heroes, true);
                Slot.Equipments = ObjectHelper<List<GameCardEquipment>>.Clone(ls.Equipments) ?? new List<GameCardEquipment>();
                Slot.Spells = ObjectHelper<List<GameCardSpell>>.Clone(ls.Spells) ?? new List<GameCardSpell>();
                foreach (LevelCharacter hero in Slot.Heroes)
                {
                    hero.Init();
                }
            }
            // Every gem held, including any picked up since the last confirmation, becomes
            // completed, so HasFoundCrystal ends up true whenever the slot holds any gem.
            foreach (GemStatus gem in Slot.GemStatuses)
            {
                gem.IsCompleted = true;
            }
            Slot.HasFoundCrystal = Slot.GemStatuses.Any(g => g.IsCompleted);
            SaveCurrentSlot();
        }

        /// <summary>
        /// The party died. With a secured crystal the adventure goes on from the confirmed state in the base;
        /// otherwise the adventure is lost (its save is deleted).
        /// </summary>
        public static void HandleGameOver()
        {
            AchievementContext.SaveStats();

            // Crystals picked up but never confirmed are dropped. In this class only
            // ConfirmStatusToSlot sets HasFoundCrystal, and when it is true the adventure goes on
            // from the base with the confirmed party, since StartQuest gets a null source.
            Slot.GemStatuses.RemoveAll(g => !g.IsCompleted);
            if (Slot.HasFoundCrystal)
            {
                QuestStatus.Delete();
                StartQuest(XQConsts.Quests.BaseRoom, XQConsts.QuestTypes.OutdoorInitial, 0, null);
                SaveCurrentSlot();
            }
            else
            {
                // Without a crystal, every save file and index entry is deleted and the slot in
                // memory is marked new, so a later SaveCurrentSlot would register it again as a
                // new save.
                QuestStatus.Delete();
                DeleteSavedSlots();
                Slot.IsNewSlot = true;
            }
        }

        /// <summary>
        /// The app goes to the background: a game in progress is saved.
        /// </summary>
        public static void HandleGameActivityPaused()
        {
            // Pausing must not throw: the running scene is told only when it is a GameScene,
            // settings are saved whether or not a game is running, and any error is logged.
            try
            {
                GameScene scene = CCDirector.SharedDirector.RunningScene as GameScene;
                if (scene != null)
                {
                    scene.GamePaused();
                }
                if (Settings != null)
                {
                    Settings.Save();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error pausing: " + ex);
            }
        }

        public static void HandleGameActivityResumed()
        {
            try
            {
                GameScene scene = CCDirector.SharedDirector.RunningScene as GameScene;
                if (scene != null)
                {
                    scene.GameResumed();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error resuming: " + ex);
            }
        }

        #endregion World flow

        #region Party

        /// <summary>
        /// A mercenary joins the party (one at a time) for his price.
        /// </summary>
        public static void RecruitMercenary(Enemy merc, Hero hero)
        {
            LevelStatus ls = Slot.LevelStatus;
            // Every other mercenary is removed, so the party holds at most one, and the chosen one
            // is added only if absent.
            ls.Heroes.RemoveAll(c => c.IsMercenary && c != merc);
            if (!ls.Heroes.Contains(merc))
            {
                ls.Heroes.Add(merc);
            }
            // the price the mercenaries' dialog asks for this mercenary (the spawned one only holds its kill gold)
            Enemy offer = EnemyStatsHelper.GetRecruitableMercenaries(hero).FirstOrDefault(m => m.EnemyType == merc.EnemyType);
            // Gold cannot go below 0: with 80 gold and a price of 120 the party ends with 0.
            ls.PlayerGold = Math.Max(0, ls.PlayerGold - (offer != null ? offer.GoldPerKill : merc.GoldPerKill));
        }

        public static void AddPlayerGold(int amount)
        {
            // The same amount is also counted as gold found in the current quest's stats.
            Slot.LevelStatus.PlayerGold += amount;
            StatsIncreaseGoldAmount(amount);
        }

        public static void RemovePlayerGold(int amount)
        {
            // Floored at 0 and, unlike AddPlayerGold, not counted in the stats.
            Slot.LevelStatus.PlayerGold = Math.Max(0, Slot.LevelStatus.PlayerGold - amount);
        }

        #endregion Party

        #region Items

        /// <summary>
        /// Equipment found or won goes to the party's inventory; equipped at once when asked and allowed.
        /// </summary>
        public static void AddEquipment(GameCardEquipment equipment, LevelCharacter character, bool isEquipNow)
        {
            // The card joins the inventory in every case; it is equipped only when asked, when the
            // character is a Hero and when CardsHelper allows it.
            Slot.LevelStatus.Equipments.Add(equipment);
            if (isEquipNow && character is Hero && CardsHelper.IsEquipmentEquippable(equipment, (Hero)character))
            {
                ((Hero)character).EquipItem(equipment, false);
            }
        }

        public static void BuyEquipment(GameCardEquipment item, Hero hero)
        {
            // The cost is subtracted with no floor at 0, unlike RemovePlayerGold.
            Slot.LevelStatus.PlayerGold -= item.GoldCost;
            Slot.LevelStatus.Equipments.Add(item);

            AchievementContext.EquipmentPurchased(item);
        }

        public static void SellEquipment(GameCardEquipment item, Hero hero)
        {
            // Gold is paid only when the card was found and removed from the inventory; the hero
            // unequips it either way.
            if (RemoveCard(Slot.LevelStatus.Equipments, item))
            {
                Slot.LevelStatus.PlayerGold += item.GetSellCost();
                AchievementContext.EquipmentSold(item);
            }
            if (hero != null)
            {
                hero.UnequipItem(item);
            }
        }

        /// <summary>
        /// A spell bought goes to the party's spells and into the hero's spell slots.
        /// </summary>
        public static void BuySpell(GameCardSpell item, Hero hero)
        {
            // As with equipment, the cost is subtracted with no floor at 0.
            Slot.LevelStatus.PlayerGold -= item.GoldCost;
            Slot.LevelStatus.Spells.Add(item);
            if (hero != null)
            {
                hero.EquipSpell(item);
            }

            AchievementContext.SpellPurchased(item);
        }

        public static void SellSpell(GameCardSpell item, Hero hero)
        {
            // Paid only when the spell was found among the party's spells; the hero drops it from
            // the slots either way.
            if (RemoveCard(Slot.LevelStatus.Spells, item))
            {
                Slot.LevelStatus.PlayerGold += item.GetSellCost();
                AchievementContext.SpellSold(item);
            }
            if (hero != null)
            {
                hero.UnequipSpell(item);
            }
        }

        public static void BuyItem(GameCardItem item, Hero hero)
        {
            Slot.LevelStatus.PlayerGold -= item.GoldCost;
            // The item goes to the hero's own items rather than the level status lists, so hero
            // must not be null here.
            hero.Items.Add(item);
        }

        /// <summary>
        /// Selling a consumable of the hero, or one card of a perk pack bought in the store.
        /// </summary>
        public static void SellItem(GameCardItem item, Hero hero)
        {
            // Perk cards are sold from the first pack of that perk type with cards left: its count
            // drops, unlocked items are saved and the pack's PerksValue is paid. The hero's items
            // are never touched on this path, and nothing happens when no such pack exists.
            if (item.PerkType > 0)
            {
                IAPPerksPack pack = UnlockedItems.PerksPacks.FirstOrDefault(p => p.PerkType == item.PerkType && p.PerksCount > 0);
                if (pack != null)
                {
                    pack.PerksCount--;
                    UnlockedItems.Save();
                    Slot.LevelStatus.PlayerGold += pack.PerksValue;
                }
                return;
            }

            // Paid only when the item was among the hero's items.
            if (hero.Items.Remove(item))
            {
                Slot.LevelStatus.PlayerGold += item.GetSellCost();
            }
        }

        private static bool RemoveCard<T>(List<T> cards, T card) where T : GameCard
        {
            for (int i = 0; i < cards.Count; i++)
            {
                // Matches by reference or, when the card has an AssignedCardId, by an equal id;
                // only the first match is removed.
                if (ReferenceEquals(cards[i], card) || (card.AssignedCardId != null && cards[i].AssignedCardId == card.AssignedCardId))
                {
                    cards.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        #endregion Items

        #region Stats methods

        /// <summary>
        /// Each stats counter swallows every exception, so with no slot, quest or stats object the
        /// count is silently skipped.
        /// </summary>
        public static void StatsIncreaseEnemiesKilled()
        {
            try
            {
                Slot.QuestStatus.Stats.EnemiesKilled++;
            }
            catch { }
        }

        public static void StatsIncreaseDamageDone(int amount)
        {
            try
            {
                Slot.QuestStatus.Stats.DamageDone += amount;
            }
            catch { }
        }

        public static void StatsIncreaseDamageTaken(int amount)
        {
            try
            {
                Slot.QuestStatus.Stats.DamageTaken += amount;
            }
            catch { }
        }

        /// <summary>
        /// Also reached through AddPlayerGold, so gold added there is counted here.
        /// </summary>
        public static void StatsIncreaseGoldAmount(int amount)
        {
            try
            {
                Slot.QuestStatus.Stats.GoldFound += amount;
            }
            catch { }
        }

        public static void StatsIncreaseItemsFound()
        {
            try
            {
                Slot.QuestStatus.Stats.ItemsFound++;
            }
            catch { }
        }

        public static void StatsIncreaseItemsUsed()
        {
            try
            {
                Slot.QuestStatus.Stats.ItemsUsed++;
            }
            catch { }
        }

        public static void StatsIncreaseSpellsUsed()
        {
            try
            {
                Slot.QuestStatus.Stats.SpellsUsed++;
            }
            catch { }
        }

        #endregion Stats methods
    }
}
