/*
 * Base for full-screen scene layers, handling background sprites, scene navigation, gesture
 * wiring, ads, toasts, background music and one-time help panels. Cocos2D lifecycle callbacks
 * drive the state. OnEnter and OnExitTransitionDidStart set IsInTransition, and
 * OnEnterTransitionDidFinish and OnExit clear it. Once the enter transition finishes, the ad,
 * music and queued-interstitial settings are applied. Music state is shared across layers through
 * XQContext.MusicFilePlaying, so consecutive layers with the same file keep playing without a
 * restart. Most platform calls are wrapped in try/catch, so failures are logged or dropped rather
 * than thrown.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Res;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Cocos2d;
using Zenvodor.XQuestRogueBase.Common;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Res.Strings;
using System.Linq;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
	/// <summary>
	/// Each scene that has the background & a single layer should derive from this one.
	/// Through overriding this class it will be easier to create some default behavior.
	/// Before getting into a scene, the background should be created.
	/// 
	/// Scene
	/// |-Background Layer
	/// |-Control Layer
	/// </summary>
	public class BaseSceneLayer : BaseLayer
	{
		/// <summary>
		/// BgMain at -1 draws behind every child at the default z-order 0. BgTop and BgBottom share
		/// 0, so their order between themselves follows insertion.
		/// </summary>
		public enum ZOrders : int
		{
			BgMain = -1,
			BgTop = 0,
			BgBottom = 0
		}

		/// <summary>
		/// Holds the help panel currently shown. It is cleared when that panel reports it has
		/// closed.
		/// </summary>
		protected GameHelpPanel helpPanel;


		/// <summary>
		/// GoBack and derived tap handlers read this to ignore navigation while a scene is fading
		/// in or out.
		/// </summary>
		public bool IsInTransition { get; set; }

		/// <summary>
		/// If set to true, it will toggle ads at scene Enter & Exit.
		/// </summary>
		public bool IsAdsControllerEnabled{ get; set;}

		public string LayerMusicFile { get; set; }

		/// <summary>
		/// When true, entering the layer stops background music instead of starting LayerMusicFile.
		/// </summary>
		public bool IsMusicHandled { get; set; }

		public bool IsMusicLoopDisabled { get; set; }

		public BaseSceneLayer ()
		{
			// Default track. Derived layers can assign their own file before the layer enters.
			this.LayerMusicFile = "sounds/music/music_menu";
		}

		protected void NavigateBack()
		{
			NavigateBack(true);
		}

		protected void NavigateBack(bool useTransition)
		{
			// At the root of the scene stack nothing is popped, so the call does nothing.
			if (CCDirector.SharedDirector.CanPopScene)
			{
                if (useTransition)
                {
                    CCTransitionScene next = new CCTransitionFade(0.0f, new CCScene());

                    // The pop gets the shared transition time plus 0.4 seconds, together with a
                    // zero-length fade over an empty scene.
                    CCDirector.SharedDirector.PopScene(XQContext.SceneTransitionTime+0.4f, next);
                }
                else
                {
                    CCDirector.SharedDirector.PopScene();
                }
			}
		}

		protected void NavigateTo(CCScene scene, bool keepCurrentScene)
		{
            CCTransitionScene pScene = new CCTransitionFade(XQContext.SceneTransitionTime, scene);

			// Pushing keeps the current scene on the stack so NavigateBack can return to it.
			// Replacing discards it.
			if (keepCurrentScene == true)
			{//push new scene
                CCDirector.SharedDirector.PushScene(pScene);
			}
			else
			{//replace current scene
                CCDirector.SharedDirector.ReplaceScene(pScene);
			}
		}

		protected void CreateBackground()
		{
			// 4:3 displays get the "-43" background variant.
			if (XQContext.IsDisplay43) {
				CreateBackground (UIHelper.CI ("backgrounds/bigbg-main-std-43"));
			} else {
				CreateBackground (UIHelper.CI ("backgrounds/bigbg-main-std"));
			}
		}

		/// <summary>
		/// Creates, renders and deckpasses background sprite.
		/// </summary>
		/// <param name="fileName">File name.</param>
		protected void CreateBackground(string fileName)
		{
			CreateBackground (fileName, null, null);
		}

		/// <summary>
		/// Creates the background with possible top and bottom also.
		/// </summary>
		/// <param name="fileName">Main background file name.</param>
		/// <param name="topFileName">Top file name.</param>
		/// <param name="bottomFileName">Bottom file name.</param>
		protected void CreateBackground(string fileName, string topFileName, string bottomFileName)
		{
			CCSize winSize = CCDirector.SharedDirector.WinSize;

			Background bg = new Background (fileName);
			this.AddChild (bg, (int) ZOrders.BgMain);

			if (topFileName != null)
			{
				CCSprite bgTop = new CCSprite (topFileName);
				bgTop.AnchorPoint = new CCPoint(0.0f, 1.0f);
				// Uniform scale to the window width keeps the aspect ratio. For example, a
				// 640-wide sprite on a 1280-wide window gets scale 2. Anchor (0,1) with position
				// (0, height) pins the strip's top-left corner to the screen's top-left.
				bgTop.Scale = winSize.Width/bgTop.ContentSize.Width;
				bgTop.Position = new CCPoint (0.0f, winSize.Height);
				this.AddChild (bgTop, (int) ZOrders.BgTop);
			}

			if (bottomFileName != null)
			{
				CCSprite bgBottom = new CCSprite (bottomFileName);
				// Anchor and position (0,0) pin this strip to the bottom-left corner.
				bgBottom.AnchorPoint = new CCPoint(0.0f, 0.0f);
				bgBottom.Scale = winSize.Width/bgBottom.ContentSize.Width;
				bgBottom.Position = new CCPoint (0.0f, 0.0f);
				this.AddChild (bgBottom, (int) ZOrders.BgBottom);
			}
		}

		protected void ClearGestures()
		{
            try
            {
                // Drains queued gestures so that taps made earlier are not read later.
                while( TouchPanel.IsGestureAvailable )
                    TouchPanel.ReadGesture();
            }
            catch
            {
                //nothing to do here
            }
		}

		public override void OnEnter()
		{
			IsInTransition = true;

            try
            {
                // This subscription must be paired with the removal in OnExit. Otherwise the
                // shared application would keep calling OnGesture on a layer that has left the
                // screen.
                CCApplication.SharedApplication.OnGesture += OnGesture;
            }
            catch
            {
                //nothing to do here
            }

			base.OnEnter ();
		}

		public override void OnExit()
		{
			IsInTransition = false;

            try
            {
                CCApplication.SharedApplication.OnGesture -= OnGesture;
            }
            catch
            {
                //nothing to do here
            }


			base.OnExit ();
		}

        /// <summary>
        /// No-op hook. Derived layers override it to react to gestures while this layer is on
        /// screen.
        /// </summary>
        protected virtual void OnGesture(CCGesture g)
        {
            
        }

        protected void ClearTexturesCache()
        {
            try
            {
                // Frees cached textures that are no longer referenced, for example after a heavy
                // scene is left.
                CCTextureCache.SharedTextureCache.RemoveUnusedTextures();
            }
            catch
            {
                //nothing to do here
            }
        }

		public override void OnEnterTransitionDidFinish ()
		{
			IsInTransition = false;

			base.OnEnterTransitionDidFinish ();

			// This runs only now, after the transition, because SetAdsEnabled needs the layer
			// already attached to its CCScene parent.
			if (IsAdsControllerEnabled) {
				SetAdsEnabled (true);
			} else {
				SetAdsEnabled (false);
			}

			if (!IsMusicHandled) {
				MusicPlay ();
			} else {
				MusicStop ();
			}
				
            if (XQContext.IsInterstitialRequested)
            {
                // The request flag is cleared before showing, so a queued interstitial appears on
                // only one scene entry.
                XQContext.IsInterstitialRequested = false;
                ShowInterstialAds();
            }
		}

		public override void OnExitTransitionDidStart ()
		{
			IsInTransition = true;

			base.OnExitTransitionDidStart ();
		}

		public void GoBack(object sender)
		{
			if (IsInTransition == false)
			{
				this.NavigateBack();
			}
		}

		protected void SetAdsEnabled(bool enabled)
		{
			try
			{
                // Ads are toggled only when the running game is a GameMainBase and this layer sits
                // directly in a CCScene. In any other case nothing happens, and exceptions are
                // only logged.
                if (CCApplication.SharedApplication.Game is GameMainBase
					&& this.Parent != null
					&& this.Parent is CCScene)
                    {
                        ((GameMainBase)(CCApplication.SharedApplication.Game)).SetAdsEnabled((this.Parent as CCScene), enabled);
					}
			}
            catch (Exception ex)
            {
                CCLog.Log("Error SetAdsEnabled: " + ex);
            }
		}

        /// <summary>
        /// Hide ads completely. Ads will be loaded on next Show call.
        /// </summary>
        protected void RemoveAds(bool disableAds)
        {
            try
            {
                if (CCApplication.SharedApplication.Game is GameMainBase
                    && this.Parent != null
                    && this.Parent is CCScene)
                {
                    ((GameMainBase)(CCApplication.SharedApplication.Game)).RemoveAds(this.Parent as CCScene, disableAds);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error RemoveAds: " + ex);
            }
        }

        protected void ShowInterstialAds()
        {
            try
            {
                // Interstitials are skipped entirely while ads are globally switched off.
                if (XQContext.IsAdsEnabled == false)
                {
                    return;
                }

                if (CCApplication.SharedApplication.Game is GameMainBase
                    && this.Parent != null
                    && this.Parent is CCScene)
                {
                    ((GameMainBase)(CCApplication.SharedApplication.Game)).ShowInterstitial();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error show interstitals: " + ex);
            }
        }

        public void ShowToastMessage(string message)
        {
            // Defaults: 3 seconds, normal size, z-order 90001 (above ordinary content but below
            // help panels at 90010), and the toast sound.
            ShowToastMessage(message, 3.0f, ToastMessage.ToastMessageSizes.Normal);
        }

        public void ShowToastMessage(string message, float displayLength, ToastMessage.ToastMessageSizes size)
        {
			ShowToastMessage (message, displayLength, size, 90001);
        }

        public void ShowToastMessage(string message, float displayLength, ToastMessage.ToastMessageSizes size, int zorder)
        {
			ShowToastMessage (message, displayLength, size, zorder, true);
        }

		public void ShowToastMessage(string message, float displayLength, ToastMessage.ToastMessageSizes size, int zorder, bool playSfx)
		{
			try
			{
				ToastMessage msg = new ToastMessage (message, displayLength, size);
				// The toast is added as a child of this layer, so it leaves the screen with the
				// layer. Any failure is swallowed.
				this.AddChild (msg, zorder);

				if (playSfx) {
					UIHelper.PlayEffect ("sounds/sfx/sfx_toast");
				}
			}
			catch
			{
				//nothing here
			}
		}

		public void MusicPlay()
		{
			try
			{
				// Music plays only when the player's setting allows it and the game currently
				// holds the media player.
				if (XQContext.Settings.IsMusicOn == true
                    && UIHelper.MediaGameHasControl == true)
				{
					// The track restarts only if nothing is playing or a different file is
					// playing. If the previous layer already plays "sounds/music/music_menu" and
					// this layer uses the same default, playback continues uninterrupted.
					if (CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == false || LayerMusicFile != XQContext.MusicFilePlaying)
					{
						CocosDenshion.CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic(LayerMusicFile, !IsMusicLoopDisabled);
						// Records the file so the next layer's comparison can recognise it.
						XQContext.MusicFilePlaying = LayerMusicFile;
					}
				}
			}
			catch (Exception)
			{
				//nothing here
			}
		}

		public void MusicStop()
		{
			try
			{
				// Stopping ignores the music setting, so music is silenced even if the setting
				// changed while it played.
				if (CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == true)
				{
					CocosDenshion.CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
				}
			}
			catch
			{
				//nothing here
			}
		}

		public void MusicPause()
		{
			try
			{
				if (XQContext.Settings.IsMusicOn == true
                    && UIHelper.MediaGameHasControl == true
					&& CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == true)
				{
					CocosDenshion.CCSimpleAudioEngine.SharedEngine.PauseBackgroundMusic();
				}
			}
			catch
			{
				//nothing here
			}
		}

		public void MusicResume()
		{
			try
			{
				if (XQContext.Settings.IsMusicOn == true
                    && UIHelper.MediaGameHasControl == true
					&& CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == false)
				{
					// A paused track resumes from its position. If nothing was paused, MusicPlay
					// starts LayerMusicFile fresh.
					if (CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused() == true)
					{
						CocosDenshion.CCSimpleAudioEngine.SharedEngine.ResumeBackgroundMusic();
					}
					else
					{
						this.MusicPlay();
					}
				}
			}
			catch
			{
				//nothing here
			}
		}

		public void MusicRewind()
		{
			try
			{
				if (XQContext.Settings.IsMusicOn == true
                    && UIHelper.MediaGameHasControl == true)
				{
					// A track that is playing or paused is rewound in place. Otherwise playback
					// starts through MusicPlay.
					if (CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() == true
						|| CocosDenshion.CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused() == true)
					{
						CocosDenshion.CCSimpleAudioEngine.SharedEngine.RewindBackgroundMusic();
					}
					else
					{
						this.MusicPlay();
					}
				}
			}
			catch
			{
				//nothing here
			}
		}

        protected virtual void CheckGameHelp(string helpCode)
        {
            try
            {
                // Each help code is shown at most once. The code is recorded and saved as soon as
                // the panel appears, so it will not be shown again even if the panel is never
                // closed.
                if (!XQContext.HelpMsgs.DisplayedMessagesCodes.Contains(helpCode))
                {
                    helpPanel = new GameHelpPanel(helpCode, 10.0f, 90.0f, 80.0f, 84.0f);
                    helpPanel.PanelClosed += new Action<string>(helpPanel_PanelClosed);
                    // Z-order 90010 keeps the help panel above toast messages.
                    this.AddChild(helpPanel, 90010);

                    UIHelper.PlayEffect("sounds/sfx/sfx_game_help");

                    XQContext.HelpMsgs.DisplayedMessagesCodes.Add(helpCode);
                    XQContext.HelpMsgs.Save();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }

        protected virtual void helpPanel_PanelClosed(string helpCode)
        {
            helpPanel = null;

            // Closing a step opens the next: gamestart0 leads to 1, 2 and 3, and attack1 leads to
            // attack2. Each step goes through CheckGameHelp, so a step already seen shows nothing,
            // and the steps after it are not reached this way.
            if (helpCode == "gamestart0")
            {
                CheckGameHelp("gamestart1");
            }
            else if (helpCode == "gamestart1")
            {
                CheckGameHelp("gamestart2");
            }
            else if (helpCode == "gamestart2")
            {
                CheckGameHelp("gamestart3");
            }
            else if (helpCode == "attack1")
            {
                CheckGameHelp("attack2");
            }
        }

        protected void LoginGooglePlay()
        {
            try
            {
                // Unlike the ad helpers, this needs no CCScene parent, only a GameMainBase game.
                if (CCApplication.SharedApplication.Game is GameMainBase)
                {
                    ((GameMainBase)(CCApplication.SharedApplication.Game)).LoginGooglePlay();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error LoginGooglePlay: " + ex);
            }
        }
	}
}
