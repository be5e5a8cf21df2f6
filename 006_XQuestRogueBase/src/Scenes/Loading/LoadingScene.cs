/*
 * Wraps a LoadingLayer in a scene and forwards the back button to it, returning false when there
 * are no children, the first child is another type, or the layer throws.
 */
namespace Zenvodor.XQuestRogueBase.Scenes.Loading
{
	public class LoadingScene : Scenes.Common.BaseScene
	{
		public LoadingScene()
			: base(new Scenes.Loading.LoadingLayer())
		{
		}

		public override bool BackButtonPressed()
		{
            try
            {
                if (ChildrenCount > 0)
                {
                    return (this.Children[0] as Scenes.Loading.LoadingLayer).BackButtonPressed();
                }
            }
            catch { }
			return false;
		}

	}
}
