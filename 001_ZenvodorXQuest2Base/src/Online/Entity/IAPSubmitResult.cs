/*
 * Result type for a purchase submission; it adds nothing to BaseResult.
 */
namespace Zenvodor.XQuest2Base.Online.Entity
{
    public class IAPSubmitResult : BaseResult
    {
        public IAPSubmitResult() : base()
        {
        }
    }
}
