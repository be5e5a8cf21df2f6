/*
 * Result of a player-name update, using only the inherited outcome flags.
 */
namespace Zenvodor.XQuest2Base.Online.Entity
{
	public class UpdatePlayerResult : BaseResult
	{
		
	}
}
