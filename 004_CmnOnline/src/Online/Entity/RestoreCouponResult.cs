/*
 * Restore carries no payload; only the inherited flags matter.
 */
namespace Zenvodor.Common.Common.Online.Entity
{
    public class RestoreCouponResult : BaseResult
    {
    }
}
