/*
 * Packs every local save slot into one object for cloud storage and restores it. GetDataToSave
 * loads the slot list and each slot's status, serializes them to JSON and zips that into a single
 * entry. Load reverses this. Statuses are matched to slot infos by list position, so both lists
 * must keep the same length and order. IsValid and HasLoadableSlot inspect a downloaded instance,
 * and Commit writes it over the local slots.
 */
namespace Zenvodor.XQuestRogueBase.Domain.Status
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.Zip;
    using Newtonsoft.Json;
    using Zenvodor.XQuestRogueBase.Common;
    using Zenvodor.XQuestRogueBase.Domain;

    /// <summary>
    /// The saved adventure as it is stored in the cloud (Play Games snapshot "aqa-saved-slots"): the slots list and each slot, zipped JSON.
    /// </summary>
    public class CloudSaveStatus
    {
        /// <summary>
        /// Zip entry name for saves.
        /// </summary>
        private const string ZIP_ENTRY = "savedata";

        /// <summary>
        /// Written as 100 by GetDataToSave.
        /// </summary>
        public int GameVersion { get; set; }

        /// <summary>
        /// Time the data was prepared for the upload.
        /// </summary>
        public DateTime SavedDate { get; set; }

        /// <summary>
        /// Last modification time of the snapshot, set from its metadata after the download.
        /// </summary>
        [JsonIgnore]
        public long LastModifiedTimestamp { get; set; }

        /// <summary>
        /// Index i here pairs with index i of SavedSlotsStatues, both when built and when
        /// committed.
        /// </summary>
        public List<SaveSlotInfo> SavedSlotsInfos { get; set; }

        public List<SaveSlotStatus> SavedSlotsStatues { get; set; }

        public CloudSaveStatus()
        {
        }

        /// <summary>
        /// The data holds an adventure that can be continued.
        /// </summary>
        [JsonIgnore]
        public bool HasLoadableSlot
        {
            get
            {
                if (this.SavedSlotsStatues == null)
                {
                    return false;
                }
                // True as soon as one non-null status has at least one hero and a quest status. A
                // null or empty list, or only empty slots, gives false.
                foreach (SaveSlotStatus status in this.SavedSlotsStatues)
                {
                    if (status != null && status.Heroes != null && status.Heroes.Count > 0 && status.QuestStatus != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the data to save to the cloud as a zipped JSON.
        /// </summary>
        public static byte[] GetDataToSave()
        {
            CloudSaveStatus status = new CloudSaveStatus();
            status.GameVersion = 100;
            status.SavedDate = DateTime.Now;

            GameSlots slots = GameSlots.Load();
            status.SavedSlotsInfos = slots.SavedSlotsInfos;
            // With no slot infos SavedSlotsStatues stays null. Such data fails IsValid, and Commit
            // ignores it.
            if (status.SavedSlotsInfos != null && status.SavedSlotsInfos.Count > 0)
            {
                status.SavedSlotsStatues = new List<SaveSlotStatus>();
                foreach (SaveSlotInfo saveSlotInfo in status.SavedSlotsInfos)
                {
                    // One status per info, appended in the same order, which keeps the index
                    // pairing Commit relies on.
                    status.SavedSlotsStatues.Add(SaveSlotStatus.Load(saveSlotInfo));
                }
            }

            // LastModifiedTimestamp is JsonIgnore'd, so it is not part of these bytes.
            byte[] data = ObjectHelper<CloudSaveStatus>.JSonSerialize(status);
            return CloudSaveStatus.ZipContents(data);
        }

        private static byte[] ZipContents(byte[] contents)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (ZipOutputStream zipOut = new ZipOutputStream(output))
                {
                    // Deflate level 3 on the 0 to 9 scale, favouring speed over size.
                    zipOut.SetLevel(3);

                    ZipEntry newEntry = new ZipEntry(ZIP_ENTRY);
                    newEntry.DateTime = DateTime.Now;
                    zipOut.PutNextEntry(newEntry);

                    using (MemoryStream inputStream = new MemoryStream(contents))
                    {
                        StreamUtils.Copy(inputStream, zipOut, new byte[4096]);
                    }

                    zipOut.CloseEntry();
                    // Close writes the zip's central directory into output while leaving the
                    // MemoryStream itself open. The bytes form a complete archive only after
                    // Close.
                    zipOut.IsStreamOwner = false;
                    zipOut.Close();
                }

                output.Position = 0;
                return output.ToArray();
            }
        }

        /// <summary>
        /// Loads cloud save status from the zipped data.
        /// </summary>
        public static CloudSaveStatus Load(byte[] zipContents)
        {
            // Corrupt zip data makes ZipFile throw, and Load does not catch it.
            byte[] data = CloudSaveStatus.UnzipContents(zipContents);
            return ObjectHelper<CloudSaveStatus>.JSonDeserialize(data);
        }

        private static byte[] UnzipContents(byte[] zipContents)
        {
            using (MemoryStream zipInput = new MemoryStream(zipContents))
            {
                using (ZipFile zipFile = new ZipFile(zipInput))
                {
                    // Only the entry named ZIP_ENTRY is read; any other entries in the archive are
                    // ignored.
                    ZipEntry entry = zipFile.GetEntry(ZIP_ENTRY);
                    using (Stream stream = zipFile.GetInputStream(entry))
                    {
                        using (MemoryStream output = new MemoryStream())
                        {
                            StreamUtils.Copy(stream, output, new byte[4096]);
                            return output.ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the object model is valid.
        /// </summary>
        public bool IsValid()
        {
            // Requires at least one slot, equal list counts, a FileName and SlotId on every info,
            // and at least one hero in every status. Unlike HasLoadableSlot, a missing QuestStatus
            // is accepted.
            if (this.SavedSlotsInfos == null || this.SavedSlotsInfos.Count == 0)
            {
                return false;
            }
            if (this.SavedSlotsStatues == null || this.SavedSlotsStatues.Count != this.SavedSlotsInfos.Count)
            {
                return false;
            }

            foreach (SaveSlotInfo info in this.SavedSlotsInfos)
            {
                if (info == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(info.FileName) || string.IsNullOrEmpty(info.SlotId))
                {
                    return false;
                }
            }

            foreach (SaveSlotStatus status in this.SavedSlotsStatues)
            {
                if (status == null || status.Heroes == null || status.Heroes.Count == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Commits loaded data: it replaces the local slots.
        /// </summary>
        public void Commit()
        {
            // Commit checks only the counts; the fuller checks are in IsValid.
            if (this.SavedSlotsInfos != null && this.SavedSlotsInfos.Count > 0 &&
                this.SavedSlotsStatues != null && this.SavedSlotsStatues.Count == this.SavedSlotsInfos.Count)
            {
                // The shared slots object is replaced outright, so a local slot absent from the
                // cloud data drops out of the saved slots list.
                XQContext.Slots = new GameSlots();
                XQContext.Slots.SavedSlotsInfos = this.SavedSlotsInfos;
                XQContext.Slots.Save();

                for (int i = 0; i < this.SavedSlotsInfos.Count; i++)
                {
                    // Each status is saved under the info at the same index.
                    this.SavedSlotsStatues[i].Save(this.SavedSlotsInfos[i]);
                }
            }
        }
    }
}
