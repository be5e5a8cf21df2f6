/*
 * Result of a level rating request, using only the inherited outcome flags.
 */
namespace Zenvodor.XQuest2Base.Online.Entity
{
	public class RateLevelResult : BaseResult
	{
		
	}
}
