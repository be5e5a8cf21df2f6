/*
 * Holds the game's global static state: settings, help messages, the slot catalog, the slot in
 * play, purchased products and platform services. Initialize loads all of it, sets the language
 * and a quality flag, then starts the store and phone helpers. Campaign progress runs through
 * three nested layers: Slot, then Slot.CurrentQuestStatus, then PlayingDungeonStatus. Each layer
 * starts from XML clones of the layer above and is copied back only when confirmed. The expected
 * call order is CreateNewGameSlot or LoadSavedSlot, CreateNewQuestStatus, CreateNewDungeonStatus,
 * AssignPrizeForDungeonCompleted, then ConfirmDungeonStatus, which calls ConfirmQuestStatus after
 * the last dungeon. XQGameContext holds the level in play and a shared random generator.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuest2Base.Common.IFaces;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.Common.Services.PhoneService;
using Zenvodor.Common.Services.Store;
using Zenvodor.Common.Services.Game;

#endregion

namespace Zenvodor.XQuest2Base.Common
{
    /// <summary>
    /// Every member is static, so all state is shared process-wide; Settings, Slots, UnlockedItems
    /// and the other data fields stay null until Initialize runs.
    /// </summary>
    public class XQContext
    {
        #region Public Flags

        /// <summary>
        /// Of these flags, only IsPaidVersion and IsDemoVersion are read in this class, by LoadAll,
        /// so they must be set before Initialize to affect the product grant there.
        /// </summary>
        public static bool IsAdsEnabled;
        public static bool IsDemoVersion;
        public static bool IsPaidVersion;
        public static bool IsDisplay43;
        public static bool IsMediumScreen;
        public static bool IsLargeScreen;
        /// <summary>
        /// Device UI culture name captured by InitLanguage(true); it is the fallback when
        /// Settings.AppLanguage is empty.
        /// </summary>
        public static string OriginalCultureId;

        #endregion Public Flags

        #region Games

        /// <summary>
        /// InitLanguage and LoadAll change fields on it in memory, but within this class only the
        /// one-time quality check calls Save.
        /// </summary>
        public static GameSettings Settings;
        public static HelpMessages HelpMsgs;
        public static GameGlobalResults GlobalResults;
        public static bool IsInterstitialRequested;
        public static bool IsInterstitialEndQuest;
        public static string MusicFilePlaying;

        #region Slots

        // Campaign
        public static GameSlots Slots;
        /// <summary>
        /// Null until CreateNewGameSlot or LoadSavedSlot; most methods below dereference it, and
        /// its quest and dungeon layers, without null checks.
        /// </summary>
        public static SaveSlotStatus Slot;

        #endregion Slots

        #region Items Collection

        /// <summary>
        /// For paid non-demo builds, LoadAll replaces it with a fresh instance when it or its
        /// IAPProducts list is null; IsProductPurchased tolerates both being null.
        /// </summary>
        public static GameUnlockedItems UnlockedItems;

        #endregion Items Collection

        #region Online Play

        /// <summary>
        /// When true, SaveCurrentSlot hands off to MPContext and the local slot files are not
        /// written.
        /// </summary>
        public static bool IsOnlinePlay;

        #endregion Online Play

        #region Last Visited

        /// <summary>
        /// CreateNewGameSlot copies this index into the new slot, so it must be set before that
        /// call.
        /// </summary>
        public static int TmpSlotIndex;
        public static QuestSystemLocation TmpQuestLocation;
        public static QuestSystemQuest TmpQuest;
        /// <summary>
        /// Set by ConfirmDungeonStatus when the final dungeon is confirmed, because the quest
        /// status itself is cleared at that point.
        /// </summary>
        public static QuestSystemQuest TmpCompletedQuest;
        public static QuestStats TmpQuestStats;

        public static bool TmpShowHelpOnMap;

        #endregion Last Visited

        #endregion Games

        #region Platform Services

        /// <summary>
        /// May be null; CalculateAndSubmitLeaderboardScore still computes the score then, but
        /// submits nothing.
        /// </summary>
        public static IGamerService GamerService;
        public static IRewardVideoPostback RewardVideoPostback;

        #endregion
        
        
        public static bool IsSinglePlay
        {
            get { return !IsOnlinePlay; }
        }

        /// <summary>
        /// Reads Slot.GameMode, so it throws if no slot is loaded; mode 1 is the only value treated
        /// as hardcore here.
        /// </summary>
        public static bool IsHardcoreMode
        {
            get { return Slot.GameMode == 1; }
        }

        #region Language Methods

        /// <summary>
        /// Resolves the app language and applies one CultureInfo to all four resource classes. An
        /// exception, such as from an unknown culture name, is logged, and no resource culture
        /// changes, because the culture is built before any assignment.
        /// </summary>
        public static void InitLanguage(bool loadOrigCulture)
        {
            try
            {
                // Passing false keeps the previously captured id, so the empty-setting fallback
                // below stays the device culture.
                if (loadOrigCulture)
                {
                    OriginalCultureId = Thread.CurrentThread.CurrentUICulture.Name;
                }
                if (string.IsNullOrEmpty(Settings.AppLanguage))
                {
                    Settings.AppLanguage = OriginalCultureId;
                }
                // Every English variant collapses into one culture and is written back into
                // Settings, e.g. "en-GB" or "EN" both become "en-US".
                if (Settings.AppLanguage.ToLower().StartsWith("en"))
                {
                    Settings.AppLanguage = "en-US";
                }

                CultureInfo culture = new CultureInfo(Settings.AppLanguage);

                XRes.Culture = culture;
                XAchievRes.Culture = culture;
                XCardsRes.Culture = culture;
                XHelpRes.Culture = culture;
            }
            catch (Exception ex)
            {
                Cocos2D.CCLog.Log("Error loading language: " + ex);
            }
        }

        #endregion Language Methods

        #region Load Data Methods

        /// <summary>
        /// Loads every persisted data field before starting the store and phone helpers.
        /// </summary>
        public static void Initialize()
        {
            LoadAll();            
            StoreHelper.Init();
            PhoneServiceHelper.Init();
        }

        /// <summary>
        /// Reloads only the catalog from storage, dropping unsaved in-memory catalog changes; the
        /// current Slot is left untouched.
        /// </summary>
        public static void LoadSlots()
        {
            Slots = GameSlots.Load();
        }

        /// <summary>
        /// Settings must load before InitLanguage, which reads and may rewrite AppLanguage;
        /// achievements load after the language is set.
        /// </summary>
        private static void LoadAll()
        {
            // Load Settings
            Settings = GameSettings.Load();
            HelpMsgs = HelpMessages.Load();
            Slots = GameSlots.Load();
            UnlockedItems = GameUnlockedItems.Load();
            GlobalResults = GameGlobalResults.Load();

            // Init Language
            InitLanguage(loadOrigCulture: true);

            // Load Achievements
            AchievementContext.Load();

            // Check Quality
            try
            {
                // Runs once per install: the flag is saved together with the result, so a later
                // change to IsHighQuality is not overwritten on the next start. If the device
                // query throws, nothing is set and the check is retried on the next start.
                if (!Settings.IsSlowDeviceChecked)
                {
                    Settings.IsHighQuality = !PhoneHelper.IsSlowMemoryDevice();
                    Settings.IsSlowDeviceChecked = true;
                    Settings.Save();
                }
            }
            catch {}

            try
            {
                // Check Music is Playing            
                if (!MediaPlayer.GameHasControl)
                {
                    Settings.IsMusicOn = false;
                }
            }
            catch { }
            
            // Ultimate Pack Collection
            if (IsPaidVersion && !IsDemoVersion)
            {
                // The id is added right after this, so missing data is replaced by a new instance
                // rather than left null.
                if (UnlockedItems == null || UnlockedItems.IAPProducts == null)
                {
                    UnlockedItems = new GameUnlockedItems();
                }
                if (!UnlockedItems.IAPProducts.Contains("aq2_ultimatepack_01"))
                {
                    UnlockedItems.IAPProducts.Add("aq2_ultimatepack_01");
                }
            }
        }

        #endregion Load Data Methods

        #region Game Slot Methods

        /// <summary>
        /// Builds the slot in memory only; nothing is written until SaveCurrentSlot sees IsNewSlot
        /// and registers a catalog entry. LoadTime starts the play-time clock that the save
        /// measures against.
        /// </summary>
        public static void CreateNewGameSlot(int gameMode)
        {
            Slot = new SaveSlotStatus();
            Slot.IsNewSlot = true;
            Slot.SlotIndex = TmpSlotIndex;
            Slot.GameMode = gameMode;
            Slot.LoadTime = DateTime.Now;
            Slot.Heroes = new List<Hero>();
            // Default team: the order must be kept
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.warrior));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.dwarf));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.wizard));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.elf));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.cleric));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.ranger));            
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.evoker));
            Slot.Heroes.Add(new Hero(XQConsts.HeroesTypes.assassin));
            // Empty List of Items
            Slot.Equipments = new List<GameCardEquipment>();
            Slot.Spells = new List<GameCardSpell>();
        }

        /// <summary>
        /// Offline, it updates or creates the slot's catalog entry with a display title,
        /// accumulated play time and save time, saves the catalog, then writes the slot file with
        /// that entry. With no Slot loaded, nothing happens.
        /// </summary>
        public static void SaveCurrentSlot()
        {
            if (IsOnlinePlay)
            {
                MPContext.SaveCurrentSlot();
            }
            else
            {
                if (Slot != null)
                {
                    SaveSlotInfo si = null;

                    // The first save of a new slot creates its entry with a fresh GUID and a file
                    // name of the form xqss_<guid>.xqss; later saves reuse the entry found by slot
                    // index.
                    if (Slot.IsNewSlot)
                    {
                        si = new SaveSlotInfo();

                        si.SlotIndex = Slot.SlotIndex;
                        si.SlotId = Guid.NewGuid().ToString();
                        si.FileName = "xqss_" + si.SlotId + ".xqss";
                        si.GameMode = Slot.GameMode;
                        Slots.SavedSlotsInfos.Add(si);
                    }
                    else
                    {
                        si = Slots.GetSlotByIndex(Slot.SlotIndex);
                    }

                    // Own descriptions
                    si.Title = "";
                    // Quest titles read like "Title (3/5)" when the next dungeon number is 3 and
                    // the quest has 5 level files. The fallback title is the literal "Quest". An
                    // active dungeon appends a second line with the in-game save text.
                    if (Slot.CurrentQuestStatus != null)
                    {
                        // Quest
                        si.IsPlayingQuest = true;
                        if (Slot.CurrentQuestStatus.Quest != null && Slot.CurrentQuestStatus.Quest.QuestInfo != null)
                        {
                            EditorQuestTranslatedData td = Slot.CurrentQuestStatus.Quest.QuestInfo.GetCurrentTranslatedData();
                            if (td != null)
                            {
                                si.Title = td.Title;

                                if (Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames != null)
                                {
                                    si.Title += " (" + Slot.CurrentQuestStatus.GetNextDungeonNumber() + "/" + Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames.Count + ")";
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(si.Title))
                        {
                            si.Title = "Quest";
                        }

                        if (Slot.CurrentQuestStatus.PlayingDungeonStatus != null)
                        {
                            // Playing Dungeon
                            si.IsPlayingDungeon = true;
                            si.Title += "\n";
                            si.Title += XRes.gameSaveInGame;
                        }
                    }
                    else
                    {
                        // Map
                        # region Location Description
                        if (!string.IsNullOrEmpty(Slot.CurrentLocationId))
                        {
                            // Outside a quest, the title is the current location's name; the
                            // generic map-screen text is used when no location id is set or none
                            // is found.
                            QuestSystemLocation ql = QuestsHelper.GetLocationById(Slot.CurrentLocationId);
                            if (ql != null)
                            {
                                si.Title = ql.LocationName;
                            }
                        }

                        if (string.IsNullOrEmpty(si.Title))
                        {
                            si.Title = XRes.gameSaveMapScreen;
                        }
                        # endregion Location Description
                    }

                    // Total PlayTime
                    TimeSpan ts = DateTime.Now.Subtract(Slot.LoadTime);
                    // Only gaps under 10 days count toward play time: 2 hours since LoadTime adds
                    // 2 hours of ticks, while 12 days, e.g. after a clock change, adds nothing.
                    if (ts.TotalDays < 10)
                    {
                        si.TotalPlayTimeTicks += ts.Ticks;
                    }

                    // Other params
                    si.SaveTime = DateTime.Now;
                    // Clearing IsNewSlot makes the next save update this entry instead of adding
                    // another. Resetting LoadTime makes the next save count only the time since
                    // this one.
                    Slot.IsNewSlot = false;
                    Slot.LoadTime = DateTime.Now;
                    Slots.Save();

                    Slot.Save(si);
                }
            }
        }

        /// <summary>
        /// Removes the catalog entry by index and saves the catalog; the in-memory Slot is not
        /// cleared, even if it is the one deleted.
        /// </summary>
        public static void DeleteGameSlot(int slotIdx)
        {
            Slots.DeleteSlotByIndex(slotIdx);
            Slots.Save();
        }

        /// <summary>
        /// LoadTime is reset after InitAfterLoad, so play time starts counting from the moment of
        /// loading.
        /// </summary>
        public static void LoadSavedSlot(SaveSlotInfo slotInfo)
        {
            Slot = SaveSlotStatus.Load(slotInfo);
            Slot.InitAfterLoad();
            Slot.LoadTime = DateTime.Now;
        }
        #endregion Game Slot Methods

        #region QuestStatus Methods

        /// <summary>
        /// The team comes from teamHeroes, not Slot.Heroes. Gold is copied by value, and heroes,
        /// equipment, spells and runes are XML clones, so quest play leaves Slot untouched until
        /// ConfirmQuestStatus copies them back.
        /// </summary>
        public static void CreateNewQuestStatus(QuestSystemQuest quest, List<Hero> teamHeroes)
        {
            Slot.CurrentQuestStatus = new QuestStatus();
            Slot.CurrentQuestStatus.QuestSystemFileName = quest.FileName;
            Slot.CurrentQuestStatus.PlayerGold = Slot.PlayerGold;
            Slot.CurrentQuestStatus.Heroes = ObjectHelper<List<Hero>>.XmlClone(teamHeroes);            
            // Campaign Player Resources
            Slot.CurrentQuestStatus.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(Slot.Equipments);
            Slot.CurrentQuestStatus.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(Slot.Spells);
            Slot.CurrentQuestStatus.Runes = ObjectHelper<RuneStatus>.XmlClone(Slot.Runes);
            Slot.CurrentQuestStatus.InitAfterLoad();
            // Runs on every start of this quest file, replays included.
            if (quest.FileName.StartsWith("Q001_IntroQuest"))
            {
                HelpMsgs.Clear();
            }
        }

        /// <summary>
        /// Uses the same copy-back as completion with isQuestCompleted false. Gold, heroes,
        /// equipment, spells and runes as of the last confirmed dungeon are kept, but no completion
        /// record or achievement is stored, and nothing is saved here.
        /// </summary>
        public static void AbandonCurrentQuestStatus()
        {
            ConfirmQuestStatus(false);
        }

        /// <summary>
        /// Second layer of copies: the dungeon works on XML clones of the quest status, stats
        /// included, so dropping PlayingDungeonStatus discards the run without touching the quest.
        /// Requires an active quest status.
        /// </summary>
        public static void CreateNewDungeonStatus(int levelNumber)
        {            
            Slot.CurrentQuestStatus.PlayingDungeonStatus = new DungeonStatus();
            Slot.CurrentQuestStatus.PlayingDungeonStatus.LevelNumber = levelNumber;
            Slot.CurrentQuestStatus.PlayingDungeonStatus.PlayerGold = Slot.CurrentQuestStatus.PlayerGold;
            Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes =
                ObjectHelper<List<Hero>>.XmlClone(Slot.CurrentQuestStatus.Heroes);
            Slot.CurrentQuestStatus.PlayingDungeonStatus.Equipments =
                ObjectHelper<List<GameCardEquipment>>.XmlClone(Slot.CurrentQuestStatus.Equipments);
            Slot.CurrentQuestStatus.PlayingDungeonStatus.Spells =
                ObjectHelper<List<GameCardSpell>>.XmlClone(Slot.CurrentQuestStatus.Spells);
            Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes =
                ObjectHelper<RuneStatus>.XmlClone(Slot.CurrentQuestStatus.Runes);
            Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats =
                ObjectHelper<QuestStats>.XmlClone(Slot.CurrentQuestStatus.Stats);
            Slot.CurrentQuestStatus.PlayingDungeonStatus.InitAfterLoad();
        }

        /// <summary>
        /// True when the playing level number reaches the quest's level-file count, e.g. level 3 of
        /// 3; a number past the count also counts as last. Requires an active dungeon.
        /// </summary>
        public static bool IsLastDungeonInQuest()
        {
            return (Slot.CurrentQuestStatus.PlayingDungeonStatus.LevelNumber >=
                    Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames.Count);
        }

        /// <summary>
        /// Computes XP per hero and one party gold bonus, and applies both to the dungeon layer
        /// only; the quest sees them after ConfirmDungeonStatus. Each hero's GameStats gets before
        /// and after values of level, XP and thresholds.
        /// </summary>
        public static void AssignPrizeForDungeonCompleted(int levelDifficulty)
        {
            List<Hero> heroes = Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes;

            # region XQ2 PRIZE CALCULATION

            #region Calculate Total Experience Earned By Enemies Killed

            // Bonus for Hardcore Mode
            const float hardcoreModeBonus = 0.08f;

            // Collect XP per Enemies Killed
            const float charXpPerEnemyKill = 0.8f;
            const float charXpPerEnemyKillAllowance = 0.3f;
            const float charXpPerEnemyKillNotAllowance = 0.15f;
            // Penalty for Dead Characters
            const float charXpMultiplerDeadChar = 0.8f;

            // Party pool: the XpPerKill of every kill by every hero, dead heroes included. Each
            // hero later receives 80% of the pool divided by party size.
            long totalXPFromEnemies = 0;

            foreach (Hero h in heroes)
            {
                foreach (GameHeroStatsEnemy enemy in h.GameStats.KilledEnemies)
                {
                    totalXPFromEnemies += enemy.XpPerKill;
                }
            }
            # endregion Calculate Total Experience Earned By Enemies Killed

            // Base XP
            int levelBaseXP = LevelHelper.GetBonusXPPerLevelCompleted(levelDifficulty);

            // Bonus XP at end of Quest
            int levelQuestXP = 0;
            if (IsLastDungeonInQuest())
            {
                levelQuestXP = LevelHelper.GetBonusXPPerQuestCompleted(
                    lastLevelDifficulty: levelDifficulty,
                    isPrimaryQuest: (Slot.CurrentQuestStatus.Quest.QuestType == XQConsts.QuestTypes.Primary)
                    );
            }

            foreach (Hero h in heroes)
            {
                // In hardcore mode dead heroes get nothing and their GameStats XP fields are not
                // refreshed; in normal mode they still get base, quest bonus and share, before a
                // 20% penalty.
                if (IsHardcoreMode && h.Status == Hero.CharStatuses.Dead)
                {
                    continue;
                }
                
                // Example: a living hero in a party of 4 with levelBaseXP 400, no quest bonus and
                // a 500 pool. Base is 100 and the share is (int)(500*0.8/4) = 100. Own kills worth
                // 200 add 60 and hurt enemies worth 100 add 15, giving 275. Hardcore adds
                // (int)(275*0.08) = 22 for 297, and a 10% rune adds 29 for 326.
                int totalXP = 0;

                // 1) Base Amount: Apply XP for the Level Base per Character

                totalXP += (int)((float)levelBaseXP / heroes.Count);

                // 2) Bonus XP at last Dungeon

                totalXP += levelQuestXP;

                // 3) Share of the XP earned by the whole party from killing enemies
                int xpShareFromEnemies = (int)(totalXPFromEnemies * charXpPerEnemyKill / heroes.Count);         
                // The base was split by party size, but levelQuestXP was added whole to each hero;
                // each cast truncates its fraction.
                totalXP += xpShareFromEnemies;

                // 4) Collect XP per Enemies Killed
                if (h.Status != Hero.CharStatuses.Dead)
                {
                    float xpEnemies = 0;

                    // .. By Killing Enemies individually
                    foreach (GameHeroStatsEnemy enemy in h.GameStats.KilledEnemies)
                    {
                        // A hero's own kills already count in the party pool, so this 30% is on
                        // top of that share.
                        xpEnemies += enemy.XpPerKill * charXpPerEnemyKillAllowance;
                    }

                    // .. By Allowed others to kill Enemies
                    foreach (GameHeroStatsEnemy enemy in h.GameStats.HurtEnemies)
                    {
                        // Enemies the hero hurt add 15% of their XpPerKill; the float total is
                        // truncated once, after both loops.
                        xpEnemies += enemy.XpPerKill * charXpPerEnemyKillNotAllowance;
                    }

                    // Round ...
                    totalXP += (int)xpEnemies;
                }

                // 5) Apply Dead Character Penalty
                if (h.Status == Hero.CharStatuses.Dead)
                {
                    // Only normal mode reaches here for dead heroes: they keep 80%, e.g. base 100
                    // plus share 100 gives 200, which becomes 160.
                    totalXP = (int)(totalXP * charXpMultiplerDeadChar);
                }
                
                // 6) Apply Hardcore Mode Bonus
                if (IsHardcoreMode)
                {
                    // The hardcore bonus comes after the death penalty and before the rune effect,
                    // and each step truncates.
                    totalXP += (int)(totalXP * hardcoreModeBonus);
                }

                // RUNE EFFECT: increase xp - stackable
                if (Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.EffectIncreaseXP > 0)
                {
                    // EffectIncreaseXP is a percentage: 10 adds (int)(totalXP*0.10), read from the
                    // dungeon's rune copy.
                    totalXP = totalXP + (int) (totalXP*(Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.EffectIncreaseXP/100f));
                }

                // Add Experience  * apply all modifiers
                h.GameStats.CharLevelPrevious = h.CharLevel;
                // Level, thresholds and XP are read before IncreaseCurrentXP and again after it,
                // so each pair holds the hero before and after the prize; on a level-up
                // CharLevelPrevious and CharLevelNext differ.
                h.GameStats.NewLevelDescription = h.NextLevelDescription;
                // Cumulated
                h.GameStats.XPStartPrevLevel = h.StartLevelRequiredXP;
                h.GameStats.XPNeededPrevLevel = h.NextLevelRequiredXP;

                h.GameStats.XPEarned = totalXP;
                h.GameStats.XPPrevious = h.CurrentXP;
                h.IncreaseCurrentXP(totalXP);
                // Cumulated
                h.GameStats.XPStartCurrLevel = h.StartLevelRequiredXP;
                h.GameStats.XPNeededCurrLevel = h.NextLevelRequiredXP;

                h.GameStats.XPCurrent = h.CurrentXP;
                h.GameStats.CharLevelNext = h.CharLevel;
            }
            # endregion

            # region XQ2 GOLD PART
            
            #region Calculate Total Gold Curve

            // Base Gold
            int levelBaseGold = LevelHelper.GetBonusGoldPerLevelCompleted(levelDifficulty);

            // Bonus Gold at end of Quest
            int levelQuestGold = 0;
            // The quest gold bonus is looked up only for the last dungeon, with the same
            // difficulty and primary-quest test as the XP bonus.
            if (IsLastDungeonInQuest())
            {
                levelQuestGold = LevelHelper.GetBonusGoldPerQuestCompleted(
                    lastLevelDifficulty: levelDifficulty,
                    isPrimaryQuest: (Slot.CurrentQuestStatus.Quest.QuestType == XQConsts.QuestTypes.Primary)
                    );
            }

            // Gold is one party amount, not per hero: base 100 plus quest 50 gives 150, hardcore
            // makes it 162, and a 20% rune adds 32 for 194.
            int totalGold = levelBaseGold + levelQuestGold;

            // Apply Hardcore Mode Bonus
            if (IsHardcoreMode)
            {
                totalGold += (int)(totalGold * hardcoreModeBonus);
            }

            // RUNE EFFECT: increase gold - stackable
            if (Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.EffectIncreaseGold > 0)
            {
                totalGold = totalGold + (int)(totalGold*(Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.EffectIncreaseGold/100f));
            }

            #endregion Calculate Total Gold Curve
            
            #region Result Gold

            // Result Gold and Experience
            Slot.CurrentQuestStatus.PlayingDungeonStatus.PlayerGold += totalGold;
            // The gold goes into the dungeon's PlayerGold and ResultBonusGold. The stats calls
            // then add it to GoldFound and set LevelDifficulty, which the leaderboard score
            // divides by.
            Slot.CurrentQuestStatus.PlayingDungeonStatus.ResultBonusGold = totalGold;            
            
            // Increase Total Gold Earned For Achievement
            StatsIncreaseGoldAmount(totalGold);
            StatsSetLevelDifficulty(levelDifficulty);
            #endregion

            # endregion
            
        }

        /// <summary>
        /// Commits the finished dungeon into the quest status and returns true when it was the
        /// quest's last dungeon; the quest is then also committed into the slot. In both cases the
        /// slot is saved and achievement stats are saved last. Requires an active dungeon.
        /// </summary>
        public static bool ConfirmDungeonStatus()
        {
            bool ret = false;

            // Dungeon is Confirm
            Slot.CurrentQuestStatus.LastCompletedDungeonNumber = Slot.CurrentQuestStatus.PlayingDungeonStatus.LevelNumber;
            Slot.CurrentQuestStatus.PlayerGold = Slot.CurrentQuestStatus.PlayingDungeonStatus.PlayerGold;

            // Store Completed Dungeon Status
            Slot.CurrentQuestStatus.CompletedDungeonStatuses.Add(new CompletedDungeonStatus(Slot.CurrentQuestStatus.PlayingDungeonStatus));

            // Notify Dungeon Completed for Achievements
            AchievementContext.DungeonCompleted(Slot.CurrentQuestStatus, Slot.CurrentQuestStatus.PlayingDungeonStatus);

            // Copy Game Status
            List<Hero> heroes = Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes;
            // PrepareForSave(false) runs on the dungeon heroes before cloning, and the clones
            // replace the quest's lists. PlayingDungeonStatus is then cleared, so the save title
            // no longer reports a dungeon in progress.
            foreach (Hero h in heroes)
            {
                h.PrepareForSave(false);
            }
            Slot.CurrentQuestStatus.Heroes = ObjectHelper<List<Hero>>.XmlClone(Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes);
            Slot.CurrentQuestStatus.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(Slot.CurrentQuestStatus.PlayingDungeonStatus.Equipments);
            Slot.CurrentQuestStatus.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(Slot.CurrentQuestStatus.PlayingDungeonStatus.Spells);
            Slot.CurrentQuestStatus.Runes = ObjectHelper<RuneStatus>.XmlClone(Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes);
            Slot.CurrentQuestStatus.Stats = ObjectHelper<QuestStats>.XmlClone(Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats);            
            Slot.CurrentQuestStatus.PlayingDungeonStatus = null;

            // Completing dungeon 5 of 5 finishes the quest. The Tmp fields keep the quest and its
            // stats, because ConfirmQuestStatus sets CurrentQuestStatus to null.
            if (Slot.CurrentQuestStatus.LastCompletedDungeonNumber >= Slot.CurrentQuestStatus.Quest.QuestInfo.LevelsFileNames.Count)
            {
                TmpCompletedQuest = Slot.CurrentQuestStatus.Quest;
                TmpQuestStats = Slot.CurrentQuestStatus.Stats;

                ConfirmQuestStatus(isQuestCompleted: true);

                ret = true;
            }

            // Save
            SaveCurrentSlot();

            // Dungeon Confirm Status
            if (!ret)
            {
                // After a non-final dungeon the quest status is re-initialized for the next one;
                // when the quest ended, CurrentQuestStatus is already null, so this step is
                // skipped.
                Slot.CurrentQuestStatus.InitAfterLoad();
            }

            // Save Achievements
            AchievementContext.SaveStats();

            return ret;
        }


        /// <summary>
        /// Copies gold back to the slot and, on completion, records a CompletedQuestStatus in the
        /// slot, the global results and the achievements. Heroes, equipment, spells and runes are
        /// then copied back as clones and the quest status is cleared. It does not save;
        /// ConfirmDungeonStatus saves afterwards.
        /// </summary>
        public static void ConfirmQuestStatus(bool isQuestCompleted)
        {
            // gold & achieves
            Slot.PlayerGold = Slot.CurrentQuestStatus.PlayerGold;
            if (isQuestCompleted)
            {
                CompletedQuestStatus cqs = new CompletedQuestStatus(Slot.CurrentQuestStatus);
                Slot.CompletedQuestStatuses.Add(cqs);

                // Store Global Results - Quest Completed
                if (XQContext.GlobalResults != null)
                {
                    GlobalResults.StoreQuestCompletedStatus(cqs);
                }
                
                // Achievement for Play & Completed: store stats
                AchievementContext.QuestCompleted(Slot.CurrentQuestStatus, Slot.GameMode, Slot.CurrentQuestStatus.Heroes);
            }

            // Copy Game Status
            List<Hero> heroes = ObjectHelper<List<Hero>>.XmlClone(Slot.CurrentQuestStatus.Heroes);
            foreach (Hero h in heroes)
            {
                h.PrepareForSave(true);
            }
            // Heroes are matched by HeroType and written at the roster's existing index. Roster
            // heroes left out of the team keep their slot version, and a quest hero whose type is
            // not in the roster is dropped.
            for (int i = 0; i < Slot.Heroes.Count; i++)
            {
                Hero h = heroes.FirstOrDefault(x => x.HeroType == Slot.Heroes[i].HeroType);
                if (h != null)
                {
                    Slot.Heroes[i] = h;
                }
            }
            Slot.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(Slot.CurrentQuestStatus.Equipments);
            Slot.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(Slot.CurrentQuestStatus.Spells);
            Slot.Runes = ObjectHelper<RuneStatus>.XmlClone(Slot.CurrentQuestStatus.Runes);
            Slot.CurrentQuestStatus = null;
            Slot.InitAfterLoad();
        }
        #endregion QuestStatus Methods

        #region Items
        /// <summary>
        /// Matches by AssignedCardId and removes only the first match. Gold and a save happen only
        /// if something was removed, but unequipping from every hero and the achievement call run
        /// either way.
        /// </summary>
        public static void SellEquipment(GameCardEquipment item)
        {
            bool isRemoved = false;
            for (int i = 0; i < Slot.Equipments.Count; i++)
            {
                if (Slot.Equipments[i].AssignedCardId == item.AssignedCardId)
                {
                    Slot.Equipments.RemoveAt(i);
                    isRemoved = true;
                    break;
                }
            }
            if (isRemoved)
            {
                Slot.PlayerGold += item.GetSellCost();
                SaveCurrentSlot();
            }

            foreach (Hero h in Slot.Heroes)
            {
                h.UnequipItem(item);
            }

            // Achievement
            AchievementContext.EquipmentSold(item);
        }
        /// <summary>
        /// Same flow as SellEquipment, applied to spells.
        /// </summary>
        public static void SellSpell(GameCardSpell item)
        {
            bool isRemoved = false;
            for (int i = 0; i < Slot.Spells.Count; i++)
            {
                if (Slot.Spells[i].AssignedCardId == item.AssignedCardId)
                {
                    Slot.Spells.RemoveAt(i);
                    isRemoved = true;
                    break;
                }
            }
            if (isRemoved)
            {
                Slot.PlayerGold += item.GetSellCost();
                SaveCurrentSlot();
            }

            foreach (Hero h in Slot.Heroes)
            {
                h.UnequipSpell(item);
            }

            // Achievement
            AchievementContext.SpellSold(item);
        }

        /// <summary>
        /// No balance check is made here: PlayerGold drops by GoldCost as given, and the item
        /// object itself is added to the slot before saving.
        /// </summary>
        public static void BuyEquipment(GameCardEquipment item)
        {
            Slot.PlayerGold -= item.GoldCost;
            Slot.Equipments.Add(item);
            SaveCurrentSlot();

            // Achievement
            AchievementContext.EquipmentPurchased(item);
        }

        public static void BuySpell(GameCardSpell item)
        {
            Slot.PlayerGold -= item.GoldCost;
            Slot.Spells.Add(item);
            SaveCurrentSlot();

            // Achievement
            AchievementContext.SpellPurchased(item);
        }

        /// <summary>
        /// Null product data yields false instead of throwing.
        /// </summary>
        public static bool IsProductPurchased(string productId)
        {
            return (UnlockedItems != null && UnlockedItems.IAPProducts != null && UnlockedItems.IAPProducts.Contains(productId));
        }

        /// <summary>
        /// Returns a new list holding the roster's own Hero objects, not clones, in roster order;
        /// throws if no slot is loaded.
        /// </summary>
        public static List<Hero> GetSlotEnabledHeroes()
        {
            List<Hero> ret = new List<Hero>();
            foreach (Hero h in XQContext.Slot.Heroes)
            {
                if (h.IsEnabled)
                {
                    ret.Add(h);
                }
            }
            return ret;
        }

        /// <summary>
        /// True only when in-app purchases are available and the pack id is in the purchased list,
        /// which LoadAll adds for paid, non-demo builds.
        /// </summary>
        public static bool IsAQACouponAvailable()
        {
            return (IAPHelper.IsIAPAvailable() &&
                    IsProductPurchased("aq2_ultimatepack_01"));
        }

        #endregion Items

        #region Leaderboard
        /// <summary>
        /// Scores a finished quest from its stats and clamps the result at zero. It submits only
        /// when a gamer service exists and the quest has a leaderboard, and returns the score
        /// either way.
        /// </summary>
        public static int CalculateAndSubmitLeaderboardScore(QuestSystemQuest quest, QuestStats stats)
        {
            // Example: 10 kills give 1000, and 500 damage done against 300 taken adds 4000. Gold
            // 300 at difficulty 3 adds 150, 2 items found add 200, 1 item used removes 100 and 4
            // spells remove 100. 60 turns add 1200, for 6350.
            int score = 0;

            // Accumulative
            score += stats.EnemiesKilled * 100;

            // Damage Ratio
            if (stats.DamageDone > stats.DamageTaken)
            {
                score += (stats.DamageDone - stats.DamageTaken) * 20;
            }

            // Gold by difficulty

            if (stats.LevelDifficulty > 0)
            {
                // A difficulty of 0 or less skips the gold term, so it never divides by zero.
                score += (int)(stats.GoldFound * 1.5f / stats.LevelDifficulty);
            }

            // Items found

            score += stats.ItemsFound * 100;

            // Penalty for not economy with resources

            score -= stats.ItemsUsed * 100;
            score -= stats.SpellsUsed * 25;
            
            // Bonus for few turns used

            if (stats.TotalTurns < 100)
            {
                // Fewer than 100 turns earns 30 per turn saved; 100 or more earns nothing and
                // carries no penalty.
                score += (100 - stats.TotalTurns) * 30;
            }

            // Not Score negativ

            if (score < 0)
            {
                score = 0;
            }

            // Submit the score

            if (XQContext.GamerService != null)
            {
                // Quest assosciated leaderboard ID(s)
                string leaderboardId = GetLeaderboardIdByQuest(quest.FileName);
                if (leaderboardId != null)
                {
                    // Submit Score
                    XQContext.GamerService.SaveUserScore(leaderboardId, score);
                }
            }

            // returns the leaderboard score
            return score;
        }

        /// <summary>
        /// Only these three arena quest file names map to leaderboards, by exact match; any other
        /// quest returns null, and no score is submitted.
        /// </summary>
        public static string GetLeaderboardIdByQuest(string questFileName)
        {
            if (questFileName == "Q036_TheGuildArena-Levels1-4")
            {
                return "LEADERBOARD_ID_ARENA_LEVELS_1_4";
            }
            else if (questFileName == "Q034_TheGuildArena-Levels4-7")
            {
                return "LEADERBOARD_ID_ARENA_LEVELS_4_7";
            }
            else if (questFileName == "Q035_TheGuildArena-Levels7-10")
            {
                return "LEADERBOARD_ID_ARENA_LEVELS_7_10";
            }
            return null;
        }
        #endregion Leaderboard

        #region Stats methods

        /// <summary>
        /// These stats methods target the active dungeon's stats and swallow every exception, so
        /// calls made with no slot, quest or dungeon active are silently ignored.
        /// </summary>
        public static void StatsIncreaseEnemiesKilled()
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.EnemiesKilled++;
            }
            catch { }
        }

        public static void StatsIncreaseDamageDone(int amount)
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.DamageDone += amount;
            }
            catch { }
        }

        public static void StatsIncreaseDamageTaken(int amount)
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.DamageTaken += amount;
            }
            catch { }
        }

        /// <summary>
        /// AssignPrizeForDungeonCompleted also calls this with the bonus gold, so GoldFound
        /// includes prize gold.
        /// </summary>
        public static void StatsIncreaseGoldAmount(int amount)
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.GoldFound += amount;
            }
            catch { }
        }

        public static void StatsIncreaseItemsFound()
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.ItemsFound++;
            }
            catch { }
        }

        public static void StatsIncreaseItemsUsed()
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.ItemsUsed++;
            }
            catch { }
        }

        public static void StatsIncreaseSpellsUsed()
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.SpellsUsed++;
            }
            catch { }
        }

        public static void StatsIncreaseTurns()
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.TotalTurns++;
            }
            catch { }
        }

        /// <summary>
        /// Overwrites instead of accumulating. Each dungeon starts from a clone of the quest stats
        /// and is copied back on confirmation, so the quest keeps the value from the last confirmed
        /// dungeon.
        /// </summary>
        public static void StatsSetLevelDifficulty(int difficulty)
        {
            try
            {
                Slot.CurrentQuestStatus.PlayingDungeonStatus.Stats.LevelDifficulty = difficulty;
            }
            catch { }
        }

        #endregion Stats methods
    }

    /// <summary>
    /// Rnd is created once, when the class is first used. System.Random is not thread-safe, so
    /// sharing it across threads needs outside locking.
    /// </summary>
    public class XQGameContext
    {
        public static Level Lvl;

        public static Random Rnd = new Random();

        /// <summary>
        /// Returns a new GUID in the default format: 36 characters, with hyphens.
        /// </summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
