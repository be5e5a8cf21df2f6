/*
 * A numbered text message, which a login result can carry.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class InfoMessage
	{
		public int MessageNum { get; set; }

		public string MessageText { get; set; }
	}
}
