/*
 * Wraps an InfoLayer and sends the hardware back key to it. If the first child is not that layer,
 * or any step throws, the scene reports the key as not handled.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.Info
{
    public class InfoScene : BaseScene
    {        
        public InfoScene()
            : base (new InfoLayer ())
        {
        }
        
        /// <summary>
        /// Returns whatever the layer's BackButtonPressed returns, and false when the scene has no
        /// children or an exception is caught.
        /// </summary>
        public override bool BackButtonPressed()
        {
        	try 
        	{
            	if(ChildrenCount > 0)
            	{
               		return ((InfoLayer)Children[0]).BackButtonPressed();
            	}	
        		
        	} catch { }
        	return false;
        }
    }
}
