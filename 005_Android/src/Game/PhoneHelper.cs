/*
 * Starts Android activities for common outside actions: viewing a URL or store listing, rating,
 * emailing, sharing an app link, and opening a social page in its own app when that app is
 * installed. Each method builds an Intent and starts it from the activity in AndroidContext.ctx,
 * so that field must be set first.
 */
using System;


using System.IO;
using Android.Content;
using Android.Net;
using Android.Preferences;

namespace Zenvodor.Common.Services.Game
{
    public class PhoneHelper
    {
        private const string AppManifestName = "WMAppManifest.xml";
        private const string AppNodeName = "App";

        /// <summary>
        /// Must be assigned before OpenRate is called.
        /// </summary>
        public static string RateUrl;

        public static void OpenRate()
        {
            var rateUrl = new Intent(Intent.ActionView);
            rateUrl.SetData(Android.Net.Uri.Parse(RateUrl));
            AndroidContext.ctx.StartActivity(rateUrl);
        }

        public static void OpenUrL(string url)
        {
            var rateUrl = new Intent(Intent.ActionView,
                                            Android.Net.Uri.Parse(url));
            AndroidContext.ctx.StartActivity(rateUrl);
        }

        public static void LaunchFacebook(string url, string pageId)
        {
            try
            {
                // The Facebook app, when installed, opens the page itself
                AndroidContext.ctx.PackageManager.GetPackageInfo("com.facebook.katana", 0);
                // GetPackageInfo throws when the package is not installed, so reaching this line
                // means the app is present, and the page is opened through its own URI scheme.
                OpenUrL("fb://page/" + pageId);
            }
            catch (Exception)
            {
                // Any exception, including the not-installed case, falls back to the web URL.
                OpenUrL(url);
            }
        }

        public static void SendEmail(string subject, string to)
        {
            var email = new Intent(Intent.ActionSendto);
            email.SetType("text/plain");
            email.PutExtra(Intent.ExtraSubject, subject);
            // ActionSendto targets apps that handle mailto URIs, and the recipient is carried only
            // by this URI, not by an extra.
            email.SetData(Android.Net.Uri.Parse("mailto:" + to));
            email.AddFlags(ActivityFlags.NewTask);
            AndroidContext.ctx.StartActivity(email);
        }

        public static void OpenShareApp(string appId, string title, string message)
        {
            Intent share = new Intent(Android.Content.Intent.ActionSend);
            share.SetType("text/plain");
            share.PutExtra(Android.Content.Intent.ExtraSubject, title);
            //What will be share-> like gmail, bluetooth, facebook, sms etc
            share.PutExtra(Android.Content.Intent.ExtraText, "http://play.google.com/store/apps/details?id=" + appId);
            // CreateChooser shows the system picker titled "Share URL" instead of opening a
            // default handler.
            AndroidContext.ctx.StartActivity(Android.Content.Intent.CreateChooser(share, "Share URL"));
        }

        public static void OpenProVersion()
        {
        }

        public static void OpenMarketplace(string appId)
        {
            Intent rateUrl = new Intent(Intent.ActionView);
            // The market: scheme opens the listing in an installed store app rather than a
            // browser.
            rateUrl.SetData(Android.Net.Uri.Parse("market://details?id=" + appId));
            AndroidContext.ctx.StartActivity(rateUrl);
        }

        public static void SaveImageToMedia(MemoryStream stream, string fileName)
        {
        }

        public static bool IsSlowMemoryDevice()
        {
            return false;
        }

        public static string GetMemoryReport()
        {
            return "";
        }

        public static string GetMemoryReportForEvent()
        {
            return "";
        }

    }
}
