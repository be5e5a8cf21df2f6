/*
 * Records one finished dungeon, taken from a DungeonStatus: its number, the bonus gold, the save
 * count and the time of completion.
 */
using System;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;

namespace Zenvodor.XQuest2Base.Domain.Status
{
    public class CompletedDungeonStatus
    {
        public int LevelNumber;
        public int LevelGold;
        public int SavesCount = 0;

        public DateTime CompletedDate;
        
        public CompletedDungeonStatus()
        { }

        public CompletedDungeonStatus(DungeonStatus dungeonStatus)
        {
            this.LevelNumber = dungeonStatus.LevelNumber;
            // ResultBonusGold is not serialized, so it must be copied from the live status; after
            // a reload it would read zero.
            this.LevelGold = dungeonStatus.ResultBonusGold;
            this.SavesCount = dungeonStatus.SavesCount;
            this.CompletedDate = DateTime.Now;
		}
	}
}
