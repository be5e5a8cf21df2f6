/*
 * Holds the game's compile-time settings and identifiers: font, sound and music paths, quest and
 * level file names and extensions, gameplay limits and factors, and nested classes and enums that
 * group quest, location, store and help ids and the game's categories. The nested classes provide
 * string and int constants used as keys, and the enums provide typed categories. GameLanguages is
 * the only nested class with methods, and it builds a new collection on each call. Enum members
 * get implicit numbers in declaration order, so inserting or reordering members changes the values
 * of every later member.
 */
namespace Zenvodor.XQuest2Base.Common
{
	/// <summary>
	/// Const values are copied into the code that uses them at build time, so after changing a
	/// value here, any separately built assembly that uses it must be rebuilt.
	/// </summary>
	public class XQConsts
	{
		public const float LIMIT_FPS = 30;
		/// <summary>
		/// These are compile-time bool constants, so any branch that tests them is fixed when the
		/// code is built.
		/// </summary>
		public const bool DEBUG_MODE = false;
		public const bool USING_SPRITESHEET = true;
		public const float SCENE_TRANSITION_DURATION = 0.7f;
		/// <summary>
		/// The FONT_ constants include the fonts/ folder, while MainFont and SpacedFont name the
		/// same two files without it.
		/// </summary>
		public const string FONT_SINGLE_LINE = "fonts/std-main-font-export.fnt";
		public const string FONT_MULTI_LINE = "fonts/std-spaced-font-export.fnt";		
		public const string MainFont = "std-main-font-export.fnt";
		public const string SpacedFont = "std-spaced-font-export.fnt";
		public const string CLOUD_SAVED_GAME = "aq2-saved-slots";
		/// <summary>
		/// Both extensions include the leading dot, so they can be appended directly to a bare file
		/// name.
		/// </summary>
		public const string QUEST_ZIP_EXTENSION = ".xqs";
		public const string LEVEL_FILE_EXTENSION = ".aql";

		/// <summary>
		/// The SYSTEM_ names are separate from the QUEST_ and LEVEL_ names below; both level names
		/// are the bare "level", with no extension.
		/// </summary>
		public const string SYSTEM_QUEST_FILE_NAME = "quest.txt";
		public const string SYSTEM_QUEST_FILE_EXSTENSION = ".txt";
		public const string SYSTEM_LEVEL_FILE_NAME = "level";
		public const string SYSTEM_LEVEL_FILE_EXSTENSION = ".txt";

		public const string QUEST_FILE_NAME = "aquest.aqs";
		public const string LEVEL_FILE_NAME = "level";
		/// <summary>
		/// This is a char rather than a string; it is the same character that
		/// UIHelper.FormatStringForUI turns line breaks into.
		/// </summary>
		public const char NEW_LINE = '\n';

		public const int MAX_PLAYER_NAME_LENGTH = 20;
		public const string WEBSITE_URL = "http://www.gamestudio.example";
		public const string EDITOR_WEBSITE_URL = "http://www.gamestudio.example/arcane-quest2";
		public const string FACEBOOK_URL = "https://www.facebook.com/examplegame";
		public const string FACEBOOK_PAGE_ID = "FACEBOOK_PAGE_ID";
		public const string SUPPORT_EMAIL = "support@gamestudio.example";
		public const int CUSTOM_ADS_COUNT = 5;

		/// <summary>
		/// These are plain strings, not an enum, so a value is equal to one of them only with
		/// exactly the same upper-case spelling.
		/// </summary>
		public const string QUEST_STATUS_TEST = "TEST";
		public const string QUEST_STATUS_RELEASE = "RELEASE";
		public const string QUEST_STATUS_DISABLED = "DISABLED";

		/// <summary>
		/// The enemy upgrade levels 4 and 7 in EnemiesLevels fall below this cap of 10.
		/// </summary>
		public const int MAX_HERO_LEVEL = 10;
		public const int MAX_ENEMY_LEVEL = 10;
		public const int MAX_SPELLS_SLOTS = 8;
		/// <summary>
		/// Equals the fifteen members Rune1 to Rune15 in ItemCardTypes.
		/// </summary>
		public const int RUNES_COUNT = 15;

		public const int LIFE_LOST_FOR_TRAP_TRIGGERED = 1;
		public const int LIFE_LOST_FOR_TRAP_EXPLODED = 1;

		/// <summary>
		/// Both sell factors are 0.75, so a price of 100 multiplied by either one gives 75.
		/// </summary>
		public const float EQUIP_SELL_FACTOR = 0.75f;
		public const float SPELL_SELL_FACTOR = 0.75f;

		public const int SAVES_MAX_MODE_HARDCORE = 3;

		public const float VIDEO_ADS_PCT_GOLD = 0.1f;

		/// <summary>
		/// Quest ids combine a Q number with a title, and the numbers do not follow location order.
		/// Location9Primary is Q025 while Location16Side1 is Q017, and the three Location17 quests
		/// are Q036, Q034 and Q035.
		/// </summary>
		public class Quests
		{
			public const string IntroQuest = "Q001_IntroQuest";
			public const string Location1Side1 = "Q002_Helpforthevillage";
			public const string Location1Side2 = "Q003_Damselindistress";
			public const string Location2Primary = "Q004_Thesecondfragement";
			public const string Location2Side1 = "Q005_Thunderstorm";
			public const string Location3Primary = "Q006_MoonlightDance";
			public const string Location3Side1 = "Q007_Anyoldportinstorm";
			public const string Location4Primary = "Q008_Greed";
			public const string Location4Side1 = "Q009_Agoodreward";
			public const string Location4Side2 = "Q010_Nightmares";
			public const string Location5Primary = "Q011_SeekandDestroy";
			public const string Location5Side1 = "Q012_ThelandofCyclops";
			public const string Location6Primary = "Q013_Retaliation";
			public const string Location7Primary = "Q014_Demonicaide";
			public const string Location7Side1 = "Q015_Hauntedgraveyard";
			public const string Location8Primary = "Q016_KeysandLocks";
			public const string Location9Primary = "Q025_TauntingCobras";
			public const string Location9Side1 = "Q026_Theexperiment";			
			public const string Location10Primary = "Q027_RevengeoftheCobra";
			public const string Location11Primary = "Q028_Theenvelope";		
			public const string Location12Primary = "Q029_Thewarbegins";
			public const string Location13Primary = "Q030_Fightfirewithfire";
			public const string Location14Primary = "Q031_TheRampart";
			public const string Location15Primary = "Q032_Backtotheabyss";
			public const string Location16Side1 = "Q017_Contract_Karavarortheburgbear";
			public const string Location16Side2 = "Q018_Contract_Rakdark";
			public const string Location16Side3 = "Q019_Contract_Vorgermorthedevourer";
			public const string Location16Side4 = "Q020_Contract_Drakriusthedark";
			public const string Location16Side5 = "Q021_Contract_Grornamar";
			public const string Location16Side6 = "Q022_Contract_Gakruulthecyclop";
			public const string Location16Side7 = "Q023_Contract_Flagenathevampire";
			public const string Location16Side8 = "Q024_Contract_Devarortantheabomination";
			/// <summary>
			/// These three ids contain hyphens, which no other quest id here does.
			/// </summary>
			public const string Location17Side1 = "Q036_TheGuildArena-Levels1-4";
			public const string Location17Side2 = "Q034_TheGuildArena-Levels4-7";
			public const string Location17Side3 = "Q035_TheGuildArena-Levels7-10";
		}

		/// <summary>
		/// Ids are zero-padded to three digits, from loc001 to loc017, and match the LocationN
		/// numbers used in the Quests names.
		/// </summary>
		public class QuestLocations
		{
			public const string Location1 = "loc001";
			public const string Location2 = "loc002";
			public const string Location3 = "loc003";
			public const string Location4 = "loc004";
			public const string Location5 = "loc005";
			public const string Location6 = "loc006";
			public const string Location7 = "loc007";
			public const string Location8 = "loc008";
			public const string Location9 = "loc009";
			public const string Location10 = "loc010";
			public const string Location11 = "loc011";
			public const string Location12 = "loc012";
			public const string Location13 = "loc013";
			public const string Location14 = "loc014";
			public const string Location15 = "loc015";
			public const string Location16 = "loc016";
			public const string Location17 = "loc017";
		}
		/// <summary>
		/// The implicit values are Primary 0, Side 1 and UserCreated 2.
		/// </summary>
		public enum QuestTypes
		{
			Primary,
			Side,
			UserCreated
		}	
		public class EnemiesLevels
		{
			/// <summary>
			/// The same boundaries 4 and 7 appear in the arena quest ids Levels1-4, Levels4-7 and
			/// Levels7-10.
			/// </summary>
			public const int UpgradeAtLevel1 = 4;
			public const int UpgradeAtLevel2 = 7;
		}
		public class GameModes
		{
			/// <summary>
			/// These are int constants, not enum members, so any other int is accepted by the
			/// compiler but is not one of the defined modes.
			/// </summary>
			public const int ModeNormal = 0;
			public const int ModeHardcore = 1;
		}
		public class CharSpeeds
		{
			/// <summary>
			/// All values are in seconds. The fast movement time of 0.22 is about two thirds of the
			/// normal 0.34.
			/// </summary>
			public const float ROTATE_TIME_SEC = 0.2f;
			public const float MOVEMENT_TIME_SEC_NORMAL = 0.34f;
			public const float MOVEMENT_TIME_SEC_FAST = 0.22f;
			public const float EXIT_FADE_SEC = 0.45f;
		}
		public class DiceDialogsSpeeds
		{
			/// <summary>
			/// Slow and fast differ a lot for the roll animation (1.5 against 0.7) but only
			/// slightly for showing the result (1.8 against 1.7).
			/// </summary>
			public const float ROLL_ANIMATION_TIME_SEC_SLOW = 1.5f;
			public const float ROLL_ANIMATION_TIME_SEC_FAST = 0.7f;
			public const float SHOW_RESULT_TIME_SEC_SLOW = 1.8f;
			public const float SHOW_RESULT_TIME_SEC_FAST = 1.7f;
		}
		public class OnlineDifficultyModes
		{
			/// <summary>
			/// The values rise 0, 1, 2 from easy to hard.
			/// </summary>
			public const int DifficultyEasy = 0;
			public const int DifficultyNormal = 1;
			public const int DifficultyHard = 2;
		}
		public class SpecialPrizeCards 
		{
			/// <summary>
			/// Card ids run from 700 to 703. After the rune card, they follow the same order as
			/// SpecialEnvelope, SpecialJournal and SpecialKey in ItemCardTypes.
			/// </summary>
			public const int CardRune = 700;
			public const int CardEnvelope = 701;
			public const int CardJournal = 702;
			public const int CardKey = 703;
		}
		/// <summary>
		/// DiceColors and DiceTypes both have Special and Disarm, but at different values: 4 and 5
		/// here, 2 and 3 in DiceTypes. Casting one enum to the other by number therefore pairs the
		/// wrong members.
		/// </summary>
		public enum DiceColors
		{
			Yellow,
			Green,
			Red,
			Violet,
			Special,
			Disarm
		}
		public enum DiceTypes
		{
			Attack,
			Defense,
			Special,
			Disarm,
			Spell
		}
		/// <summary>
		/// None is the last member, with value 2, so a field left at its default value 0 reads as
		/// Disarm, not None.
		/// </summary>
		public enum DisarmDiceResult
		{
			Disarm,
			Explode,
			None
		}
		/// <summary>
		/// Member names are lower case with underscores, so ToString gives text such as
		/// "goblin_archer", and renaming a member changes that text.
		/// </summary>
		public enum EnemiesTypes
		{
			abomination,
			burgbear,
			chaos_warrior,
			cyclop,
			devourer,
			gnoll,
			goblin_archer,
			goblin_warrior,
			necromancer,
			ogre,
			orc_warrior,
			orc_wizard,
			skeleton_warrior,
			vampire,
			zombie,
			boss_dark_knight,
			boss_dragon,
			boss_skeleton,
			boss_skorpio,
			evo_golem,
			evo_minotaur,
		}
		/// <summary>
		/// Each hero has a WeaponDef and an ArmorDef member, both listed in the order Warrior,
		/// Dwarf, Wizard, Elf, Evoker, Cleric, Ranger, Assassin. That differs from the HeroesTypes
		/// order, so an offset based on a HeroesTypes value would pick the wrong member.
		/// </summary>
		public enum EquipCardTypes
		{
			WeaponDefWarrior,
			WeaponDefDwarf,
			WeaponDefWizard,
			WeaponDefElf,
			WeaponDefEvoker,
			WeaponDefCleric,
			WeaponDefRanger,
			WeaponDefAssassin,
			Axe1, Axe2, Axe3, Axe4,
			Blade1, Blade2, Blade3,
			Bow1, Bow2, Bow3,
			Hammer1, Hammer2, Hammer3, Hammer4, Hammer5,
			Spear1, Spear2, Spear3,
			Sword1, Sword2, Sword3, Sword4, Sword5, Sword6, Sword7,
			Wand1, Wand2, Wand3, Wand4, Wand5, Wand6, Wand7, Wand8, Wand9,
			ArmorDefWarrior,
			ArmorDefDwarf,
			ArmorDefWizard,
			ArmorDefElf,
			ArmorDefEvoker,
			ArmorDefCleric,
			ArmorDefRanger,
			ArmorDefAssassin,
			Armor1, Armor2, Armor3, Armor4, Armor5, Armor6, Armor7, Armor8, Armor9, Armor10, Armor11, Armor12, Armor13, Armor14,
			/// <summary>
			/// Gloves come before Shield and Belt before Accessories in this list, while
			/// EquipCategories lists Shield before Gloves and Accessories before Belt, so the two
			/// enums do not line up by value.
			/// </summary>
			Gloves1, Gloves2, Gloves3, Gloves4, Gloves5, Gloves6, Gloves7, Gloves8, Gloves9,
			Shield1, Shield2, Shield3, Shield4, Shield5, Shield6,
			Helmet1, Helmet2, Helmet3, Helmet4, Helmet5, Helmet6, Helmet7, Helmet8, Helmet9,
			Boots1, Boots2, Boots3, Boots4, Boots5, Boots6, Boots7, Boots8, Boots9,
			Belt1, Belt2, Belt3, Belt4, Belt5, Belt6, Belt7,
			Accessories1, Accessories2, Accessories3, Accessories4, Accessories5, Accessories6, Accessories7, Accessories8, Accessories9, Accessories10,
			EnemyWeapon, EnemyArmor
		}
		public enum EquipCategories
		{
			Weapon,
			Armor,
			Shield,
			Gloves,
			Helmet,
			Boots,
			Accessories,
			Belt
		}
		public enum GameStatuses
		{
			/// <summary>
			/// PlayerTurn is 0, so a status left at its default value reads as PlayerTurn.
			/// </summary>
			PlayerTurn,
			CpuTurn,
			GameOver,
			GameComplete,
			Exited
		}
		public enum HeroesTypes
		{
			warrior, elf, wizard, dwarf, assassin, evoker, ranger, cleric
		}
		public enum ItemCardTypes
		{
			EmptyChest,
			GoldChest,
			GoldPurse,
			TrapDamage,
			SpawnMonster,
			AddLifePointsA,
			AddLifePointsB,
			AddLifePointsC,
			AddMagicPointsA,
			AddMagicPointsB,
			AddMagicPointsC,
			DoubleAttack,
			DoubleMovement,
			IncreaseAttackTurnA,
			IncreaseAttackTurnB,
			IncreaseDefenseTurnA,
			IncreaseDefenseTurnB,
			RecoverMagicA,
			RecoverMagicB,
			/// <summary>
			/// Nineteen members come before Rune1, so Rune1 is 19 and RuneN is 18 + N. Rune15 is 33
			/// and SpecialEnvelope is 34.
			/// </summary>
			Rune1, Rune2, Rune3, Rune4, Rune5, Rune6, Rune7, Rune8, Rune9, Rune10, Rune11, Rune12, Rune13, Rune14, Rune15,
			SpecialEnvelope,
			SpecialJournal,
			SpecialKey
		}
		public enum LevelItemTypes
		{
			door,
			wall,
			decoration,
			chest,
			special,
			trapDamage,
			block,
			armory,
			exit,
			secretDoor,
			searchableDecoration,
			/// <summary>
			/// none is the last member, with value 11, so the default value 0 is door.
			/// </summary>
			none
		}
		public enum LevelTileTypes
		{
			path,
			room,
			/// <summary>
			/// empty is the last member, so the default value 0 is path.
			/// </summary>
			empty
		}
		/// <summary>
		/// This is a separate enum with enum_ prefixes. Names it shares with EnemiesTypes have
		/// different values: enemy_abomination is 8 here while abomination is 0 there.
		/// </summary>
		public enum OldEnemiesTypes
		{
			enemy_goblin,
			enemy_necromancer,
			enemy_orc,
			enemy_skeletonking,
			enemy_wolfwarrior,
			enemy_zombie_orc,
			enemy_savage,
			enemy_daemon,
			enemy_abomination,
			enemy_chaos_knight,
			enemy_chaos_lord,
			enemy_harpy,
			enemy_witch,
			enemy_wolfshaman,
			enemy_evil_spirit,
			enemy_dragon,
			enemy_minion
		}
		public enum SpellCardTypes
		{
			WallOfFire1, WallOfFire2, WallOfFire3,
			InnerFire1, InnerFire2,
			StoneSkin1, StoneSkin2,
			RevealTraps1, RevealTraps2,
			/// <summary>
			/// Healing members use two digits, from 11 to 33, for nine members in all, while the
			/// other spells use one digit.
			/// </summary>
			Healing11, Healing12, Healing13, Healing21, Healing22, Healing23, Healing31, Healing32, Healing33,
			DamageReflection1,
			GoldMiner1, GoldMiner2, GoldMiner3,
			InspiredBlessing1, InspiredBlessing2, InspiredBlessing3,
			SpeedOfGod1,
			PoisonOfWeakness1,
			CurseOfVulnerability1, CurseOfVulnerability2,
			DispiritedCurse1,
			Fireball1, Fireball2, Fireball3,
			Fury1, Fury2, Fury3,
			HeroicCharge1, HeroicCharge2, HeroicCharge3,
			ExpertTools1, ExpertTools2, ExpertTools3,
			PowerShields1, PowerShields2, PowerShields3,
			WingsOfFate1, WingsOfFate2, WingsOfFate3,
			PiercingShot1, PiercingShot2, PiercingShot3,
			Haste1, Haste2, Haste3,
			ChainSpirit1, ChainSpirit2, ChainSpirit3,
			EvokeHelper1, EvokeHelper2, EvokeHelper3,
			Restoration1, Restoration2, Restoration3,
			EtherealForm1, EtherealForm2, EtherealForm3,
			Hypnosis1, Hypnosis2,
			/// <summary>
			/// The enemy spells are grouped by tier, and each tier lists BloodLust, Silencing,
			/// DarkEvocations and DarkShield in the same order.
			/// </summary>
			EnemyBloodLust1, EnemySilencing1, EnemyDarkEvocations1, EnemyDarkShield1,
			EnemyBloodLust2, EnemySilencing2, EnemyDarkEvocations2, EnemyDarkShield2,
			EnemyBloodLust3, EnemySilencing3, EnemyDarkEvocations3, EnemyDarkShield3
		}
		public enum SpellCategories
		{
			fire, earth, air, water, poison, spirit, evocation, ability
		}

		public class GameLanguages
		{
			public const string EN = "en"; //"English";
			public const string IT = "it"; //"Italian";
			public const string FR = "fr"; //"French";
			public const string DE = "de"; //"Deutsch";
			public const string ES = "es"; //"Español";		
			public const string PT = "pt"; //"Português";	

			/// <summary>
			/// Returns the codes in declaration order as a new array on each call, so a caller can
			/// change the result without affecting later calls.
			/// </summary>
			public static string[] GetLanguages ()
			{
				return new string[] { EN, IT, FR, DE, ES, PT };
			}

			/// <summary>
			/// Also builds a new list on each call, filled from GetLanguages.
			/// </summary>
			public static System.Collections.Generic.List<string> GetLanguagesList ()
			{
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string> ();
				list.AddRange (GetLanguages ());
				return list;
			}
		}

		public class GameHelpCodes
		{
			public const string GameStart1 = "gamestart1";
			public const string GameStart2 = "gamestart2";
			public const string SeachItems = "searchitems";
			public const string SeachRoom = "searchroom";
			public const string CharDetails = "chardetails";
			public const string Attack1 = "attack1";
			public const string Attack2 = "attack2";
			public const string WorldMap1 = "worldmap1";
			public const string WorldMap2 = "worldmap2";
			public const string QuestHub = "questhub";
			public const string Spells = "spells";
			public const string Items = "items";
			public const string Update270 = "update270";
		}

		public class SoundEffects
		{
			/// <summary>
			/// Paths share the sounds/sfx/ folder and have no file extension. UIHelper.PlayEffect
			/// passes such a string unchanged to the audio engine.
			/// </summary>
			public const string Coins = "sounds/sfx/sfx_coins";
			public const string Toast = "sounds/sfx/sfx_toast";
			public const string Button = "sounds/sfx/sfx_click";
			public const string FoundItem = "sounds/sfx/sfx_found_item";
			public const string FoundTrap = "sounds/sfx/sfx_found_trap";
			public const string DiceRolling = "sounds/sfx/sfx_dice_rolling";
			public const string EffectHeal = "sounds/sfx/sfx_effect_heal";
			public const string EffectDefend = "sounds/sfx/sfx_effect_defend";
			public const string EffectSearch = "sounds/sfx/sfx_effect_search";
			public const string EffectSpell = "sounds/sfx/sfx_effect_spell";
			public const string EffectDisarm = "sounds/sfx/sfx_effect_disarm";
			public const string EffectStun = "sounds/sfx/sfx_effect_stun";
			public const string LevelIncrease = "sounds/sfx/sfx_level_increase";
			public const string LevelStart = "sounds/sfx/sfx_level_start";
			public const string LevelEnd = "sounds/sfx/sfx_level_end";
			public const string Steps = "sounds/sfx/sfx_steps";
			public const string SpawnEnemy = "sounds/sfx/sfx_spawn_enemy";
			public const string GameHelp = "sounds/sfx/sfx_game_help";
		}

		public class Musics
		{
			/// <summary>
			/// Music paths share the sounds/music/ folder and also have no extension.
			/// </summary>
			public const string MusicMenu = "sounds/music/music_menu";
			public const string MusicQuestEnd = "sounds/music/music_quest_end";
			public const string MusicGame1 = "sounds/music/music_game1";
			public const string MusicGame2 = "sounds/music/music_game2";
			public const string MusicGame3 = "sounds/music/music_game3";
			public const string MusicBoss1 = "sounds/music/music_boss1";
			public const string MusicBoss2 = "sounds/music/music_boss2";
			public const string MusicBossText = "sounds/music/music_boss_text";
		}

		public class StoreProducts
		{
			/// <summary>
			/// All ids are lower case, start with aq2_ and end in a two-digit number.
			/// </summary>
			public const string HeroPack1 = "aq2_heropack_01";
			public const string HeroPack2 = "aq2_heropack_02";
			public const string LocationPack1 = "aq2_locationpack_01";
			public const string OnlinePack1 = "aq2_onlinepack_01";
			public const string UltimatePack1 = "aq2_ultimatepack_01";
			public const string GoldPack1 = "aq2_goldpack_01";
			public const string GoldPack2 = "aq2_goldpack_02";
			public const string GoldPack3 = "aq2_goldpack_03";
			public const string CustomFacebookGold = "aq2_fbgoldpack_01";
		}

		public class Leaderboards
		{
			/// <summary>
			/// The three names match the Location17SideN arena quests in Quests, one entry for
			/// each.
			/// </summary>
			public const string LBLocation17Side1 = "LEADERBOARD_ID_1";
			public const string LBLocation17Side2 = "LEADERBOARD_ID_2";
			public const string LBLocation17Side3 = "LEADERBOARD_ID_3";
		}
	}
}
