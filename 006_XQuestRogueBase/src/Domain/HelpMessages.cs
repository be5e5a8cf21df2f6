/*
 * Remembers which help messages have already been shown, by their codes, in a JSON file in the
 * settings folder. Load never returns null and guarantees a non-null list, falling back to an
 * empty instance when the file is missing, unreadable or unparsable, and logging any exception.
 * Save logs failures too. Nothing here adds codes; changes to the list reach storage only when
 * Save is called.
 */
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain
{
    public class HelpMessages
    {
        const string PREF_FOLDER = "settings";
        const string PREF_NAME = "hlpmsgs";

        public List<string> DisplayedMessagesCodes { get; set; }

        public HelpMessages()
        {
            DisplayedMessagesCodes = new List<string>();
        }

        public static HelpMessages Load()
        {
            HelpMessages ret = null;
            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] cont = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    ret = ObjectHelper<HelpMessages>.JSonDeserialize(cont);
                }
            }
            catch (System.Exception ex)
            {
                CCLog.Log("Error loading help messages: " + ex);
            }

            if (ret == null)
            {
                ret = new HelpMessages();
            }
            // A deserialized object whose list is null gets an empty one here, so lookups on it
            // never meet null.
            if (ret.DisplayedMessagesCodes == null)
            {
                ret.DisplayedMessagesCodes = new List<string>();
            }
            return ret;
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectHelper<HelpMessages>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch (System.Exception ex)
            {
                CCLog.Log("Error saving help messages: " + ex);
            }
        }
    }
}
