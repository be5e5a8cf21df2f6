namespace Zenvodor.XQuest2Base.Engine.Achievements {
    /// <summary>
    /// Holds the achievement thresholds (the int limits) and the string codes that identify each
    /// achievement. Limits and codes pair up by name prefix, e.g. KILLED_GOBLIN_LOW_LIMIT (20) with
    /// KILLED_GOBLIN_LOW_CODE. Codes without a matching limit carry their target in the name
    /// instead, such as the hero level, boss number or arcane count. The trophy counts shrink as
    /// the rank rises: 3rd rank is 25, 2nd is 15 and 1st is 5. Every member is a public const, so
    /// any other assembly that reads these values keeps the old number or string until it is
    /// rebuilt. Any code string that is stored or compared elsewhere would stop matching if its
    /// text changed, so treat the texts as fixed once in use.
    /// </summary>
    public class AchievementConsts {

        //By limit

        /// <summary>
        /// limit for 3rd rank award
        /// </summary>
        public const int TROPHY_3_COUNT = 25;
        /// <summary>
        /// limit for 2nd rank award
        /// </summary>
        public const int TROPHY_2_COUNT = 15;
        /// <summary>
        /// limit for 1st rank award
        /// </summary>
        public const int TROPHY_1_COUNT = 5;

        /// <summary>
        /// times dice has been rolled achievement limit
        /// </summary>
        public const int DICE_ROLLED_LIMIT = 200;
        /// <summary>
        /// killed goblins low level achievement limit
        /// </summary>
        public const int KILLED_GOBLIN_LOW_LIMIT = 20;
        /// <summary>
        /// killed goblins high level achievement limit
        /// </summary>
        public const int KILLED_GOBLIN_HIGH_LIMIT = 100;
        /// <summary>
        /// killed undead low level achievement limit
        /// </summary>
        public const int KILLED_UNDEAD_LOW_LIMIT = 30;
        /// <summary>
        /// killed undead high level achievement limit
        /// </summary>
        public const int KILLED_UNDEAD_HIGH_LIMIT = 100;
        /// <summary>
        /// killed evoked creatures achievement limit
        /// </summary>
        public const int KILLED_EVOKED_LIMIT = 50;
        /// <summary>
        /// killed creatures low level achievement limit
        /// </summary>
        public const int KILLED_CREATURES_LOW_LIMIT = 500;
        /// <summary>
        /// killed creatures high level achievement limit
        /// </summary>
        public const int KILLED_CREATURES_HIGH_LIMIT = 1000;
        /// <summary>
        /// spent total gold achievement limit
        /// </summary>
        public const int GOLD_SPENT_LIMIT = 100000;
        /// <summary>
        /// sold total items achievement limit
        /// </summary>
        public const int GOLD_FROM_SALES_LIMIT = 50000;
        /// <summary>
        /// traps totally discovered achievement limit
        /// </summary>
        public const int TRAPS_DISCOVERED_LIMIT = 200;
        /// <summary>
        /// traps totally armed achievement limit
        /// </summary>
        public const int TRAPS_ARMED_LIMIT = 50;
        /// <summary>
        /// traps totally disarmed achievement limit
        /// </summary>
        public const int TRAPS_DISARMED_LIMIT = 100;
        /// <summary>
        /// spells totaly casted achievement limit
        /// </summary>
        public const int SPELLS_CASTED_LIMIT = 200;
        /// <summary>
        /// gold found achievement limit
        /// </summary>
        public const int GOLD_FOUND_LIMIT = 10000;
        /// <summary>
        /// items searched achievement limit
        /// </summary>
        public const int ITEMS_SEARCHED_LIMIT = 150;
        /// <summary>
        /// empty items searched achievement limit
        /// </summary>
        public const int ITEMS_EMPTY_FOUND_LIMIT = 100;
        /// <summary>
        /// purchased items (equipment) types to date limit
        /// </summary>
        public const int PURCHASED_EQUIPS_TYPES_LIMIT = 25;
        /// <summary>
        /// purchased items (spells) types to date limit
        /// </summary>
        public const int PURCHASED_SPELLS_TYPES_LIMIT = 10;
        /// <summary>
        /// completed side quests limit
        /// </summary>
        public const int QUEST_COMPLETE_SIDES_LIMIT = 10;


        //Members codes
        
        /// <summary>
        /// killed goblin achievement low level code
        /// </summary>
        public const string KILLED_GOBLIN_LOW_CODE = "killedgoblow";
        /// <summary>
        /// killed goblin achievement high level code
        /// </summary>
        public const string KILLED_GOBLIN_HIGH_CODE = "killedgobhigh";
        /// <summary>
        /// killed undead achievement low level code
        /// </summary>
        public const string KILLED_UNDEAD_LOW_CODE = "killedundlow";
        /// <summary>
        /// killed undead achievement high level code
        /// </summary>
        public const string KILLED_UNDEAD_HIGH_CODE = "killedundhigh";
        /// <summary>
        /// killed evoked creatures achievement code
        /// </summary>
        public const string KILLED_EVOKED_CODE = "killedevoked";
        /// <summary>
        /// killed all creatures achievement low level code
        /// </summary>
        public const string KILLED_CREATURES_LOW_CODE = "killedcreatlow";
        /// <summary>
        /// killed all creatures achievement high level code
        /// </summary>
        public const string KILLED_CREATURES_HIGH_CODE = "killedcreathigh";
        /// <summary>
        /// times dices has been rolled achievement code
        /// </summary>
        public const string DICE_ROLLED_CODE = "diceroll";

        /// <summary>
        /// spent total gold achievement code
        /// </summary>
        public const string GOLD_SPENT_CODE = "goldspent";
        /// <summary>
        /// sold total items achievement code
        /// </summary>
        public const string GOLD_FROM_SALES_CODE = "goldfromsales";

        /// <summary>
        /// discovered traps total achievement code
        /// </summary>
        public const string TRAPS_DISCOVERED_CODE = "trapsdiscovered";
        /// <summary>
        /// armed traps total achievement code
        /// </summary>
        public const string TRAPS_ARMED_CODE = "trapsarmed";
        /// <summary>
        /// disarmed traps total achievement code
        /// </summary>
        public const string TRAPS_DISARMED_CODE = "trapsdisarmed";
        /// <summary>
        /// spells totally casted achievement code
        /// </summary>
        public const string SPELLS_CASTED_CODE = "spellscasted";

        /// <summary>
        /// total gold found achievement code
        /// </summary>
        public const string GOLD_FOUND_CODE = "goldfound";
        /// <summary>
        /// total items searched achievement code
        /// </summary>
        public const string ITEMS_SEARCHED_CODE = "itemsearched";
        /// <summary>
        /// total empty items found achievement code
        /// </summary>
        public const string ITEMS_EMPTY_FOUND_CODE = "itemsempty";

        /// <summary>
        /// any dungeon complete achievement code
        /// </summary>
        public const string DUNGEON_COMPLETE_CODE = "dungeoncompleted";

        /// <summary>
        /// Purchased equipment types achievement code. It pairs with PURCHASED_EQUIPS_TYPES_LIMIT
        /// (25), which counts types purchased to date, not individual purchases.
        /// </summary>
        public const string PURCHASED_EQUIPS_TYPES_CODE = "purchequiptypes";
        /// <summary>
        /// Purchased spell types achievement code. It pairs with PURCHASED_SPELLS_TYPES_LIMIT (10),
        /// which also counts types purchased to date.
        /// </summary>
        public const string PURCHASED_SPELLS_TYPES_CODE = "purchspellstypes";
        /// <summary>
        /// Purchased IAP item achievement code. This class defines no limit constant for it.
        /// </summary>
        public const string PURCHASED_IAP_ITEM_CODE = "purchiapitem";

        /// <summary>
        /// reached hero lvl 2 achievement code
        /// </summary>
        public const string REACHED_HERO_LEVEL_2_CODE = "rcherolvl2";
        /// <summary>
        /// reached hero lvl 5 achievement code
        /// </summary>
        public const string REACHED_HERO_LEVEL_5_CODE = "rcherolvl5";
        /// <summary>
        /// reached hero lvl 10 achievement code
        /// </summary>
        public const string REACHED_HERO_LEVEL_10_CODE = "rcherolvl10";

        /// <summary>
        /// killed boss #1 achievement code
        /// </summary>
        public const string KILLED_BOSS_1_CODE = "klboss1";
        /// <summary>
        /// killed boss #2 achievement code
        /// </summary>
        public const string KILLED_BOSS_2_CODE = "klboss2";
        /// <summary>
        /// killed boss #3 achievement code
        /// </summary>
        public const string KILLED_BOSS_3_CODE = "klboss3";
        /// <summary>
        /// killed boss #4 achievement code
        /// </summary>
        public const string KILLED_BOSS_4_CODE = "klboss4";

        /// <summary>
        /// primary quest achievement code
        /// </summary>
        public const string QUEST_COMPLETE_PRIMARY_CODE = "questprim";
        /// <summary>
        /// side quest achievement code
        /// </summary>
        public const string QUEST_COMPLETE_SIDES_CODE = "questside";
        /// <summary>
        /// primary quest achievement hardcore code
        /// </summary>
        public const string QUEST_COMPLETE_PRIMARY_HC_CODE = "questprimhc";
        /// <summary>
        /// side quest achievement hardcore code
        /// </summary>
        public const string QUEST_COMPLETE_SIDES_HC_CODE = "questsidehc";

        /// <summary>
        /// found arcane item achievement code
        /// </summary>
        public const string FOUND_ARCANE_1_CODE = "arcane1";
        /// <summary>
        /// found 15 arcane items achievement code
        /// </summary>
        public const string FOUND_ARCANE_15_CODE = "arcane15";


    }
}
