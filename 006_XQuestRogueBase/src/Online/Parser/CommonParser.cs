/*
 * Turns a completed web request into raw reply text and fills in the shared error fields of a
 * result object. Every page parser calls ParseHttpResult first and continues only if the result is
 * neither cancelled nor in error. It then calls ParseResult to catch the server's common error
 * replies before checking its own page codes.
 */
using System;
using System.Net;
using System.ComponentModel;

using Zenvodor.XQuestRogueBase.Online.Entity;

using Zenvodor.XQuestRogueBase.Res.Strings;


namespace Zenvodor.XQuestRogueBase.Online.Parser
{
    public class CommonParser
    {
        /// <summary>
        /// Reading e.Result throws when the request failed, so it is read only after Error and
        /// Cancelled are checked. Any remaining exception is reported as a communication error and
        /// the method returns null.
        /// </summary>
        public static string ParseHttpResult( DownloadStringCompletedEventArgs e, BaseResult result, int maxResponseSize )
        {
            string contents = null;
            try {
                if( e.Error == null && !e.Cancelled ) {
                    contents = e.Result;
                }
            }
            catch {
                result.HasError = true;
                result.ErrorMessage = XRes.onlineCommunicationError;
                return null;
            }

            return ParseHttpResult( e, contents, result, maxResponseSize );
        }

        /// <summary>
        /// Does the same as the download overload, for the POST used to submit in-app purchases.
        /// </summary>
        public static string ParseHttpResult( UploadStringCompletedEventArgs e, BaseResult result, int maxResponseSize )
        {
            string contents = null;
            try {
                if( e.Error == null && !e.Cancelled ) {
                    contents = e.Result;
                }
            }
            catch {
                result.HasError = true;
                result.ErrorMessage = XRes.onlineCommunicationError;
                return null;
            }

            return ParseHttpResult( e, contents, result, maxResponseSize );
        }

        /// <summary>
        /// Runs the shared checks once the text is known. Cancellation sets IsCancelled and returns
        /// null, and a transport error sets a communication error and returns null. Otherwise, an
        /// empty reply or one longer than maxResponseSize marks an error, but the text is still
        /// returned; for example, a 600-character reply against the 500 limit comes back with
        /// HasError set.
        /// </summary>
        public static string ParseHttpResult( AsyncCompletedEventArgs e, string contents, BaseResult result, int maxResponseSize )
        {
            if( !e.Cancelled ) {
                if( e.Error == null ) {
                    if( String.IsNullOrEmpty( contents ) ) {
                        // empty result. Unexpected problem
                        result.HasError = true;
                        result.ErrorMessage = XRes.onlineEmptyResultError;
                    }
                    else {
                        if( contents.Length > maxResponseSize ) {
                            result.HasError = true;
                            result.ErrorMessage = XRes.onlineUnexpectedError;
                        }
                    }
                    return contents;
                }
                else {
                    result.HasError = true;
                    result.ErrorMessage = XRes.onlineCommunicationError;
                }
            }
            else {
                result.IsCancelled = true;
            }
            return null;
        }

        /// <summary>
        /// Expects non-null content, which callers ensure by calling it only after ParseHttpResult
        /// succeeds. Database and generic failure codes are stored in ErrorCode and shown in the
        /// message. A reply such as "XXX#Server busy" uses the text after the first # as the
        /// message. Any other content leaves the result untouched for the page parser.
        /// </summary>
        public static void ParseResult( string content, BaseResult result )
        {
            if( content == MPConsts.ERROR_DB_CONNECTION ||
                content == MPConsts.ERROR_DB_QUERY ||
                content == MPConsts.ERROR_GENERIC )
            {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XRes.onlineServerError + " (" + content + ")";
            }
            else if( content == MPConsts.ERROR_PARAMS_INCORRECT ) {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XRes.onlineParamsError;
            }
            else if( content.StartsWith( MPConsts.STD_RESULT_CUSTOM_MESSAGE ) ) {
                result.HasError = true;
                string[] fields = content.Split( new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None );
                if( fields.Length >= 2 ) {
                    result.ErrorMessage = fields[1];
                }
                else {
                    result.ErrorMessage = XRes.onlineServerError + " (!777!)";
                }
            }
        }
    }
}
