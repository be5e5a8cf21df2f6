/*
 * Shows a loading screen with a horizontal progress bar while a BackgroundWorker preloads a fixed
 * list of textures into the shared caches, then switches to the main menu scene. The constructor
 * builds the background and bar, then starts the worker. DoWork walks the asset list and reports a
 * percentage for each item, and ProgressChanged moves the bar. RunWorkerCompleted pads the display
 * time to at least MIN_SHOW_TIME_MS and then navigates to MainScene. startTime is the only state
 * shared between starting the worker and its completion.
 */
#region using...

using Zenvodor.XQuest2Base.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Cocos2D;
using CocosDenshion;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Main;

#endregion

namespace Zenvodor.XQuest2Base.Scenes.Loading
{
    public class LoadingLayer : BaseSceneLayer
    {
        #region Const & Data (private)

        /// <summary>
        /// Lower bound on how long the loading screen stays up, in milliseconds; if loading
        /// finishes in 500 ms, the completion handler sleeps the remaining 1200 ms.
        /// </summary>
        private const int MIN_SHOW_TIME_MS = 1700;
        #endregion

        #region Controls (private)

        /// <summary>
        /// Fill bar driven by ProgressChanged, which clamps its Percentage to 100.
        /// </summary>
        private CCProgressTimer prgBar;
        #endregion

        #region Other (private)

        /// <summary>
        /// Set just before the worker starts, so the minimum display time is counted from that
        /// moment, after the background and bar have been built.
        /// </summary>
        private DateTime startTime;
        #endregion

        #region Construction

        public LoadingLayer()
        {
            CreateBackground(UIHelper.CI("backgrounds/bg-loading"));
            CreateContents();

            // Started last so the bar exists before any progress event can reach it.
            CreateWorker();
        }
        #endregion

        /// <summary>
        /// Always reports the back press as not handled; LoadingScene forwards its back button
        /// here.
        /// </summary>
        public bool BackButtonPressed()
        {
            return false;
        }

        private void CreateContents()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;
            float w;

            // Holder and fill are both scaled uniformly to 60% of screen width and centered at 15%
            // of screen height, so the fill lies exactly over the holder.
            w = winSize.Width * 0.6f;
            CCSprite spriteEmpty = new CCSprite(UIHelper.CI("controls/loading-prg-holder"));
            spriteEmpty.Scale = w / spriteEmpty.ContentSize.Width;
            spriteEmpty.Position = new CCPoint(winSize.Width / 2, winSize.Height / 100 * 15);
            AddChild(spriteEmpty);

            prgBar = new CCProgressTimer(new CCSprite(UIHelper.CI("controls/loading-prg-fill")));
            prgBar.Scale = w / prgBar.ContentSize.Width;
            // A bar-type timer with its midpoint at the left edge and change only along x grows
            // from left to right as Percentage rises.
            prgBar.Type = CCProgressTimerType.Bar;
            prgBar.Midpoint = new CCPoint(0, 0.5f);
            prgBar.BarChangeRate = new CCPoint(1, 0);
            prgBar.Position = new CCPoint(winSize.Width / 2, winSize.Height / 100 * 15);
            AddChild(prgBar);
        }

        /// <summary>
        /// Returns five texture paths; the two main-screen backgrounds use their -43 variants when
        /// XQContext.IsDisplay43 is set.
        /// </summary>
        private List<string> GetAssetsList()
        {
            List<string> res = new List<string>();

            if (XQContext.IsDisplay43)
            {
                res.Add("backgrounds/bg-main-menu-43");
                res.Add("backgrounds/bg-main-std-43");
            }
            else
            {
                res.Add("backgrounds/bg-main-menu");
                res.Add("backgrounds/bg-main-std");
            }

            res.Add("backgrounds/bg-dialog-std");
            res.Add("backgrounds/bg-city");

            res.Add("backgrounds/bg-scroll-big");

            return res;
        }

        #region Worker, Thread
        private void CreateWorker()
        {
            startTime = DateTime.Now;

            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw.DoWork += bw_DoWork;
            bw.ProgressChanged += bw_ProgressChanged;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;

            bw.RunWorkerAsync();
        }
        /// <summary>
        /// Each item is dispatched by the shape of its path: .plist paths go to the sprite frame
        /// cache, paths under sounds are preloaded as effects, and everything else is loaded as a
        /// texture. An exception on one item is swallowed, the loop moves on, and that item's
        /// progress report is skipped.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            List<string> lstItems = GetAssetsList();
            for (int i = 0; i < lstItems.Count; i++)
            {
                try
                {
                    // Cancellation is checked before each item, so an item already started
                    // finishes before the loop stops.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    if (lstItems[i].EndsWith(".plist"))
                    {
                        CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFramesWithFile(UIHelper.CI(lstItems[i]));
                    }
                    else if (lstItems[i].StartsWith("sounds"))
                    {
                        CCSimpleAudioEngine.SharedEngine.PreloadEffect(lstItems[i]);
                    }
                    else
                    {
                        CCTextureCache.SharedTextureCache.AddImage(lstItems[i]);
                    }

                    // Progress uses i + 2, so it runs one step ahead and passes 100 on the last
                    // item: with five assets the reports are 40, 60, 80, 100 and 120, and
                    // ProgressChanged clamps the last one.
                    worker.ReportProgress((int)((i + 2) * 100.0f / lstItems.Count));
                }
                catch
                {
                }
            }
        }
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                prgBar.Percentage = Math.Min(100, e.ProgressPercentage);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sleeps for whatever remains of MIN_SHOW_TIME_MS if loading finished early, then replaces
        /// this scene with MainScene; the navigation runs even if the timing code throws or the
        /// worker was cancelled.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DateTime endTime;
            int elapsedMS;

            try
            {
                endTime = DateTime.Now;
                elapsedMS = (int)(endTime - startTime).TotalMilliseconds;
                if (elapsedMS < MIN_SHOW_TIME_MS)
                {
                    Thread.Sleep(MIN_SHOW_TIME_MS - elapsedMS);
                }
            }
            catch
            {
            }

            MainScene newScene = new MainScene();
            NavigateTo(newScene, false);
        }
        #endregion
    }
}
