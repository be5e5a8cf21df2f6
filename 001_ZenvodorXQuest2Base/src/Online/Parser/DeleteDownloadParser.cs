/*
 * Parses a delete-download reply under the 500-character limit. After the transport and common
 * code checks, only the exact reply "1" marks success, and any other text becomes a generic server
 * error.
 */
using System.Net;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Online.Parser
{
	public class DeleteDownloadParser
	{
		public static DeleteDownloadResult ParseResult (DownloadStringCompletedEventArgs e)
		{
			DeleteDownloadResult result = new DeleteDownloadResult ();
            
			string contents = CommonParser.ParseHttpResult (e, result, MPConsts.MAX_RESPONSE_SIZE_STD);
            
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (contents, result);
				if (!result.HasError) {
					if (contents == MPConsts.STD_RESULT_OK) {
						result.IsOk = true;
					} else {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineServerError;
					}
				}
			}

			return result;
		}
	}
}
