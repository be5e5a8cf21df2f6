/*
 * Result of a delete-download request; carries only the inherited outcome flags.
 */
namespace Zenvodor.XQuest2Base.Online.Entity
{
	public class DeleteDownloadResult : BaseResult
	{
		
	}
}
