using Cocos2D;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Loading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zenvodor.Common.Services;

namespace Zenvodor.XQuestRogueBase
{
	public class AppDelegate : CCApplication
	{
		public AppDelegate(Game game, GraphicsDeviceManager graphics)
			: base(game, graphics)
		{
			// Registered as the shared application before the display and director are set up.
			CCApplication.s_pSharedApplication = this;

            CCDrawManager.InitializeDisplay(game, graphics, DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight);
			this.HandleMediaStateAutomatically = false;

			graphics.PreferMultiSampling = false;
		}

		/// <summary>
		/// Implement CCDirector and CCScene init code here.
		/// @return true    Initialize success, app continue.
		/// @return false   Initialize failed, app terminate.
		/// /// </summary>
		public override bool ApplicationDidFinishLaunching()
		{
			// initialize director
			CCDirector pDirector = CCDirector.SharedDirector;
			pDirector.SetOpenGlView();
			 
			// turn off display FPS           
			pDirector.DisplayStats = false;

            // determina spazio design
            float dwidth = GraphicsDevice.Viewport.Width;
            float dheight = GraphicsDevice.Viewport.Height;
            float ratio = dwidth / dheight;

            // The design size is the real viewport size, and with FixedHeight the height stays the
            // reference axis.
            CCDrawManager.SetDesignResolutionSize(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, CCResolutionPolicy.FixedHeight);

            // Apply 4:3 style (instead of 16:9)
            XQContext.IsDisplay43 = false;
            // A viewport ratio below 1.5 turns on 4:3 mode. For example, 1024x768 gives 1.33 and
            // counts as 4:3, 1920x1080 gives 1.78 and counts as wide, and exactly 3:2 counts as
            // wide.
            if (ratio < 1.5f)
            {
                XQContext.IsDisplay43 = true;
            }

			// Set the FPS the director should use, (30)
			pDirector.AnimationInterval = 1 / 30.0;

            CCSpriteFrameCache.SharedSpriteFrameCache.AllowFrameOverrite = true;

            // create a scene. it's an autorelease object
            BaseScene pScene = new LoadingScene();

            // run
            pDirector.ResetSceneStack();
			pDirector.RunWithScene(pScene);

			return true;
		}

        /// <summary>
        /// @brief  Called when the application move to background
        /// @param  the pointer of the application
        /// </summary>
        public override void ApplicationDidEnterBackground()
        {
            // The game context is notified before the director pauses.
            XQContext.HandleGameActivityPaused();

            // pause
            CCDirector.SharedDirector.Pause();
        }

        /// <summary>
        /// @brief  Called when the application reactivated
        /// @param  the pointer of the application
        /// </summary>
        public override void ApplicationWillEnterForeground()
        {
            // Read IsPaused before Resume, because after Resume the director no longer reports
            // whether it was paused in the background.
            var wasPaused = CCDirector.SharedDirector.IsPaused;
            CCDirector.SharedDirector.Resume();

            XQContext.HandleGameActivityResumed();

            // play
            try
            {
                // The main layer's enter-transition handler is replayed only after a real pause.
                // Any exception from this is caught and ignored, so resuming always completes.
                if (wasPaused)
                {
                    if (CCDirector.SharedDirector.RunningScene != null && CCDirector.SharedDirector.RunningScene is BaseScene)
                    {
                        var scene = (BaseScene) CCDirector.SharedDirector.RunningScene;

                        var layer = scene.GetMainLayer();
                        if (layer != null && layer is BaseSceneLayer)
                        {
                            ((BaseSceneLayer) layer).OnEnterTransitionDidFinish();
                        }
                    }
                }
            }
            catch
            {
            }
        }
	}
}
