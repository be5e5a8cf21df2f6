/*
 * Records store purchases, as product ids and perk packs, in the xqsettings folder. The JSON
 * passes through EncryptionHelper's AES routines on its way to and from storage. Load decrypts
 * before deserializing. A file that fails to decrypt or parse is logged and replaced by an empty
 * instance, and null lists in the stored data are rebuilt. UnlockItem appends an id and then saves
 * the whole object at once.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain
{
    public class GameUnlockedItems
    {
        const string PREF_FOLDER = "xqsettings";
        const string PREF_NAME = "xsoundsmusics";

        public List<string> IAPProducts { get; set; }

        /// <summary>
        /// Perk packs bought in the store, sold in the merchants' shop for gold.
        /// </summary>
        public List<IAPPerksPack> PerksPacks { get; set; }

        public GameUnlockedItems()
        {
            this.IAPProducts = new List<string>();
            this.PerksPacks = new List<IAPPerksPack>();
        }

        public static GameUnlockedItems Load()
        {
            GameUnlockedItems retVal = null;
            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] data = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    // Decryption must come before deserialization, mirroring Save, which encrypts
                    // the serialized bytes before writing them.
                    byte[] dec = EncryptionHelper.DecryptFromBytes_Aes(data);
                    retVal = ObjectHelper<GameUnlockedItems>.JSonDeserialize(dec);
                }
            }
            catch (Exception exc)
            {
                CCLog.Log("Error loading: " + exc);
            }

            if (retVal == null)
            {
                retVal = new GameUnlockedItems();
            }
            // Each list is checked separately, so stored data missing only one of them keeps the
            // other intact.
            if (retVal.IAPProducts == null)
            {
                retVal.IAPProducts = new List<string>();
            }
            if (retVal.PerksPacks == null)
            {
                retVal.PerksPacks = new List<IAPPerksPack>();
            }
            return retVal;
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectHelper<GameUnlockedItems>.JSonSerialize(this);
                byte[] enc = EncryptionHelper.EncryptToBytes_Aes(data);
                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, enc);
            }
            catch (Exception exc)
            {
                CCLog.Log("Error saving: " + exc);
            }
        }

        public void UnlockItem(string productId)
        {
            try
            {
                // There is no duplicate check, so unlocking the same product twice stores its id
                // twice.
                this.IAPProducts.Add(productId);
                Save();
            }
            catch (Exception exc)
            {
                CCLog.Log("Error saving: " + exc);
            }
        }
    }
}
