/*
 * Turns WebClient completion args into reply text plus error flags on a result object, then
 * recognizes the reply codes shared by every page. Page parsers call a ParseHttpResult overload
 * first and call ParseResult only if the result is neither cancelled nor in error. After that,
 * they check the codes specific to their own page.
 */
using System;
using System.ComponentModel;
using System.Net;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Online.Parser
{
	public class CommonParser
	{
		/// <summary>
		/// Reads Result only for a successful, uncancelled call, because reading it otherwise
		/// throws; any exception there marks a communication error and returns null.
		/// </summary>
		public static string ParseHttpResult (DownloadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
		{
			string _contents = null;

			try {
				if (e.Error == null && !e.Cancelled) {
					_contents = e.Result;
				}
			} catch {
				result.HasError = true;
				result.ErrorMessage = XRes.onlineCommunicationError;
				return null;
			}

			return ParseHttpResult (e, _contents, result, maxResponseSize);
		}
		
		/// <summary>
		/// Same steps for the reply to a POST upload.
		/// </summary>
		public static string ParseHttpResult (UploadStringCompletedEventArgs e, BaseResult result, int maxResponseSize)
		{
			string _contents = null;

			try {
				if (e.Error == null && !e.Cancelled) {
					_contents = e.Result;
				}
			} catch {
				result.HasError = true;
				result.ErrorMessage = XRes.onlineCommunicationError;
				return null;
			}

			return ParseHttpResult (e, _contents, result, maxResponseSize);
		}
		
		/// <summary>
		/// A cancel sets IsCancelled and a transport error sets HasError; both return null. On
		/// success the text is returned even when flagged: empty text gets the empty-result error,
		/// and text over maxResponseSize gets the unexpected error. Example: with limit 500, a
		/// 501-character reply comes back with HasError set.
		/// </summary>
		public static string ParseHttpResult (AsyncCompletedEventArgs e, string contents, BaseResult result, int maxResponseSize)
		{
			if (!e.Cancelled) {
				if (e.Error == null) {
					if (string.IsNullOrEmpty (contents)) {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineEmptyResultError;
					} else if (contents.Length > maxResponseSize) {
						result.HasError = true;
						result.ErrorMessage = XRes.onlineUnexpectedError;
					}
					return contents;
				} else {
					result.HasError = true;
					result.ErrorMessage = XRes.onlineCommunicationError;
				}
			} else {
				result.IsCancelled = true;
			}
			return null;
		}

		/// <summary>
		/// Requires non-null content, which holds whenever ParseHttpResult left HasError false.
		/// Exact codes are checked before the XXX prefix, and any other text leaves result
		/// untouched for the page parser.
		/// </summary>
		public static void ParseResult (string content, BaseResult result)
		{
			if (content == MPConsts.ERROR_DB_CONNECTION ||
				content == MPConsts.ERROR_DB_QUERY ||
				content == MPConsts.ERROR_GENERIC) {

				result.HasError = true;
				result.ErrorCode = content;
				result.ErrorMessage = XRes.onlineServerError + " (" + content + ")";
				return;
                
			} else if (content == MPConsts.ERROR_PARAMS_INCORRECT) {

				result.HasError = true;
				result.ErrorCode = content;
				result.ErrorMessage = XRes.onlineParamsError;
				return;
                
			} else if (content.StartsWith (MPConsts.STD_RESULT_CUSTOM_MESSAGE)) {

				result.HasError = true;
				// Example: "XXX#Level locked" splits into two parts and "Level locked" becomes the
				// message; a bare "XXX" falls back to the generic server error text.
				string[] vals = content.Split (new string[] { MPConsts.STD_SEPARATOR }, StringSplitOptions.None);
				if (vals.Length >= 2) {
					result.ErrorMessage = vals [1];
				} else {
					result.ErrorMessage = XRes.onlineServerError + " (!777!)";
				}
				return;
			}
		}
	}
}
