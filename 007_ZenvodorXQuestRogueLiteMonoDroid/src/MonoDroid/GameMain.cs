/*
 * Forwards the shared game's ad calls to the Android activity. Each override casts Game.Activity
 * to MainActivity, calls it, and logs any Java exception under the "GAME" tag so the exception
 * does not propagate.
 */
using System;

using Android.Util;

using Cocos2D;

using Microsoft.Xna.Framework;
using Zenvodor.XQuestRogueBase;

namespace Zenvodor.XQuestRogueLite.MonoDroid
{
	public class GameMain : GameMainBase
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void SetAdsEnabled(CCScene scene, bool enabled)
		{
			try
			{
				// Disabling goes through RemoveAds with false as its second argument. Enabling
				// asks the activity to set up its ads.
				if (!enabled)
				{
					RemoveAds(scene, false);
				}
                else
                {
                    MainActivity activity = (MainActivity)Game.Activity;
                    activity.InitAds();
                }
            }
			catch (Java.Lang.Exception ex)
			{
				Log.Error("GAME", ex, "Error set ads enabled.");
			}
		}

		public override void RemoveAds(CCScene scene, bool disableAds)
		{
			try
			{
				MainActivity activity = (MainActivity)Game.Activity;
				activity.RemoveAds(disableAds);
			}
			catch(Java.Lang.Exception ex)
			{
				Log.Error("GAME", ex, "Error removing ads.");
			}
		}

		public override void ShowInterstitial()
		{
			try
			{
				MainActivity activity = (MainActivity)Game.Activity;
				activity.ShowInterstitial();
			}
			catch (Java.Lang.Exception ex)
			{
				Log.Error("GAME", ex, "Error showing interstitials ads.");
			}
		}

		public override void LoginGooglePlay()
		{
		}
	}
}
