/*
 * Common outcome of an online call: success, cancellation, error code and message.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class BaseResult
	{
		public bool IsOk { get; set; }
		public bool IsCancelled { get; set; }

		public bool HasError { get; set; }
		public string ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
	}
}
