/*
 * Builds a RestoreCouponResult from the restore page's response, capped at 500 characters. The
 * body is not read beyond the shared checks: any non-empty body that isn't an error code or XXX
 * message counts as success.
 */
using System.Net;
using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Common.Res;

namespace Zenvodor.Common.Common.Online.Parser
{
    public class RestoreCouponParser
    {
        public static RestoreCouponResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            RestoreCouponResult result = new RestoreCouponResult();

            string contents = CommonParser.ParseHttpResult(e, result, CmnMPConsts.MAX_RESPONSE_SIZE_STD);

            if (!result.IsCancelled && !result.HasError)
            {
                //errors...
                CommonParser.ParseResult(contents, result);

                if (result.HasError == false)
                {
                    //Result...
                    result.IsOk = true;
                }
            }

            return result;
        }
    }
}
