/*
 * Sends coupon requests, redemptions and restores to the game server over HTTP GET and reports
 * each outcome through an event. Each public call builds a query string with GetBaseUrl, which
 * reads the static CmnMPContext values, and then adds its own parameters. It then hooks its
 * completion handler onto the one shared WebClient and starts the download. That handler passes
 * the response to the matching parser, raises the event with the typed result and unhooks itself.
 * A call is dropped without notice when its event has no subscriber or when the shared client is
 * still busy.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net;
using Zenvodor.Common.Common.Online.Parser;
using Zenvodor.Common.Common.Online.Entity;

namespace Zenvodor.Common.Common.Online
{
    public class CmnMPClient
    {
        public delegate void RequestCouponCompletedDelegate(RequestCouponResult result);
        public delegate void RedeemCouponCompletedDelegate(RedeemCouponResult result);
        public delegate void RestoreCouponCompletedDelegate(RestoreCouponResult result);

        public event RequestCouponCompletedDelegate RequestCouponCompleted;
        public event RedeemCouponCompletedDelegate RedeemCouponCompleted;
        public event RestoreCouponCompletedDelegate RestoreCouponCompleted;

        /// <summary>
        /// Shared by all calls: its IsBusy flag allows one request at a time, and its
        /// DownloadStringCompleted event carries whichever handler the current call attached.
        /// </summary>
        private WebClient webClient;


        public CmnMPClient()
        {
            webClient = new WebClient();
        }


        /// <summary>
        /// Takes the URL from the worker argument, which must be a string, and starts the download
        /// on the shared client.
        /// </summary>
        private void webWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            webClient.DownloadStringAsync(new Uri((string)e.Argument));
        }

        /// <summary>
        /// WebClient still raises DownloadStringCompleted after a cancel, with Cancelled set, so
        /// the pending call's event fires with IsCancelled true; exceptions from the cancel are
        /// swallowed.
        /// </summary>
        public void CancelAll()
        {
            try
            {
                webClient.CancelAsync();
            }
            catch { }
        }

        private void cancelWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                webClient.CancelAsync();
            }
            catch { }
        }

        /// <summary>
        /// Builds the page URL and the parameters every call shares from CmnMPContext, which must
        /// be filled first. The query runs z, x, w, t, then y=1 only for a paid app, u only when
        /// includePlayerId is true, then the tick value.
        /// </summary>
        private string GetBaseUrl(string page, bool includePlayerId)
        {
            string url = CmnMPConsts.SERVER_ADDRESS + page;
            url += "?" + CmnMPConsts.STD_PARAM_DEVICEID + "=" + CmnMPContext.DeviceId;

            url += "&" + CmnMPConsts.STD_PARAM_DEVICE_TYPE + "=" + CmnMPContext.OsVersion;
            url += "&" + CmnMPConsts.STD_PARAM_APPVERSION + "=" + CmnMPContext.AppVersionNumber;
            url += "&" + CmnMPConsts.STD_PARAM_LANGUAGE + "=" + CmnMPContext.LanguageCode;

            if (CmnMPContext.IsPaidApp)
            {
                url += "&" + CmnMPConsts.STD_PARAM_PAIDAPP + "=1";
            }

            if (includePlayerId)
            {
                url += "&" + CmnMPConsts.STD_PARAM_PLAYERID + "=" + CmnMPContext.PlayerId;
            }

            //Add ticks so that the url is always different
            url += "&xxx=" + DateTime.Now.Ticks;

            return url;
        }

        private void DownloadStringAsync(string url)
        {
            webClient.DownloadStringAsync(new Uri(url));
        }

        /// <summary>
        /// With no subscriber or a busy client this returns without sending anything or raising the
        /// event.
        /// </summary>
        public void RequestCoupon(string sourceAppCode, string targetAppCode, string perkCode, int perkQty, string perkDesc)
        {
            if (RequestCouponCompleted != null)
            {
                if (!webClient.IsBusy)
                {
                    string url = GetBaseUrl(CmnMPConsts.PAGE_REQ_COUPONS, true);
                    url += "&" + CmnMPConsts.STD_PARAM_SOURCE_APP_CODE + "=" + sourceAppCode;
                    url += "&" + CmnMPConsts.STD_PARAM_TARGET_APP_CODE + "=" + targetAppCode;
                    url += "&" + CmnMPConsts.STD_PARAM_PERK_CODE + "=" + perkCode;
                    url += "&" + CmnMPConsts.STD_PARAM_PERK_QTY + "=" + perkQty;
                    // The free-text description is escaped so spaces or '&' can't split the query
                    // string; other values are appended as given.
                    url += "&" + CmnMPConsts.STD_PARAM_PERK_DESC + "=" + Uri.EscapeDataString(perkDesc);

                    // Attached right before the download so this call's completion reaches its own
                    // handler.
                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(RequestCoupon_DownloadStringCompleted);
                    DownloadStringAsync(url);
                }
            }
        }

        /// <summary>
        /// Detaches in finally so a throwing parser or subscriber can't leave this handler attached
        /// to fire again on a later redeem or restore call.
        /// </summary>
        private void RequestCoupon_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                RequestCouponResult result = RequestCouponParser.ParseResult(e);

                if (this.RequestCouponCompleted != null)
                    this.RequestCouponCompleted(result);
            }
            finally
            {
                try
                {
                    webClient.DownloadStringCompleted -= RequestCoupon_DownloadStringCompleted;
                }
                catch { }
            }
        }

        /// <summary>
        /// Same flow as RequestCoupon; RedeemCouponParser turns the answer into a status flag or
        /// the coupon's perk details.
        /// </summary>
        public void RedeemCoupon(string appCode, string couponCode)
        {
            if (RedeemCouponCompleted != null)
            {
                if (!webClient.IsBusy)
                {
                    string url = GetBaseUrl(CmnMPConsts.PAGE_REDEEM_COUPONS, true);
                    url += "&" + CmnMPConsts.STD_PARAM_APP_CODE + "=" + appCode;
                    url += "&" + CmnMPConsts.STD_PARAM_COUPON_CODE + "=" + couponCode;

                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(RedeemCoupon_DownloadStringCompleted);
                    DownloadStringAsync(url);
                }
            }
        }

        private void RedeemCoupon_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                RedeemCouponResult result = RedeemCouponParser.ParseResult(e);

                if (this.RedeemCouponCompleted != null)
                    this.RedeemCouponCompleted(result);
            }
            finally {
                try
                {
                    webClient.DownloadStringCompleted -= RedeemCoupon_DownloadStringCompleted;
                }
                catch { }
            }
        }






        public void RestoreCoupon(string couponId)
        {
            if (RestoreCouponCompleted != null)
            {
                if (!webClient.IsBusy)
                {
                    // Restore leaves the player id out of the base URL.
                    string url = GetBaseUrl(CmnMPConsts.PAGE_RESTORE_COUPONS, false);
                    url += "&" + CmnMPConsts.STD_PARAM_COUPON_ID + "=" + couponId;

                    webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(RestoreCoupon_DownloadStringCompleted);
                    DownloadStringAsync(url);
                }
            }
        }

        private void RestoreCoupon_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                RestoreCouponResult result = RestoreCouponParser.ParseResult(e);

                if (this.RestoreCouponCompleted != null)
                    this.RestoreCouponCompleted(result);
            }
            finally
            {
                try
                {
                    webClient.DownloadStringCompleted -= RestoreCoupon_DownloadStringCompleted;
                }
                catch { }
            }
        }
    }
}
