/*
 * Loading screen that shows a progress bar while a BackgroundWorker preloads a short list of menu
 * assets into the shared Cocos2D caches, then opens the main menu. The constructor builds the bar
 * and starts the worker. bw_DoWork loads each asset and reports progress, and bw_ProgressChanged
 * moves the bar. bw_RunWorkerCompleted waits out a minimum display time, counted from startTime,
 * before navigating to MainScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Main;

namespace Zenvodor.XQuestRogueBase.Scenes.Loading
{
    public class LoadingLayer : BaseSceneLayer
    {
        #region Constructor, destructor
        public LoadingLayer()
        {
            //Create background
            this.CreateBackground(UIHelper.CI("backgrounds/bigbg-loading"));

            //Create contents
            this.CreateContents();

            //Create background worker to load assets async
            CreateWorker();
        }
        #endregion

        #region Variables
        /// <summary>
        /// Minimum time, in milliseconds, that the loading screen stays up, measured from when the
        /// worker starts.
        /// </summary>
        private const int MIN_SHOW_TIME_MS = 1000;
        private CCProgressTimer prgBar = null;
        private DateTime startTime;
        #endregion

        #region Public helpers
        public bool BackButtonPressed()
        {
            return false;
        }
        #endregion

        #region Private Methods
        private void CreateContents()
        {
            //Create loading panel & progress timer
            CCSize wsize = CCDirector.SharedDirector.WinSize;
            float pW = wsize.Width * 0.6f;

            CCSprite pnlPrgHolder = new CCSprite(UIHelper.CI("controls/loading-prg-holder"));
            pnlPrgHolder.Scale = pW / pnlPrgHolder.ContentSize.Width;
            pnlPrgHolder.Position = new CCPoint(wsize.Width / 2, wsize.Height / 100.0f * 15);
            AddChild(pnlPrgHolder);

            prgBar = new CCProgressTimer(new CCSprite(UIHelper.CI("controls/loading-prg-fill")));
            // Scaled and placed like the holder sprite, 60% of the width and centred at 15% of the
            // height, so the fill lies over the holder.
            prgBar.Scale = pW / prgBar.ContentSize.Width;
            prgBar.Type = CCProgressTimerType.Bar;
            // A midpoint at the left edge with a change rate only along X makes the bar fill from
            // left to right.
            prgBar.Midpoint = new CCPoint(0, 0.5f);

            prgBar.BarChangeRate = new CCPoint(1, 0);
            prgBar.Position = new CCPoint(wsize.Width / 2, wsize.Height / 100.0f * 15);
            AddChild(prgBar);
        }

        private List<String> GetAssetsList()
        {
            List<String> retVal = new List<string>();

            // Picks one of two main menu backgrounds based on XQContext.IsDisplay43; the other
            // three entries are the same in both cases.
            if (XQContext.IsDisplay43)
                retVal.Add("backgrounds/bg-main-menu-43");
            else
                retVal.Add("backgrounds/bigbg-main-menu");

            retVal.Add("controls/game-title1");
            retVal.Add("controls/game-title2");
            retVal.Add("controls/dlg-container");

            return retVal;
        }
        private void CreateWorker()
        {
            startTime = DateTime.Now;

            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.RunWorkerAsync();
        }
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            //Cache uigraphics now
            var assets = GetAssetsList();
            for (int i = 0; i < assets.Count; i++)
            {
                try
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        // The asset kind is chosen by name: a .plist suffix loads sprite frames, a
                        // sounds prefix preloads a sound effect, and anything else goes to the
                        // texture cache. All four current entries take the texture branch.
                        if (assets[i].EndsWith(".plist"))
                            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFramesWithFile(UIHelper.CI(assets[i]));
                        else if (assets[i].StartsWith("sounds"))
                            CCSimpleAudioEngine.SharedEngine.PreloadEffect(assets[i]);
                        else
                            CCTextureCache.SharedTextureCache.AddImage(assets[i]);
                    }

                    // Progress is (i + 2) * 100 / count. With 4 assets it reports 50, 75, 100 and
                    // 125, and the handler caps the last at 100. A failed asset skips its report,
                    // and its exception is swallowed so the rest still load.
                    worker.ReportProgress((int)(((i + 2) * 100.0f) / assets.Count));
                }
                catch
                {
                }
            }
        }
        void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                prgBar.Percentage = (float)Math.Min(100, e.ProgressPercentage);
            }
            catch
            {
            }
        }
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                //Make sure we display 'splash' for at least bit
                DateTime endTime = DateTime.Now;
                // If loading took less than MIN_SHOW_TIME_MS, the handler sleeps for the
                // remainder. For example, loading in 300 ms gives a 700 ms sleep, which blocks
                // whichever thread runs this handler.
                int tdif = (int)(endTime - startTime).TotalMilliseconds;
                if (tdif < MIN_SHOW_TIME_MS)
                    Thread.Sleep(MIN_SHOW_TIME_MS - tdif);
            }
            catch
            {
            }

            //Start main menu
            MainScene mainScn = new MainScene();
            // Reached even if the wait throws, so the main menu opens once the worker finishes.
            NavigateTo(mainScn, false);
        }
        #endregion
    }
}
