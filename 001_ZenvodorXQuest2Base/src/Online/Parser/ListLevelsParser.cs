/*
 * Turns the downloaded text of a quest list request into a ListLevelsResult. ParseResult runs the
 * shared HTTP and common-response checks from CommonParser first. Only if neither flags the result
 * does it split the body on "|" into records. ParseLine then maps each record's "#"-separated
 * fields, in a fixed order, onto one ListLevelsSingleResult. A body of exactly "5" is accepted as
 * success with an empty list.
 */
namespace Zenvodor.XQuest2Base.Online.Parser {
    using Zenvodor.XQuest2Base.Online.Entity;
    using System;
    using System.Globalization;
    using System.Net;

    public class ListLevelsParser {
        public static ListLevelsResult ParseResult(DownloadStringCompletedEventArgs e) {
            ListLevelsResult res = new ListLevelsResult();
            string resStr = CommonParser.ParseHttpResult(e, res, 1000000);
            if (!res.IsCancelled && !res.HasError) {
                CommonParser.ParseResult(resStr, res);
                if (!res.HasError) {
                    if (resStr != "5") {
                        // RemoveEmptyEntries drops the empty segments left by doubled or trailing
                        // separators, so "a||b|" yields two records; whitespace-only segments are
                        // still filtered out below.
                        string[] levels = resStr.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < levels.Length; i++) {
                            if (!string.IsNullOrWhiteSpace(levels[i])) {
                                res.Results.Add(ParseLine(levels[i]));
                            }
                        }
                        res.IsOk = true;
                    } else {
                        res.IsOk = true;
                    }
                }
            }
            return res;
        }

        private static ListLevelsSingleResult ParseLine(string line) {
            ListLevelsSingleResult res = new ListLevelsSingleResult();
            if (!string.IsNullOrEmpty(line)) {
                string[] parts = line.Split(new string[] { "#" }, StringSplitOptions.None);
                // Sixteen fields are read in order, and fields past the sixteenth are ignored. A
                // record with fewer fields is still added by ParseResult, but every property keeps
                // its value from construction.
                if (parts.Length >= 16) {
                    int ival;
                    int i = 0;
                    double dval;
                    res.QuestId = parts[i++];
                    res.QuestStatus = parts[i++];
                    res.QuestTitle = parts[i++];
                    res.QuestSupportedCultures = parts[i++];
                    res.QuestAuthor = parts[i++];
                    res.QuestDifficulty = parts[i++];
                    // A field that fails TryParse leaves its property untouched rather than
                    // failing the record. The flag fields treat any non-zero integer as true, so
                    // "2" sets the flag.
                    if (int.TryParse(parts[i++], out ival)) {
                        res.QuestSuggestedTeamSize = ival;
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.QuestLevelsCount = ival;
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.IsPaidAppOnly = (ival != 0);
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.IsZenvodorQuest = (ival != 0);
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.QuestVersion = ival;
                    }
                    res.QuestVersionDate = parts[i++];
                    if (int.TryParse(parts[i++], out ival)) {
                        res.DownloadsCount = ival;
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.RatingsCount = ival;
                    }
                    // The en-GB culture fixes '.' as the decimal separator whatever the device
                    // settings are, so "4.25" parses to 4.25.
                    if (double.TryParse(parts[i++],
                        NumberStyles.Float,
                        new CultureInfo("en-GB"),
                        out dval)
                        ) {
                        res.RatingsAvgValue = dval;
                    }
                    if (int.TryParse(parts[i++], out ival)) {
                        res.RatingIndicator = ival;
                    }
                }
            }
            return res;
        }
    }
}
