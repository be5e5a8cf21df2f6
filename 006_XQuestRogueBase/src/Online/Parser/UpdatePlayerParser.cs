/*
 * Turns the player-update reply into an UpdatePlayerResult, after the shared HTTP and result
 * checks.
 */
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
	public class UpdatePlayerParser
	{
		public static UpdatePlayerResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			UpdatePlayerResult result = new UpdatePlayerResult ();
			string valStr = CommonParser.ParseHttpResult (e, result, 500);
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (valStr, result);
				if (!result.HasError) {
					if (valStr == "8") {
						// error, player name already exists
						result.HasError = true;
						result.ErrorMessage = XRes.onlineErrorAlreadyExist;
					} else if (valStr == "9") {
						// error, player name not found
						result.HasError = true;
						result.ErrorMessage = XRes.onlinePlayerNotFoundError;
					}
					else
					{
						result.IsOk = true;
					}
				}
			}

			return result;
		}
	}
}
