/*
 * Shared constants for the game: file names and extensions, numeric limits and starting values,
 * the fixed quest file names, the enums that classify quests, dice, enemies, cards, level tiles
 * and game states, and the supported language codes. XQContext reads several of them:
 * INITIAL_PLAYER_GOLD seeds a new slot, PORTAL_CRYSTALS_COUNT decides which portals open and when
 * the final outdoor is used, and Quests with QuestTypes drive every quest start. Enum members take
 * underlying values 0, 1, 2 and so on in declaration order, so inserting or reordering members
 * changes the number of every member after them.
 */
namespace Zenvodor.XQuestRogueBase.Common
{
	public class XQConsts
	{
		public const string FONT_SINGLE_LINE = "fonts/std-main-font-export.fnt";
		public const string QUEST_ZIP_EXTENSION = ".xqs";
		public const string LEVEL_FILE_EXTENSION = ".aql";
		public const string QUEST_FILE_NAME = "aquest.aqs";
		public const string LEVEL_FILE_NAME = "level";

		public const int MAX_HERO_LEVEL = 10;
		public const int MAX_SPELLS_SLOTS = 8;

		public const float EQUIP_SELL_FACTOR = 0.75f;
		public const float ITEM_SELL_FACTOR = 0.5f;

		/// <summary>
		/// Starting gold of a new slot: CreateNewGameSlot puts it into the slot's confirmed gold,
		/// and the first level status copies it from there.
		/// </summary>
		public const int INITIAL_PLAYER_GOLD = 100;
		/// <summary>
		/// Number of portals that each hold a crystal. IsPortalOpen treats any portal id above it
		/// as the final portal, open only once this many gems are completed, and EnterPortal and
		/// ReturnOutdoorFromDungeon send such ids to the final outdoor.
		/// </summary>
		public const int PORTAL_CRYSTALS_COUNT = 4;

		/// <summary>
		/// Quest file names of the fixed quests. BaseRoom is started for a new slot, for a loaded
		/// slot with no quest, on a return to base and on a game over with a secured crystal;
		/// OutdoorFinal and DungeonFinal take the place of a portal's own quests past the last
		/// portal.
		/// </summary>
		public class Quests
		{
			public const string BaseRoom = "Q001_baseroom";
			public const string OutdoorFinal = "Q090_outdoorfinal";
			public const string DungeonFinal = "Q091_dungeonfinal";
		}

		/// <summary>
		/// In XQContext only the base room is started as OutdoorInitial, and IsPlayingBaseRoom
		/// relies on that; OutdoorFinal and DungeonFinal mark the quests past the last portal,
		/// DungeonPrimary a portal's primary dungeon and DungeonSide the other dungeons.
		/// </summary>
		public enum QuestTypes
		{
			Outdoor,
			OutdoorInitial,
			OutdoorFinal,
			DungeonPrimary,
			DungeonSide,
			DungeonFinal
		}
		public enum NpcTypes
		{
			shopItems,
			spells,
			mercenaries,
			storyteller,
			talknpc
		}
		public enum DiceColors
		{
			Yellow,
			Green,
			Red,
			Violet,
			Special,
			Disarm,
			Black,
			Blue
		}
		public enum DiceTypes
		{
			Attack,
			Defense,
			Special,
			Disarm,
			Spell,
			Normal
		}
		public enum DisarmDiceResult
		{
			Success,
			Explode,
			None,
			Blank,
			Miss
		}
		public enum EnemiesTypes
		{
			arpy,
			burgbear,
			chaos_warrior,
			cyclop,
			devourer,
			gnoll,
			goblin_archer,
			goblin_warrior,
			mummy,
			necromancer,
			ogre,
			orc_warrior,
			orc_wizard,
			skeleton_warrior,
			vampire,
			zombie,
			boss_demon,
			boss_dragon,
			boss_eyebeast,
			boss_skeleton,
			boss_worm,
			evo_golem,
			evo_minion,
			evo_minotaur,
			merc_archer,
			merc_fighter,
			merc_wizard,
			trasf_druid1,
			trasf_druid2,
			trasf_druid3
		}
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
			Bow1, Bow2, Bow3, Bow4,
			Hammer1, Hammer2, Hammer3, Hammer4, Hammer5,
			Knuckles1, Knuckles2,
			Spear1, Spear2, Spear3,
			Stick1,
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
		/// <summary>
		/// CreateLevelStatus starts every new level status at PlayerTurn.
		/// </summary>
		public enum GameStatuses
		{
			PlayerTurn,
			CpuTurn,
			GameOver,
			GameComplete,
			Exited
		}
		/// <summary>
		/// GetAvailableHeroes builds one hero per member in this order, so a member added here is
		/// offered for a new adventure.
		/// </summary>
		public enum HeroesTypes
		{
			fighter, wizard, cleric, knight, berserker, evoker, witch
		}
		public enum ItemCardTypes
		{
			Nothing,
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
			AddMaxLifePoints,
			AddMaxMagicPoints,
			DoubleAttack,
			DoubleMovement,
			IncreaseAttackTurnA,
			IncreaseAttackTurnB,
			IncreaseDefenseTurnA,
			IncreaseDefenseTurnB,
			RecoverMagicA,
			RecoverMagicB,
			DiscoverTraps,
			ScrollTeleport,
			Unkillable,
			Key1, Key2, Key3, Key4,
			Crystal1, Crystal2, Crystal3, Crystal4,
			Perk1, Perk2, Perk3, Perk4,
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
			npc,
			portal
		}
		public enum LevelTileTypes
		{
			path,
			room,
			empty
		}
		public enum SpellCardTypes
		{
			WallOfFire1, WallOfFire2, WallOfFire3,
			InnerFire1, InnerFire2,
			StoneSkin1, StoneSkin2,
			RevealTraps1, RevealTraps2,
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
			EnemyDarkShield1, EnemyDarkShield2, EnemyDarkShield3,
			EnemyBloodLust1, EnemySilencing1, EnemyDarkEvocations1,
			EnemyBloodLust2, EnemySilencing2, EnemyDarkEvocations2,
			EnemyBloodLust3, EnemySilencing3, EnemyDarkEvocations3,
			MercChainLightning1, MercChainLightning2, MercChainLightning3, MercChainLightning4,
			MercHealingSphere1, MercHealingSphere2, MercHealingSphere3, MercHealingSphere4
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
			/// Returns a new array on each call, so a caller may change it without affecting other
			/// callers; the order here is the order callers receive.
			/// </summary>
			public static string[] GetLanguages ()
			{
				return new string[] { EN, IT, FR, DE, ES, PT };
			}

			/// <summary>
			/// Copies that array into a fresh List for callers that need list operations.
			/// </summary>
			public static System.Collections.Generic.List<string> GetLanguagesList ()
			{
				System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string> ();
				list.AddRange (GetLanguages ());
				return list;
			}
		}
	}
}
