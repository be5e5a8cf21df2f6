/*
 * The Cocos2D application object. The constructor registers it as the shared application, sets a
 * landscape display and turns multisampling off. On launch it configures the director, uses the
 * device viewport as a fixed-height design resolution and records in XQContext whether the screen
 * is close to 4:3. It also sets the frame interval to 1/30 s instead of the default 1/60 s, and it
 * starts the LoadingScene. Going to the background pauses the director; coming back resumes it
 * and, if it had been paused, calls the main layer's transition-finished handler on the running
 * scene again.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Loading;
using Zenvodor.Common.Services;

namespace Zenvodor.XQuest2Base.Engine
{
    public class AppDelegate : CCApplication
    {
        public AppDelegate(Game game, GraphicsDeviceManager graphics)
            : base(game, graphics)
        {
            // Set first so that Cocos2D's shared-application accessor returns this instance.
            CCApplication.s_pSharedApplication = this;
            CCDrawManager.InitializeDisplay(game, graphics, Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft | Microsoft.Xna.Framework.DisplayOrientation.LandscapeRight);

            //Disable multisampling antialiasing - to gain antialiasing enable multisampling in devices and disable it through XNA
            graphics.PreferMultiSampling = false;
            // The base class will not manage media state on its own.
            base.HandleMediaStateAutomatically = false;
        }

        public override bool ApplicationDidFinishLaunching()
        {
            CCDirector pDirector = CCDirector.SharedDirector;
            pDirector.SetOpenGlView();

            pDirector.DisplayStats = false;

            float w = this.GraphicsDevice.Viewport.Width;
            float h = (float)this.GraphicsDevice.Viewport.Height;
            // Aspect ratio, e.g. 800x480 gives 1.67 (wide) and 1024x768 gives 1.33, which sets
            // IsDisplay43. 480x320 is exactly 1.5, which is not below the threshold, so it counts
            // as wide.
            float o = w / h;

            // The design size equals the real viewport, and FixedHeight keeps the height as the
            // reference when the width is adapted.
            CCDrawManager.SetDesignResolutionSize(this.GraphicsDevice.Viewport.Width, this.GraphicsDevice.Viewport.Height, CCResolutionPolicy.FixedHeight);

            XQContext.IsDisplay43 = false;
            if (o < 1.5f)
            {
                XQContext.IsDisplay43 = true;
            }

            // set FPS. the default value is 1.0/60 if you don't call this
            pDirector.AnimationInterval = 0.03333333333333333;

            CCSpriteFrameCache.SharedSpriteFrameCache.AllowFrameOverrite = true;

            // create a scene
            BaseScene pScene = new LoadingScene();

            // run
            pDirector.ResetSceneStack();
            // The scene stack is reset just before this call, so the loading scene starts as the
            // only scene.
            pDirector.RunWithScene(pScene);
            
            return true;
        }

        public override void ApplicationDidEnterBackground()
        {
            CCDirector.SharedDirector.Pause();
        }
        
        public override void ApplicationWillEnterForeground()
        {
            // Read before Resume, which clears the paused state; this tells a real resume apart
            // from a foreground event while the director was already running.
            bool wasPaused = CCDirector.SharedDirector.IsPaused;
            CCDirector.SharedDirector.Resume();
            try
            {
                // Only a BaseScene whose main layer is a BaseSceneLayer gets the callback; other
                // scenes just resume. Exceptions from the lookup or the callback are caught and
                // dropped.
                if (wasPaused && CCDirector.SharedDirector.RunningScene != null && CCDirector.SharedDirector.RunningScene is BaseScene)
                {
                    BaseScene runSc = (BaseScene)CCDirector.SharedDirector.RunningScene;
                    CCNode mainLayer = runSc.GetMainLayer();
                    if (mainLayer != null && mainLayer is BaseSceneLayer)
                    {
                        ((BaseSceneLayer)mainLayer).OnEnterTransitionDidFinish();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
