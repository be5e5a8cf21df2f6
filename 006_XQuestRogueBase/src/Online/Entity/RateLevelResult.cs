/*
 * Outcome of rating a level, carrying only the shared BaseResult fields.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class RateLevelResult : BaseResult
	{
		
	}
}
