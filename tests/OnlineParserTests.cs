/*
 * Runs the answer parsers of two games against the same rules by describing each server page in a
 * table. Each table row pairs a game and page name with a lambda that builds download or upload
 * completion args and calls that page's ParseResult. The results are typed dynamic because each
 * parser returns its own result type; only the member names are shared. Res reads a message from
 * the right game's resource class by name, so every expectation uses the game's own text. Most
 * tests loop over the table, so adding a row puts a new page under the shared error, cancel and
 * size checks.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using Xunit;
using X2 = Zenvodor.XQuest2Base.Online.Parser;
using X2Res = Zenvodor.XQuest2Base.Res.Strings.XRes;
using XR = Zenvodor.XQuestRogueBase.Online.Parser;
using XRRes = Zenvodor.XQuestRogueBase.Res.Strings.XRes;

namespace Zenvodor.Tests
{
	/// <summary>
	/// How XQuest 2 (part 001) and XQuest Rogue (part 006) read the game server's answers: the same rules in both games.
	/// </summary>
	public class OnlineParserTests
	{
		// The answer as WebClient hands it to the completion handlers.
		private static T Args<T>(string body, Exception error, bool cancelled)
		{
			// DownloadStringCompletedEventArgs and UploadStringCompletedEventArgs both have a
			// non-public constructor taking result, error, cancelled and user state, so one
			// generic helper builds either.
			return (T)Activator.CreateInstance(typeof(T), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { body, error, cancelled, null }, null);
		}

		private static DownloadStringCompletedEventArgs Get(string body, Exception error = null, bool cancelled = false)
		{
			return Args<DownloadStringCompletedEventArgs>(body, error, cancelled);
		}

		/// <summary>
		/// Upload args are only for the iapsubmit pages, whose parsers take the answer to a posted
		/// request.
		/// </summary>
		private static UploadStringCompletedEventArgs Post(string body, Exception error = null, bool cancelled = false)
		{
			return Args<UploadStringCompletedEventArgs>(body, error, cancelled);
		}

		private class Page
		{
			/// <summary>
			/// MaxSize is the longest body the page accepts; AnswerOverThePageLimitIsUnexpected
			/// checks it at the exact boundary.
			/// </summary>
			public string Game, Name;
			public int MaxSize;
			/// <summary>
			/// The lambda takes the body, the transport error and the cancelled flag. Members on
			/// the dynamic result are only resolved at run time, so a misspelt property fails only
			/// when the test runs.
			/// </summary>
			public Func<string, Exception, bool, dynamic> Parse;
		}

		/// <summary>
		/// Both games have an "iapsubmit" row, so rows are told apart by game and name together. A
		/// second row with the same pair would make Single throw in Parse.
		/// </summary>
		private static readonly Page[] Pages =
		{
			new Page { Game = "xq2", Name = "login", MaxSize = 4000, Parse = (b, e, c) => X2.LoginParser.ParseResult(Get(b, e, c)) },
			new Page { Game = "xq2", Name = "updateplayer", MaxSize = 500, Parse = (b, e, c) => X2.UpdatePlayerParser.ParseResult(Get(b, e, c)) },
			new Page { Game = "xq2", Name = "listlevels", MaxSize = 1000000, Parse = (b, e, c) => X2.ListLevelsParser.ParseResult(Get(b, e, c)) },
			new Page { Game = "xq2", Name = "getlevel", MaxSize = 1000000, Parse = (b, e, c) => X2.GetLevelParser.ParseResult(Get(b, e, c)) },
			new Page { Game = "xq2", Name = "ratelevel", MaxSize = 500, Parse = (b, e, c) => X2.RateLevelParser.ParseResult(Get(b, e, c)) },
			new Page { Game = "xq2", Name = "iapsubmit", MaxSize = 500, Parse = (b, e, c) => X2.IAPSubmitParser.ParseResult(Post(b, e, c)) },
			new Page { Game = "rogue", Name = "iapsubmit", MaxSize = 500, Parse = (b, e, c) => XR.IAPSubmitParser.ParseResult(Post(b, e, c)) },
		};

		private static dynamic Parse(string game, string page, string body)
		{
			// Page-specific tests always pass no transport error and no cancellation.
			return Pages.Single(p => p.Game == game && p.Name == page).Parse(body, null, false);
		}

		private static string Res(string game, string name)
		{
			// Any game name other than "xq2" reads the Rogue resources.
			Type res = game == "xq2" ? typeof(X2Res) : typeof(XRRes);
			// A resource name that is not a public static property returns null from GetProperty
			// and throws here, so the names in InlineData must match the properties exactly.
			return (string)res.GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null);
		}

		// server errors, wrong parameters, the server's own message, and failures of the transport: the same on every page
		[Theory]
		[InlineData("998", false, "998", "onlineServerError", " (998)")]
		[InlineData("999", false, "999", "onlineParamsError", "")]
		[InlineData("XXX#Server busy#2", false, null, null, "Server busy")]
		[InlineData("XXX", false, null, "onlineServerError", " (!777!)")]
		[InlineData("", false, null, "onlineEmptyResultError", "")]
		[InlineData("1", true, null, "onlineCommunicationError", "")]
		public void CommonAnswersAreErrorsOnEveryPage(string body, bool transportError, string errorCode, string message, string suffix)
		{
			foreach (Page page in Pages)
			{
				// The transport-error row sends the body "1", which some pages accept as success,
				// so it shows the error outranks the body.
				dynamic result = page.Parse(body, transportError ? new WebException("refused") : null, false);

				Assert.True(result.HasError, page.Game + " " + page.Name);
				Assert.False(result.IsOk);
				Assert.Equal(errorCode, result.ErrorCode);
				// For example, "998" on an xq2 page expects that game's server-error text followed
				// by " (998)". A null message name means the expected text is only the suffix, so
				// "XXX#Server busy#2" keeps just the second field.
				Assert.Equal((message == null ? "" : Res(page.Game, message)) + suffix, result.ErrorMessage);
			}
		}

		[Fact]
		public void CancelledCallIsNoError()
		{
			foreach (Page page in Pages)
			{
				// A cancelled call has no body; it is neither ok nor an error, and only
				// IsCancelled is set.
				dynamic result = page.Parse(null, null, true);

				Assert.True(result.IsCancelled, page.Game + " " + page.Name);
				Assert.False(result.HasError);
				Assert.False(result.IsOk);
			}
		}

		[Fact]
		public void AnswerOverThePageLimitIsUnexpected()
		{
			foreach (Page page in Pages)
			{
				dynamic over = page.Parse(new string('1', page.MaxSize + 1), null, false);
				// A body of exactly MaxSize may still fail for other reasons; the test only
				// requires that it is not refused as oversized.
				dynamic atLimit = page.Parse(new string('1', page.MaxSize), null, false);

				Assert.True(over.HasError, page.Game + " " + page.Name);
				Assert.Equal(Res(page.Game, "onlineUnexpectedError"), over.ErrorMessage);
				Assert.NotEqual(Res(page.Game, "onlineUnexpectedError"), atLimit.ErrorMessage);
			}
		}

		[Theory]
		[InlineData("xq2")]
		public void LoginGivesThePlayerAndTheLastInfoMessage(string game)
		{
			// The expected info message is the final IMSG record, number 5, not the first one.
			dynamic result = Parse(game, "login", "12#K7PQ#Aldo||IMSG#3#Old news|IMSG#4|IMSG#5#New quests!");

			Assert.True(result.IsOk);
			Assert.Equal("12", result.PlayerId);
			Assert.Equal("K7PQ", result.PassCode);
			Assert.Equal("Aldo", result.PlayerName);
			Assert.Equal(5, result.InfoMessage.MessageNum);
			Assert.Equal("New quests!", result.InfoMessage.MessageText);
		}

		[Theory]
		[InlineData("xq2", "7", "onlineMaintenanceError")]
		[InlineData("xq2", "8", "onlineVersionError")]
		[InlineData("xq2", "6", "onlineErrorGeneric")]
		[InlineData("xq2", "12#K7PQ", "onlineDataError")]
		public void LoginRefusals(string game, string body, string message)
		{
			dynamic result = Parse(game, "login", body);

			Assert.True(result.HasError);
			Assert.False(result.IsOk);
			// StartsWith allows the message to carry more text after the resource string.
			Assert.StartsWith(Res(game, message), (string)result.ErrorMessage);
		}

		[Theory]
		[InlineData("xq2", "1", null)]
		[InlineData("xq2", "8", "onlineErrorAlreadyExist")]
		[InlineData("xq2", "9", "onlinePlayerNotFoundError")]
		public void RenamingThePlayer(string game, string body, string message)
		{
			dynamic result = Parse(game, "updateplayer", body);

			Assert.Equal(message == null, result.IsOk);
			Assert.Equal(message == null ? null : Res(game, message), result.ErrorMessage);
		}

		[Theory]
		[InlineData("xq2")]
		public void QuestListLinesAndShortLines(string game)
		{
			// The 16 '#' fields become strings, ints, bools ("0" false, "1" true) and the double
			// 4.5.
			string line = "q1#RELEASE#Goblin Caves#en,it#Zenvodor#1-2#3#2#0#1#4#2015-03-10 18:00:00#12#2#4.50#5";
			dynamic result = Parse(game, "listlevels", line + "||q2#RELEASE#Short");

			Assert.True(result.IsOk);
			Assert.Equal(2, result.Results.Count);
			dynamic q = result.Results[0];
			// The object arrays are compared element by element as boxed values, so the property
			// types must match too; for example 4.50 must come back as a double.
			Assert.Equal(new object[] { "q1", "RELEASE", "Goblin Caves", "en,it", "Zenvodor", "1-2", 3, 2, false, true, 4, "2015-03-10 18:00:00", 12, 2, 4.5, 5 },
				new object[] { q.QuestId, q.QuestStatus, q.QuestTitle, q.QuestSupportedCultures, q.QuestAuthor, q.QuestDifficulty, q.QuestSuggestedTeamSize,
					q.QuestLevelsCount, q.IsPaidAppOnly, q.IsZenvodorQuest, q.QuestVersion, q.QuestVersionDate, q.DownloadsCount, q.RatingsCount,
					q.RatingsAvgValue, q.RatingIndicator });
			// A record with too few fields still takes a place in the list, but with no quest id.
			Assert.Null(result.Results[1].QuestId);
			// "5" is a successful answer with an empty list.
			Assert.True(Parse(game, "listlevels", "5").IsOk);
			Assert.Empty(Parse(game, "listlevels", "5").Results);
		}

		[Theory]
		[InlineData("xq2", "UEsDBA==", null)]
		[InlineData("xq2", "4", "onlineQuestNotFoundError")]
		[InlineData("xq2", "5", "onlineServerError")]
		public void DownloadingAQuest(string game, string body, string message)
		{
			dynamic result = Parse(game, "getlevel", body);

			Assert.Equal(message == null, result.IsOk);
			// A successful body is returned unchanged as the level contents; the refusals leave it
			// null.
			Assert.Equal(message == null ? body : null, result.LevelContents);
			Assert.Equal(message == null ? null : Res(game, message), result.ErrorMessage);
		}

		// rating and the purchase receipt: only "1" is accepted
		[Theory]
		[InlineData("ratelevel", "onlineServerError")]
		[InlineData("iapsubmit", "onlineErrorGeneric")]
		public void OnlyOneIsAccepted(string page, string message)
		{
			// "ratelevel" exists only for xq2 and "iapsubmit" exists for both games, so the loop
			// covers each game that has the page.
			foreach (string game in Pages.Where(p => p.Name == page).Select(p => p.Game))
			{
				Assert.True(Parse(game, page, "1").IsOk);
				// Any answer other than "1" is refused, with a different message depending on the
				// page.
				dynamic result = Parse(game, page, "5");
				Assert.False(result.IsOk);
				Assert.Equal(Res(game, message), result.ErrorMessage);
			}
		}
	}
}
