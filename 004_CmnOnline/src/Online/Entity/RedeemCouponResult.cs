/*
 * At most one status flag is set per response, and the coupon fields are filled only when IsOk is
 * true.
 */
namespace Zenvodor.Common.Common.Online.Entity
{
    public class RedeemCouponResult : BaseResult
    {
        public bool IsNotFound = false;
        public bool IsExpired = false;
        public bool IsAlreadyUsed = false;
        public bool IsMinAppVersionOld = false;


        public string CouponId;
        public string CouponCode;
        public string PerkCode;
        public int PerkQuantity;
        public string PerkDescription;
    }
}
