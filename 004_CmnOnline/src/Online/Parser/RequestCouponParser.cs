/*
 * Builds a RequestCouponResult from the request page's response, capped at 100 characters. Any
 * body that passes the shared checks and is not a server error code or XXX message is taken whole
 * as the new coupon code.
 */
using System.Net;
using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Common.Res;

namespace Zenvodor.Common.Common.Online.Parser
{
    public class RequestCouponParser
    {
        public static RequestCouponResult ParseResult(DownloadStringCompletedEventArgs e)
        {

            RequestCouponResult result = new RequestCouponResult();

            string contents = CommonParser.ParseHttpResult(e, result, CmnMPConsts.MAX_RESPONSE_SIZE_SMALL);

            if (!result.IsCancelled && !result.HasError)
            {
                //errors...
                CommonParser.ParseResult(contents, result);

                if (result.HasError == false)
                {
                    //Result...
                    result.IsOk = true;
                    result.CouponCode = contents;
                }
            }

            return result;
        }
    }
}
