/*
 * Scene that holds a single TeamSelectionLayer and passes back presses to it.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Res;
using Zenvodor.XQuest2Base.Scenes.Common;

namespace Zenvodor.XQuest2Base.Scenes.TeamSelection
{
	public class TeamSelectionScene : BaseScene
	{
		public TeamSelectionScene () : base(new TeamSelectionLayer ())
		{
		}

		public override bool BackButtonPressed ()
		{
			try
			{
				// An error or a missing layer counts as unhandled and returns false.
				if (this.ChildrenCount > 0)
					return (this.Children [0] as TeamSelectionLayer).BackButtonPressed ();
			} catch
			{
			}
			return false;
		}
	}
}
