/*
 * Holds a numbered server information message and keeps one copy of it in device storage as XML,
 * under one fixed folder and file name.
 */
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Online.Entity
{
	public class InfoMessage
	{
		public int MessageNum { get; set; }

		public string MessageText { get; set; }

		public bool IsRead { get; set; }
	}

	public class InfoMessagesStorage
	{
		private const string PREF_FOLDER = "messages";
		private const string PREF_NAME = "infmsgs";

		/// <summary>
		/// Returns null when no file exists or when reading or deserializing throws, so callers
		/// must handle a missing message.
		/// </summary>
		public static InfoMessage GetLastMessage ()
		{
			try {
				if (StorageEngine.FileExists (PREF_FOLDER, PREF_NAME)) {
					byte[] contents = StorageEngine.ReadFile (PREF_FOLDER, PREF_NAME);
					return ObjectSerializer<InfoMessage>.XmlDeserialize (contents);
				}
			} catch {
			}
			return null;
		}

		/// <summary>
		/// Any serialization or write failure is swallowed silently.
		/// </summary>
		public static void StoreMessage (InfoMessage message)
		{
			try {
				byte[] contents = ObjectSerializer<InfoMessage>.XmlSerialize (message);
				StorageEngine.WriteFile (PREF_FOLDER, PREF_NAME, contents);
			} catch {
			}
		}
	}
}
