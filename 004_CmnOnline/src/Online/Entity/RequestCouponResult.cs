/*
 * CouponCode holds the whole response body when IsOk is true.
 */
namespace Zenvodor.Common.Common.Online.Entity
{
    public class RequestCouponResult : BaseResult
    {
        public string CouponCode;
    }
}
