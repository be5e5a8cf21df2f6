using System;
using System.Linq;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zenvodor.Common.Services.Store;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Common.IFaces;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base
{
    /// <summary>
    /// The game: creates the graphics device and the Cocos2D application (AppDelegate),
    /// loads the game context, sets the version flags and routes the Back key to the running scene.
    /// The app project derives from it for its platform services (ads, Google Play, IAP).
    /// </summary>
    public class GameMainBase : Game
    {
        /// <summary>
        /// The in-app purchase handler of the platform (set by the app)
        /// </summary>
        public static IIAPHandler IAPHandler { get; set; }

        protected GraphicsDeviceManager graphics;

        private bool wasBackPressed;

        public GameMainBase()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Components.Add(new AppDelegate(this, graphics));
        }

        protected override void Initialize()
        {
            // Game data (settings, slots, unlocked items, achievements) and the store
            XQContext.Initialize();

            // Stays null when there is no store or reading its licenses throws, and the unlocked
            // items are still loaded with it, so a store failure never stops the start-up.
            LicenseInformationBase license = null;
            try
            {
                if (StoreHelper.Store != null)
                {
                    license = StoreHelper.Store.LicenseInformation;
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error reading the store licenses: " + e);
            }
            XQContext.UnlockedItems.LoadFromStore(license);
            // Ads are on only in the free version when no product that removes them has been
            // purchased. This runs after the unlocked items are loaded from the store.
            XQContext.IsAdsEnabled = !XQContext.IsPaidVersion
                && !IAPHelper.GetProductsRemovingAds().Any(x => XQContext.IsProductPurchased(x));

            // Device information for the online services
            try
            {
                MPContext.Init();
            }
            catch (Exception e)
            {
                CCLog.Log("Error reading the device properties: " + e);
            }
            // GetBaseUrl reads this to add the paid-app flag to every online request, so it is set
            // even when MPContext.Init fails.
            MPContext.IsPaidApp = XQContext.IsPaidVersion;

            // Screen size
            float screenHeight = Math.Min(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            XQContext.IsLargeScreen = screenHeight >= 1200;
            XQContext.IsMediumScreen = !XQContext.IsLargeScreen && screenHeight >= 720;

            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            bool isBackPressed = false;
            try
            {
                // If reading the keyboard or gamepad throws, the key counts as not pressed for
                // this frame.
                isBackPressed = Keyboard.GetState().IsKeyDown(Keys.Escape)
                    || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            }
            catch
            {
            }

            // Only the frame where the key goes down counts, so holding Back triggers one action,
            // not one per frame.
            if (isBackPressed && !wasBackPressed)
            {
                BackButtonPressed();
            }
            wasBackPressed = isBackPressed;

            base.Update(gameTime);
        }

        /// <summary>
        /// The Back key: the running scene handles it first (closing its dialogs, confirming the exit...),
        /// otherwise it acts as the back button of the title bar
        /// </summary>
        protected virtual void BackButtonPressed()
        {
            try
            {
                BaseScene scene = CCDirector.SharedDirector.RunningScene as BaseScene;
                // A scene returns true when it handled Back itself. The title bar fallback runs
                // only on false, and nothing happens when the running scene is not a BaseScene.
                if (scene != null && !scene.BackButtonPressed())
                {
                    BaseTitleBarLayer layer = scene.GetMainLayer() as BaseTitleBarLayer;
                    if (layer != null)
                    {
                        layer.OnBackButtonTap(null);
                    }
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error handling the back button: " + e);
            }
        }

        /// <summary>
        /// Shows or hides the banner of the scene
        /// </summary>
        public virtual void SetAdsEnabled(CCScene scene, bool enabled)
        {
            // The base only hides the banner. Enabling it here does nothing without an ads
            // provider.
            if (!enabled || !XQContext.IsAdsEnabled)
            {
                RemoveAds(scene, false);
            }
        }

        /// <summary>
        /// Removes the banner; disableAds: no more ads (a product removing the ads was purchased)
        /// </summary>
        public virtual void RemoveAds(CCScene scene, bool disableAds)
        {
            // With false, only the banner goes, and ads stay enabled for the next scenes.
            if (disableAds)
            {
                XQContext.IsAdsEnabled = false;
            }
        }

        /// <summary>
        /// Shows an interstitial ad (the base has no ads provider)
        /// </summary>
        public virtual void ShowInterstitial(bool isEndQuest)
        {
            if (XQContext.IsAdsEnabled)
            {
                CCLog.Log("Interstitial requested (end of quest: " + isEndQuest + ")");
            }
        }

        /// <summary>
        /// Signs in to Google Play games (the base has no Google Play)
        /// </summary>
        public virtual void LoginGooglePlay()
        {
            CCLog.Log("Google Play sign-in requested");
        }
    }
}
