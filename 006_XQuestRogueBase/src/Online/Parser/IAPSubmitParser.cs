/*
 * Turns the reply to an in-app purchase upload into an IAPSubmitResult, reading from the upload
 * event args. After the common checks, only STD_RESULT_OK counts as success, and any other reply
 * becomes a generic error.
 */
using System.Net;
using Zenvodor.XQuestRogueBase.Online.Entity;

using Zenvodor.XQuestRogueBase.Res.Strings;

namespace Zenvodor.XQuestRogueBase.Online.Parser
{
    public class IAPSubmitParser
    {
        public static IAPSubmitResult ParseResult( UploadStringCompletedEventArgs e )
        {
            IAPSubmitResult result = new IAPSubmitResult();

            string content = CommonParser.ParseHttpResult( e, result, MPConsts.MAX_RESPONSE_SIZE_STD );

            // specific parsing
            if( !result.IsCancelled && !result.HasError ) {

                CommonParser.ParseResult( content, result );

                if( !result.HasError ) {

                    if( content == MPConsts.STD_RESULT_OK ) {

                        result.IsOk = true;
                    }
                    else {
                        result.HasError = true;
                        result.ErrorMessage = XRes.onlineErrorGeneric;
                    }
                }
            }
            return result;
        }
    }
}
