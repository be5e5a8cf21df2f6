/*
 * Plain display row that GetAchievementListItem fills and that GetAchievementTrophies counts by
 * IsAchieved.
 */
namespace Zenvodor.XQuest2Base.Engine.Achievements
{
	public class AchievementListItem
	{
		public string Code { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public bool IsAchieved { get; set; }
	}
}
