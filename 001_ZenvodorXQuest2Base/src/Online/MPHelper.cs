using Zenvodor.Common.Common.Online;

namespace Zenvodor.XQuest2Base.Online
{
	/// <summary>
	/// Provides some useful methods, that can be used by clients
	/// </summary>
	public class MPHelper
	{
		#region convert server values

		/// <summary>
		/// Both methods only forward to CmnMPHelper, where the behaviour is defined.
		/// </summary>
		public static int ConvertServerToInt( string serverStr )
		{
			return CmnMPHelper.ConvertServerToInt(serverStr);
		}

		#endregion

		#region misc

		public static string GetSafeValue(string value)
		{
			return CmnMPHelper.GetSafeValue(value);
		}

		#endregion
	}
}
