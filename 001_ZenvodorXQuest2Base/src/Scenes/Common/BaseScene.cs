/*
 * Base scene that can wrap one layer and reports each entry to analytics under the runtime class
 * name, so every subclass is tracked under its own name.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Services.Analytics;
using Microsoft.Xna.Framework;

namespace Zenvodor.XQuest2Base.Scenes.Common
{
    /// <summary>
    /// Base for all scenes, ex: MainScene etc...
    /// </summary>
    public class BaseScene : CCScene
    {
        private const int CUSTOM_AD_TAG = 9988;

        public BaseScene()
        {
        }

        public BaseScene(CCLayer layer)
        {
            AddChild(layer);
        }

        /// <summary>
        /// Default reports false; subclasses override it.
        /// </summary>
        public virtual bool BackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Returns the first child, which is the constructor's layer when it was added first; null
        /// when the scene has no children.
        /// </summary>
        public CCNode GetMainLayer()
        {
            if (ChildrenCount > 0)
            {
                return this.Children[0];
            }

            return null;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            try
            {
                // Tracking failures are swallowed so they never stop the scene from entering.
                AnalyticsTracker.TrackView(GetType().Name);
            } 
            catch (Exception e)
            {
            }
        }
    }
}
