/*
 * Keeps the ids of purchased products in a list. The list is stored as XML and encrypted with AES
 * through a helper before it is written to local storage. Load reads and decrypts the stored file.
 * It falls back to an empty instance when the file is absent, fails to read or deserializes to
 * null. UnlockItem and LoadFromStore add ids and write the whole object back through Save. Errors
 * are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Cocos2D;

using Zenvodor.Common.Services.Store;


namespace Zenvodor.XQuest2Base.Domain
{
	public class GameUnlockedItems
	{

		const string PREF_FOLDER = "xqsettings";
		const string PREF_NAME = "xsoundsmusics";

		public List<string> IAPProducts { get; set; }

		public GameUnlockedItems()
		{
			// Initialize defaults 
			this.IAPProducts = new List<string>();
		}

		/// <summary>
		/// Returns an instance with a non-null IAPProducts list, even when the file is missing,
		/// unreadable or deserializes to null.
		/// </summary>
		public static GameUnlockedItems Load()
		{
			GameUnlockedItems retVal = new GameUnlockedItems();
			try
			{
				if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
				{
					byte[] data = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
					// Decryption has to come before deserialization because Save writes the XML
					// bytes only after encrypting them.
					byte[] dec = EncryptionHelper.DecryptFromBytes_Aes(data);
					retVal = ObjectSerializer<GameUnlockedItems>.XmlDeserialize(dec);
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

			if (retVal.IAPProducts == null)
			{
				retVal.IAPProducts = new List<string>();
			}

			return retVal;
		}

		public void Save()
		{
			try
			{
				byte[] data = ObjectSerializer<GameUnlockedItems>.XmlSerialize(this);
				byte[] enc = EncryptionHelper.EncryptToBytes_Aes(data);
				StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, enc);
			}
			catch (Exception exc)
			{
				CCLog.Log("Error saving: " + exc);
			}
		}

		/// <summary>
		/// Appends the id without checking whether it is already present, then saves at once.
		/// </summary>
		public void UnlockItem(string productId)
		{
			try
			{
				this.IAPProducts.Add(productId);
				Save();
			}
			catch (Exception exc)
			{
				CCLog.Log("Error saving: " + exc);
			}
		}

		/// <summary>
		/// Merges store licenses into the local list. It takes only licenses that are active and
		/// have a non-empty product id, and skips ids already present. It writes to storage only
		/// when at least one id was added.
		/// </summary>
		public void LoadFromStore(Zenvodor.Common.Services.Store.LicenseInformationBase licenseInfo)
		{
			try
			{
				bool mustSave = false;
				if (licenseInfo != null && licenseInfo.ProductLicenses != null)
				{
					if (licenseInfo.ProductLicenses.Count > 0)
					{
						foreach (string productId in licenseInfo.ProductLicenses.Keys)
						{
							ProductLicenseBase license = licenseInfo.ProductLicenses[productId];
							if (license.IsActive && !String.IsNullOrEmpty(license.ProductId))
							{
								// If the license is an active license... and this is a valid product
								if (!this.IAPProducts.Contains(license.ProductId))
								{
									// Lets give it to the user
									this.IAPProducts.Add(license.ProductId);
									mustSave = true;
								}
							}
						}
					}
				}

				if (mustSave)
				{
					Save();
				}
			}
			catch (Exception exc)
			{
				CCLog.Log("Error loading store: " + exc);
			}
		}

	}
}
