/*
 * Keeps the codes of help messages already shown to the player, stored as XML in the settings
 * folder under its own file name. Load falls back to a fresh, empty instance when no file exists
 * or reading fails, and it logs the error. Init then ensures the list is not null even when the
 * stored file had no list. Clear empties the list and saves it; Delete removes the file without
 * touching any instance already loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Logging;

namespace Zenvodor.XQuest2Base.Domain
{
    public class HelpMessages
    {
        const string PREF_FOLDER = "settings";
        const string PREF_NAME = "hlpmsgs";

        public List<string> DisplayedMessagesCodes
        {
            get;
            set;
        }

        public HelpMessages()
        {
            DisplayedMessagesCodes = new List<string>();
        }

        /// <summary>
        /// Static and file-only: loaded instances keep their codes, and a later Save on one of them
        /// writes the file again.
        /// </summary>
        public static void Delete()
        {
            if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
            {
                StorageEngine.DeleteFile(PREF_FOLDER, PREF_NAME);
            }
        }

        public void Clear()
        {
            try
            {
                // Assigns a new list rather than clearing the old one, so a caller still holding
                // the old list keeps its contents.
                DisplayedMessagesCodes = new List<string>();
                Save();
            }
            catch
            {
            }
        }

        public static HelpMessages Load()
        {
            HelpMessages ret = new HelpMessages();
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] cont = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    ret = ObjectSerializer<HelpMessages>.XmlDeserialize(cont);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            // Runs on both the loaded and the default path, so a deserialized object with no list
            // element still gets an empty list.
            ret.Init();
            return ret;
        }

        private void Init()
        {
            if (DisplayedMessagesCodes == null)
            {
                DisplayedMessagesCodes = new List<string>();
            }
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectSerializer<HelpMessages>.XmlSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }
    }
}
