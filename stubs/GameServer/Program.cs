// Stand-in for the games' web server (MPConsts.SERVER_ADDRESS of XQuest 2 and XQuest Rogue, CmnMPConsts.SERVER_ADDRESS of the
// common online part): a small HTTP program on 127.0.0.1 answering their pages in the plain-text formats their parsers read
// (no trailing newline, '#' between fields, '|' between lines). It keeps players, info messages, quests and ratings in a data
// folder. The IAP receipt page and the coupon pages are a licence check: they always refuse.
// Usage: GameServer [port (default 8093)] [data folder (default $ZENVODOR_GAMESERVER_DATA or ./gameserver-data)]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Zenvodor.GameServer
{
	public class Player
	{
		public string Id { get; set; }
		public string DeviceId { get; set; }
		public string PassCode { get; set; }
		public string Name { get; set; }
	}

	public class InfoMessage
	{
		public int Num { get; set; }
		public string Text { get; set; }
	}

	public class QuestStats
	{
		public bool IsZenvodorQuest { get; set; }
		public int DownloadsCount { get; set; }
		// rater (player id, or "z:" + device id when the client sends no player id) -> rate value 1..5
		public Dictionary<string, int> Ratings { get; set; } = new Dictionary<string, int>();
	}

	public class ServerSettings
	{
		public bool Maintenance { get; set; }
		public int MinAppVersion { get; set; }
		public string AqaAppId { get; set; } = "0";
	}

	public class Program
	{
		const int MAX_LEV1 = 4000;
		const int MAX_LEV2 = 1000000;

		static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { WriteIndented = true };

		string dataDir;
		List<Player> players;
		List<InfoMessage> messages;
		Dictionary<string, QuestStats> stats;
		ServerSettings settings;

		public static int Main(string[] args)
		{
			int port = 8093;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer [port] [dataDir]");
				return 2;
			}
			string dataDir = args.Length > 1 ? args[1]
				: (Environment.GetEnvironmentVariable("ZENVODOR_GAMESERVER_DATA") ?? "gameserver-data");
			var server = new Program(Path.GetFullPath(dataDir));

			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ data " + server.dataDir);
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				string body;
				int status = 200;
				try
				{
					body = server.Handle(ctx.Request, out status);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					body = "996";
				}
				Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + (body.Length > 60 ? body.Substring(0, 60) + "..." : body));
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.OutputStream.Close();
			}
		}

		public Program(string dataDir)
		{
			this.dataDir = dataDir;
			Directory.CreateDirectory(QuestsDir);
			if (!File.Exists(DataFile("stats.json")))
			{
				Seed();
			}
		}

		// the data folder is the truth: it is read again for each request, so it may be edited while the server runs
		void LoadData()
		{
			players = Load<List<Player>>("players.json") ?? new List<Player>();
			messages = Load<List<InfoMessage>>("messages.json") ?? new List<InfoMessage>();
			stats = Load<Dictionary<string, QuestStats>>("stats.json") ?? new Dictionary<string, QuestStats>();
			settings = Load<ServerSettings>("settings.json") ?? new ServerSettings();
		}

		string QuestsDir { get { return Path.Combine(dataDir, "quests"); } }

		string DataFile(string name) { return Path.Combine(dataDir, name); }

		T Load<T>(string name) where T : class
		{
			string path = DataFile(name);
			return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : null;
		}

		void Save(string name, object value)
		{
			File.WriteAllText(DataFile(name), JsonSerializer.Serialize(value, JsonOpts));
		}

		string Handle(HttpListenerRequest req, out int status)
		{
			status = 200;
			LoadData();
			var q = req.QueryString;
			string page = req.Url.AbsolutePath.TrimStart('/');
			switch (page)
			{
				case "gamelogin.php": return Login(q["z"], q["w"], q["c"]);
				case "updateplayer.php": return UpdatePlayer(q["u"], q["z"], q["n"]);
				case "listlevels.php": return ListLevels(RaterKey(q["u"], q["z"]));
				case "getlevel.php": return GetLevel(q["j"]);
				case "ratelevel.php": return RateLevel(RaterKey(q["u"], q["z"]), q["g"], q["v"]);
				case "aqa_and_check.php": return string.IsNullOrWhiteSpace(settings.AqaAppId) ? "0" : settings.AqaAppId.Trim();
				// licence checks: always refused
				case "iap_submit_receipt.php":
					new StreamReader(req.InputStream).ReadToEnd();
					return "0";
				case "reqcoupons.php": return "XXX#Coupons are not available";
				case "redeemcoupons.php": return "10";
				case "restorecoupons.php": return "XXX#Coupons cannot be restored";
				default:
					status = 404;
					return "";
			}
		}

		// '#' and '|' separate fields and lines: a text may not hold them
		static string Safe(string text)
		{
			return (text ?? "").Replace('#', '*').Replace('|', '*').Replace('\r', ' ').Replace('\n', ' ');
		}

		static string RaterKey(string playerId, string deviceId)
		{
			return !string.IsNullOrEmpty(playerId) ? playerId : "z:" + deviceId;
		}

		Player FindPlayer(string playerId, string deviceId)
		{
			if (!string.IsNullOrEmpty(playerId))
			{
				return players.FirstOrDefault(p => p.Id == playerId);
			}
			return string.IsNullOrEmpty(deviceId) ? null : players.FirstOrDefault(p => p.DeviceId == deviceId);
		}

		bool NameTaken(string name, Player except)
		{
			return players.Any(p => p != except && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		static string NewPassCode()
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			var sb = new StringBuilder();
			for (int i = 0; i < 8; i++)
			{
				sb.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
			}
			return sb.ToString();
		}

		string Login(string deviceId, string appVersion, string lastMessageNum)
		{
			if (settings.Maintenance)
			{
				return "7";
			}
			int version;
			if (settings.MinAppVersion > 0 && (!int.TryParse(appVersion, out version) || version < settings.MinAppVersion))
			{
				return "8";
			}
			if (string.IsNullOrWhiteSpace(deviceId))
			{
				return "999";
			}
			Player player = FindPlayer(null, deviceId);
			if (player == null)
			{
				int id = players.Count == 0 ? 1 : players.Max(p => int.Parse(p.Id)) + 1;
				string name = "Player" + id;
				for (int n = 2; NameTaken(name, null); n++)
				{
					name = "Player" + id + "_" + n;
				}
				player = new Player { Id = id.ToString(), DeviceId = deviceId, PassCode = NewPassCode(), Name = name };
				players.Add(player);
				Save("players.json", players);
			}
			string result = player.Id + "#" + player.PassCode + "#" + Safe(player.Name);

			int lastNum;
			int.TryParse(lastMessageNum, out lastNum);
			InfoMessage newest = messages.Where(m => m.Num > lastNum).OrderByDescending(m => m.Num).FirstOrDefault();
			if (newest != null)
			{
				string segment = "|IMSG#" + newest.Num + "#";
				string text = Safe(newest.Text);
				int room = MAX_LEV1 - result.Length - segment.Length;
				result += segment + (text.Length > room ? text.Substring(0, room) : text);
			}
			return result;
		}

		string UpdatePlayer(string playerId, string deviceId, string newName)
		{
			newName = (newName ?? "").Trim();
			if (newName.Length == 0 || newName.Length > 50)
			{
				return "999";
			}
			Player player = FindPlayer(playerId, deviceId);
			if (player == null)
			{
				return "9";
			}
			newName = Safe(newName);
			if (NameTaken(newName, player))
			{
				return "8";
			}
			player.Name = newName;
			Save("players.json", players);
			return "1";
		}

		// what the listing tells of a quest, read from its quest file
		class QuestEntry
		{
			public string Id, Status, Title, Cultures, Author, Difficulty, VersionDate, FilePath;
			public int TeamSize, LevelsCount, Version;
			public bool IsPaidAppOnly;
		}

		static string JsonString(JsonElement e, string name)
		{
			JsonElement v;
			return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		}

		static int JsonInt(JsonElement e, string name)
		{
			JsonElement v;
			return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
		}

		static bool JsonBool(JsonElement e, string name)
		{
			JsonElement v;
			return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.True;
		}

		static QuestEntry ReadQuest(string path)
		{
			using (ZipArchive zip = ZipFile.OpenRead(path))
			{
				ZipArchiveEntry questEntry = zip.GetEntry("aquest.aqs");
				if (questEntry == null)
				{
					return null;
				}
				JsonElement quest;
				using (var s = questEntry.Open())
				{
					quest = JsonDocument.Parse(s).RootElement.Clone();
				}
				var qe = new QuestEntry { FilePath = path };
				qe.Id = JsonString(quest, "QuestId");
				qe.Author = JsonString(quest, "Author");
				qe.TeamSize = JsonInt(quest, "SuggestedTeamSize");
				qe.IsPaidAppOnly = JsonBool(quest, "IsPaidAppOnly");
				qe.Version = JsonInt(quest, "CurrentVersionNumber");
				qe.Status = JsonBool(quest, "IsPublishedTest") && !JsonBool(quest, "IsPublishedRelease") ? "TEST" : "RELEASE";
				DateTime date;
				DateTime.TryParse(JsonString(quest, "CurrentVersionDate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date);
				qe.VersionDate = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

				var cultures = new List<string>();
				JsonElement items;
				if (quest.TryGetProperty("TranslatedItems", out items) && items.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement item in items.EnumerateArray())
					{
						string culture = JsonString(item, "CultureId");
						cultures.Add(culture);
						if (qe.Title == null || (culture ?? "").StartsWith("en"))
						{
							qe.Title = JsonString(item, "Title");
						}
					}
				}
				qe.Cultures = string.Join(",", cultures);

				var difficulties = new List<int>();
				JsonElement files;
				if (quest.TryGetProperty("LevelsFileNames", out files) && files.ValueKind == JsonValueKind.Array)
				{
					qe.LevelsCount = files.GetArrayLength();
				}
				for (int n = 1; n <= qe.LevelsCount; n++)
				{
					ZipArchiveEntry levelEntry = zip.GetEntry("level" + n + ".aql");
					if (levelEntry == null)
					{
						continue;
					}
					using (var s = levelEntry.Open())
					{
						JsonElement opts;
						if (JsonDocument.Parse(s).RootElement.TryGetProperty("AutogenOptions", out opts) && opts.ValueKind == JsonValueKind.Object)
						{
							difficulties.Add(JsonInt(opts, "DifficultyLevel"));
						}
					}
				}
				qe.Difficulty = difficulties.Count == 0 ? ""
					: (difficulties.Min() == difficulties.Max() ? difficulties.Min().ToString() : difficulties.Min() + "-" + difficulties.Max());
				return qe.Id == null ? null : qe;
			}
		}

		List<QuestEntry> Catalogue()
		{
			var list = new List<QuestEntry>();
			foreach (string path in Directory.GetFiles(QuestsDir, "*.xqs"))
			{
				try
				{
					QuestEntry qe = ReadQuest(path);
					if (qe != null)
					{
						list.Add(qe);
					}
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("unreadable quest file " + path + ": " + ex.Message);
				}
			}
			return list;
		}

		QuestStats StatsOf(string questId)
		{
			QuestStats s;
			if (!stats.TryGetValue(questId, out s))
			{
				s = new QuestStats();
				stats[questId] = s;
			}
			return s;
		}

		// all quests, newest first; the games order and filter them (newest, top rated, updates) on their side
		string ListLevels(string rater)
		{
			var lines = new StringBuilder();
			foreach (QuestEntry qe in Catalogue().OrderByDescending(x => x.VersionDate, StringComparer.Ordinal))
			{
				QuestStats s = StatsOf(qe.Id);
				int mine;
				s.Ratings.TryGetValue(rater, out mine);
				double avg = s.Ratings.Count == 0 ? 0 : s.Ratings.Values.Average();
				string line = string.Join("#",
					Safe(qe.Id), qe.Status, Safe(qe.Title), Safe(qe.Cultures), Safe(qe.Author), qe.Difficulty,
					qe.TeamSize, qe.LevelsCount, qe.IsPaidAppOnly ? 1 : 0, s.IsZenvodorQuest ? 1 : 0, qe.Version, qe.VersionDate,
					s.DownloadsCount, s.Ratings.Count, avg.ToString("0.00", CultureInfo.InvariantCulture), mine);
				if (lines.Length + line.Length + 1 > MAX_LEV2)
				{
					break;
				}
				lines.Append(lines.Length == 0 ? "" : "|").Append(line);
			}
			return lines.Length == 0 ? "5" : lines.ToString();
		}

		string GetLevel(string questId)
		{
			if (string.IsNullOrEmpty(questId))
			{
				return "999";
			}
			QuestEntry qe = Catalogue().FirstOrDefault(x => x.Id == questId);
			if (qe == null)
			{
				return "4";
			}
			string contents = Convert.ToBase64String(File.ReadAllBytes(qe.FilePath));
			if (contents.Length > MAX_LEV2)
			{
				return "XXX#The quest is too big to download";
			}
			StatsOf(qe.Id).DownloadsCount++;
			Save("stats.json", stats);
			return contents;
		}

		string RateLevel(string rater, string questId, string rateValue)
		{
			int value;
			if (string.IsNullOrEmpty(questId) || !int.TryParse(rateValue, out value) || value < 1 || value > 5)
			{
				return "999";
			}
			if (!Catalogue().Any(x => x.Id == questId))
			{
				return "5";
			}
			StatsOf(questId).Ratings[rater] = value;
			Save("stats.json", stats);
			return "1";
		}

		#region seed data (first start)

		static object Translated(string title, string description)
		{
			return new
			{
				CultureId = "en",
				CultureDisplayName = "English",
				Title = title,
				Description = description,
				BossDescription = "A fearsome foe guards the way.",
				GameEndDescription = "You have completed the quest!",
				GameOverDescription = "Your heroes have fallen."
			};
		}

		// a quest file as XQuest 2 reads it (LevelHelper.LoadCompressedQuest/LoadCompressedLevel): a zip holding aquest.aqs
		// (EditorQuestInfo JSON) and level<N>.aql (EditorLevelInfo JSON); the levels carry generator options, not drawn maps
		static void WriteQuest(string path, string questId, string title, string description, string author, int teamSize,
			int version, DateTime versionDate, (int difficulty, int rooms, string boss, string[] enemies)[] levels)
		{
			var levelFiles = new List<string>();
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				for (int n = 1; n <= levels.Length; n++)
				{
					var lv = levels[n - 1];
					string fileName = "level" + n + ".aql";
					levelFiles.Add(fileName);
					var level = new
					{
						LevelUniqueId = questId + "-" + n,
						FileName = fileName,
						LevelNumber = n,
						AutogenOptions = new
						{
							RoomsCount = lv.rooms,
							SeparateHeroes2 = false,
							SeparateHeroes4 = false,
							DifficultyLevel = lv.difficulty,
							CorridorsFactor = 1,
							BossEnemyType = lv.boss,
							BossName = lv.boss == null ? null : "Lord of " + title,
							BossPrizeGold = lv.boss == null ? 0 : 100 * lv.difficulty,
							AllowedEnemiesTypes = lv.enemies
						},
						TranslatedItems = new[] { Translated(title + " - Dungeon " + n, "Dungeon " + n + " of " + title + ".") },
						MapItems = (object)null,
						TurnsLimit = 0
					};
					WriteEntry(zip, fileName, level);
				}
				var quest = new
				{
					FileName = questId + ".xqs",
					QuestId = questId,
					GameVersion = 240,
					SuggestedTeamSize = teamSize,
					Author = author,
					IsLevelsAutogen = true,
					MandatoryHeroesTypes = new int[0],
					IsPaidAppOnly = false,
					CurrentVersionNumber = version,
					CurrentVersionDate = versionDate,
					IsPublishedTest = false,
					IsPublishedRelease = true,
					PubReleaseDate = versionDate,
					PubReleaseVersionNumber = version,
					PubReleaseVersionDate = versionDate,
					TranslatedItems = new[] { Translated(title, description) },
					LevelsFileNames = levelFiles
				};
				WriteEntry(zip, "aquest.aqs", quest);
			}
		}

		static void WriteEntry(ZipArchive zip, string name, object value)
		{
			using (var s = zip.CreateEntry(name).Open())
			{
				JsonSerializer.Serialize(s, value, JsonOpts);
			}
		}

		void Seed()
		{
			Console.WriteLine("seeding " + dataDir);
			string goblins = "5b0c2e61-4d6f-4a3c-9e1d-000000000001";
			string crypt = "5b0c2e61-4d6f-4a3c-9e1d-000000000002";
			string orcs = "5b0c2e61-4d6f-4a3c-9e1d-000000000003";
			WriteQuest(Path.Combine(QuestsDir, goblins + ".xqs"), goblins, "The Goblin Caves",
				"Goblins raid the valley from their caves. Drive them out.", "Zenvodor", 2, 1,
				new DateTime(2015, 3, 10, 18, 0, 0, DateTimeKind.Utc),
				new[]
				{
					(1, 6, (string)null, new[] { "goblin_warrior", "goblin_archer" }),
					(1, 8, "boss_skeleton", new[] { "goblin_warrior", "goblin_archer", "orc_warrior" })
				});
			WriteQuest(Path.Combine(QuestsDir, crypt + ".xqs"), crypt, "Crypt of Bones",
				"The dead walk again under the old chapel.", "Zenvodor", 3, 2,
				new DateTime(2015, 6, 2, 9, 30, 0, DateTimeKind.Utc),
				new[]
				{
					(2, 8, (string)null, new[] { "skeleton_warrior", "zombie" }),
					(2, 10, (string)null, new[] { "skeleton_warrior", "zombie", "necromancer" }),
					(3, 12, "boss_dark_knight", new[] { "skeleton_warrior", "zombie", "necromancer", "vampire" })
				});
			WriteQuest(Path.Combine(QuestsDir, orcs + ".xqs"), orcs, "Orc Fortress",
				"A short raid on an orc outpost.", "Grimbold", 4, 1,
				new DateTime(2015, 9, 21, 12, 0, 0, DateTimeKind.Utc),
				new[] { (2, 9, "boss_dragon", new[] { "orc_warrior", "orc_wizard", "ogre" }) });

			Save("stats.json", new Dictionary<string, QuestStats>
			{
				[goblins] = new QuestStats { IsZenvodorQuest = true, DownloadsCount = 12, Ratings = new Dictionary<string, int> { ["seed1"] = 4, ["seed2"] = 5 } },
				[crypt] = new QuestStats { IsZenvodorQuest = true, DownloadsCount = 7, Ratings = new Dictionary<string, int> { ["seed1"] = 3 } },
				[orcs] = new QuestStats { IsZenvodorQuest = false, DownloadsCount = 2, Ratings = new Dictionary<string, int>() }
			});
			Save("messages.json", new List<InfoMessage> { new InfoMessage { Num = 1, Text = "Welcome to XQuest online! New quests are added regularly." } });
			Save("settings.json", new ServerSettings { AqaAppId = "com.zenvodor.xquestrogue" });
			if (!File.Exists(DataFile("players.json")))
			{
				Save("players.json", new List<Player>());
			}
		}

		#endregion
	}
}
