/*
 * An achievement identified by its Code, which alone drives equality and hashing. Its title and
 * description are looked up from the code and kept out of JSON.
 */
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Engine.Achievements
{
	public  class Achievement
	{
		public string Code { get; set; }

		[JsonIgnore]
		public string Title { get; set; }

		[JsonIgnore]
		public string Description { get; set; }

		/// <summary>
		/// Used by deserialization: Title and Description stay null until Init is called.
		/// </summary>
		public Achievement() { }

		public Achievement(string code)
		{
			this.Code = code;
			Init();
		}

		public void Init()
		{
			this.Title = AchievementHelper.GetAchievementTitle(this.Code);
			this.Description = AchievementHelper.GetAchievementDescription(this.Code);
		}

		public override bool Equals(object obj)
		{
			if (obj != null && obj is Achievement)
			{
				return ((Achievement)obj).Code == this.Code;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return this.Code == null ? 0 : this.Code.GetHashCode();
		}
	}
}
