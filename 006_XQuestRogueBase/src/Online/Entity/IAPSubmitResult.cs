/*
 * Outcome of submitting a purchase, carrying only the shared BaseResult fields.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
    public class IAPSubmitResult : BaseResult
    {
        public IAPSubmitResult() : base()
        {
        }
    }
}
