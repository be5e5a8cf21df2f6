/*
 * Turns the upload response of a purchase submission into an IAPSubmitResult. The shared HTTP and
 * result parsing run first. If they report no cancellation or error, the body must be exactly "1"
 * to count as success. Any other body becomes a generic online error.
 */
using System.Net;

using Microsoft.Xna.Framework;

using Zenvodor.XQuest2Base.Online.Entity;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.Common.Services.Store;
using Zenvodor.Common.Common;
using Zenvodor.XQuest2Base.Domain;

using Zenvodor.XQuest2Base.Res.Strings;


namespace Zenvodor.XQuest2Base.Online.Parser
{
	public class IAPSubmitParser
	{

		public static IAPSubmitResult ParseResult(UploadStringCompletedEventArgs e)
		{

			IAPSubmitResult retVal = new IAPSubmitResult();

			string data = CommonParser.ParseHttpResult(e, retVal, 500);

			if (!retVal.IsCancelled && !retVal.HasError)
			{

				CommonParser.ParseResult(data, retVal);

				if (!retVal.HasError)
				{
					if (data == "1")
					{
						retVal.IsOk = true;
					}
					else
					{
						retVal.HasError = true;
						retVal.ErrorMessage = XRes.onlineErrorGeneric;
					}
				}
			}

			return retVal;
		}


	}
}
