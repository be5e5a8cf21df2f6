/*
 * Serves localized interface text as static string properties, each fetched on demand from one
 * shared ResourceManager that is built the first time any text is read. Every property passes its
 * own name as the lookup key together with the optional Culture override. The path runs from
 * property getter to the ResourceManager getter to GetString, which searches the chosen culture,
 * then its parents, then the neutral resources in this assembly. The only state is the two static
 * fields, the cached manager and the culture override, and all callers and threads share them. No
 * call order is required, because the first read creates the manager.
 */
namespace Zenvodor.XQuest2Base.Res.Strings {
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // tramite uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class XRes {
        /// <summary>
        /// Cache for the manager behind every lookup; it stays null until the first read of
        /// ResourceManager, directly or through any string property, and is then reused for the
        /// life of the process, since nothing here resets it.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override shared by all lookups on all threads. While it is null, which is its
        /// initial value, each GetString call resolves text against the calling thread's
        /// CurrentUICulture instead.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal and empty, so code outside this assembly cannot create
        /// instances, and none are needed because every member is static; the attribute silences
        /// the analysis warning about it never being called.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal XRes() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache usata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            // The first read builds the manager and later reads return the same instance. There is
            // no lock, so two threads racing on the very first read may each build one, and one
            // assignment overwrites the other. Both are built with the same base name and
            // assembly, so either gives the same lookups.
            get {
                // ReferenceEquals compares references directly, so no equality operator overload
                // takes part in this null check.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest name of the embedded resources; if it
                    // did not, construction would still succeed and GetString would throw
                    // MissingManifestResourceException on the first lookup instead. Passing this
                    // class's assembly makes it the home of the neutral resources and the point
                    // from which culture satellite assemblies are probed.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Zenvodor.XQuest2Base.Res.Strings.XRes", typeof(XRes).Assembly);
                    resourceMan = temp;
                }
                // Every call after the first returns the cached instance, so all string properties
                // share one manager and its per-culture resource caches.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            // Returns whatever was last assigned, or null if nothing was, which is the state in
            // which lookups follow the calling thread's UI culture.
            get {
                return resourceCulture;
            }
            // No validation is done: any CultureInfo, or null, is accepted and takes effect on the
            // next lookup from any thread. Text already fetched is not refreshed, so text shows
            // the new language only once its property is read again. Example: after Culture is set
            // to it-IT, a read of stdOK tries it-IT resources, then it, then the neutral
            // resources.
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each string property from here on repeats one pattern: its key literal equals the
        /// property name and is looked up with the shared culture override. GetString returns null
        /// when neither the chosen culture, its parents nor the neutral resources hold the key, so
        /// a caller can receive null rather than an exception.
        /// </summary>
        public static string achievementsTitle {
            get {
                return ResourceManager.GetString("achievementsTitle", resourceCulture);
            }
        }
        
        public static string achShareSaved {
            get {
                return ResourceManager.GetString("achShareSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// A shared prefix such as aqa means nothing to ResourceManager, which keeps a flat table
        /// from name to value; the prefix only groups names for readers, and a renamed key must be
        /// renamed identically in the resource file.
        /// </summary>
        public static string aqaDownload {
            get {
                return ResourceManager.GetString("aqaDownload", resourceCulture);
            }
        }
        
        public static string aqaError {
            get {
                return ResourceManager.GetString("aqaError", resourceCulture);
            }
        }
        
        public static string aqaGetCoupon {
            get {
                return ResourceManager.GetString("aqaGetCoupon", resourceCulture);
            }
        }
        
        public static string aqaPleaseWait {
            get {
                return ResourceManager.GetString("aqaPleaseWait", resourceCulture);
            }
        }
        
        public static string aqaPromptCoupon {
            get {
                return ResourceManager.GetString("aqaPromptCoupon", resourceCulture);
            }
        }
        
        public static string aqaPromptNoCoupon {
            get {
                return ResourceManager.GetString("aqaPromptNoCoupon", resourceCulture);
            }
        }
        
        public static string aqaYourCoupon {
            get {
                return ResourceManager.GetString("aqaYourCoupon", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookups are case-sensitive here because the manager's IgnoreCase is left at its default
        /// of false, so the key literal and the resource entry must agree letter for letter,
        /// cityTower included.
        /// </summary>
        public static string cityArchmage {
            get {
                return ResourceManager.GetString("cityArchmage", resourceCulture);
            }
        }
        
        public static string cityBackButton {
            get {
                return ResourceManager.GetString("cityBackButton", resourceCulture);
            }
        }
        
        public static string cityBlacksmith {
            get {
                return ResourceManager.GetString("cityBlacksmith", resourceCulture);
            }
        }
        
        public static string cityHeroes {
            get {
                return ResourceManager.GetString("cityHeroes", resourceCulture);
            }
        }
        
        public static string cityLeaderboardRequirementFailed {
            get {
                return ResourceManager.GetString("cityLeaderboardRequirementFailed", resourceCulture);
            }
        }
        
        public static string cityPurchaseGameConfirm {
            get {
                return ResourceManager.GetString("cityPurchaseGameConfirm", resourceCulture);
            }
        }
        
        public static string cityQuestCompleted {
            get {
                return ResourceManager.GetString("cityQuestCompleted", resourceCulture);
            }
        }
        
        public static string cityQuests {
            get {
                return ResourceManager.GetString("cityQuests", resourceCulture);
            }
        }
        
        public static string cityTower {
            get {
                return ResourceManager.GetString("cityTower", resourceCulture);
            }
        }
        
        /// <summary>
        /// A culture that has its own resources but lacks one of these keys falls back to its
        /// parent culture and then to the neutral resources. A partly translated language therefore
        /// shows neutral text for the missing entries rather than null.
        /// </summary>
        public static string couponAlreadyUsed {
            get {
                return ResourceManager.GetString("couponAlreadyUsed", resourceCulture);
            }
        }
        
        public static string couponAppVersionOld {
            get {
                return ResourceManager.GetString("couponAppVersionOld", resourceCulture);
            }
        }
        
        public static string couponConfirm {
            get {
                return ResourceManager.GetString("couponConfirm", resourceCulture);
            }
        }
        
        public static string couponExpired {
            get {
                return ResourceManager.GetString("couponExpired", resourceCulture);
            }
        }
        
        public static string couponInputTitle {
            get {
                return ResourceManager.GetString("couponInputTitle", resourceCulture);
            }
        }
        
        public static string couponNeedSlot {
            get {
                return ResourceManager.GetString("couponNeedSlot", resourceCulture);
            }
        }
        
        public static string couponNotFound {
            get {
                return ResourceManager.GetString("couponNotFound", resourceCulture);
            }
        }
        
        public static string couponWait {
            get {
                return ResourceManager.GetString("couponWait", resourceCulture);
            }
        }
        
        /// <summary>
        /// GetString throws InvalidOperationException when the named entry exists but holds
        /// something other than a string, so each of these keys must stay a plain string entry in
        /// the resource file.
        /// </summary>
        public static string endGameText {
            get {
                return ResourceManager.GetString("endGameText", resourceCulture);
            }
        }
        
        public static string endGameTitle {
            get {
                return ResourceManager.GetString("endGameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscores are ordinary characters to the lookup, so these literals must keep them
        /// exactly as the property names do; because each literal equals its property name, every
        /// key here is also a valid C# identifier.
        /// </summary>
        public static string enemy_abomination {
            get {
                return ResourceManager.GetString("enemy_abomination", resourceCulture);
            }
        }
        
        public static string enemy_boss_dark_knight {
            get {
                return ResourceManager.GetString("enemy_boss_dark_knight", resourceCulture);
            }
        }
        
        public static string enemy_boss_dragon {
            get {
                return ResourceManager.GetString("enemy_boss_dragon", resourceCulture);
            }
        }
        
        public static string enemy_boss_skeleton {
            get {
                return ResourceManager.GetString("enemy_boss_skeleton", resourceCulture);
            }
        }
        
        public static string enemy_boss_skorpio {
            get {
                return ResourceManager.GetString("enemy_boss_skorpio", resourceCulture);
            }
        }
        
        public static string enemy_burgbear {
            get {
                return ResourceManager.GetString("enemy_burgbear", resourceCulture);
            }
        }
        
        public static string enemy_chaos_warrior {
            get {
                return ResourceManager.GetString("enemy_chaos_warrior", resourceCulture);
            }
        }
        
        public static string enemy_cyclop {
            get {
                return ResourceManager.GetString("enemy_cyclop", resourceCulture);
            }
        }
        
        public static string enemy_devourer {
            get {
                return ResourceManager.GetString("enemy_devourer", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each enemy name is fetched by its own fixed key, and nothing here maps an enemy kind to
        /// a key at runtime. Adding an enemy name therefore needs both a resource entry and a
        /// property shaped like these.
        /// </summary>
        public static string enemy_evo_golem {
            get {
                return ResourceManager.GetString("enemy_evo_golem", resourceCulture);
            }
        }
        
        public static string enemy_evo_minotaur {
            get {
                return ResourceManager.GetString("enemy_evo_minotaur", resourceCulture);
            }
        }
        
        public static string enemy_gnoll {
            get {
                return ResourceManager.GetString("enemy_gnoll", resourceCulture);
            }
        }
        
        public static string enemy_goblin_archer {
            get {
                return ResourceManager.GetString("enemy_goblin_archer", resourceCulture);
            }
        }
        
        public static string enemy_goblin_warrior {
            get {
                return ResourceManager.GetString("enemy_goblin_warrior", resourceCulture);
            }
        }
        
        public static string enemy_necromancer {
            get {
                return ResourceManager.GetString("enemy_necromancer", resourceCulture);
            }
        }
        
        public static string enemy_ogre {
            get {
                return ResourceManager.GetString("enemy_ogre", resourceCulture);
            }
        }
        
        public static string enemy_orc_warrior {
            get {
                return ResourceManager.GetString("enemy_orc_warrior", resourceCulture);
            }
        }
        
        public static string enemy_orc_wizard {
            get {
                return ResourceManager.GetString("enemy_orc_wizard", resourceCulture);
            }
        }
        
        public static string enemy_skeleton_warrior {
            get {
                return ResourceManager.GetString("enemy_skeleton_warrior", resourceCulture);
            }
        }
        
        public static string enemy_vampire {
            get {
                return ResourceManager.GetString("enemy_vampire", resourceCulture);
            }
        }
        
        public static string enemy_zombie {
            get {
                return ResourceManager.GetString("enemy_zombie", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three equipment titles are separate entries, as are the matching three spells titles
        /// further down. No single resource serves several of them, so each must be translated on
        /// its own.
        /// </summary>
        public static string equipmentTitleInventory {
            get {
                return ResourceManager.GetString("equipmentTitleInventory", resourceCulture);
            }
        }
        
        public static string equipmentTitleMarket {
            get {
                return ResourceManager.GetString("equipmentTitleMarket", resourceCulture);
            }
        }
        
        public static string equipmentTitleSell {
            get {
                return ResourceManager.GetString("equipmentTitleSell", resourceCulture);
            }
        }
        
        /// <summary>
        /// No getter caches its result, and every read goes back to GetString. After the first
        /// lookup for a culture, the manager reuses that culture's loaded resource set, so later
        /// reads cost a table lookup rather than a fresh load.
        /// </summary>
        public static string gameAbandonDungeonConfirm {
            get {
                return ResourceManager.GetString("gameAbandonDungeonConfirm", resourceCulture);
            }
        }
        
        public static string gameActionEndTurn {
            get {
                return ResourceManager.GetString("gameActionEndTurn", resourceCulture);
            }
        }
        
        public static string gameActionFastSpeed {
            get {
                return ResourceManager.GetString("gameActionFastSpeed", resourceCulture);
            }
        }
        
        public static string gameActionFollow {
            get {
                return ResourceManager.GetString("gameActionFollow", resourceCulture);
            }
        }
        
        public static string gameActionInventory {
            get {
                return ResourceManager.GetString("gameActionInventory", resourceCulture);
            }
        }
        
        public static string gameActionNextHero {
            get {
                return ResourceManager.GetString("gameActionNextHero", resourceCulture);
            }
        }
        
        public static string gameActionSearch {
            get {
                return ResourceManager.GetString("gameActionSearch", resourceCulture);
            }
        }
        
        public static string gameActionSpells {
            get {
                return ResourceManager.GetString("gameActionSpells", resourceCulture);
            }
        }
        
        public static string gameAttackTotal {
            get {
                return ResourceManager.GetString("gameAttackTotal", resourceCulture);
            }
        }
        
        public static string gameBackToQuestHub {
            get {
                return ResourceManager.GetString("gameBackToQuestHub", resourceCulture);
            }
        }
        
        public static string gameCpuTurn {
            get {
                return ResourceManager.GetString("gameCpuTurn", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three disarm result texts are separate keys, and this class holds no logic for
        /// picking among them; the caller decides which outcome text to read.
        /// </summary>
        public static string gameDisarmResultDisarmed {
            get {
                return ResourceManager.GetString("gameDisarmResultDisarmed", resourceCulture);
            }
        }
        
        public static string gameDisarmResultExploded {
            get {
                return ResourceManager.GetString("gameDisarmResultExploded", resourceCulture);
            }
        }
        
        public static string gameDisarmResultNothing {
            get {
                return ResourceManager.GetString("gameDisarmResultNothing", resourceCulture);
            }
        }
        
        public static string gameDisarmTrap {
            get {
                return ResourceManager.GetString("gameDisarmTrap", resourceCulture);
            }
        }

        public static string gameEffectStunned {
            get {
                return ResourceManager.GetString("gameEffectStunned", resourceCulture);
            }
        }
        
        public static string gameEffectTrap {
            get {
                return ResourceManager.GetString("gameEffectTrap", resourceCulture);
            }
        }
        
        public static string gameInventoryFull {
            get {
                return ResourceManager.GetString("gameInventoryFull", resourceCulture);
            }
        }
        
        public static string gameInventoryFullPass {
            get {
                return ResourceManager.GetString("gameInventoryFullPass", resourceCulture);
            }
        }
        
        /// <summary>
        /// Values come back exactly as stored, without trimming or formatting. If an entry contains
        /// composite-format placeholders, filling them is left to the caller.
        /// </summary>
        public static string gameLevelBoss {
            get {
                return ResourceManager.GetString("gameLevelBoss", resourceCulture);
            }
        }
        
        public static string gameLevelCompleted {
            get {
                return ResourceManager.GetString("gameLevelCompleted", resourceCulture);
            }
        }
        
        public static string gameLevelCompletedGold {
            get {
                return ResourceManager.GetString("gameLevelCompletedGold", resourceCulture);
            }
        }
        
        public static string gameLevelFailed {
            get {
                return ResourceManager.GetString("gameLevelFailed", resourceCulture);
            }
        }
        
        public static string gameLoading {
            get {
                return ResourceManager.GetString("gameLoading", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each pause menu label needs its own entry in every culture meant to show it. A culture
        /// missing one gets the neutral text, which can put two languages on the same menu.
        /// </summary>
        public static string gameMenuAbandonDungeon {
            get {
                return ResourceManager.GetString("gameMenuAbandonDungeon", resourceCulture);
            }
        }
        
        public static string gameMenuExitWithoutSave {
            get {
                return ResourceManager.GetString("gameMenuExitWithoutSave", resourceCulture);
            }
        }
        
        public static string gameMenuPaused {
            get {
                return ResourceManager.GetString("gameMenuPaused", resourceCulture);
            }
        }
        
        public static string gameMenuResume {
            get {
                return ResourceManager.GetString("gameMenuResume", resourceCulture);
            }
        }
        
        public static string gameMenuSaveAndExit {
            get {
                return ResourceManager.GetString("gameMenuSaveAndExit", resourceCulture);
            }
        }
        
        public static string gameNoRoomEvoked {
            get {
                return ResourceManager.GetString("gameNoRoomEvoked", resourceCulture);
            }
        }
        
        public static string gameNoSpellTargets {
            get {
                return ResourceManager.GetString("gameNoSpellTargets", resourceCulture);
            }
        }
        
        public static string gamePlayerTurn {
            get {
                return ResourceManager.GetString("gamePlayerTurn", resourceCulture);
            }
        }
        
        public static string gameReloadLastSave {
            get {
                return ResourceManager.GetString("gameReloadLastSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// Because each property only forwards to GetString, any thread may read these keys:
        /// ResourceManager lookups are thread-safe, and the only shared state here is the cached
        /// manager and the culture override.
        /// </summary>
        public static string gameResultAssists {
            get {
                return ResourceManager.GetString("gameResultAssists", resourceCulture);
            }
        }
        
        public static string gameResultKills {
            get {
                return ResourceManager.GetString("gameResultKills", resourceCulture);
            }
        }
        
        public static string gameResultLevel {
            get {
                return ResourceManager.GetString("gameResultLevel", resourceCulture);
            }
        }
        
        public static string gameResultXP {
            get {
                return ResourceManager.GetString("gameResultXP", resourceCulture);
            }
        }
        
        public static string gameSaveInGame {
            get {
                return ResourceManager.GetString("gameSaveInGame", resourceCulture);
            }
        }
        
        public static string gameSaveMapScreen {
            get {
                return ResourceManager.GetString("gameSaveMapScreen", resourceCulture);
            }
        }
        
        /// <summary>
        /// Removing an entry from the resource file without regenerating this class still compiles,
        /// but the matching property then yields null at runtime; removing a property instead
        /// breaks every caller at compile time.
        /// </summary>
        public static string gameSavesLeft {
            get {
                return ResourceManager.GetString("gameSavesLeft", resourceCulture);
            }
        }
        
        public static string gameSpellEffect {
            get {
                return ResourceManager.GetString("gameSpellEffect", resourceCulture);
            }
        }
        
        public static string gameStartEnter {
            get {
                return ResourceManager.GetString("gameStartEnter", resourceCulture);
            }
        }
        
        public static string gameStartTap {
            get {
                return ResourceManager.GetString("gameStartTap", resourceCulture);
            }
        }
        
        public static string gameToastTarget {
            get {
                return ResourceManager.GetString("gameToastTarget", resourceCulture);
            }
        }
        
        public static string gameTurnsLeft {
            get {
                return ResourceManager.GetString("gameTurnsLeft", resourceCulture);
            }
        }
        
        public static string gameWaitCharsMoving {
            get {
                return ResourceManager.GetString("gameWaitCharsMoving", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading any property before anything else, these help titles included, creates the
        /// ResourceManager, so whichever text is read first pays the setup cost.
        /// </summary>
        public static string helpSubtitle {
            get {
                return ResourceManager.GetString("helpSubtitle", resourceCulture);
            }
        }
        
        public static string helpTitle {
            get {
                return ResourceManager.GetString("helpTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup matches whole key names and never prefixes, so heroesHubSpells and the
        /// heroLevel entries below are unrelated despite their shared start.
        /// </summary>
        public static string heroesHubEquipment {
            get {
                return ResourceManager.GetString("heroesHubEquipment", resourceCulture);
            }
        }
        
        public static string heroesHubIAPConfirm {
            get {
                return ResourceManager.GetString("heroesHubIAPConfirm", resourceCulture);
            }
        }
        
        public static string heroesHubSpells {
            get {
                return ResourceManager.GetString("heroesHubSpells", resourceCulture);
            }
        }
        
        public static string heroesHubStatistics {
            get {
                return ResourceManager.GetString("heroesHubStatistics", resourceCulture);
            }
        }
        
        public static string heroesPurchaseGameConfirm {
            get {
                return ResourceManager.GetString("heroesPurchaseGameConfirm", resourceCulture);
            }
        }
        
        public static string heroLevelBetterStats {
            get {
                return ResourceManager.GetString("heroLevelBetterStats", resourceCulture);
            }
        }
        
        public static string heroLevelImprovedAbility {
            get {
                return ResourceManager.GetString("heroLevelImprovedAbility", resourceCulture);
            }
        }
        
        public static string heroLevelIncreaseMagicSlots {
            get {
                return ResourceManager.GetString("heroLevelIncreaseMagicSlots", resourceCulture);
            }
        }
        
        /// <summary>
        /// The heroRace and heroType sets below name the same eight kinds under separate keys. They
        /// are looked up independently, so matching wording in both sets has to be maintained in
        /// two places.
        /// </summary>
        public static string heroRaceAssassin {
            get {
                return ResourceManager.GetString("heroRaceAssassin", resourceCulture);
            }
        }
        
        public static string heroRaceCleric {
            get {
                return ResourceManager.GetString("heroRaceCleric", resourceCulture);
            }
        }
        
        public static string heroRaceDwarf {
            get {
                return ResourceManager.GetString("heroRaceDwarf", resourceCulture);
            }
        }
        
        public static string heroRaceElf {
            get {
                return ResourceManager.GetString("heroRaceElf", resourceCulture);
            }
        }
        
        public static string heroRaceEvoker {
            get {
                return ResourceManager.GetString("heroRaceEvoker", resourceCulture);
            }
        }
        
        public static string heroRaceRanger {
            get {
                return ResourceManager.GetString("heroRaceRanger", resourceCulture);
            }
        }
        
        public static string heroRaceWarrior {
            get {
                return ResourceManager.GetString("heroRaceWarrior", resourceCulture);
            }
        }
        
        public static string heroRaceWizard {
            get {
                return ResourceManager.GetString("heroRaceWizard", resourceCulture);
            }
        }
        
        public static string heroStatLevel {
            get {
                return ResourceManager.GetString("heroStatLevel", resourceCulture);
            }
        }
        
        public static string heroStatXP {
            get {
                return ResourceManager.GetString("heroStatXP", resourceCulture);
            }
        }
        
        /// <summary>
        /// While Culture is null, two threads with different UI cultures get these names in their
        /// own languages from the same getter, because the culture is resolved on each call from
        /// the calling thread.
        /// </summary>
        public static string heroTypeAssassin {
            get {
                return ResourceManager.GetString("heroTypeAssassin", resourceCulture);
            }
        }
        
        public static string heroTypeCleric {
            get {
                return ResourceManager.GetString("heroTypeCleric", resourceCulture);
            }
        }
        
        public static string heroTypeDwarf {
            get {
                return ResourceManager.GetString("heroTypeDwarf", resourceCulture);
            }
        }
        
        public static string heroTypeElf {
            get {
                return ResourceManager.GetString("heroTypeElf", resourceCulture);
            }
        }
        
        public static string heroTypeEvoker {
            get {
                return ResourceManager.GetString("heroTypeEvoker", resourceCulture);
            }
        }
        
        public static string heroTypeRanger {
            get {
                return ResourceManager.GetString("heroTypeRanger", resourceCulture);
            }
        }
        
        public static string heroTypeWarrior {
            get {
                return ResourceManager.GetString("heroTypeWarrior", resourceCulture);
            }
        }
        
        public static string heroTypeWizard {
            get {
                return ResourceManager.GetString("heroTypeWizard", resourceCulture);
            }
        }
        
        /// <summary>
        /// If no satellite assembly exists for the culture in use, the manager falls back to the
        /// neutral resources embedded in this assembly instead of failing, so these purchase texts
        /// still resolve.
        /// </summary>
        public static string iapComplete {
            get {
                return ResourceManager.GetString("iapComplete", resourceCulture);
            }
        }
        
        public static string iapErrLoad {
            get {
                return ResourceManager.GetString("iapErrLoad", resourceCulture);
            }
        }
        
        public static string iapListTitle {
            get {
                return ResourceManager.GetString("iapListTitle", resourceCulture);
            }
        }
        
        public static string iapNoData {
            get {
                return ResourceManager.GetString("iapNoData", resourceCulture);
            }
        }
        
        public static string iapPurchase {
            get {
                return ResourceManager.GetString("iapPurchase", resourceCulture);
            }
        }
        
        public static string iapRedeem {
            get {
                return ResourceManager.GetString("iapRedeem", resourceCulture);
            }
        }
        
        public static string iapRestored {
            get {
                return ResourceManager.GetString("iapRestored", resourceCulture);
            }
        }
        
        public static string iapTitle {
            get {
                return ResourceManager.GetString("iapTitle", resourceCulture);
            }
        }

        /// <summary>
        /// However long a stored text is, the getter returns it whole as one string; nothing here
        /// splits or pages it.
        /// </summary>
        public static string infoCreditsText {
            get {
                return ResourceManager.GetString("infoCreditsText", resourceCulture);
            }
        }
        
        public static string infoTitle {
            get {
                return ResourceManager.GetString("infoTitle", resourceCulture);
            }
        }
        
        public static string introBegin {
            get {
                return ResourceManager.GetString("introBegin", resourceCulture);
            }
        }
        
        public static string introPrologue {
            get {
                return ResourceManager.GetString("introPrologue", resourceCulture);
            }
        }
        
        public static string introTitle {
            get {
                return ResourceManager.GetString("introTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The item action labels share nothing but GetString; each key is resolved against the
        /// same culture chain as every other property here.
        /// </summary>
        public static string itemAllowAll {
            get {
                return ResourceManager.GetString("itemAllowAll", resourceCulture);
            }
        }
        
        public static string itemEquip {
            get {
                return ResourceManager.GetString("itemEquip", resourceCulture);
            }
        }
        
        public static string itemPurchase {
            get {
                return ResourceManager.GetString("itemPurchase", resourceCulture);
            }
        }
        
        public static string itemRequiresLevel {
            get {
                return ResourceManager.GetString("itemRequiresLevel", resourceCulture);
            }
        }
        
        public static string itemSell {
            get {
                return ResourceManager.GetString("itemSell", resourceCulture);
            }
        }
        
        public static string itemUnequip {
            get {
                return ResourceManager.GetString("itemUnequip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setting Culture changes what these and all later reads return, but strings already on
        /// screen stay in the old language until their properties are read again.
        /// </summary>
        public static string langSelTitle {
            get {
                return ResourceManager.GetString("langSelTitle", resourceCulture);
            }
        }
        
        public static string langSelWarning {
            get {
                return ResourceManager.GetString("langSelWarning", resourceCulture);
            }
        }
        
        /// <summary>
        /// Passing resourceCulture rather than CultureInfo.CurrentUICulture keeps the override in
        /// force: whenever it is non-null, every lookup ignores the thread's UI culture entirely.
        /// </summary>
        public static string mainConfirmExit {
            get {
                return ResourceManager.GetString("mainConfirmExit", resourceCulture);
            }
        }
        
        public static string mainMenuAchievements {
            get {
                return ResourceManager.GetString("mainMenuAchievements", resourceCulture);
            }
        }
        
        public static string mainMenuAdventure {
            get {
                return ResourceManager.GetString("mainMenuAdventure", resourceCulture);
            }
        }
        
        public static string mainMenuMarket {
            get {
                return ResourceManager.GetString("mainMenuMarket", resourceCulture);
            }
        }
        
        public static string mainMenuUserQuests {
            get {
                return ResourceManager.GetString("mainMenuUserQuests", resourceCulture);
            }
        }
        
        /// <summary>
        /// mainReviewPromptNO and mainReviewPromptOK end in capitals, and since the lookup is
        /// case-sensitive, their literals must keep that casing to match their entries.
        /// </summary>
        public static string mainReviewPrompt {
            get {
                return ResourceManager.GetString("mainReviewPrompt", resourceCulture);
            }
        }
        
        public static string mainReviewPromptLater {
            get {
                return ResourceManager.GetString("mainReviewPromptLater", resourceCulture);
            }
        }
        
        public static string mainReviewPromptNO {
            get {
                return ResourceManager.GetString("mainReviewPromptNO", resourceCulture);
            }
        }
        
        public static string mainReviewPromptOK {
            get {
                return ResourceManager.GetString("mainReviewPromptOK", resourceCulture);
            }
        }
        
        public static string mainWarningWP7Edition {
            get {
                return ResourceManager.GetString("mainWarningWP7Edition", resourceCulture);
            }
        }
        
        /// <summary>
        /// The purchase confirmation texts for city, heroes, map and online mode are four separate
        /// entries. The manager never derives one key from another, so changing one wording leaves
        /// the others unchanged.
        /// </summary>
        public static string mapPurchaseGameConfirm {
            get {
                return ResourceManager.GetString("mapPurchaseGameConfirm", resourceCulture);
            }
        }
        
        public static string mapWarningIAP {
            get {
                return ResourceManager.GetString("mapWarningIAP", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each mode's label and description are two keys, so a culture may translate one and fall
        /// back to the neutral text for the other.
        /// </summary>
        public static string modeHardcore {
            get {
                return ResourceManager.GetString("modeHardcore", resourceCulture);
            }
        }
        
        public static string modeHardcoreDesc {
            get {
                return ResourceManager.GetString("modeHardcoreDesc", resourceCulture);
            }
        }
        
        public static string modeNormal {
            get {
                return ResourceManager.GetString("modeNormal", resourceCulture);
            }
        }
        
        public static string modeNormalDesc {
            get {
                return ResourceManager.GetString("modeNormalDesc", resourceCulture);
            }
        }
        
        public static string modeSelTitle {
            get {
                return ResourceManager.GetString("modeSelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// All getters in the large online block behave identically. A new entry needs only a key
        /// in the resource file and a getter of the same shape whose literal equals its name.
        /// </summary>
        public static string onlineChangePlayerName {
            get {
                return ResourceManager.GetString("onlineChangePlayerName", resourceCulture);
            }
        }
        
        public static string onlineCommunicationError {
            get {
                return ResourceManager.GetString("onlineCommunicationError", resourceCulture);
            }
        }
        
        public static string onlineConnecting {
            get {
                return ResourceManager.GetString("onlineConnecting", resourceCulture);
            }
        }
        
        public static string onlineDataError {
            get {
                return ResourceManager.GetString("onlineDataError", resourceCulture);
            }
        }
        
        public static string onlineDeleteSave {
            get {
                return ResourceManager.GetString("onlineDeleteSave", resourceCulture);
            }
        }
        
        public static string onlineDownloadComplete {
            get {
                return ResourceManager.GetString("onlineDownloadComplete", resourceCulture);
            }
        }
        
        public static string onlineDownloadTitle {
            get {
                return ResourceManager.GetString("onlineDownloadTitle", resourceCulture);
            }
        }
        
        public static string onlineEmptyResultError {
            get {
                return ResourceManager.GetString("onlineEmptyResultError", resourceCulture);
            }
        }
        
        public static string onlineErrorAlreadyExist {
            get {
                return ResourceManager.GetString("onlineErrorAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error texts resolve like any other key. If the manager cannot locate its neutral
        /// resources at all, reading an error string throws MissingManifestResourceException as
        /// well, so none of these can report that failure.
        /// </summary>
        public static string onlineErrorGeneric {
            get {
                return ResourceManager.GetString("onlineErrorGeneric", resourceCulture);
            }
        }
        
        public static string onlineErrorLogin {
            get {
                return ResourceManager.GetString("onlineErrorLogin", resourceCulture);
            }
        }
        
        public static string onlineErrorRetry {
            get {
                return ResourceManager.GetString("onlineErrorRetry", resourceCulture);
            }
        }
        
        public static string onlineInfoText {
            get {
                return ResourceManager.GetString("onlineInfoText", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three difficulty labels are parallel keys, and this class offers no indexed or
        /// enumerated access to its entries. Code choosing between them must name each property
        /// explicitly.
        /// </summary>
        public static string onlineLevelSelDiffEasy {
            get {
                return ResourceManager.GetString("onlineLevelSelDiffEasy", resourceCulture);
            }
        }
        
        public static string onlineLevelSelDiffHard {
            get {
                return ResourceManager.GetString("onlineLevelSelDiffHard", resourceCulture);
            }
        }
        
        public static string onlineLevelSelDiffNormal {
            get {
                return ResourceManager.GetString("onlineLevelSelDiffNormal", resourceCulture);
            }
        }
        
        public static string onlineLevelSelHeroLevel {
            get {
                return ResourceManager.GetString("onlineLevelSelHeroLevel", resourceCulture);
            }
        }
        
        public static string onlineLevelSelStartingGold {
            get {
                return ResourceManager.GetString("onlineLevelSelStartingGold", resourceCulture);
            }
        }
        
        public static string onlineLevelSelTitle {
            get {
                return ResourceManager.GetString("onlineLevelSelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// GetString accepts null as the culture argument, and that is what every call here passes
        /// until Culture is assigned.
        /// </summary>
        public static string onlineLoadGameTitle {
            get {
                return ResourceManager.GetString("onlineLoadGameTitle", resourceCulture);
            }
        }
        
        public static string onlineLoadSave {
            get {
                return ResourceManager.GetString("onlineLoadSave", resourceCulture);
            }
        }
        
        public static string onlineMainDeleteError {
            get {
                return ResourceManager.GetString("onlineMainDeleteError", resourceCulture);
            }
        }
        
        public static string onlineMainPassCode {
            get {
                return ResourceManager.GetString("onlineMainPassCode", resourceCulture);
            }
        }
        
        public static string onlineMainRateComplete {
            get {
                return ResourceManager.GetString("onlineMainRateComplete", resourceCulture);
            }
        }
        
        public static string onlineMainRateError {
            get {
                return ResourceManager.GetString("onlineMainRateError", resourceCulture);
            }
        }
        
        public static string onlineMaintenanceError {
            get {
                return ResourceManager.GetString("onlineMaintenanceError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Menu labels are read afresh each time a getter runs, so a caller that builds a menu once
        /// keeps whatever language was current at that moment.
        /// </summary>
        public static string onlineMenuAbout {
            get {
                return ResourceManager.GetString("onlineMenuAbout", resourceCulture);
            }
        }
        
        public static string onlineMenuDownload {
            get {
                return ResourceManager.GetString("onlineMenuDownload", resourceCulture);
            }
        }
        
        public static string onlineMenuLoad {
            get {
                return ResourceManager.GetString("onlineMenuLoad", resourceCulture);
            }
        }
        
        public static string onlineMenuNewest {
            get {
                return ResourceManager.GetString("onlineMenuNewest", resourceCulture);
            }
        }
        
        public static string onlineMenuNotifications {
            get {
                return ResourceManager.GetString("onlineMenuNotifications", resourceCulture);
            }
        }
        
        public static string onlineMenuTopRated {
            get {
                return ResourceManager.GetString("onlineMenuTopRated", resourceCulture);
            }
        }
        
        public static string onlineMenuUpdates {
            get {
                return ResourceManager.GetString("onlineMenuUpdates", resourceCulture);
            }
        }
        
        public static string onlineModePurchaseGameConfirm {
            get {
                return ResourceManager.GetString("onlineModePurchaseGameConfirm", resourceCulture);
            }
        }
        
        public static string onlineModeWarningIAP {
            get {
                return ResourceManager.GetString("onlineModeWarningIAP", resourceCulture);
            }
        }
        
        public static string onlineParamsError {
            get {
                return ResourceManager.GetString("onlineParamsError", resourceCulture);
            }
        }
        
        public static string onlinePlayerNotFoundError {
            get {
                return ResourceManager.GetString("onlinePlayerNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        /// The quest action keys are independent entries, as are onlineMenuDownload and
        /// onlineDownloadTitle, even where their texts may coincide; editing one never touches
        /// another.
        /// </summary>
        public static string onlineQuestActionDownload {
            get {
                return ResourceManager.GetString("onlineQuestActionDownload", resourceCulture);
            }
        }
        
        public static string onlineQuestActionRate {
            get {
                return ResourceManager.GetString("onlineQuestActionRate", resourceCulture);
            }
        }
        
        public static string onlineQuestActionUpdate {
            get {
                return ResourceManager.GetString("onlineQuestActionUpdate", resourceCulture);
            }
        }
        
        public static string onlineQuestAuthor {
            get {
                return ResourceManager.GetString("onlineQuestAuthor", resourceCulture);
            }
        }
        
        public static string onlineQuestBegin {
            get {
                return ResourceManager.GetString("onlineQuestBegin", resourceCulture);
            }
        }
        
        public static string onlineQuestDelete {
            get {
                return ResourceManager.GetString("onlineQuestDelete", resourceCulture);
            }
        }
        
        public static string onlineQuestDownloads {
            get {
                return ResourceManager.GetString("onlineQuestDownloads", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getters take no arguments, so any time, count or name shown alongside these texts
        /// must be supplied by the calling code.
        /// </summary>
        public static string onlineQuestDownloadTime {
            get {
                return ResourceManager.GetString("onlineQuestDownloadTime", resourceCulture);
            }
        }
        
        public static string onlineQuestLevel {
            get {
                return ResourceManager.GetString("onlineQuestLevel", resourceCulture);
            }
        }
        
        public static string onlineQuestLevelsCount {
            get {
                return ResourceManager.GetString("onlineQuestLevelsCount", resourceCulture);
            }
        }
        
        public static string onlineQuestNotFoundError {
            get {
                return ResourceManager.GetString("onlineQuestNotFoundError", resourceCulture);
            }
        }
        
        public static string onlineQuestRate {
            get {
                return ResourceManager.GetString("onlineQuestRate", resourceCulture);
            }
        }
        
        public static string onlineQuestRateValue {
            get {
                return ResourceManager.GetString("onlineQuestRateValue", resourceCulture);
            }
        }
        
        public static string onlineQuestRating {
            get {
                return ResourceManager.GetString("onlineQuestRating", resourceCulture);
            }
        }
        
        public static string onlineQuests {
            get {
                return ResourceManager.GetString("onlineQuests", resourceCulture);
            }
        }
        
        public static string onlineQuestTest {
            get {
                return ResourceManager.GetString("onlineQuestTest", resourceCulture);
            }
        }
        
        public static string onlineQuestTranslations {
            get {
                return ResourceManager.GetString("onlineQuestTranslations", resourceCulture);
            }
        }
        
        public static string onlineQuestUploadTime {
            get {
                return ResourceManager.GetString("onlineQuestUploadTime", resourceCulture);
            }
        }
        
        public static string onlineQuestVersion {
            get {
                return ResourceManager.GetString("onlineQuestVersion", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading these keys changes no resource data; beyond the manager loading and caching a
        /// culture's resources on first use, the getters have no side effects.
        /// </summary>
        public static string onlineSaveDeleteConfirm {
            get {
                return ResourceManager.GetString("onlineSaveDeleteConfirm", resourceCulture);
            }
        }
        
        public static string onlineSaves {
            get {
                return ResourceManager.GetString("onlineSaves", resourceCulture);
            }
        }
        
        public static string onlineServerError {
            get {
                return ResourceManager.GetString("onlineServerError", resourceCulture);
            }
        }
        
        public static string onlineServerMessageTitle {
            get {
                return ResourceManager.GetString("onlineServerMessageTitle", resourceCulture);
            }
        }
        
        public static string onlineTitle {
            get {
                return ResourceManager.GetString("onlineTitle", resourceCulture);
            }
        }
        
        public static string onlineUnexpectedError {
            get {
                return ResourceManager.GetString("onlineUnexpectedError", resourceCulture);
            }
        }
        
        public static string onlineVersionError {
            get {
                return ResourceManager.GetString("onlineVersionError", resourceCulture);
            }
        }
        
        /// <summary>
        /// The quest detail labels are resolved one key at a time, so if Culture changes between
        /// two reads, one screen can end up with labels in two languages.
        /// </summary>
        public static string questDetailsBegin {
            get {
                return ResourceManager.GetString("questDetailsBegin", resourceCulture);
            }
        }
        
        public static string questDetailsDifficulty {
            get {
                return ResourceManager.GetString("questDetailsDifficulty", resourceCulture);
            }
        }
        
        public static string questDetailsDungeons {
            get {
                return ResourceManager.GetString("questDetailsDungeons", resourceCulture);
            }
        }
        
        public static string questDetailsTeam {
            get {
                return ResourceManager.GetString("questDetailsTeam", resourceCulture);
            }
        }
        
        /// <summary>
        /// questHubConfirmExit and mainConfirmExit above are separate entries; similar names with
        /// the words in another order share no data.
        /// </summary>
        public static string questHubAbandonConfirm {
            get {
                return ResourceManager.GetString("questHubAbandonConfirm", resourceCulture);
            }
        }
        
        public static string questHubConfirmExit {
            get {
                return ResourceManager.GetString("questHubConfirmExit", resourceCulture);
            }
        }
        
        public static string questHubMenuAbandon {
            get {
                return ResourceManager.GetString("questHubMenuAbandon", resourceCulture);
            }
        }
        
        public static string questHubMenuEnter {
            get {
                return ResourceManager.GetString("questHubMenuEnter", resourceCulture);
            }
        }
        
        public static string questHubMenuHeroes {
            get {
                return ResourceManager.GetString("questHubMenuHeroes", resourceCulture);
            }
        }
        
        public static string questHubTurnsLimit {
            get {
                return ResourceManager.GetString("questHubTurnsLimit", resourceCulture);
            }
        }
        
        public static string questResultTitle {
            get {
                return ResourceManager.GetString("questResultTitle", resourceCulture);
            }
        }
        
        public static string resultLeaderboard {
            get {
                return ResourceManager.GetString("resultLeaderboard", resourceCulture);
            }
        }
        
        public static string resultScore {
            get {
                return ResourceManager.GetString("resultScore", resourceCulture);
            }
        }
        
        /// <summary>
        /// The backup and restore texts come as separate confirm and no-data keys for each
        /// operation; nothing here picks between them based on which operation runs.
        /// </summary>
        public static string savedSlotsBackupConfirm {
            get {
                return ResourceManager.GetString("savedSlotsBackupConfirm", resourceCulture);
            }
        }
        
        public static string savedSlotsBackupNoData {
            get {
                return ResourceManager.GetString("savedSlotsBackupNoData", resourceCulture);
            }
        }
        
        public static string savedSlotsDeleteConfirm {
            get {
                return ResourceManager.GetString("savedSlotsDeleteConfirm", resourceCulture);
            }
        }
        
        public static string savedSlotsNewAdventure {
            get {
                return ResourceManager.GetString("savedSlotsNewAdventure", resourceCulture);
            }
        }
        
        public static string savedSlotsNoData {
            get {
                return ResourceManager.GetString("savedSlotsNoData", resourceCulture);
            }
        }
        
        public static string savedSlotsOperationFailed {
            get {
                return ResourceManager.GetString("savedSlotsOperationFailed", resourceCulture);
            }
        }
        
        public static string savedSlotsOperationSuccess {
            get {
                return ResourceManager.GetString("savedSlotsOperationSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        /// savedSlotsPlayTime, savedSlotsPlayTimeHours and savedSlotsPlayTimeMinutes are three
        /// distinct keys, and each getter returns one fixed entry, so combining them into one
        /// displayed duration happens in calling code.
        /// </summary>
        public static string savedSlotsPlayTime {
            get {
                return ResourceManager.GetString("savedSlotsPlayTime", resourceCulture);
            }
        }
        
        public static string savedSlotsPlayTimeHours {
            get {
                return ResourceManager.GetString("savedSlotsPlayTimeHours", resourceCulture);
            }
        }
        
        public static string savedSlotsPlayTimeMinutes {
            get {
                return ResourceManager.GetString("savedSlotsPlayTimeMinutes", resourceCulture);
            }
        }
        
        public static string savedSlotsRestoreConfirm {
            get {
                return ResourceManager.GetString("savedSlotsRestoreConfirm", resourceCulture);
            }
        }
        
        public static string savedSlotsRestoreNoData {
            get {
                return ResourceManager.GetString("savedSlotsRestoreNoData", resourceCulture);
            }
        }
        
        public static string savedSlotsSlot {
            get {
                return ResourceManager.GetString("savedSlotsSlot", resourceCulture);
            }
        }
        
        public static string savedSlotsTitle {
            get {
                return ResourceManager.GetString("savedSlotsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// While Culture is null, the settings labels resolve with the UI culture of whichever
        /// thread reads them, so a thread with a different UI culture reads different text.
        /// </summary>
        public static string settingsFastCombats {
            get {
                return ResourceManager.GetString("settingsFastCombats", resourceCulture);
            }
        }
        
        public static string settingsFastMovement {
            get {
                return ResourceManager.GetString("settingsFastMovement", resourceCulture);
            }
        }
        
        public static string settingsMusic {
            get {
                return ResourceManager.GetString("settingsMusic", resourceCulture);
            }
        }
        
        public static string settingsSfx {
            get {
                return ResourceManager.GetString("settingsSfx", resourceCulture);
            }
        }
        
        /// <summary>
        /// Share title and message are fetched separately, so a caller composing a share from both
        /// makes two lookups against the same culture chain.
        /// </summary>
        public static string shareMessage {
            get {
                return ResourceManager.GetString("shareMessage", resourceCulture);
            }
        }
        
        public static string shareTitle {
            get {
                return ResourceManager.GetString("shareTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The confirm keys numbered 1, 2 and 3 are unrelated entries to the manager, and there is
        /// no lookup by number, so code that needs them in sequence reads each property by name.
        /// </summary>
        public static string shopBuyConfirm1 {
            get {
                return ResourceManager.GetString("shopBuyConfirm1", resourceCulture);
            }
        }
        
        public static string shopBuyConfirm2 {
            get {
                return ResourceManager.GetString("shopBuyConfirm2", resourceCulture);
            }
        }
        
        public static string shopBuyConfirm3 {
            get {
                return ResourceManager.GetString("shopBuyConfirm3", resourceCulture);
            }
        }
        
        public static string shopMenuBuy {
            get {
                return ResourceManager.GetString("shopMenuBuy", resourceCulture);
            }
        }
        
        public static string shopMenuOnline {
            get {
                return ResourceManager.GetString("shopMenuOnline", resourceCulture);
            }
        }
        
        public static string shopMenuSell {
            get {
                return ResourceManager.GetString("shopMenuSell", resourceCulture);
            }
        }
        
        /// <summary>
        /// shopNotEnoughGold and shopNotEnoughGoldNoIAP are separate entries, and which one appears
        /// depends only on which property a caller reads.
        /// </summary>
        public static string shopNotEnoughGold {
            get {
                return ResourceManager.GetString("shopNotEnoughGold", resourceCulture);
            }
        }
        
        public static string shopNotEnoughGoldNoIAP {
            get {
                return ResourceManager.GetString("shopNotEnoughGoldNoIAP", resourceCulture);
            }
        }
        
        public static string shopSellConfirm {
            get {
                return ResourceManager.GetString("shopSellConfirm", resourceCulture);
            }
        }
        
        public static string shopSellConfirmWarning {
            get {
                return ResourceManager.GetString("shopSellConfirmWarning", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like the titles before and after it, spellLevel is resolved against the same culture
        /// chain; a value missing from every culture comes back as null.
        /// </summary>
        public static string spellLevel {
            get {
                return ResourceManager.GetString("spellLevel", resourceCulture);
            }
        }
        
        public static string spellsTitleInventory {
            get {
                return ResourceManager.GetString("spellsTitleInventory", resourceCulture);
            }
        }
        
        public static string spellsTitleMarket {
            get {
                return ResourceManager.GetString("spellsTitleMarket", resourceCulture);
            }
        }
        
        public static string spellsTitleSell {
            get {
                return ResourceManager.GetString("spellsTitleSell", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each std label is one entry that any number of readers may fetch, so changing its text
        /// in the resource file changes it wherever the property is read.
        /// </summary>
        public static string stdAutoClose {
            get {
                return ResourceManager.GetString("stdAutoClose", resourceCulture);
            }
        }
        
        public static string stdBack {
            get {
                return ResourceManager.GetString("stdBack", resourceCulture);
            }
        }
        
        public static string stdCancel {
            get {
                return ResourceManager.GetString("stdCancel", resourceCulture);
            }
        }
        
        public static string stdClose {
            get {
                return ResourceManager.GetString("stdClose", resourceCulture);
            }
        }
        
        public static string stdConfirm {
            get {
                return ResourceManager.GetString("stdConfirm", resourceCulture);
            }
        }
        
        public static string stdContinue {
            get {
                return ResourceManager.GetString("stdContinue", resourceCulture);
            }
        }
        
        public static string stdDelete {
            get {
                return ResourceManager.GetString("stdDelete", resourceCulture);
            }
        }
        
        public static string stdEdit {
            get {
                return ResourceManager.GetString("stdEdit", resourceCulture);
            }
        }
        
        public static string stdErrorMessage {
            get {
                return ResourceManager.GetString("stdErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// stdOK keeps its capitals in the key, and the case-sensitive lookup needs the literal
        /// exactly as written.
        /// </summary>
        public static string stdOK {
            get {
                return ResourceManager.GetString("stdOK", resourceCulture);
            }
        }
        
        public static string stdReload {
            get {
                return ResourceManager.GetString("stdReload", resourceCulture);
            }
        }
        
        public static string stdRestorePurchases {
            get {
                return ResourceManager.GetString("stdRestorePurchases", resourceCulture);
            }
        }
        
        public static string stdShare {
            get {
                return ResourceManager.GetString("stdShare", resourceCulture);
            }
        }
        
        public static string stdTapContinue {
            get {
                return ResourceManager.GetString("stdTapContinue", resourceCulture);
            }
        }
        
        public static string stdWait {
            get {
                return ResourceManager.GetString("stdWait", resourceCulture);
            }
        }
        
        /// <summary>
        /// None of these texts is preloaded, so the first read after switching to a new culture may
        /// load that culture's resource set before returning.
        /// </summary>
        public static string teamSelectionConfirm {
            get {
                return ResourceManager.GetString("teamSelectionConfirm", resourceCulture);
            }
        }
        
        public static string teamSelectionMandatory {
            get {
                return ResourceManager.GetString("teamSelectionMandatory", resourceCulture);
            }
        }
        
        public static string teamSelectionTitle {
            get {
                return ResourceManager.GetString("teamSelectionTitle", resourceCulture);
            }
        }
        
        public static string towerTitle {
            get {
                return ResourceManager.GetString("towerTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each video text is a single lookup with no fallback of its own beyond the culture chain;
        /// when no culture holds the key, the caller receives null and has to handle it.
        /// </summary>
        public static string videoBonus {
            get {
                return ResourceManager.GetString("videoBonus", resourceCulture);
            }
        }
        
        public static string videoInfo {
            get {
                return ResourceManager.GetString("videoInfo", resourceCulture);
            }
        }
        
        public static string videoNotAvailable {
            get {
                return ResourceManager.GetString("videoNotAvailable", resourceCulture);
            }
        }
        
        public static string videoSkipped {
            get {
                return ResourceManager.GetString("videoSkipped", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every other property here, this one has no setter, so its text can change only by
        /// editing the resource entries or changing Culture, never by assigning through this class.
        /// </summary>
        public static string videoWatch {
            get {
                return ResourceManager.GetString("videoWatch", resourceCulture);
            }
        }
    }
}
