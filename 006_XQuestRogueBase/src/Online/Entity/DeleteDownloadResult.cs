/*
 * Outcome of deleting a download, carrying only the shared BaseResult fields.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class DeleteDownloadResult : BaseResult
	{
		
	}
}
