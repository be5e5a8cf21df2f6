// Stands in for Cocos2D-XNA (CCDirector, CCDrawManager, CCApplication). Does no rendering: Draw only clears the screen.
//
// Hooks for running without a window (tests, the games' start):
//   CCDirector.SharedDirector.MainLoop(float dt)  - runs one frame of dt seconds: ticks actions and scheduled selectors
//                                                   of the running scene (unless paused), then applies a pending scene change.
//   CCDirector.SharedDirector.TouchDispatcher.DispatchTouch(CCPoint location, CCTouchPhase phase)
//                                                 - feeds a touch at a design-space point (y up), see Touch.cs.
// Scene changes (RunWithScene, ReplaceScene, PushScene, PopScene...) take effect at the end of the next MainLoop,
// as in the engine; a transition (CCTransitionFade...) switches at once to its scene, with no effect.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cocos2D
{
    public class CCDirector
    {
        private static CCDirector sharedDirector;

        private readonly List<CCScene> scenesStack = new List<CCScene>();
        private CCScene runningScene;
        private CCScene nextScene;
        private bool sendCleanupToScene;

        internal readonly CCScheduler Scheduler = new CCScheduler();

        private CCDirector()
        {
            TouchDispatcher = new CCTouchDispatcher();
        }

        public static CCDirector SharedDirector
        {
            get { return sharedDirector ?? (sharedDirector = new CCDirector()); }
        }

        /// <summary>The design size (see CCDrawManager.SetDesignResolutionSize).</summary>
        public CCSize WinSize
        {
            get { return CCDrawManager.WinSize; }
        }

        public CCTouchDispatcher TouchDispatcher { get; private set; }

        public CCScene RunningScene
        {
            get { return runningScene; }
        }

        public bool CanPopScene
        {
            get { return scenesStack.Count > 1; }
        }

        public bool IsPaused { get; private set; }

        public bool DisplayStats { get; set; }

        public double AnimationInterval { get; set; }

        public void SetOpenGlView()
        {
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }

        /// <summary>Runs one frame: ticks the scheduler with dt seconds (unless paused), then applies a pending scene change.</summary>
        public void MainLoop(float dt)
        {
            if (!IsPaused)
            {
                Scheduler.Update(dt);
            }
            if (nextScene != null)
            {
                SetNextScene();
            }
        }

        #region Scene stack

        private static CCScene Unwrap(CCScene scene)
        {
            var transition = scene as CCTransitionScene;
            return transition != null ? transition.InScene : scene;
        }

        public void RunWithScene(CCScene scene)
        {
            PushScene(scene);
        }

        public void PushScene(CCScene scene)
        {
            scene = Unwrap(scene);
            sendCleanupToScene = false;
            scenesStack.Add(scene);
            nextScene = scene;
        }

        public void ReplaceScene(CCScene scene)
        {
            scene = Unwrap(scene);
            if (scenesStack.Count == 0)
            {
                PushScene(scene);
                return;
            }
            sendCleanupToScene = true;
            scenesStack[scenesStack.Count - 1] = scene;
            nextScene = scene;
        }

        public void PopScene()
        {
            if (scenesStack.Count == 0)
            {
                return;
            }
            scenesStack.RemoveAt(scenesStack.Count - 1);
            if (scenesStack.Count == 0)
            {
                End();
                return;
            }
            sendCleanupToScene = true;
            nextScene = scenesStack[scenesStack.Count - 1];
        }

        /// <summary>Pops to the scene below; the transition's own scene is not used.</summary>
        public void PopScene(float t, CCTransitionScene s)
        {
            PopScene();
        }

        /// <summary>Pops scenes until `level` are left in the stack (1 = only the first scene) and shows the top one.</summary>
        public void PopToSceneStackLevel(int level, float t, CCTransitionScene s)
        {
            if (level <= 0)
            {
                End();
                return;
            }
            if (level >= scenesStack.Count)
            {
                return;
            }
            while (scenesStack.Count > level)
            {
                CCScene top = scenesStack[scenesStack.Count - 1];
                scenesStack.RemoveAt(scenesStack.Count - 1);
                if (top != runningScene)
                {
                    top.Cleanup();
                }
            }
            sendCleanupToScene = true;
            nextScene = scenesStack[scenesStack.Count - 1];
        }

        /// <summary>Removes from the stack, below the current scene, every scene of the given type.</summary>
        public void RemoveScenesFromStack(Type sceneType)
        {
            for (int i = scenesStack.Count - 2; i >= 0; i--)
            {
                CCScene scene = scenesStack[i];
                if (sceneType.IsInstanceOfType(scene))
                {
                    scenesStack.RemoveAt(i);
                    if (scene != runningScene)
                    {
                        scene.Cleanup();
                    }
                }
            }
        }

        /// <summary>Puts a scene in the stack just below the current one (PopScene then shows it).</summary>
        public void AddSceneToStackBeforeCurrent(CCScene scene)
        {
            scenesStack.Insert(Math.Max(0, scenesStack.Count - 1), Unwrap(scene));
        }

        /// <summary>Exits the running scene and empties the stack.</summary>
        public void ResetSceneStack()
        {
            End();
        }

        private void End()
        {
            if (runningScene != null)
            {
                runningScene.OnExitTransitionDidStart();
                runningScene.OnExit();
                runningScene.Cleanup();
            }
            foreach (CCScene scene in scenesStack)
            {
                if (scene != runningScene)
                {
                    scene.Cleanup();
                }
            }
            runningScene = null;
            nextScene = null;
            scenesStack.Clear();
        }

        private void SetNextScene()
        {
            CCScene next = nextScene;
            nextScene = null;
            if (next == runningScene)
            {
                return;
            }
            if (runningScene != null)
            {
                CCScene old = runningScene;
                old.OnExitTransitionDidStart();
                old.OnExit();
                if (sendCleanupToScene)
                {
                    old.Cleanup();
                }
            }
            runningScene = next;
            next.OnEnter();
            next.OnEnterTransitionDidFinish();
        }

        #endregion
    }

    public static class CCDrawManager
    {
        private static GraphicsDeviceManager graphicsManager;
        private static CCSize designSize;

        public static void InitializeDisplay(Game game, GraphicsDeviceManager graphics, DisplayOrientation supportedOrientations)
        {
            graphicsManager = graphics;
            graphics.SupportedOrientations = supportedOrientations;
        }

        /// <summary>FixedHeight: the design height is kept, the width follows the screen's aspect ratio.</summary>
        public static void SetDesignResolutionSize(float width, float height, CCResolutionPolicy resolutionPolicy)
        {
            designSize = new CCSize(width, height);
        }

        /// <summary>The game's graphics device, or null when there is none (yet).</summary>
        internal static GraphicsDevice CurrentDevice
        {
            get
            {
                GraphicsDevice device = graphicsManager != null ? graphicsManager.GraphicsDevice : null;
                if (device == null && CCApplication.SharedApplication != null)
                {
                    try
                    {
                        device = CCApplication.SharedApplication.GraphicsDevice;
                    }
                    catch (InvalidOperationException)
                    {
                        // No graphics device service yet.
                    }
                }
                return device;
            }
        }

        /// <summary>The screen (back buffer) size in pixels, or zero without a graphics device.</summary>
        internal static CCSize FrameSize
        {
            get
            {
                GraphicsDevice device = CurrentDevice;
                return device != null ? new CCSize(device.Viewport.Width, device.Viewport.Height) : new CCSize();
            }
        }

        internal static CCSize WinSize
        {
            get
            {
                CCSize frame = FrameSize;
                if (designSize.Height > 0)
                {
                    if (frame.Width > 0 && frame.Height > 0)
                    {
                        return new CCSize(frame.Width * designSize.Height / frame.Height, designSize.Height);
                    }
                    return designSize;
                }
                return frame;
            }
        }

        /// <summary>Screen pixels (y down) to design space (y up).</summary>
        internal static CCPoint ScreenToDesign(Vector2 position)
        {
            CCSize frame = FrameSize;
            CCSize win = WinSize;
            if (frame.Width <= 0 || frame.Height <= 0)
            {
                return new CCPoint(position.X, win.Height - position.Y);
            }
            return new CCPoint(position.X * win.Width / frame.Width, win.Height - position.Y * win.Height / frame.Height);
        }
    }

    /// <summary>A gesture read from MonoGame's TouchPanel, passed to CCApplication.OnGesture.</summary>
    public struct CCGesture
    {
    }

    /// <summary>
    /// The game component that drives Cocos2D: the Game adds it to its Components. Initialize calls
    /// ApplicationDidFinishLaunching; Update feeds TouchPanel touches (a mouse click is a touch) to the touch dispatcher
    /// and runs a director frame with the elapsed time; Draw only clears the screen.
    /// </summary>
    public class CCApplication : DrawableGameComponent
    {
        protected static CCApplication s_pSharedApplication;

        private readonly Dictionary<int, Vector2> lastTouchPositions = new Dictionary<int, Vector2>();
        private bool mouseDown;
        private Vector2 lastMousePosition;
        private bool launched;

        // What Android hands to the main thread later (a Play Games connection): run at the start of the next frame
        internal static readonly Queue<Action> Posted = new Queue<Action>();

        public delegate void OnGestureDelegate(CCGesture g);

        public event OnGestureDelegate OnGesture;

        public CCApplication(Game game, IGraphicsDeviceService service) : base(game)
        {
            TouchPanel.EnableMouseTouchPoint = true;
            if (CCContentManager.SharedContentManager == null)
            {
                CCContentManager.SharedContentManager = new CCContentManager(game.Services, game.Content.RootDirectory);
            }
        }

        public static CCApplication SharedApplication
        {
            get { return s_pSharedApplication; }
        }

        protected bool HandleMediaStateAutomatically { get; set; }

        public virtual bool ApplicationDidFinishLaunching()
        {
            return true;
        }

        public virtual void ApplicationDidEnterBackground()
        {
        }

        public virtual void ApplicationWillEnterForeground()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            if (!launched)
            {
                launched = true;
                ApplicationDidFinishLaunching();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!launched)
            {
                launched = true;
                ApplicationDidFinishLaunching();
            }
            while (Posted.Count > 0)
            {
                Posted.Dequeue()();
            }
            ProcessTouches();
            ProcessGestures();
            CCDirector.SharedDirector.MainLoop((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        // The game goes away with its scenes: they exit now, and a game started later begins on an empty director.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Posted.Clear();
                CCDirector.SharedDirector.ResetSceneStack();
            }
            base.Dispose(disposing);
        }

        private void ProcessTouches()
        {
            CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;
            foreach (TouchLocation touch in TouchPanel.GetState())
            {
                CCPoint location = CCDrawManager.ScreenToDesign(touch.Position);
                switch (touch.State)
                {
                    case TouchLocationState.Pressed:
                        lastTouchPositions[touch.Id] = touch.Position;
                        dispatcher.DispatchTouch(touch.Id, location, CCTouchPhase.Began);
                        break;
                    case TouchLocationState.Moved:
                        Vector2 last;
                        if (!lastTouchPositions.TryGetValue(touch.Id, out last) || last != touch.Position)
                        {
                            lastTouchPositions[touch.Id] = touch.Position;
                            dispatcher.DispatchTouch(touch.Id, location, CCTouchPhase.Moved);
                        }
                        break;
                    case TouchLocationState.Released:
                        lastTouchPositions.Remove(touch.Id);
                        dispatcher.DispatchTouch(touch.Id, location, CCTouchPhase.Ended);
                        break;
                    case TouchLocationState.Invalid:
                        lastTouchPositions.Remove(touch.Id);
                        dispatcher.DispatchTouch(touch.Id, location, CCTouchPhase.Cancelled);
                        break;
                }
            }
            ProcessMouse(dispatcher);
        }

        // DesktopGL's TouchPanel gives no touch for the mouse even with EnableMouseTouchPoint: the left button is read
        // here as touch -1, so a click is a touch.
        private void ProcessMouse(CCTouchDispatcher dispatcher)
        {
            if (!TouchPanel.EnableMouseTouchPoint || !Game.IsActive)
            {
                return;
            }
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            Vector2 position = new Vector2(mouse.X, mouse.Y);
            CCPoint location = CCDrawManager.ScreenToDesign(position);
            if (down && !mouseDown)
            {
                dispatcher.DispatchTouch(-1, location, CCTouchPhase.Began);
            }
            else if (down && position != lastMousePosition)
            {
                dispatcher.DispatchTouch(-1, location, CCTouchPhase.Moved);
            }
            else if (!down && mouseDown)
            {
                dispatcher.DispatchTouch(-1, location, CCTouchPhase.Ended);
            }
            mouseDown = down;
            lastMousePosition = position;
        }

        private void ProcessGestures()
        {
            while (TouchPanel.EnabledGestures != GestureType.None && TouchPanel.IsGestureAvailable)
            {
                TouchPanel.ReadGesture();
                if (OnGesture != null)
                {
                    OnGesture(new CCGesture());
                }
            }
        }
    }
}
