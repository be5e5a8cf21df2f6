using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Common.IFaces;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase
{
    /// <summary>
    /// The game: it creates the graphics device and the Cocos2D application, loads the game context at start-up,
    /// sends the Back key to the running scene and the app's pause/resume to the game context.
    /// The app's GameMain adds the platform services (ads, Google Play).
    /// </summary>
    public class GameMainBase : Game
    {
        /// <summary>
        /// The store of the platform, set by the app.
        /// </summary>
        public static IIAPHandler IAPHandler;

        protected GraphicsDeviceManager graphics;
        protected AppDelegate appDelegate;

        private bool isBackDown;
        private bool isInBackground;

        public GameMainBase()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // The AppDelegate is added as a component, so it runs inside the game loop.
            appDelegate = new AppDelegate(this, graphics);
            Components.Add(appDelegate);
        }

        protected override void Initialize()
        {
            // The context is loaded before base.Initialize, which initializes the components, so
            // the AppDelegate start-up finds it ready.
            XQContext.Initialize();

            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            bool isBackPressed = false;
            // Any exception while reading input counts as "not pressed".
            try
            {
                isBackPressed = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                    || Keyboard.GetState().IsKeyDown(Keys.Escape);
            }
            catch
            {
            }

            // Edge detection: the handler fires once per press, not on every frame the key is
            // held.
            if (isBackPressed && !isBackDown)
            {
                BackButtonPressed();
            }
            isBackDown = isBackPressed;

            base.Update(gameTime);
        }

        /// <summary>
        /// The running scene handles the Back key (closing its dialogs, pausing the game...); if it does not,
        /// the previous screen comes back.
        /// </summary>
        protected virtual void BackButtonPressed()
        {
            try
            {
                CCDirector director = CCDirector.SharedDirector;
                BaseScene scene = director.RunningScene as BaseScene;
                // A scene is popped only when the running scene did not handle Back and there is a
                // scene to return to. Running scenes that are not BaseScene ignore Back.
                if (scene != null && !scene.BackButtonPressed() && director.CanPopScene)
                {
                    director.PopScene();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error handling back button: " + ex);
            }
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // The flag pairs the background and foreground calls. Repeated deactivations call
            // through only once.
            if (!isInBackground)
            {
                isInBackground = true;
                appDelegate.ApplicationDidEnterBackground();
            }
            base.OnDeactivated(sender, args);
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            if (isInBackground)
            {
                isInBackground = false;
                appDelegate.ApplicationWillEnterForeground();
            }
            base.OnActivated(sender, args);
        }

        public virtual void SetAdsEnabled(CCScene scene, bool enabled)
        {
        }

        /// <summary>
        /// The base version only clears the context's ads flag.
        /// </summary>
        public virtual void RemoveAds(CCScene scene, bool disableAds)
        {
            if (disableAds)
            {
                XQContext.IsAdsEnabled = false;
            }
        }

        public virtual void ShowInterstitial()
        {
        }

        public virtual void LoginGooglePlay()
        {
        }
    }
}
