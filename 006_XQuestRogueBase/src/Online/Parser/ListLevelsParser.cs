/*
 * Turns the level list reply into a ListLevelsResult with one entry per record. Records are
 * separated by | and the fields inside a record by #.
 */
using System;
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;

using System.Globalization;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
    public class ListLevelsParser
    {
        public static ListLevelsResult ParseResult( DownloadStringCompletedEventArgs e )
        {
            ListLevelsResult result = new ListLevelsResult();

            string content = CommonParser.ParseHttpResult( e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2 );

            // specific parsing
            if( !result.IsCancelled && !result.HasError ) {

                CommonParser.ParseResult( content, result );

                if( !result.HasError ) {

                    // The no-data code is still a success, so callers see IsOk with zero entries
                    // rather than an error.
                    if( content != MPConsts.LIST_LEVELS_RESULT_NO_DATA ) {

                        // Empty records from doubled or trailing separators are dropped, and
                        // whitespace-only ones are skipped below, so "a|b|" gives two entries.
                        string[] lines = content.Split( new string[]{ MPConsts.LINE_SEPARATOR},
                                                        StringSplitOptions.RemoveEmptyEntries );
                        for( int n = 0; n < lines.Length; n++ ) {
                            if( !string.IsNullOrWhiteSpace( lines[n] ) ) {
                                result.Results.Add( ParseLine( lines[n] ) );
                            }
                        }
                    }
                    result.IsOk = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads 16 fields in fixed order: id, status, title, supported cultures, author,
        /// difficulty, team size, level count, paid-only flag, quest flag, version, version date,
        /// downloads, ratings count, average rating and rating indicator. A record with fewer
        /// fields still becomes an entry, with every property at its default. Extra fields are
        /// ignored.
        /// </summary>
        private static ListLevelsSingleResult ParseLine( string line )
        {
            ListLevelsSingleResult res = new ListLevelsSingleResult();
            if( !string.IsNullOrEmpty( line ) ) {
                string[] fields = line.Split( new string[] { MPConsts.STD_SEPARATOR },
                                              StringSplitOptions.None );
                if( fields.Length >= 16 ) {
                    int f = 0;
                    int intValue = 0;
                    double dblValue = 0;

                    res.QuestId = fields[f++];
                    res.QuestStatus = fields[f++];
                    res.QuestTitle = fields[f++];
                    res.QuestSupportedCultures = fields[f++];
                    res.QuestAuthor = fields[f++];
                    res.QuestDifficulty = fields[f++];
                    // A numeric field that fails to parse leaves its property at the default
                    // instead of rejecting the record. For the two flags, any nonzero number means
                    // true.
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.QuestSuggestedTeamSize = intValue;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.QuestLevelsCount = intValue;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.IsPaidAppOnly = intValue != 0;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.IsZenvodorQuest = intValue != 0;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.QuestVersion = intValue;
                    }
                    res.QuestVersionDate = fields[f++];
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.DownloadsCount = intValue;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.RatingsCount = intValue;
                    }
                    // Parsed with the en-GB culture so the decimal point is a dot: "4.5" gives 4.5
                    // whatever the device language.
                    if( double.TryParse( fields[f++], NumberStyles.Float, new CultureInfo( "en-GB" ),
                                         out dblValue) )
                    {
                        res.RatingsAvgValue = dblValue;
                    }
                    if( Int32.TryParse( fields[f++], out intValue ) ) {
                        res.RatingIndicator = intValue;
                    }
                }
            }
            return res;
        }
    }
}
