/*
 * Hosts a game layer passed to the base scene and forwards back-button, pause and resume events to
 * its first child, cast as a GameLayer; with no children, nothing happens.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game
{
	public class GameScene : BaseScene
	{
		public GameScene() : base(new GameLayer()) {
		}

		public override bool BackButtonPressed ()
		{
			// Any exception from the cast or the layer's handler is swallowed, so the press
			// reports false (unhandled).
			try {
				if (ChildrenCount > 0) {
					return ((GameLayer)Children[0]).BackButtonPressed ();
				}
			} catch  {
			}
			return false;
		}

		public void GamePaused() {
			if (ChildrenCount > 0) {
				((GameLayer)Children [0]).HandleGamePaused ();
			}
		}

		public void GameResumed() {
			if (ChildrenCount > 0) {
				((GameLayer)Children [0]).HandleGameResumed ();
			}
		}
	}
}
