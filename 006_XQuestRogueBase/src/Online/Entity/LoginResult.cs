/*
 * Login outcome: the player's id, pass code and name, plus an optional info message that starts
 * null.
 */
namespace Zenvodor.XQuestRogueBase.Online.Entity
{
	public class LoginResult : BaseResult
	{
		public string PlayerId { get; set; }
		public string PassCode { get; set; }
		public string PlayerName { get; set; }
		public InfoMessage InfoMessage { get; set; }

		public LoginResult ()
		{
			InfoMessage = null;
		}
	}
}
