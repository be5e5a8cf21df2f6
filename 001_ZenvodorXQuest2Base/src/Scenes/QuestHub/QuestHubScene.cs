/*
 * Scene holding one QuestHubLayer; back presses go to that first child, returning false when there
 * are no children or the cast fails.
 */
using Cocos2D;

namespace Zenvodor.XQuest2Base.Scenes.QuestHub
{
	public class QuestHubScene : Common.BaseScene
	{
        public QuestHubScene()
            : base(new QuestHubLayer())
        {

        }

        public override bool BackButtonPressed()
        {
            try
            {
                if (ChildrenCount > 0)
                    return ((QuestHubLayer)Children[0]).BackButtonPressed();
            }
            catch { }

            return false;
        }
	}
}
