/*
 * Wraps a new QuestResultLayer in a scene and forwards the back button to it, returning false when
 * that fails, as when the first child is of another type.
 */
namespace Zenvodor.XQuest2Base.Scenes.QuestResult {
    using Res = Zenvodor.XQuest2Base.Res.Strings;
    using Cocos2D;
    using Zenvodor.Common.Cocos2d.Controls;
    using Zenvodor.XQuest2Base.Scenes.Common;

    public class QuestResultScene : BaseScene {

        public QuestResultScene()
            : base(new QuestResultLayer()) {
        }

        public override bool BackButtonPressed() {
            try {
                if (this.ChildrenCount > 0) {
                    return ((QuestResultLayer)this.Children[0]).BackButtonPressed();
                }
            } catch {
                // do nothing
            }
            return false;
        }
    }
}
