/*
 * Describes one save slot for listing and lookup: its identity, progress flags, display title,
 * play time and FileName, which SaveSlotStatus.Load and Save use to locate the slot's data file.
 */
using System;
using System.Collections.Generic;

using Zenvodor.Common.Common;

using System.Xml.Serialization;

namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    public class SaveSlotInfo
    {
        public string SlotId;

        public int SlotIndex;

        public bool HasFoundCrystal;
        public bool HasSavedLevelStatus;
        public bool IsGameCompleted;
        
        public string Title;
        public string FileName;
        public int GameMode;
        public DateTime SaveTime;
        public long TotalPlayTimeTicks;
        public List<GemStatus> GemStatuses;

        public SaveSlotInfo()
        {
            this.GemStatuses = new List<GemStatus>();
        }
    }
}
