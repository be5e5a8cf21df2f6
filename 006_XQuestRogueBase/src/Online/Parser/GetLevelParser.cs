/*
 * Turns the reply to a level download into a GetLevelResult, allowing the largest response size
 * because the body is the level itself.
 */
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;

using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
    public class GetLevelParser
    {
        public static GetLevelResult ParseResult( DownloadStringCompletedEventArgs e )
        {
            GetLevelResult result = new GetLevelResult();

            string content = CommonParser.ParseHttpResult( e, result, MPConsts.MAX_RESPONSE_SIZE_LEV2 );

            // specific parsing
            if( !result.IsCancelled && !result.HasError ) {

                CommonParser.ParseResult( content, result );

                if( !result.HasError ) {

                    // After the common checks, the not-found and not-inserted codes become errors.
                    // Any other reply is taken unchanged as the level contents, so a reply of
                    // exactly "4" or "5" can never be delivered as level data.
                    if( content == MPConsts.GET_LEVEL_RESULT_NOT_FOUND ) {
                        result.HasError = true;
                        result.ErrorMessage = XRes.onlineQuestNotFoundError;
                    }
                    else if( content == MPConsts.GET_LEVEL_RESULT_NOT_INSERTED ) {
                        result.HasError = true;
                        result.ErrorMessage = XRes.onlineServerError;
                    }
                    else {

                        result.LevelContents = content;
                        result.IsOk = true;
                    }
                }
            }
            return result;
        }
    }
}
