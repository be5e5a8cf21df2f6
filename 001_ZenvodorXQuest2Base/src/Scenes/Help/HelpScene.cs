namespace Zenvodor.XQuest2Base.Scenes.Help
{
    using Cocos2D;
    using Zenvodor.XQuest2Base.Scenes.Common;

    /// <summary>
    /// The screen with help about the game.
    /// </summary>
    public class HelpScene : BaseScene
    {
        /// <summary>
        /// Initializes a new instance of the HelpScene class.
        /// </summary>
        public HelpScene() : base(new HelpLayer())
        {
        }

        /// <summary>
        /// Event to process MENU/BACK buttons presses.
        /// </summary>
        /// <returns>True if that button has been handled.</returns>
        public override bool BackButtonPressed()
        {
            // Expects the first child to be the HelpLayer passed to the base constructor. Any
            // error, including a failed cast, reports the button as not handled.
            try {
                if (this.ChildrenCount > 0) {
                    return ((HelpLayer)this.Children[0]).BackButtonPressed();
                }
            } catch {
            }
            
            return false;
        }
    }
}
