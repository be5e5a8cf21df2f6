/*
 * Online call outcome that also carries the fetched level's contents as text.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class GetLevelResult : BaseResult
	{
		public string LevelContents { get; set; }
	}
}
