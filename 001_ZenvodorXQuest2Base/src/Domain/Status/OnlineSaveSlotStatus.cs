/*
 * Holds one online save slot's state and reads or writes it as an XML file in the online saves
 * folder, named by the given SaveSlotInfo's FileName. Each new instance gets a fresh GUID slot id,
 * and LoadOnlineStatus returns null when the file does not exist.
 */
using System;
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Domain.Status
{
	public class OnlineSaveSlotStatus : SaveSlotStatus
	{
		#region Locals
		public string SlotId;
		public int DifficultyMode;
		
		/// <summary>
		/// Always true for this type, which marks its slots as online.
		/// </summary>
		public override bool IsOnlineSlot { get { return true; } }
		#endregion
		
		#region Constructors
		public OnlineSaveSlotStatus() : base()
		{
			// XML deserialization runs this constructor and then overwrites SlotId with the stored
			// value, so only new slots keep this GUID.
			this.SlotId = Guid.NewGuid().ToString();
		}
		#endregion

		#region Public methods
		
		public static OnlineSaveSlotStatus LoadOnlineStatus(SaveSlotInfo slotInfo)
		{
			OnlineSaveSlotStatus slotStatus = null;
			if (StorageEngine.FileExists(OnlineGameSlots.PREF_FOLDER, slotInfo.FileName))
			{
				var data = StorageEngine.ReadFile(OnlineGameSlots.PREF_FOLDER, slotInfo.FileName);
				slotStatus = ObjectSerializer<OnlineSaveSlotStatus>.XmlDeserialize(data);
			}

			return slotStatus;
		}
		
		public override void Save(SaveSlotInfo slotInfo)
		{
			try
			{
				var data = ObjectSerializer<OnlineSaveSlotStatus>.XmlSerialize(this);
				StorageEngine.WriteFile(OnlineGameSlots.PREF_FOLDER, slotInfo.FileName, data);
			}
			catch (Exception ex)
			{
				// Failures go only to debug output, and the caller is not told that the save
				// failed.
				System.Diagnostics.Debug.WriteLine("Saving slot " + slotInfo.FileName + " failed: " + ex);
			}
		}
		
		#endregion
	}
}
