/*
 * Turns the level-rating reply into a RateLevelResult. Once the shared HTTP and result checks
 * pass, only the exact reply "1" counts as success, and any other text becomes the server error
 * message.
 */
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
	public class RateLevelParser
	{
		public static RateLevelResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			RateLevelResult result = new RateLevelResult ();
			string valStr = CommonParser.ParseHttpResult (e, result, 500);
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (valStr, result);
				if (!result.HasError) {
					if (valStr == "1") {
						result.IsOk = true;
					}
					else {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineServerError;
					}
				}
			}

			return result;
		}
	}
}
