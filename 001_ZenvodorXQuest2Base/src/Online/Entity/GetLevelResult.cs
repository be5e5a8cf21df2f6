/*
 * Result of a level fetch, adding the raw level text returned by the server.
 */
namespace Zenvodor.XQuest2Base.Online.Entity
{
	public class GetLevelResult : BaseResult
	{
		public string LevelContents { get; set; }
	}
}
