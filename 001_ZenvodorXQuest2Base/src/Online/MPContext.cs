/*
 * Holds static state for the online part of the game: device details read once at start-up, the
 * player's login, the list of downloaded quests and the index of online save slots. Quest files
 * are read from storage into memory and parsed by LevelHelper. An online game moves data between
 * XQContext.Slot and its CurrentQuestStatus by XML deep copies: one way when a game starts, and
 * back when a dungeon is confirmed. Every slot change goes through SaveCurrentSlot, which rebuilds
 * the slot's index entry (title, progress, play time) and writes both the slot file and the index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Game;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Online
{
	/// <summary>
	/// Contains useful information about running device, the online player,
	/// the downloaded quests and the online game slots
	/// </summary>
	public class MPContext
	{
		/// <summary>
		/// Strings start empty rather than null, so they can be sent or compared before Init runs
		/// or when it fails.
		/// </summary>
		static MPContext()
		{
			DeviceId = "";
			AppVersionNumber = "";
			OsVersion = "";
			LanguageCode = "";
			IsPaidApp = false;
			IsLoginRequested = true;
		}

		public static bool IsLoginRequested;

		/// <summary>
		/// Gets the unique device identifier (UDID)
		/// </summary>
		public static string DeviceId;

		/// <summary>
		/// Gets the application version number.
		/// Important: it must correspond to the version on the game server, to permit the communication
		/// </summary>
		public static string AppVersionNumber;

		/// <summary>
		/// Gets the operating system version number
		/// </summary>
		public static string OsVersion;

		public static string LanguageCode;
		public static bool IsPaidApp;

		#region Player

		public static string PlayerId;
		public static string PlayerName;
		public static string PassCode;

		/// <summary>
		/// True while the player has no valid login
		/// </summary>
		public static bool IsExpired
		{
			// Only PlayerId is checked; a null or empty id counts as no login, whatever the name
			// or pass code.
			get { return string.IsNullOrEmpty(PlayerId); }
		}

		#endregion

		#region Quests and slots

		/// <summary>
		/// Loaded lazily by GetDownloadedQuest and reloaded from storage after each save or delete,
		/// so it mirrors the stored quests.
		/// </summary>
		public static List<DownloadedQuest> Quests;
		/// <summary>
		/// Null until LoadAll or SaveCurrentSlot loads it; DeleteSlotsByQuest checks for that, but
		/// DeleteGameSlot does not.
		/// </summary>
		public static OnlineGameSlots Slots;

		public static DownloadedQuest TmpQuest;
		public static EditorQuestInfo TmpQuestInfo;
		public static int TmpDifficultyMode;

		#endregion

		public static void Init()
		{
			DeviceId = DeviceProperties.DeviceId;

			// application version
			AppVersionNumber = DeviceProperties.ApplicationVersionNumber;

			// operating system version
			OsVersion = DeviceProperties.OsVersion;

			// language
			LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		}

		/// <summary>
		/// Forgets the temporary choices of the online screens
		/// </summary>
		public static void Cleanup()
		{
			TmpQuest = null;
			TmpQuestInfo = null;
			// The difficulty goes back to easy rather than to 0.
			TmpDifficultyMode = XQConsts.OnlineDifficultyModes.DifficultyEasy;
		}

		/// <summary>
		/// Loads the downloaded quests and the online game slots
		/// </summary>
		public static void LoadAll()
		{
			Quests = MPStorageHelper.GetDownloadedQuests();
			Slots = OnlineGameSlots.Load();
		}

		#region Downloaded quests

		public static void SaveDownloadedQuest(DownloadedQuest quest, byte[] questData)
		{
			MPStorageHelper.SaveDownloadedQuest(quest, questData);
			// The list is re-read from storage instead of adding the quest in memory.
			Quests = MPStorageHelper.GetDownloadedQuests();
		}

		public static void DeleteDownloadedQuest(DownloadedQuest quest)
		{
			MPStorageHelper.DeleteDownloadedQuest(quest);
			Quests = MPStorageHelper.GetDownloadedQuests();
		}

		public static EditorQuestInfo OpenQuestFile(DownloadedQuest quest)
		{
			// A null stream is allowed in a using statement, so a missing file simply returns
			// null.
			using (var stream = OpenStoredQuest(quest.LevelFileName))
			{
				return stream == null ? null : LevelHelper.LoadCompressedQuest(stream);
			}
		}

		public static EditorLevelInfo OpenLevelFile(string fileName, int levelNumber)
		{
			using (var stream = OpenStoredQuest(fileName))
			{
				return stream == null ? null : LevelHelper.LoadCompressedLevel(stream, levelNumber);
			}
		}

		public static QuestSystemQuest GetQuestSystemQuest(string fileName)
		{
			EditorQuestInfo info;
			using (var stream = OpenStoredQuest(fileName))
			{
				info = (stream == null) ? null : LevelHelper.LoadCompressedQuest(stream);
			}

			// A missing file still yields a quest object, with a null QuestInfo.
			return new QuestSystemQuest()
			{
				FileName = fileName,
				QuestType = XQConsts.QuestTypes.Primary,
				QuestInfo = info,
				IsUnrepeatable = false,
				HasLeaderboard = false
			};
		}

		private static DownloadedQuest GetDownloadedQuest(string fileName)
		{
			if (Quests == null)
			{
				Quests = MPStorageHelper.GetDownloadedQuests();
			}
			// Returns null when no quest uses this file name, and the first match if several do.
			return Quests.FirstOrDefault(x => x.LevelFileName == fileName);
		}

		private static Stream OpenStoredQuest(string fileName)
		{
			// The whole file is read into a MemoryStream; an empty name or a missing file gives
			// null.
			if (string.IsNullOrEmpty(fileName) || !StorageEngine.FileExists(MPStorageHelper.QUEST_FOLDER, fileName))
			{
				return null;
			}
			return new MemoryStream(StorageEngine.ReadFile(MPStorageHelper.QUEST_FOLDER, fileName));
		}

		#endregion

		#region Online game slots

		/// <summary>
		/// Heroes available for an online quest: the enabled heroes at the level of the difficulty
		/// </summary>
		public static List<Hero> GetEnabledHeroes(int difficultyMode)
		{
			int heroLevel = LevelHelper.GetOnlineHeroLevel(difficultyMode);
			List<Hero> heroes = new List<Hero>();

			// Every hero type is built at the difficulty's level, given exactly the XP of that
			// level and full health and magic, then kept only if enabled.
			foreach (XQConsts.HeroesTypes heroType in Enum.GetValues(typeof(XQConsts.HeroesTypes)))
			{
				Hero h = new Hero(heroType);
				h.CharLevel = heroLevel;
				h.Init();
				h.CurrentXP = h.StartLevelRequiredXP;
				h.CurrentHealthPoints = h.BaseHealthPoints;
				h.CurrentMagicPoints = h.BaseMagicPoints;
				if (h.IsEnabled)
				{
					heroes.Add(h);
				}
			}

			heroes.Sort();
			return heroes;
		}

		/// <summary>
		/// Starts a new online game: a new slot with the team, the starting gold of the difficulty and the quest
		/// </summary>
		public static void CreateNewGameSlot(DownloadedQuest quest, int difficultyMode, List<Hero> teamHeroes)
		{
			OnlineSaveSlotStatus slot = new OnlineSaveSlotStatus();
			slot.IsNewSlot = true;
			slot.DifficultyMode = difficultyMode;
			slot.GameMode = XQConsts.GameModes.ModeNormal;
			slot.LoadTime = DateTime.Now;
			slot.PlayerGold = LevelHelper.GetOnlineStartingGold(difficultyMode);
			// Cloned so the slot does not share Hero objects with the caller's list.
			slot.Heroes = ObjectHelper<List<Hero>>.XmlClone(teamHeroes);
			slot.Equipments = new List<GameCardEquipment>();
			slot.Spells = new List<GameCardSpell>();

			slot.CurrentQuestStatus = new QuestStatus();
			slot.CurrentQuestStatus.IsOnlineQuest = true;
			slot.CurrentQuestStatus.QuestSystemFileName = quest.LevelFileName;

			// The slot must be in XQContext before CopySlotToQuestStatus runs, because that method
			// reads it from there.
			XQContext.Slot = slot;
			XQContext.Slot.InitAfterLoad();
			CopySlotToQuestStatus();

			// The new slot is saved at once, which creates its index entry.
			SaveCurrentSlot();
		}

		/// <summary>
		/// Copies the team, gold and items of the slot (changed at the quest hub) into the quest status
		/// </summary>
		public static void CopySlotToQuestStatus()
		{
			SaveSlotStatus slot = XQContext.Slot;
			QuestStatus qs = slot.CurrentQuestStatus;

			// Each list is deep-copied, so quest-time changes don't reach the slot until
			// CopyQuestStatusToSlot; a null list stays null.
			qs.PlayerGold = slot.PlayerGold;
			qs.Heroes = ObjectHelper<List<Hero>>.XmlClone(slot.Heroes);
			qs.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(slot.Equipments);
			qs.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(slot.Spells);
			qs.Runes = ObjectHelper<RuneStatus>.XmlClone(slot.Runes);
			qs.InitAfterLoad();
		}

		/// <summary>
		/// Copies the results of the quest status back into the slot
		/// </summary>
		private static void CopyQuestStatusToSlot()
		{
			SaveSlotStatus slot = XQContext.Slot;
			QuestStatus qs = slot.CurrentQuestStatus;

			slot.PlayerGold = qs.PlayerGold;
			slot.Heroes = ObjectHelper<List<Hero>>.XmlClone(qs.Heroes);
			slot.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(qs.Equipments);
			slot.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(qs.Spells);
			slot.Runes = ObjectHelper<RuneStatus>.XmlClone(qs.Runes);
		}

		/// <summary>
		/// Confirms the completed dungeon; true when the quest is completed
		/// (then XQContext.TmpCompletedQuest/TmpQuestStats hold the results and the finished game is removed)
		/// </summary>
		public static bool ConfirmDungeonStatus()
		{
			bool ret = false;
			SaveSlotStatus slot = XQContext.Slot;
			QuestStatus qs = slot.CurrentQuestStatus;

			// Dungeon is Confirm
			qs.LastCompletedDungeonNumber = qs.PlayingDungeonStatus.LevelNumber;
			// The gold held in the dungeon replaces the quest's gold. The dungeon is recorded
			// before the achievement notice below, which still reads PlayingDungeonStatus; that
			// status is cleared only after its heroes, items, runes and stats are copied.
			qs.PlayerGold = qs.PlayingDungeonStatus.PlayerGold;
			qs.CompletedDungeonStatuses.Add(new CompletedDungeonStatus(qs.PlayingDungeonStatus));

			// Notify Dungeon Completed for Achievements
			AchievementContext.DungeonCompleted(qs, qs.PlayingDungeonStatus);

			// Copy Game Status
			foreach (Hero h in qs.PlayingDungeonStatus.Heroes)
			{
				// PrepareForSave(false) runs on each hero before cloning, so the copies hold the
				// prepared state.
				h.PrepareForSave(false);
			}
			qs.Heroes = ObjectHelper<List<Hero>>.XmlClone(qs.PlayingDungeonStatus.Heroes);
			qs.Equipments = ObjectHelper<List<GameCardEquipment>>.XmlClone(qs.PlayingDungeonStatus.Equipments);
			qs.Spells = ObjectHelper<List<GameCardSpell>>.XmlClone(qs.PlayingDungeonStatus.Spells);
			qs.Runes = ObjectHelper<RuneStatus>.XmlClone(qs.PlayingDungeonStatus.Runes);
			qs.Stats = ObjectHelper<QuestStats>.XmlClone(qs.PlayingDungeonStatus.Stats);
			qs.PlayingDungeonStatus = null;

			CopyQuestStatusToSlot();

			// Completion is counted by level files: with 3 files, confirming dungeon 3 gives 3 >=
			// 3 and ends the quest.
			if (qs.LastCompletedDungeonNumber >= qs.Quest.QuestInfo.LevelsFileNames.Count)
			{
				XQContext.TmpCompletedQuest = qs.Quest;
				XQContext.TmpQuestStats = qs.Stats;

				// The online game is over: its save is removed
				SaveSlotInfo si = (Slots != null) ? Slots.GetSlotById(((OnlineSaveSlotStatus)slot).SlotId) : null;
				// si is null when the index is not loaded or has no entry for this slot, and then
				// nothing is deleted. The cast used to get the id throws if the slot is not an
				// online one.
				if (si != null)
				{
					DeleteGameSlot(si);
				}

				ret = true;
			}
			else
			{
				// Save
				SaveCurrentSlot();
				// InitAfterLoad runs only when the quest goes on; a finished quest is not
				// re-initialised.
				qs.InitAfterLoad();
			}

			// Save Achievements
			AchievementContext.SaveStats();

			return ret;
		}

		public static void SaveCurrentSlot()
		{
			// Non-online slots, or no slot at all, are ignored.
			OnlineSaveSlotStatus slot = XQContext.Slot as OnlineSaveSlotStatus;
			if (slot == null)
			{
				return;
			}

			if (Slots == null)
			{
				Slots = OnlineGameSlots.Load();
			}

			// A slot without an index entry gets one, with the file name xqos_<SlotId>.xqss.
			SaveSlotInfo si = Slots.GetSlotById(slot.SlotId);
			if (si == null)
			{
				si = new SaveSlotInfo();
				si.SlotId = slot.SlotId;
				si.FileName = "xqos_" + si.SlotId + ".xqss";
				si.GameMode = slot.GameMode;
				Slots.SavedSlotsInfos.Add(si);
			}

			// The title is rebuilt on every save. It starts as the downloaded quest's title, is
			// replaced by the translated title when one is present, and gets progress such as
			// (2/5) from the next dungeon number and the level count. If all of these are empty,
			// it becomes Quest.
			si.Title = "";
			si.IsPlayingQuest = slot.CurrentQuestStatus != null;
			si.IsPlayingDungeon = false;
			if (slot.CurrentQuestStatus != null)
			{
				var quest = GetDownloadedQuest(slot.CurrentQuestStatus.QuestSystemFileName);
				if (quest != null)
				{
					si.OnlineQuestId = quest.QuestId;
					si.Title = quest.QuestTitle;
				}

				var qs = slot.CurrentQuestStatus;
				if (qs.Quest != null && qs.Quest.QuestInfo != null)
				{
					EditorQuestTranslatedData td = qs.Quest.QuestInfo.GetCurrentTranslatedData();
					if (td != null && !string.IsNullOrEmpty(td.Title))
					{
						si.Title = td.Title;
					}
					if (qs.Quest.QuestInfo.LevelsFileNames != null)
					{
						si.Title += " (" + qs.GetNextDungeonNumber() + "/" + qs.Quest.QuestInfo.LevelsFileNames.Count + ")";
					}
				}

				if (qs.PlayingDungeonStatus != null)
				{
					si.IsPlayingDungeon = true;
				}
			}

			if (string.IsNullOrEmpty(si.Title))
			{
				si.Title = "Quest";
			}

			// Total PlayTime
			TimeSpan ts = DateTime.Now.Subtract(slot.LoadTime);
			// Time since the last load or save is added unless it is 10 days or more. Loading at
			// 9:00 and saving at 9:30 adds 30 minutes; since LoadTime is reset below, a save at
			// 10:00 adds 30 more.
			if (ts.TotalDays < 10)
			{
				si.TotalPlayTimeTicks += ts.Ticks;
			}

			si.SaveTime = DateTime.Now;
			slot.IsNewSlot = false;
			slot.LoadTime = DateTime.Now;

			// The slot file is written first, then the index.
			slot.Save(si);
			Slots.Save();
			if (!string.IsNullOrEmpty(si.OnlineQuestId))
			{
				Slots.CheckMaxCountByQuestId(si.OnlineQuestId);
			}
		}

		public static void LoadSavedSlot(SaveSlotInfo slotInfo)
		{
			XQContext.Slot = OnlineSaveSlotStatus.LoadOnlineStatus(slotInfo);
			XQContext.Slot.InitAfterLoad();
			// LoadTime is reset so time spent away from the game is not counted at the next save.
			XQContext.Slot.LoadTime = DateTime.Now;
		}

		public static void DeleteGameSlot(SaveSlotInfo slotInfo)
		{
			// Needs Slots to be loaded. The index is saved before the file is removed, and a
			// missing file is skipped.
			Slots.DeleteSlotById(slotInfo.SlotId);
			Slots.Save();

			if (StorageEngine.FileExists(OnlineGameSlots.PREF_FOLDER, slotInfo.FileName))
			{
				StorageEngine.DeleteFile(OnlineGameSlots.PREF_FOLDER, slotInfo.FileName);
			}
		}

		public static void DeleteSlotsByQuest(DownloadedQuest quest)
		{
			if (Slots == null)
			{
				return;
			}

			// The matches are copied into a list first, so the loop does not walk SavedSlotsInfos
			// itself while slots are deleted.
			var slots = Slots.SavedSlotsInfos.Where(x => x.OnlineQuestId == quest.QuestId).ToList();
			foreach (var si in slots)
			{
				DeleteGameSlot(si);
			}
		}

		#endregion
	}
}
