/*
 * Reads the server reply to a level rating request. Once CommonParser's HTTP and common checks
 * pass, only the exact body "1" counts as success, and any other body becomes a generic server
 * error.
 */
namespace Zenvodor.XQuest2Base.Online.Parser {
    using Zenvodor.XQuest2Base.Online.Entity;
    using System.Net;
    using Res = Zenvodor.XQuest2Base.Res.Strings;

    public class RateLevelParser {
        public static RateLevelResult ParseResult(DownloadStringCompletedEventArgs e) {
            RateLevelResult res = new RateLevelResult();
            string resStr = CommonParser.ParseHttpResult(e, res, 500);
            if (!res.IsCancelled && !res.HasError) {
                CommonParser.ParseResult(resStr, res);
                if (!res.HasError) {
                    if (resStr == "1") {
                        res.IsOk = true;
                    } else {
                        res.HasError = true;
                        res.ErrorMessage = Res.XRes.onlineServerError;
                    }
                }
            }
            return res;
        }
    }
}
