/*
 * Outcome of updating the player, carrying only the shared BaseResult fields.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class UpdatePlayerResult : BaseResult
	{
		
	}
}
