/*
 * Builds a RedeemCouponResult from the redeem page's response. After the shared checks with the
 * 500-character cap and the shared error codes, a body equal to one of the four redeem codes sets
 * the matching flag. Any other body is read as '#'-separated coupon fields.
 */
using System.Net;
using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Common.Res;

namespace Zenvodor.Common.Common.Online.Parser
{
    public class RedeemCouponParser
    {
        public static RedeemCouponResult ParseResult(DownloadStringCompletedEventArgs e)
        {
            RedeemCouponResult result = new RedeemCouponResult();

            string contents = CommonParser.ParseHttpResult(e, result, CmnMPConsts.MAX_RESPONSE_SIZE_STD);

            if (!result.IsCancelled && !result.HasError)
            {
                //errors...
                CommonParser.ParseResult(contents, result);

                if (result.HasError == false)
                {
                    //Result...
                    if (contents == CmnMPConsts.RED_RESULT_NOT_FOUND)
                    {
                        result.IsNotFound = true;
                    }
                    else if (contents == CmnMPConsts.RED_RESULT_EXPIRED)
                    {
                        result.IsExpired = true;
                    }
                    else if (contents == CmnMPConsts.RED_RESULT_ALREADY_USED)
                    {
                        result.IsAlreadyUsed = true;
                    }
                    else if (contents == CmnMPConsts.RED_RESULT_MIN_APP_VERSION_OLD)
                    {
                        result.IsMinAppVersionOld = true;
                    }
                    else
                    {
                        // Fields are, in order, id, code, perk code, quantity and description;
                        // extras are ignored. For 42#ABC#aq2gld#3#Gold the quantity becomes 3, and
                        // a non-numeric quantity becomes 0.
                        string[] arr = contents.Split(new string[] { "#" }, System.StringSplitOptions.None);
                        if (arr.Length >= 5)
                        {
                            int idx = 0;
                            result.CouponId = arr[idx++];
                            result.CouponCode = arr[idx++];
                            result.PerkCode = arr[idx++];
                            result.PerkQuantity = CmnMPHelper.ConvertServerToInt(arr[idx++]);
                            result.PerkDescription = arr[idx++];

                            result.IsOk = true;
                        }
                        else
                        {
                            // Fewer than five fields sets only ErrorMessage; IsOk and HasError
                            // both remain false.
                            result.ErrorMessage = XCmnRes.onlineDataError;
                        }
                    }

                }
            }

            return result;
        }
    }
}
