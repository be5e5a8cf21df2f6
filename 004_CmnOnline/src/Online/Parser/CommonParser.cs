/*
 * Shared first stage of response parsing for each coupon parser. ParseHttpResult turns a finished
 * WebClient download or upload into response text, recording cancellation, transport failure, an
 * empty body or an over-long body on the result. ParseResult then recognises the server's
 * whole-body error codes and XXX messages. Callers run the second step only when the first left
 * IsCancelled and HasError false.
 */
using System;
using System.ComponentModel;
using System.Net;

using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Common.Res;

namespace Zenvodor.Common.Common.Online.Parser
{
    public class CommonParser
    {
        /// <summary>
        /// Reads e.Result only when the call neither failed nor was cancelled, since WebClient
        /// throws on that property in those cases; any exception still ends in a communication
        /// error and null.
        /// </summary>
        public static string ParseHttpResult(DownloadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
        {
            string contents = null;
            try
            {
                if(e.Error == null && !e.Cancelled) contents = e.Result;
            }
            catch {
                result.HasError = true;
                result.ErrorMessage = XCmnRes.onlineCommunicationError;
                return null;
            }

            return ParseHttpResult(e, contents, result, maxResponseSize);
        }

        /// <summary>
        /// Same as the download overload, for string uploads.
        /// </summary>
        public static string ParseHttpResult(UploadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
        {
            string contents = null;
            try
            {
                if (e.Error == null && !e.Cancelled) contents = e.Result;
            }
            catch
            {
                result.HasError = true;
                result.ErrorMessage = XCmnRes.onlineCommunicationError;
                return null;
            }


            return ParseHttpResult(e, contents, result, maxResponseSize);
        }


        /// <summary>
        /// Checks in order: cancelled sets IsCancelled, a transport error sets a communication
        /// error, an empty body an empty-result error, and a body longer than maxResponseSize an
        /// unexpected error. In the last two cases the text is still returned alongside HasError,
        /// so callers check the flag rather than null.
        /// </summary>
        public static string ParseHttpResult(AsyncCompletedEventArgs e, string contents, BaseResult result, int maxResponseSize)
        {
            if (!e.Cancelled)
            {
                if (e.Error == null)
                {
                    if (string.IsNullOrEmpty(contents))
                    {
                        result.HasError = true;
                        result.ErrorMessage = XCmnRes.onlineEmptyResultError;
                    }
                    else if (contents.Length > maxResponseSize)
                    {
                        result.HasError = true;
                        result.ErrorMessage = XCmnRes.onlineUnexpectedError;
                    }

                    return contents;
                }
                else
                {
                    result.HasError = true;
                    result.ErrorMessage = XCmnRes.onlineCommunicationError;
                }
            }
            else
            {
                result.IsCancelled = true;
            }

            return null;
        }

        /// <summary>
        /// Expects non-null content, which holds once ParseHttpResult left HasError false. A body
        /// matching no code leaves the result unchanged for the specific parser. For XXX#Server
        /// busy the message becomes Server busy; a bare XXX gets the generic server message.
        /// </summary>
        public static void ParseResult(string content, BaseResult result)
        {
            if (content == CmnMPConsts.ERROR_DB_CONNECTION ||
                content == CmnMPConsts.ERROR_DB_QUERY ||
                content == CmnMPConsts.ERROR_GENERIC)
            {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XCmnRes.onlineServerError + " (" + content + ")";
                return;
            }
            else if (content == CmnMPConsts.ERROR_PARAMS_INCORRECT)
            {
                result.HasError = true;
                result.ErrorCode = content;
                result.ErrorMessage = XCmnRes.onlineParamsError;
                return;
            }
            else if (content.StartsWith(CmnMPConsts.STD_RESULT_CUSTOM_MESSAGE))
            {
                result.HasError = true;
                string[] arr = content.Split(new string[] { "#" }, StringSplitOptions.None);
                if (arr.Length >= 2)
                {
                    result.ErrorMessage = arr[1];
                }
                else
                {
                    result.ErrorMessage = XCmnRes.onlineServerError + " (!777!)";
                }
                return;
            }

        }
    }
}
