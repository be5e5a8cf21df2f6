/*
 * Reads the server reply to a player update. After CommonParser's HTTP and common checks pass, the
 * bodies "8" and "9" become localized errors, and every other body is treated as success.
 */
namespace Zenvodor.XQuest2Base.Online.Parser {
    using Zenvodor.XQuest2Base.Online.Entity;
    using System.Net;
    using Res = Zenvodor.XQuest2Base.Res.Strings;

    public class UpdatePlayerParser {
        public static UpdatePlayerResult ParseResult(DownloadStringCompletedEventArgs e) {
            UpdatePlayerResult res = new UpdatePlayerResult();
            string resStr = CommonParser.ParseHttpResult(e, res, 500);
            if (!res.IsCancelled && !res.HasError) {
                CommonParser.ParseResult(resStr, res);
                if (!res.HasError) {
                    if (resStr != "8") {
                        if (resStr != "9") {
                            // Success is the fallback, so any unrecognized body sets IsOk, not
                            // only one specific success code.
                            res.IsOk = true;
                        } else { // if (resStr == "9") 
                            res.HasError = true;
                            res.ErrorMessage = Res.XRes.onlinePlayerNotFoundError;
                        }
                    } else { // if (resStr == "8") 
                        res.HasError = true;
                        res.ErrorMessage = Res.XRes.onlineErrorAlreadyExist;
                    }
                }
            }
            return res;
        }
    }
}
