/*
 * Base layer for full screens, covering scene navigation with fade transitions, background
 * building, gesture subscription, ads and interstitials through GameMainBase, toast messages and
 * background music. Music state is shared with other layers through XQContext. IsInTransition is
 * true from OnEnter until the enter transition finishes, and again from the start of the exit
 * transition; GoBack does nothing while it is set. When the enter transition finishes, the layer
 * enables or disables ads, plays or stops its music, and shows any requested interstitial. Most
 * calls into the engine, audio or game are wrapped in try/catch blocks that ignore or log
 * failures.
 */
using System;
using System.Linq;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Common
{
    public class BaseSceneLayer : BaseLayer
    {
        /// <summary>
        /// BgTop and BgBottom share z order 0; BgMain at -1 draws the main background behind every
        /// child at 0 or above.
        /// </summary>
        public enum ZOrders
        {
            BgMain   = -1,
            BgTop    = 0,
            BgBottom = 0,
        }

        public bool IsInTransition { get; set; }

        public bool IsAdsControllerDisabled { get; set; }

        /// <summary>
        /// Defaults to the menu track; subclasses change it before the enter transition finishes,
        /// when MusicPlay reads it.
        /// </summary>
        public string LayerMusicFile { get; set; }

        /// <summary>
        /// When true, entering the layer stops background music instead of playing LayerMusicFile.
        /// </summary>
        public bool IsMusicHandled { get; set; }

        /// <summary>
        /// When true, LayerMusicFile is played once instead of looping.
        /// </summary>
        public bool IsMusicLoopDisabled { get; set; }

        public BaseSceneLayer()
        {
            LayerMusicFile = "sounds/music/music_menu";
        }

        /// <summary>
        /// Does nothing when there is no scene below the current one to pop back to.
        /// </summary>
        protected void NavigateBack()
        {
            if (CCDirector.SharedDirector.CanPopScene)
            {
                var transition = new CCTransitionFade(0.0f, new CCScene());
                CCDirector.SharedDirector.PopScene(0.7f, transition);
            }
        }

        protected void NavigateTo(CCScene scene, bool keepCurrentScene)
        {
            // Create the transition
            var transition = new CCTransitionFade(0.7f, scene);

            // Pushing keeps the current scene on the stack so NavigateBack can return to it;
            // replacing discards it.
            if (keepCurrentScene)
            {
                CCDirector.SharedDirector.PushScene(transition);
            }
            else
            {
                CCDirector.SharedDirector.ReplaceScene(transition);
            }
        }

        protected void CreateBackground()
        {
            // Chooses the 4:3 background variant when XQContext reports a 4:3 display.
            if(XQContext.IsDisplay43)
            {
                CreateBackground(UIHelper.CI("backgrounds/bg-main-std-43"));
            }
            else
            {
                CreateBackground(UIHelper.CI("backgrounds/bg-main-std"));
            }
        }


        protected void CreateBackground(string fileName)
        {
            CreateBackground(fileName, null, null);
        }

        protected void CreateBackground(string fileName, string topFileName, string bottomFileName)
        {
            var size   = CCDirector.SharedDirector.WinSize;
            var background = new Background(fileName);

            AddChild(background, (int)ZOrders.BgMain);

            if (topFileName != null)
            {
                var sTop = new CCSprite(topFileName);
                sTop.AnchorPoint    = new CCPoint(0, 1);
                // Uniform scale to the window width, so the height follows the image ratio.
                // Example: a 400-wide image on an 800-wide window is scaled by 2 and hangs from
                // the top left corner.
                sTop.Scale          = size.Width / sTop.ContentSize.Width;
                sTop.Position       = new CCPoint(0, size.Height); // Sur la gauche a 0 et en haut par rapport a height

                AddChild(sTop, (int)ZOrders.BgTop);
            }

            if (bottomFileName != null)
            {
                var sBottom = new CCSprite(bottomFileName);
                sBottom.AnchorPoint = new CCPoint(0, 0);
                // Same width fit as the top strip, but anchored at the bottom left corner.
                sBottom.Scale       = size.Width / sBottom.ContentSize.Width;
                sBottom.Position    = new CCPoint(0, 0); // Sur la gauche et en bas (point d;ancrage sinferieur gauche

                AddChild(sBottom, (int)ZOrders.BgBottom);
            }


        }

        /// <summary>
        /// Reads and discards every pending gesture so stale input is not handled later.
        /// </summary>
        protected void ClearGestures()
        {
            try
            {
                // Clear the gestures.
                while (TouchPanel.IsGestureAvailable)
                {
                    TouchPanel.ReadGesture();
                }
            }
            catch
            {
                //Do nothing
            }
        }

        public override void OnEnter()
        {
            IsInTransition = true;

            try
            {
                var currentApp = CCApplication.SharedApplication;
                // Paired with the unsubscription in OnExit, so a layer that has left the screen
                // stops receiving gestures.
                currentApp.OnGesture += OnGesture;
            }
            catch
            {
                //Do nothing
            }

            base.OnEnter();
        }
        
        public override void OnExit()
        {
            IsInTransition = false;

            // Free up the previous gesture
            try
            {
                var currentApp = CCApplication.SharedApplication;
                currentApp.OnGesture -= OnGesture;
            }
            catch
            {
                //Do nothing
            }

            base.OnExit();
        }

        /// <summary>
        /// Empty by default; subclasses override it to handle gestures while on screen.
        /// </summary>
        protected virtual void OnGesture(CCGesture g)
        {
        }

        protected void ClearTexturesCache()
        {
            try
            {
                // Frees only cached textures that nothing currently uses; failures are ignored.
                CCTextureCache.SharedTextureCache.RemoveUnusedTextures();
            } 
            catch
            {
                // Do nothing
            }
        }


        /// <summary>
        /// Called at transition from one layer to another
        /// </summary>
        public override void OnEnterTransitionDidFinish()
        {
            IsInTransition = false;
            base.OnEnterTransitionDidFinish();

            // Ads are enabled on every entry unless IsAdsControllerDisabled is set.
            if (!IsAdsControllerDisabled)
            {
                // check to show 
                SetAdsEnabled(true);
            }
            else 
            {
                SetAdsEnabled(false);
            }

            // handle music
            if (!IsMusicHandled)
            {
                MusicPlay();
            }
            else
            {
                MusicStop();
            }

            // Show Interstitial
            if (XQContext.IsInterstitialRequested)
            {
                // Shown only when some code has set XQContext.IsInterstitialRequested.
                ShowInterstialAds();
            }

        }

        public override void OnExitTransitionDidStart()
        {
            IsInTransition = true;
            base.OnExitTransitionDidStart();
        }

        #region Common functions

        /// <summary>
        /// Ignored during transitions, so repeated taps cannot pop scenes while a fade is running.
        /// </summary>
        public void GoBack(object sender)
        {
            if (!IsInTransition)
            {
                NavigateBack();
            }
        }


        protected void SetAdsEnabled(bool enabled)
        {
            try
            {
                // Acts only when the game is a GameMainBase and this layer's parent is a scene,
                // because the ad setting is applied per scene; otherwise nothing happens.
                if (CCApplication.SharedApplication.Game is GameMainBase 
                    && this.Parent != null && this.Parent is CCScene)
                {
                    ((GameMainBase)CCApplication.SharedApplication.Game).SetAdsEnabled((CCScene)this.Parent, enabled);
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error SetAdsEnabled: " + e);
            }
        }

        protected void RemoveAds(bool disableAds)
        {
            try
            {
                if (CCApplication.SharedApplication.Game is GameMainBase 
                    && this.Parent != null && this.Parent is CCScene)
                {
                    ((GameMainBase)CCApplication.SharedApplication.Game).RemoveAds((CCScene)this.Parent, disableAds);
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error RemoveAds: " + e);
            }
        }

        protected void ShowInterstialAds()
        {
            try
            {
                // The request is cleared before any check, so it is used up even when no
                // interstitial can be shown.
                XQContext.IsInterstitialRequested = false;

                if (CCApplication.SharedApplication.Game is GameMainBase 
                    && this.Parent != null && this.Parent is CCScene)
                {
                    ((GameMainBase)CCApplication.SharedApplication.Game).ShowInterstitial(XQContext.IsInterstitialEndQuest);
                    // The end-of-quest flag is cleared only after ShowInterstitial returns without
                    // error.
                    XQContext.IsInterstitialEndQuest = false;
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error show interstitals: " + e);
            }
        }

        /// <summary>
        /// Shows a message that disappear after 3 seconds
        /// </summary>
        /// <param name="message">Message.</param>
        public void ShowToastMessage(string message)
        {
            ShowToastMessage(message, 3, ToastMessage.ToastMessageSizes.Normal);
        }

        public void ShowToastMessage(string message, float displayLength, ToastMessage.ToastMessageSizes size)
        {
            try
            {
                // Z order 99999 draws the toast above the layer's other children; a failure,
                // including in the sound, is ignored.
                this.AddChild(new ToastMessage(message, displayLength, size), 99999);
                UIHelper.PlayEffect("sounds/sfx/sfx_toast");
            } 
            catch 
            {
                //Do nothing.
            }
        }


        /// <summary>
        /// Plays only when music is switched on and the game has control of media. It restarts
        /// playback only if nothing is playing or XQContext records a different file, so layers
        /// sharing a track keep it playing without a restart.
        /// </summary>
        public void MusicPlay()
        {
            try
            {
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    if (!CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() || XQContext.MusicFilePlaying != LayerMusicFile)
                    {

                        CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic(LayerMusicFile, !IsMusicLoopDisabled);
                        XQContext.MusicFilePlaying = LayerMusicFile;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        public void MusicStop()
        {
            try
            {
                // Stops music regardless of the music setting.
                if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                {
                    CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
                }
            }
            catch
            {
                //Do nothing.
            }
        }

        public void MusicPause()
        {
            try
            {
                // Check if we can start the music and the media has control
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    // Check if there is a file to play
                    if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                    {
                        CCSimpleAudioEngine.SharedEngine.PauseBackgroundMusic();
                    }
                }
            }
            catch
            {
                //Do nothing.
            }
        }

        /// <summary>
        /// Resumes paused music when possible; if nothing is playing and nothing is paused, it
        /// starts LayerMusicFile through MusicPlay.
        /// </summary>
        public void MusicResume()
        {
            try
            {
                // Check if we can start the music and the media has control
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    // Check if there is a file to play
                    if (!CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                    {
                        if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused())
                        {
                            CCSimpleAudioEngine.SharedEngine.ResumeBackgroundMusic();
                        }
                        else
                        {
                            MusicPlay() ;
                        }
                    }
                }
            }
            catch
            {
                //Do nothing.
            }
        }


        /// <summary>
        /// Restarts the current track if it is playing or paused; otherwise it starts
        /// LayerMusicFile.
        /// </summary>
        public void MusicRewind()
        {
            try
            {
                // Check if we can start the music and the media has control
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    // Check if there is a file to play
                    if (CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying() || CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPaused())
                    {
                        CCSimpleAudioEngine.SharedEngine.RewindBackgroundMusic();
                    }
                    else
                    {
                        MusicPlay() ;
                    }
                }
            }
            catch
            {
                //Do nothing.
            }
        }



        protected void LoginGooglePlay()
        {
            try
            {
                // The call is forwarded only when the game is a GameMainBase; errors are logged.
                if (CCApplication.SharedApplication.Game is GameMainBase)
                {
                    ((GameMainBase)CCApplication.SharedApplication.Game).LoginGooglePlay();
                }
            }
            catch (Exception e)
            {
                CCLog.Log("Error LoginGooglePlay: " + e);
            }
        }



        #endregion
    }
}
