/*
 * Result of a level listing; Results starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class ListLevelsResult : BaseResult
	{
		public ListLevelsResult ()
		{
			Results = new List<ListLevelsSingleResult> ();
		}

		public List<ListLevelsSingleResult> Results { get; set; }
	}
}
