/*
 * Base scene that can hold one layer as its first child and expose it through GetMainLayer. On
 * entering, it reports its own runtime type name as a view to analytics and ignores any error from
 * that call.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Services.Analytics;
using Zenvodor.Common.Cocos2d.Controls;

namespace Zenvodor.XQuestRogueBase.Scenes.Common
{
	public class BaseScene : CCScene
	{
		const int CUSTOM_AD_TAG = 9988;

		public BaseScene() {
		}

		public BaseScene(CCLayer layer) {
			AddChild(layer);
		}

		/// <summary>
		/// Returning false means the scene did not consume the back press; subclasses override
		/// this.
		/// </summary>
		public virtual bool BackButtonPressed() {
			return false;
		}

		public CCNode GetMainLayer() {
			if (ChildrenCount > 0)
				return Children[0];

			return null;
		}

		public override void OnEnter() {
			base.OnEnter();

			try {
				AnalyticsTracker.TrackView(GetType().Name);
			} catch (Exception) {
			}
		}
	}

}
