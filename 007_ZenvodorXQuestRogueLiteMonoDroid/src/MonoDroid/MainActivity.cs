/*
 * The Android activity that connects the game to the platform. OnCreate sets the global hooks
 * (AndroidContext, Game.Activity, XQContext.GamerService, GameMainBase.IAPHandler) before GameMain
 * is constructed, then starts the Google Play games helper. The helper's sign-in events set
 * isSignedIn, which every achievement and cloud-save call checks first. Ads are created on demand
 * in InitAds, and only while XQContext.IsAdsEnabled is true. IAPStart connects to billing, then
 * product listings and purchase outcomes are sent to whichever IAP layer is current; if there is
 * none, they are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;

using Cocos2D;

using GoogleMobile;

using Microsoft.Xna.Framework;

using Xamarin.InAppBilling;

using Zenvodor.Common.Services;
using Zenvodor.Common.Services.Analytics;
using Zenvodor.Common.Services.Game;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuestRogueBase;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Common.IFaces;
using Zenvodor.XQuestRogueBase.Domain.Status;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Scenes.CloudSaves;
using Zenvodor.XQuestRogueBase.Scenes.IAP;
using Zenvodor.XQuestRogueLite.MonoDroid.GamerService;

namespace Zenvodor.XQuestRogueLite.MonoDroid
{
	/// <summary>
	/// The Android activity: creates the game, holds the ads, the Google Play games helper and the in-app billing,
	/// and serves the game as its gamer service (achievements, cloud saves) and IAP handler.
	/// </summary>
	public class MainActivity : AndroidGameActivity, IGamerService, IIAPHandler
	{
		private const string BANNER_AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000000";
		private const string INTERSTITIAL_AD_UNIT_ID = "ca-app-pub-0000000000000000/0000000001";
		private const string BILLING_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		private const int ANALYTICS_CONFIG_RES_ID = 0;

		private GameMain game;
		private GameHelper gameHelper;
		/// <summary>
		/// Changed only by the helper's sign-in, sign-in-failed and sign-out events; it stays false
		/// until a sign-in succeeds.
		/// </summary>
		private bool isSignedIn;
		/// <summary>
		/// Receives cloud-load results; while it is null, those results are discarded.
		/// </summary>
		private CloudSavesLayer savesLayer;

		private AdView adView;
		private InterstitialAd interstitialAd;

		private InAppBillingServiceConnection billingConnection;
		/// <summary>
		/// Set by SetIAPLayer or IAPStart and cleared by IAPStop. The callbacks copy it into a
		/// local before using it.
		/// </summary>
		private IAPLayer iapLayer;

		public GameMain Game
		{
			get { return this.game; }
		}

		/// <summary>
		/// An analytics failure is only logged, so startup continues. The static hooks are set
		/// before the game object is built.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			AndroidContext.ctx = this;
			Microsoft.Xna.Framework.Game.Activity = this;

			try
			{
				AnalyticsTracker.InitTracker(this, ANALYTICS_CONFIG_RES_ID);
			}
			catch (Exception ex)
			{
				CCLog.Log("Error initializing the analytics tracker: " + ex);
			}
			PhoneHelper.RateUrl = "market://details?id=" + this.PackageName;

			XQContext.GamerService = this;
			GameMainBase.IAPHandler = this;

			this.game = new GameMain();

			this.StartGameHelper();
		}

		/// <summary>
		/// Saves go to the cloud only when the player is signed in and at least one saved slot
		/// exists; StoreCloudSaves checks sign-in again.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();

			// back the saved adventures up to the cloud when the game goes to the background
			if (this.isSignedIn && XQContext.Slots != null && XQContext.Slots.SavedSlotsInfos != null && XQContext.Slots.SavedSlotsInfos.Count > 0)
			{
				this.StoreCloudSaves();
			}
		}

		/// <summary>
		/// Results of activities started by the helper come back here and are handed to it.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			if (this.gameHelper != null)
			{
				this.gameHelper.OnActivityResult(requestCode, resultCode, data);
			}
		}

		#region Google Play games

		/// <summary>
		/// Handlers are attached before Initialize and Start, so a sign-in result from Start is not
		/// missed. Any failure is logged and the game runs on.
		/// </summary>
		private void StartGameHelper()
		{
			try
			{
				this.gameHelper = new GameHelper(this);
				this.gameHelper.OnSignedIn += (sender, e) => { this.isSignedIn = true; };
				this.gameHelper.OnSignInFailed += (sender, e) => { this.isSignedIn = false; };
				this.gameHelper.OnSignedOut += (sender, e) => { this.isSignedIn = false; };
				this.gameHelper.Initialize();
				this.gameHelper.Start();
			}
			catch (Exception ex)
			{
				CCLog.Log("Error starting Google Play games: " + ex);
			}
		}

		/// <summary>
		/// Maps the game's achievement code to the Android id. Nothing happens when signed out or
		/// when the code has no mapping.
		/// </summary>
		public void UnlockAchievement(string achievementCode)
		{
			string id = AndAchievementsHelper.GetAndroidIdByAchievementCode(achievementCode);
			if (this.isSignedIn && id != null)
			{
				this.gameHelper.UnlockAchievement(id);
			}
		}

		/// <summary>
		/// Passes the progress amount through unchanged, with the same sign-in and mapping checks
		/// as UnlockAchievement.
		/// </summary>
		public void IncrementAchievement(string achievementCode, int progress)
		{
			string id = AndAchievementsHelper.GetAndroidIdByAchievementCode(achievementCode);
			if (this.isSignedIn && id != null)
			{
				this.gameHelper.IncrementAchievement(id, progress);
			}
		}

		/// <summary>
		/// When signed out, a tap starts sign-in instead of opening the list.
		/// </summary>
		public void ShowAchievements()
		{
			if (this.isSignedIn)
			{
				this.gameHelper.ShowAchievements();
			}
			else if (this.gameHelper != null)
			{
				this.gameHelper.SignIn();
			}
		}

		public void SetSavesLayer(CloudSavesLayer layer)
		{
			this.savesLayer = layer;
		}

		/// <summary>
		/// True only means the request was handed to the helper, not that the save finished.
		/// </summary>
		public bool StoreCloudSaves()
		{
			if (!this.isSignedIn)
			{
				return false;
			}
			this.gameHelper.StoreSavedGames();
			return true;
		}

		public bool LoadCloudSaves()
		{
			if (!this.isSignedIn)
			{
				return false;
			}
			this.gameHelper.LoadSavedGames();
			return true;
		}

		public void StoreCloudSavesCompleted(bool success, int statusCode)
		{
			// Example: success false with status 7 logs "Cloud saves stored: False (7)"; a status
			// of 0 is left out.
			CCLog.Log("Cloud saves stored: " + success + (statusCode != 0 ? " (" + statusCode + ")" : string.Empty));
		}

		public void LoadCloudSavesCompleted(CloudSaveStatus status, bool noData, bool hasError, int errorCode)
		{
			if (this.savesLayer != null)
			{
				this.savesLayer.LoadCloudSavesCompleted(status, noData, hasError, errorCode);
			}
		}

		#endregion

		#region Ads

		/// <summary>
		/// The banner is created once but reloaded on every call. The interstitial is created and
		/// loaded once here, and later reloads happen in ShowInterstitial.
		/// </summary>
		public void InitAds()
		{
			if (!XQContext.IsAdsEnabled)
			{
				return;
			}
			if (this.adView == null)
			{
				this.adView = new AdView(this);
				this.adView.AdUnitId = BANNER_AD_UNIT_ID;
			}
			this.adView.LoadAd(new AdRequest.Builder().Build());

			if (this.interstitialAd == null)
			{
				this.interstitialAd = new InterstitialAd(this);
				this.interstitialAd.AdUnitId = INTERSTITIAL_AD_UNIT_ID;
				this.interstitialAd.LoadAd(new AdRequest.Builder().Build());
			}
		}

		/// <summary>
		/// The banner reference is always dropped. Passing true also turns ads off globally and
		/// drops the interstitial, so InitAds and ShowInterstitial then do nothing.
		/// </summary>
		public void RemoveAds(bool disableAds)
		{
			if (disableAds)
			{
				XQContext.IsAdsEnabled = false;
			}
			this.adView = null;
			if (disableAds)
			{
				this.interstitialAd = null;
			}
		}

		/// <summary>
		/// Shows the ad only if one is loaded, then always requests the next one so it is ready for
		/// a later call.
		/// </summary>
		public void ShowInterstitial()
		{
			if (XQContext.IsAdsEnabled && this.interstitialAd != null)
			{
				if (this.interstitialAd.IsLoaded)
				{
					this.interstitialAd.Show();
				}
				this.interstitialAd.LoadAd(new AdRequest.Builder().Build());
			}
		}

		#endregion

		#region In-app purchases

		public void SetIAPLayer(IAPLayer layer)
		{
			this.iapLayer = layer;
		}

		/// <summary>
		/// A live connection is reused. Otherwise the purchase and cancel handlers are attached
		/// inside OnConnected, and Connect is called only after that subscription.
		/// </summary>
		public void IAPStart(IAPLayer layer)
		{
			this.iapLayer = layer;

			if (this.billingConnection != null && this.billingConnection.Connected)
			{
				this.LoadProducts();
				return;
			}

			this.billingConnection = new InAppBillingServiceConnection(this, BILLING_PUBLIC_KEY);
			this.billingConnection.OnConnected += () =>
			{
				InAppBillingHandler handler = this.billingConnection.BillingHandler;
				handler.OnProductPurchased += BillingHandler_OnProductPurchased;
				handler.OnUserCanceled += BillingHandler_OnUserCanceled;
				this.LoadProducts();
			};
			this.billingConnection.Connect();
		}

		public void IAPStop()
		{
			this.iapLayer = null;
		}

		/// <summary>
		/// Any exception is caught here because an async void method has no task to carry it. The
		/// SKUs are the ad-removing and consumable products, minus custom ones, without duplicates.
		/// Licenses are refreshed before the listing is reported.
		/// </summary>
		private async void LoadProducts()
		{
			try
			{
				List<string> skus = IAPHelper.GetProductsRemovingAds()
					.Concat(IAPHelper.GetProductsConsumable())
					.Where(x => !IAPHelper.IsProductCustom(x))
					.Distinct()
					.ToList();

				IList<Product> products = await this.billingConnection.BillingHandler.QueryInventoryAsync(skus, ItemType.Product);
				this.RefreshLicenses();
				this.ListingCompleted(products, products != null ? StoreAsyncStatus.Completed : StoreAsyncStatus.Error);
			}
			catch (Exception ex)
			{
				CCLog.Log("Error loading the products: " + ex);
				this.ListingCompleted(null, StoreAsyncStatus.Error);
			}
		}

		/// <summary>
		/// Reads the layer once, so an IAPStop call in between cannot clear it after the null
		/// check.
		/// </summary>
		private void ListingCompleted(IList<Product> products, StoreAsyncStatus status)
		{
			IAPLayer layer = this.iapLayer;
			if (layer != null)
			{
				layer.LoadListingInformationAsyncCompleted(new AndroidSyncOperation<ListingInformationBase>(new AndroidListingInformation(products)), status);
			}
		}

		/// <summary>
		/// Records a license and unlocks the item for durable purchases only; consumables are left
		/// to CheckForPendingProducts. It does nothing when no store is set.
		/// </summary>
		private void RefreshLicenses()
		{
			if (StoreHelper.Store == null)
			{
				return;
			}
			IList<Purchase> purchases = this.billingConnection.BillingHandler.GetPurchases(ItemType.Product);
			if (purchases != null)
			{
				foreach (Purchase purchase in purchases)
				{
					if (IAPHelper.IsProductDurable(purchase.ProductId))
					{
						StoreHelper.Store.LicenseInformation.ProductLicenses[purchase.ProductId] = new AndroidProductLicense(purchase);
						XQContext.UnlockedItems.UnlockItem(purchase.ProductId);
					}
				}
			}
		}

		/// <summary>
		/// A listing of another type, or no live connection, reports Error at once.
		/// </summary>
		public void IAPPurchaseProduct(ProductListingBase product)
		{
			AndroidProductListing listing = product as AndroidProductListing;
			if (listing == null || this.billingConnection == null || !this.billingConnection.Connected)
			{
				this.PurchaseCompleted(null, StoreAsyncStatus.Error);
				return;
			}
			this.billingConnection.BillingHandler.BuyProduct(listing.Product);
		}

		/// <summary>
		/// A consumable is consumed only after ApplyProduct returns true. A purchase that is not
		/// applied stays owned and is tried again on the next call.
		/// </summary>
		public void CheckForPendingProducts()
		{
			if (this.billingConnection == null || !this.billingConnection.Connected)
			{
				return;
			}
			IList<Purchase> purchases = this.billingConnection.BillingHandler.GetPurchases(ItemType.Product);
			if (purchases == null)
			{
				return;
			}
			foreach (Purchase purchase in purchases)
			{
				if (IAPHelper.IsProductConsumable(purchase.ProductId) && IAPHelper.ApplyProduct(purchase.ProductId))
				{
					this.billingConnection.BillingHandler.ConsumePurchase(purchase);
				}
			}
		}

		/// <summary>
		/// A durable product gets a license entry; anything else is consumed right away. The
		/// purchase data is passed on as the receipt.
		/// </summary>
		private void BillingHandler_OnProductPurchased(int response, Purchase purchase, string purchaseData, string purchaseSignature)
		{
			if (IAPHelper.IsProductDurable(purchase.ProductId))
			{
				StoreHelper.Store.LicenseInformation.ProductLicenses[purchase.ProductId] = new AndroidProductLicense(purchase);
			}
			else
			{
				this.billingConnection.BillingHandler.ConsumePurchase(purchase);
			}
			this.PurchaseCompleted(purchaseData, StoreAsyncStatus.Completed);
		}

		/// <summary>
		/// A cancel reports Canceled with no receipt.
		/// </summary>
		private void BillingHandler_OnUserCanceled()
		{
			this.PurchaseCompleted(null, StoreAsyncStatus.Canceled);
		}

		private void PurchaseCompleted(string receipt, StoreAsyncStatus status)
		{
			IAPLayer layer = this.iapLayer;
			if (layer != null)
			{
				layer.RequestProductPurchaseAsyncCompleted(new AndroidSyncOperation<string>(receipt), status);
			}
		}

		#endregion
	}
}
