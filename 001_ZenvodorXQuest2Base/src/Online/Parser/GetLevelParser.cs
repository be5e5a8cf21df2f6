/*
 * Parses a level download, allowing replies of up to one million characters. After the transport
 * and common code checks, "4" becomes a quest-not-found error and "5" a server error. Any other
 * reply is kept as the level text with IsOk set.
 */
using System.Net;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Online.Parser
{
	public class GetLevelParser
	{
		public static GetLevelResult ParseResult (DownloadStringCompletedEventArgs e)
		{
			GetLevelResult result = new GetLevelResult ();
            
			string contents = CommonParser.ParseHttpResult (e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2);
            
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (contents, result);
				if (!result.HasError) {
					if (contents == MPConsts.GET_LEVEL_RESULT_NOT_FOUND) {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineQuestNotFoundError;
                        
					} else if (contents == MPConsts.GET_LEVEL_RESULT_NOT_INSERTED) {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineServerError;
					} else {
						// The reply is stored exactly as received, without trimming.
						result.LevelContents = contents;
						result.IsOk = true;
					}
				}
			}
            
			return result;
		}
	}
}
