namespace Zenvodor.XQuest2Base
{
    using Zenvodor.Common.Common;
    using Zenvodor.XQuest2Base.Common;
    using Zenvodor.XQuest2Base.Domain;
    using Zenvodor.XQuest2Base.Domain.Status;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;
    using ICSharpCode.SharpZipLib.Core;

    /// <summary>
    /// Represents "CloudSaveStatus" class.
    /// </summary>
    public class CloudSaveStatus
    {
        /// <summary>
        /// Zip entry name for saves.
        /// </summary>
        private const string ZIP_ENTRY = "savedata";

        /// <summary>
        /// Gets or sets game version for this data (to check compatibility with save files).
        /// </summary>
        public int GameVersion { get; set; }

        /// <summary>
        /// Gets or sets info about all saved slots.
        /// </summary>
        public List<Domain.Status.SaveSlotInfo> SavedSlotsInfos { get; set; }

        /// <summary>
        /// Gets or sets status info for all saved slots.
        /// </summary>
        public List<Domain.Status.SaveSlotStatus> SavedSlotsStatues { get; set; }

        /// <summary>
        /// Initializes a new instance of the CloudSaveStatus class.
        /// </summary>
        public CloudSaveStatus()
        {
        }

        /// <summary>
        /// Gets the data to save to the cloud as a zipped XML.
        /// </summary>
        /// <returns>Data to save.</returns>
        public static byte[] GetDataToSave()
        {
            CloudSaveStatus status = new CloudSaveStatus();
            // The version is serialized together with the slots. Load does not compare it against
            // anything itself.
            status.GameVersion = 240;

            GameSlots slots = GameSlots.Load();
            status.SavedSlotsInfos = slots.SavedSlotsInfos;
            // With no slot infos, SavedSlotsStatues stays null, so IsValid rejects the result.
            if (status.SavedSlotsInfos != null && status.SavedSlotsInfos.Count > 0) {
                status.SavedSlotsStatues = new List<Domain.Status.SaveSlotStatus>();
                foreach (Domain.Status.SaveSlotInfo saveSlotInfo in status.SavedSlotsInfos) {
                    // Builds one status per info, in the same order. Commit pairs them by index
                    // and needs equal counts.
                    status.SavedSlotsStatues.Add(Domain.Status.SaveSlotStatus.Load(saveSlotInfo));
                }
            }

            // Serializes first, then zips. Load reverses this by unzipping the ZIP_ENTRY entry and
            // then deserializing.
            byte[] data = ObjectSerializer<CloudSaveStatus>.XmlSerialize(status);
            return CloudSaveStatus.ZipContents(data);
        }

        /// <summary>
        /// Zips the contents with the current entry name for the current engine version.
        /// </summary>
        /// <param name="contents">File contents to zip.</param>
        /// <returns>Zipped stream.</returns>
        private static byte[] ZipContents(byte[] contents)
        {
            using (MemoryStream output = new MemoryStream()) {
                using (ZipOutputStream zipOut = new ZipOutputStream(output)) {
                    // SharpZipLib levels run from 0 to 9. Level 3 favours speed over size.
                    zipOut.SetLevel(3);

                    // UnzipContents looks up this exact entry name. Renaming it makes previously
                    // stored data unreadable.
                    ZipEntry newEntry = new ZipEntry(ZIP_ENTRY);
                    newEntry.DateTime = DateTime.Now;
                    zipOut.PutNextEntry(newEntry);

                    using (MemoryStream inputStream = new MemoryStream(contents)) {
                        StreamUtils.Copy(inputStream, zipOut, new byte[4096]);
                    }

                    zipOut.CloseEntry();
                    // Close still finishes the archive, but output stays open. Setting Position on
                    // a closed MemoryStream would throw.
                    zipOut.IsStreamOwner = false;
                    zipOut.Close();
                }
                
                output.Position = 0;
                // ToArray copies the whole buffer whatever Position is.
                return output.ToArray();
            }
        }

        /// <summary>
        /// Loads cloud save status.
        /// </summary>
        /// <param name="zipContents">Zipped data to load status from.</param>
        /// <returns>Status loaded.</returns>
        public static CloudSaveStatus Load(byte[] zipContents)
        {
            CloudSaveStatus status = new CloudSaveStatus();

            byte[] data = CloudSaveStatus.UnzipContents(zipContents);
            return ObjectSerializer<CloudSaveStatus>.XmlDeserialize(data);
        }

        /// <summary>
        /// Unzips the contents with the current entry name for the current engine version.
        /// </summary>
        /// <param name="zipContents">Zipped file.</param>
        /// <returns>Unzipped contents.</returns>
        private static byte[] UnzipContents(byte[] zipContents)
        {
            using (MemoryStream zipInput = new MemoryStream(zipContents)) {
                using (ZipFile zipFile = new ZipFile(zipInput)) {
                    // Only the entry named ZIP_ENTRY is read. Any other entries are ignored.
                    ZipEntry entry = zipFile.GetEntry(ZIP_ENTRY);
                    using (Stream stream = zipFile.GetInputStream(entry)) {
                        using (MemoryStream output = new MemoryStream()) {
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
        /// <returns>True if object is valid.</returns>
        public bool IsValid()
        {
            // Valid means at least one info and one status, every info has a file name and slot
            // id, and every status has at least one hero. The counts are not compared here; Commit
            // does that.
            if (this.SavedSlotsInfos == null || this.SavedSlotsInfos.Count == 0) {
                return false;
            }
            if (this.SavedSlotsStatues == null || this.SavedSlotsStatues.Count == 0) {
                return false;
            }

            foreach (SaveSlotInfo info in this.SavedSlotsInfos) {
                if (info == null) {
                    return false;
                }
                if (string.IsNullOrEmpty(info.FileName) || string.IsNullOrEmpty(info.SlotId)) {
                    return false;
                }
            }

            foreach (SaveSlotStatus status in this.SavedSlotsStatues) {
                if (status.Heroes == null || status.Heroes.Count == 0) {
                    return false;
                }
                if (status.Heroes == null || status.Heroes.Count == 0) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Commits loaded data.
        /// </summary>
        public void Commit()
        {
            // Does nothing at all unless both lists are non-empty and equal in length.
            if (this.SavedSlotsInfos != null && this.SavedSlotsInfos.Count > 0 &&
                this.SavedSlotsStatues != null && this.SavedSlotsStatues.Count == this.SavedSlotsInfos.Count) {

                // Replaces the whole slot list, so local slots absent from this data are no longer
                // listed.
                XQContext.Slots = new GameSlots();
                XQContext.Slots.SavedSlotsInfos = this.SavedSlotsInfos;
                XQContext.Slots.Save();

                for (int i = 0; i < this.SavedSlotsInfos.Count; i++) {
                    // Status i is saved against info i, which relies on the order built in
                    // GetDataToSave.
                    this.SavedSlotsStatues[i].Save(this.SavedSlotsInfos[i]);
                }
            }
        }
    }
}
