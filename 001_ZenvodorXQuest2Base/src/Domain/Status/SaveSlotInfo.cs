/*
 * Summary of one save slot as listed in GameSlots: its ids, index, title, the FileName under which
 * SaveSlotStatus stores the full state, play flags, game mode, save time and play time in ticks.
 */
using System;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Cocos2D;
using Zenvodor.XQuest2Base.Domain.Cards;

namespace Zenvodor.XQuest2Base.Domain.Status
{
	public class SaveSlotInfo
	{
		public string SlotId;
		public int SlotIndex;
		public string Title;
        public string FileName;
		public string OnlineQuestId;

		public bool IsPlayingQuest;
        public bool IsPlayingDungeon;
		public int GameMode;

		public DateTime SaveTime;
		public Int64 TotalPlayTimeTicks;
	}
}
