/*
 * Turns the login reply into a LoginResult. ParseResult runs the shared HTTP and result checks,
 * maps the bare replies "7", "8" and "6" to error messages, and otherwise splits the reply on '|'.
 * It sends the first segment to ParseLoginInfo and later IMSG segments to ParseInfoMessage.
 */
using System;
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;
using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
	public class LoginParser
	{
		public static LoginResult ParseResult(DownloadStringCompletedEventArgs e)
		{
			LoginResult result = new LoginResult ();
			string valStr = CommonParser.ParseHttpResult (e, result, 4000);
			if (!result.IsCancelled && !result.HasError) {
				CommonParser.ParseResult (valStr, result);
				if (!result.HasError) {
					if (valStr == "7") {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineMaintenanceError;
					} else if (valStr == "8") {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineVersionError;
					} else if (valStr == "6") {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineErrorGeneric + Environment.NewLine + XRes.onlineErrorRetry;
					} else {
						// Example: "12#ab#Bob|IMSG#3#Hi" gives two segments. The first always
						// fills the player fields. A later segment counts only if it starts with
						// IMSG.
						string[] vals = valStr.Split (new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						if (vals.Length > 0) {
							for (int i = 0; i < vals.Length; i++) {
								// A malformed login segment sets an error, so every message
								// segment after it is skipped.
								if (result.HasError) {
									break;
								}
								if (i == 0) {
									ParseLoginInfo (vals [i], result);
								} else {
									if (vals [i].StartsWith ("IMSG")) {
										ParseInfoMessage (vals [i], result);
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		static void ParseLoginInfo(string content, LoginResult result) {
			string[] vals = content.Split (new string[] { "#" }, StringSplitOptions.None);
			// Fields past the third are ignored. Fewer than three turns the whole result into a
			// data error.
			if (vals.Length >= 3) {
				result.PlayerId = vals [0];
				result.PassCode = vals [1];
				result.PlayerName = vals [2];
				result.IsOk = true;
			} else {
				result.HasError = true;
				result.ErrorMessage = XRes.onlineDataError + Environment.NewLine + XRes.onlineErrorRetry;
			}
		}

		static void ParseInfoMessage(string content, LoginResult result) {
			string[] vals = content.Split (new string[] { "#" }, StringSplitOptions.None);
			if (vals.Length >= 3) {
				InfoMessage im = new InfoMessage ();
				im.MessageNum = MPHelper.ConvertServerToInt (vals[1]);
				im.MessageText = vals [2];
				// Each IMSG segment replaces the previous one, so only the last one with at least
				// three fields is kept.
				result.InfoMessage = im;
			}
		}
	}
}
