/*
 * Keeps the game's achievement state in static fields and turns gameplay events into counters and
 * unlocks. Load reads two AES-encrypted XML files, one for the unlocked list and one for the
 * counters, from the "settings" folder through the platform storage engine. Each event method runs
 * mostly in single-player only, bumps a counter in Stats, compares it with a limit from
 * AchievementConsts, and passes the matching code to UnlockAchievment. That method adds the code
 * once to UnlockedAchievements, saves that list, and forwards the code to the gamer service. The
 * events also report progress to the service. Stats is written to storage only when SaveStats is
 * called.
 */
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Domain.Cards;

namespace Zenvodor.XQuest2Base.Engine.Achievements {
    public class AchievementContext {

        /// <summary>
        /// Storage folder shared by both persisted files.
        /// </summary>
        private const string PREF_FOLDER = "settings";
        /// <summary>
        /// File name for the encrypted list of unlocked achievements, read by Load and written by
        /// SaveAchievements.
        /// </summary>
        private const string PREF_ACHS_NAME = "xqacs";
        /// <summary>
        /// File name for the encrypted counters, read by Load and written by SaveStats.
        /// </summary>
        private const string PREF_STATS_NAME = "xqast";

        /// <summary>
        /// Each code appears at most once, because UnlockAchievment adds a code only when Contains
        /// finds no equal Achievement already in the list.
        /// </summary>
        public static List<Achievement> UnlockedAchievements;
        /// <summary>
        /// Running totals that the event methods compare against the limits in AchievementConsts.
        /// </summary>
        public static AchievementStats Stats;
        /// <summary>
        /// Set only when a code is added for the first time, so it keeps its value on repeat calls
        /// for a code that is already unlocked.
        /// </summary>
        public static Achievement LastUnlockedAchievement;

        /// <summary>
        /// Gives both collections non-null values so the event methods can run even if Load is
        /// never called.
        /// </summary>
        static AchievementContext()
        {
            Stats = new AchievementStats();
            UnlockedAchievements = new List<Achievement>();
        }

        public static void Load()
        {

            // Both fields are reset before reading, so if a file is missing or fails to load, that
            // part falls back to an empty list or a fresh AchievementStats.
            UnlockedAchievements = new List<Achievement>();
            Stats = new AchievementStats();

            // The two files sit in separate try blocks, so a corrupt achievements file does not
            // stop the stats file from loading.
            try {

                //Unlocked achievements
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_ACHS_NAME)) {
                    byte[] b = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_ACHS_NAME);

                    // The bytes on disk are encrypted XML and are decrypted before they are
                    // deserialized. SaveAchievements applies the reverse steps.
                    byte[] decr_xml = EncryptionHelper.DecryptFromBytes_Aes(b);
                    UnlockedAchievements = ObjectHelper<List<Achievement>>.XmlDeserialize(decr_xml);
                }
            }
            catch (Exception ex) {
                Cocos2D.CCLog.Log("Error loading achievemnts: " + ex);
            }

            try {

                //Achievements stats
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_STATS_NAME)) {
                    byte[] b = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_STATS_NAME);

                    byte[] decr_xml = EncryptionHelper.DecryptFromBytes_Aes(b);
                    Stats = ObjectHelper<AchievementStats>.XmlDeserialize(decr_xml);
                }
            }
            catch (Exception ex) {
                Cocos2D.CCLog.Log("Error loading achievemnts stats: " + ex);
            }
            
            // Deserialization can return null without throwing, so these checks keep the fields
            // non-null for every caller after Load.
            if (UnlockedAchievements == null) {
                UnlockedAchievements = new List<Achievement>();
            }
            if (Stats == null) {
                Stats = new AchievementStats();
            }

            // Init runs on each restored achievement, because deserialization yields objects that
            // have not been set up through this call.
            foreach (Achievement ach in UnlockedAchievements) {
                ach.Init();
            }
        }

        /// <summary>
        /// The list is serialized to XML, then encrypted, then written. Any exception is caught and
        /// dropped, so the caller gets no sign that the write failed.
        /// </summary>
        public static void SaveAchievements()
        {

            try
            {
                byte[] xmlByteArr = ObjectHelper<List<Achievement>>.XmlSerialize(UnlockedAchievements);
                byte[] encryptedXmlByteArr = EncryptionHelper.EncryptToBytes_Aes(xmlByteArr);

                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_ACHS_NAME, encryptedXmlByteArr);
            }
            catch { }
        }

        /// <summary>
        /// Same pipeline as SaveAchievements, applied to Stats. None of the event methods call it,
        /// so updated counters stay in memory until something else calls this.
        /// </summary>
        public static void SaveStats()
        {

            try
            {
                byte[] xmlByteArr = ObjectHelper<AchievementStats>.XmlSerialize(Stats);
                byte[] encryptedXmlByteArr = EncryptionHelper.EncryptToBytes_Aes(xmlByteArr);

                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_STATS_NAME, encryptedXmlByteArr);
            } catch { }
        }

        /// <summary>
        /// Adds the code locally at most once and saves the list only in that case. It reports to
        /// the gamer service on every call, including codes that are already unlocked.
        /// </summary>
        private static void UnlockAchievment(string code)
        {

            try
            {

                // List.Contains compares a new Achievement built from the code using Achievement's
                // Equals, so a match depends on how that type defines equality.
                if (!UnlockedAchievements.Contains(new Achievement(code)))
                {
                    LastUnlockedAchievement = new Achievement(code);
                    UnlockedAchievements.Add(LastUnlockedAchievement);
                    SaveAchievements();
                }

                // Runs even when the code was already unlocked. Once a counter has passed its
                // limit, every later event sends the unlock to the service again.
                ReportAchievementProgress(code);
            }
            catch { }
        }

        public static bool IsAchievementUnlocked(string code)
        {
            // Uses the same Contains check on a newly built instance as UnlockAchievment.
            return UnlockedAchievements.Contains(new Achievement(code));
        }

        //#################################################################################
        //#################################################################################
        //#################################################################################

        public static void EnemyKilled(Enemy enemy)
        {

            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // The type is checked in an else-if chain, so each kill counts toward at most
                    // one of goblin, undead or a single boss. The evoked and total counters are
                    // checked separately below.
                    XQConsts.EnemiesTypes enemy_type = enemy.EnemyType;

                    //Goblins
                    if ((enemy_type == XQConsts.EnemiesTypes.goblin_archer) ||
                        (enemy_type == XQConsts.EnemiesTypes.goblin_warrior))
                    {

                        // The counter is increased before the comparison, so the kill that reaches
                        // the limit unlocks the code. For example, when goblinKilled goes from 19
                        // to 20 it meets the low limit of 20. The high code needs 100.
                        Stats.goblinKilled++;

                        if (Stats.goblinKilled >= AchievementConsts.KILLED_GOBLIN_LOW_LIMIT)
                        {
                            UnlockAchievment(AchievementConsts.KILLED_GOBLIN_LOW_CODE);
                        }
                        if (Stats.goblinKilled >= AchievementConsts.KILLED_GOBLIN_HIGH_LIMIT)
                        {
                            UnlockAchievment(AchievementConsts.KILLED_GOBLIN_HIGH_CODE);
                        }

                        // Both the low and high codes get one step on every goblin kill, whether
                        // or not either has unlocked yet.
                        ReportAchievementProgress(AchievementConsts.KILLED_GOBLIN_LOW_CODE, 1);
                        ReportAchievementProgress(AchievementConsts.KILLED_GOBLIN_HIGH_CODE, 1);
                    }
                    //Undead
                    else if ((enemy_type == XQConsts.EnemiesTypes.skeleton_warrior) ||
                        (enemy_type == XQConsts.EnemiesTypes.zombie))
                    {

                        Stats.undeadKilled++;

                        if (Stats.undeadKilled >= AchievementConsts.KILLED_UNDEAD_LOW_LIMIT)
                        {
                            UnlockAchievment(AchievementConsts.KILLED_UNDEAD_LOW_CODE);
                        }
                        if (Stats.undeadKilled >= AchievementConsts.KILLED_UNDEAD_HIGH_LIMIT)
                        {
                            UnlockAchievment(AchievementConsts.KILLED_UNDEAD_HIGH_CODE);
                        }

                        ReportAchievementProgress(AchievementConsts.KILLED_UNDEAD_LOW_CODE, 1);
                        ReportAchievementProgress(AchievementConsts.KILLED_UNDEAD_HIGH_CODE, 1);
                    }

                    //Bosses
                    //Undead
                    else if ((enemy_type == XQConsts.EnemiesTypes.boss_skeleton)) {
                        UnlockAchievment(AchievementConsts.KILLED_BOSS_1_CODE);
                    }
                    else if ((enemy_type == XQConsts.EnemiesTypes.boss_skorpio)) {
                        UnlockAchievment(AchievementConsts.KILLED_BOSS_2_CODE);
                    }
                    //Dragon
                    else if ((enemy_type == XQConsts.EnemiesTypes.boss_dragon)) {
                        UnlockAchievment(AchievementConsts.KILLED_BOSS_3_CODE);
                    }
                    //Dark Knight
                    else if ((enemy_type == XQConsts.EnemiesTypes.boss_dark_knight)) {
                        UnlockAchievment(AchievementConsts.KILLED_BOSS_4_CODE);
                    }

                    //Evoked
                    if (!string.IsNullOrEmpty(enemy.EvokerCharId))
                    {

                        Stats.evokedCreaturesKilled++;

                        if (Stats.evokedCreaturesKilled >= AchievementConsts.KILLED_EVOKED_LIMIT)
                        {
                            UnlockAchievment(AchievementConsts.KILLED_EVOKED_CODE);
                        }

                        ReportAchievementProgress(AchievementConsts.KILLED_EVOKED_CODE, 1);
                    }

                    // Every single-player kill, bosses included, adds to the overall total.
                    Stats.creaturesKilled++;

                    if (Stats.creaturesKilled >= AchievementConsts.KILLED_CREATURES_LOW_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.KILLED_CREATURES_LOW_CODE);
                    }

                    if (Stats.creaturesKilled >= AchievementConsts.KILLED_CREATURES_HIGH_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.KILLED_CREATURES_HIGH_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.KILLED_CREATURES_LOW_CODE, 1);
                    ReportAchievementProgress(AchievementConsts.KILLED_CREATURES_HIGH_CODE, 1);
                }
            }
            catch { }
        }

        public static void DiceRolled()
        {

            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {
                    Stats.diceRolled++;

                    if (Stats.diceRolled >= AchievementConsts.DICE_ROLLED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.DICE_ROLLED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.DICE_ROLLED_CODE, 1);
                }
            }
            catch { }
        }

        public static void EquipmentPurchased(GameCardEquipment equipment)
        {
            try {
                //SinglePlay only
                if (XQContext.IsSinglePlay) {
                    // Spell purchases add to the same totalGoldSpent, so the 100000 limit is
                    // reached by equipment and spells together.
                    Stats.totalGoldSpent += equipment.GoldCost;

                    if (Stats.totalGoldSpent >= AchievementConsts.GOLD_SPENT_LIMIT) {
                        UnlockAchievment(AchievementConsts.GOLD_SPENT_CODE);
                    }

                    // purchasedEquipments can be null, for example after it is restored from a
                    // stats file, so it is created before first use.
                    if (Stats.purchasedEquipments == null) {
                        Stats.purchasedEquipments = new List<XQConsts.EquipCardTypes>();
                    }

                    // Only distinct equipment types are stored, so buying the same type twice adds
                    // its gold twice but adds the type once. The types code unlocks when 25
                    // distinct types have been bought.
                    if (!Stats.purchasedEquipments.Contains(equipment.EquipmentType)) {
                        Stats.purchasedEquipments.Add(equipment.EquipmentType);
                    }

                    if (Stats.purchasedEquipments.Count >= AchievementConsts.PURCHASED_EQUIPS_TYPES_LIMIT) {
                        UnlockAchievment(AchievementConsts.PURCHASED_EQUIPS_TYPES_CODE);
                    }

                    // Only gold is reported as service progress. The distinct-types achievement is
                    // sent only through UnlockAchievment.
                    ReportAchievementProgress(AchievementConsts.GOLD_SPENT_CODE, equipment.GoldCost);

                }
            } catch { }
        }

        public static void SpellPurchased(GameCardSpell spell)
        {
            try {
                //SinglePlay only
                if (XQContext.IsSinglePlay) {
                    // Shares totalGoldSpent with EquipmentPurchased. Spending 60000 on equipment
                    // and then 40000 on spells reaches the limit.
                    Stats.totalGoldSpent += spell.GoldCost;

                    if (Stats.totalGoldSpent >= AchievementConsts.GOLD_SPENT_LIMIT) {
                        UnlockAchievment(AchievementConsts.GOLD_SPENT_CODE);
                    }

                    // Same lazy creation as purchasedEquipments, for a list that can be null.
                    if (Stats.purchasedSpells == null) {
                        Stats.purchasedSpells = new List<XQConsts.SpellCardTypes>();
                    }

                    if (!Stats.purchasedSpells.Contains(spell.SpellType)) {
                        Stats.purchasedSpells.Add(spell.SpellType);
                    }

                    // The spell-types code unlocks once 10 distinct spell types have been bought.
                    if (Stats.purchasedSpells.Count >= AchievementConsts.PURCHASED_SPELLS_TYPES_LIMIT) {
                        UnlockAchievment(AchievementConsts.PURCHASED_SPELLS_TYPES_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.GOLD_SPENT_CODE, spell.GoldCost);

                }
            } catch { }
        }

        public static void IAPPurchased()
        {
            try {
                // This unlock has no single-player check, so it applies in every mode.
                UnlockAchievment(AchievementConsts.PURCHASED_IAP_ITEM_CODE);
            } catch { }
        }

        public static void EquipmentSold(GameCardEquipment equipment)
        {
            try {
                //SinglePlay only
                if (XQContext.IsSinglePlay) {
                    // Equipment and spell sales add to one shared total. GetSellCost is called
                    // again for the progress report, so the two calls are expected to return the
                    // same amount.
                    Stats.totalGoldFromSales += equipment.GetSellCost();

                    if (Stats.totalGoldFromSales >= AchievementConsts.GOLD_FROM_SALES_LIMIT) {
                        UnlockAchievment(AchievementConsts.GOLD_FROM_SALES_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.GOLD_FROM_SALES_CODE, equipment.GetSellCost());

                }
            } catch { }
        }

        public static void SpellSold(GameCardSpell spell)
        {
            try {
                //SinglePlay only
                if (XQContext.IsSinglePlay) {
                    // Adds to the same totalGoldFromSales as EquipmentSold, toward the 50000
                    // limit.
                    Stats.totalGoldFromSales += spell.GetSellCost();

                    if (Stats.totalGoldFromSales >= AchievementConsts.GOLD_FROM_SALES_LIMIT) {
                        UnlockAchievment(AchievementConsts.GOLD_FROM_SALES_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.GOLD_FROM_SALES_CODE, spell.GetSellCost());

                }
            } catch { }
        }

        public static void QuestCompleted(QuestStatus questStatus, int gameMode, List<Hero> playerHeroes)
        {

            try
            {
                //SinglePlay only
                //And Not Intro Quest :)
                if (XQContext.IsSinglePlay && 
                    (!questStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest")))
                {
                    //Primary quest
                    if (questStatus.Quest.QuestType == XQConsts.QuestTypes.Primary)
                    {
                        // gameMode 1 selects the hardcore codes. Any other value selects the
                        // normal ones.
                        if (gameMode == 1)
                        {
                            UnlockAchievment(AchievementConsts.QUEST_COMPLETE_PRIMARY_HC_CODE);
                        }
                        else
                        {
                            UnlockAchievment(AchievementConsts.QUEST_COMPLETE_PRIMARY_CODE);
                        }
                    }
                    //Side quest
                    else if (questStatus.Quest.QuestType == XQConsts.QuestTypes.Side)
                    {
                        // Side quests keep separate counters per mode, each with a limit of 10. So
                        // 6 hardcore plus 4 normal completions unlock neither code.
                        if (gameMode == 1) {
                            Stats.questSideHardcoreCompleted++;

                            if (Stats.questSideHardcoreCompleted >= AchievementConsts.QUEST_COMPLETE_SIDES_LIMIT) {
                                UnlockAchievment(AchievementConsts.QUEST_COMPLETE_SIDES_HC_CODE);
                            }

                            ReportAchievementProgress(AchievementConsts.QUEST_COMPLETE_SIDES_HC_CODE, 1);
                        }
                        else {
                            Stats.questSideCompleted++;

                            if (Stats.questSideCompleted >= AchievementConsts.QUEST_COMPLETE_SIDES_LIMIT) {
                                UnlockAchievment(AchievementConsts.QUEST_COMPLETE_SIDES_CODE);
                            }

                            ReportAchievementProgress(AchievementConsts.QUEST_COMPLETE_SIDES_CODE, 1);
                        }
                    }
                }
            }
            catch { }

        }

        public static void DungeonCompleted(QuestStatus questStatus, DungeonStatus dungeonStatus)
        {

            try
            {
                //SinglePlay only
                //And Not Intro Quest :)
                if (XQContext.IsSinglePlay && 
                    (!questStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest")))
                {

                    // Any single-player dungeon outside the intro quest unlocks this code. No
                    // count or dungeon identity is recorded.
                    UnlockAchievment(AchievementConsts.DUNGEON_COMPLETE_CODE);

                }
            }
            catch { }

        }

        public static void TrapDiscovered()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Counter, limit check and one-step progress report follow the same pattern as
                    // the other single-event counters. This one has a limit of 200.
                    Stats.trapsDiscovered++;

                    if (Stats.trapsDiscovered >= AchievementConsts.TRAPS_DISCOVERED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.TRAPS_DISCOVERED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.TRAPS_DISCOVERED_CODE, 1);
                }
            }
            catch { }
        }

        public static void TrapArmed()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Same pattern with a limit of 50 armed traps.
                    Stats.trapsArmed++;

                    if (Stats.trapsArmed >= AchievementConsts.TRAPS_ARMED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.TRAPS_ARMED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.TRAPS_ARMED_CODE, 1);
                }
            }
            catch { }
        }

        public static void TrapDisarmed()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Same pattern with a limit of 100 disarmed traps.
                    Stats.trapsDisarmed++;

                    if (Stats.trapsDisarmed >= AchievementConsts.TRAPS_DISARMED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.TRAPS_DISARMED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.TRAPS_DISARMED_CODE, 1);
                }
            }
            catch { }
        }

        public static void SpellCasted()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Same pattern with a limit of 200 casts.
                    Stats.spellsCasted++;

                    if (Stats.spellsCasted >= AchievementConsts.SPELLS_CASTED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.SPELLS_CASTED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.SPELLS_CASTED_CODE, 1);
                }
            }
            catch { }
        }

        //Adds for searches

        public static void GoldFound(int goldAmount)
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Adds the amount found rather than 1, and reports that same amount as
                    // progress. For example, finds of 4000 and 6000 together reach the 10000
                    // limit.
                    Stats.totalGoldFromSearch += goldAmount;

                    if (Stats.totalGoldFromSearch >= AchievementConsts.GOLD_FOUND_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.GOLD_FOUND_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.GOLD_FOUND_CODE, goldAmount);
                }
            }
            catch { }
        }

        public static void ItemSearched()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // One step per search, toward a limit of 150.
                    Stats.itemsSearched++;

                    if (Stats.itemsSearched >= AchievementConsts.ITEMS_SEARCHED_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.ITEMS_SEARCHED_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.ITEMS_SEARCHED_CODE, 1);
                }
            }
            catch { }
        }

        public static void EmptyItemFound()
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // One step per empty find, toward a limit of 100. This counter is separate
                    // from itemsSearched.
                    Stats.itemsEmptyFound++;

                    if (Stats.itemsEmptyFound >= AchievementConsts.ITEMS_EMPTY_FOUND_LIMIT)
                    {
                        UnlockAchievment(AchievementConsts.ITEMS_EMPTY_FOUND_CODE);
                    }

                    ReportAchievementProgress(AchievementConsts.ITEMS_EMPTY_FOUND_CODE, 1);
                }
            }
            catch { }
        }

        public static void HeroLevelIncreased(Hero hero)
        {
            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {
                    // The checks are not exclusive, so a hero who goes straight to level 10
                    // unlocks the level 2, 5 and 10 codes in one call. These achievements keep no
                    // counter and send no progress report.
                    if (hero.CharLevel >= 2)
                    {
                        UnlockAchievment(AchievementConsts.REACHED_HERO_LEVEL_2_CODE);
                    }
                    if (hero.CharLevel >= 5)
                    {
                        UnlockAchievment(AchievementConsts.REACHED_HERO_LEVEL_5_CODE);
                    }
                    if (hero.CharLevel >= 10)
                    {
                        UnlockAchievment(AchievementConsts.REACHED_HERO_LEVEL_10_CODE);
                    }
                }
            }
            catch { }
        }

        public static void ArcaneItemFound(RuneStatus runeStatus)
        {

            try
            {
                //SinglePlay only
                if (XQContext.IsSinglePlay)
                {

                    // Keeps the largest rune count seen so far. The unlock checks below use the
                    // current count, not this stored maximum.
                    if (runeStatus.Runes.Count > Stats.maxArcaneItemsFound)
                    {
                        Stats.maxArcaneItemsFound = runeStatus.Runes.Count;
                    }

                    // Thresholds of 1 and 15 runes are written here as literals and are not taken
                    // from AchievementConsts.
                    if (runeStatus.Runes.Count >= 1)
                    {
                        UnlockAchievment(AchievementConsts.FOUND_ARCANE_1_CODE);
                    }
                    if (runeStatus.Runes.Count >= 15)
                    {
                        UnlockAchievment(AchievementConsts.FOUND_ARCANE_15_CODE);
                    }
                }
            }
            catch { }
        }

        //Service Methods

        private static void ReportAchievementProgress(string achievementCode)
        {
            try
            {
                // With no gamer service set, the unlock is skipped quietly. The local list in
                // UnlockedAchievements is still updated by the caller.
                if (XQContext.GamerService != null)
                {
                    XQContext.GamerService.UnlockAchievement(achievementCode);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends an increment of the given size for a code. Callers pass 1 per event or a gold
        /// amount.
        /// </summary>
        private static void ReportAchievementProgress(string achievementCode, int progress)
        {
            try
            {
                // Same null guard as the one-argument overload. Exceptions from the service are
                // caught and dropped so gameplay continues.
                if (XQContext.GamerService != null)
                {
                    XQContext.GamerService.IncrementAchievement(achievementCode, progress);
                }
            }
            catch { }
        }

    }
}
