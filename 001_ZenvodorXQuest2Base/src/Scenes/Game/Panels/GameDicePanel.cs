/*
 * Lays out GameDiceAnimation dice in up to two rows of three. One layout serves a roll with
 * coloured dice and an optional special die, the other a trap-disarm roll. After layout the panel
 * shrinks its width to fit the dice it placed. By default the node is anchored at its top-left
 * corner. StartAnimation and StopAnimation pass the call on to each child die, so a caller starts
 * the roll and later stops it to reveal the faces.
 */
using System;
using Cocos2D;
using System.Collections.Generic;
using Zenvodor.XQuest2Base.Common;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameDicePanel : CCNodeRGBA
	{
		#region Constructors
		
		public GameDicePanel(float w, float h, float x, float y, bool isAlignLeft, 
		                     XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> diceColors, List<int> diceResults,
		                     bool hasSpecialDie, bool specialResult)
		{
			ContentSize = new CCSize(w, h);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0, 1);
			// Cascading opacity lets an opacity change on this panel reach the dice inside it.
			CascadeOpacityEnabled = true;

			CreateContents(isAlignLeft, diceType, diceColors, diceResults, hasSpecialDie, specialResult);
		}

		public GameDicePanel(float w, float h, float x, float y, int diceCount, List<XQConsts.DisarmDiceResult> diceResults)
		{
			ContentSize = new CCSize(w, h);
			Position = new CCPoint(x, y);
			AnchorPoint = new CCPoint(0, 1);
			CascadeOpacityEnabled = true;

			CreateContents(diceCount, diceResults);
		}

		#endregion

		#region Contents

		private void CreateContents(bool isAlignLeft, XQConsts.DiceTypes diceType, List<XQConsts.DiceColors> diceColors, List<int> diceResults,
             bool hasSpecialDie, bool specialResult)
		{
			float bottomMargin = 0f;
			float sideMargin = 0f;
			float topMargin = 0f;

			float hAvail = (ContentSize.Height - bottomMargin);
			float wAvail = (ContentSize.Width - (sideMargin * 3));
			// Die size is capped by half the height, which leaves room for two rows, and by a
			// quarter of the width. A 400x160 panel gives min(100, 80) = 80.
			float maxSize = hAvail / 2;

			float diceSize = Math.Min(wAvail / 4f, maxSize);
			float xPos0 = 0f;

			// Three or fewer dice use a single row, so the height shrinks to one die plus 10% of
			// the original height above and below it. A height of 160 with 80-wide dice becomes 80
			// + 2 * 16 = 112.
			if (diceColors.Count <= 3)
			{
				topMargin = ContentSize.Height * 0.1f;
				ContentSize = new CCSize(ContentSize.Width, diceSize + topMargin * 2);
			}

			// When aligned left, the special die sits right of the first row. Otherwise it stays
			// at x 0 and the regular dice start one die width further right. It is centred
			// vertically and shows face 1 or 0 from specialResult.
			if (hasSpecialDie)
			{
				float xPos = 0f;
				float yPos2 = ContentSize.Height / 2;

				if (isAlignLeft)
				{
					xPos = diceSize * Math.Min(3, diceColors.Count)
						+ sideMargin * 3;
				}
				else
				{
					xPos0 = diceSize + sideMargin;
				}
				
				GameDiceAnimation die = new GameDiceAnimation(diceSize, diceSize, XQConsts.DiceTypes.Special, XQConsts.DiceColors.Special, specialResult ? 1 : 0);
				die.AnchorPoint = new CCPoint(0, 0.5f);
				die.Position = new CCPoint(xPos, yPos2);
				AddChild(die);
			}

			float xPos2 = xPos0;
			float yPos3 = ContentSize.Height - diceSize/2 - topMargin;
			// Only the first six dice are placed, and diceResults must hold at least that many
			// entries. After the third die the row moves down by one die and x returns to its
			// start.
			for (int i = 0; i < Math.Min(diceColors.Count, 6); ++i)
			{
				GameDiceAnimation die = new GameDiceAnimation(diceSize, diceSize, diceType, diceColors[i], diceResults[i]);
				die.AnchorPoint = new CCPoint(0, 0.5f);
				die.Position = new CCPoint(xPos2, yPos3);
				AddChild(die);

				xPos2 += diceSize + sideMargin;
				if (i == 2)
				{
					yPos3 -= diceSize + bottomMargin;
					xPos2 = xPos0;
				}
			}

			// The width covers at most three dice plus the special die. With sideMargin at 0, two
			// 80-wide dice and a special die give 240.
			float newWidth = diceSize * Math.Min(3, diceColors.Count)
				             + sideMargin * Math.Min(2, diceColors.Count - 1);
			if (hasSpecialDie)
				newWidth += diceSize + sideMargin;

			ContentSize = new CCSize(newWidth, ContentSize.Height);
		}

		private void CreateContents(int diceCount, List<XQConsts.DisarmDiceResult> diceResults)
		{
			// The disarm layout uses 5% of the height as the row gap and 0.5% of the width as the
			// side gap, and sizes dice so that three fit across.
			float bottomMargin = ContentSize.Height * 0.05f;
			float sideMargin = ContentSize.Width * 0.005f;

			float hAvail = (ContentSize.Height - bottomMargin);
			float wAvail = (ContentSize.Width - (sideMargin * 2));                
			float maxSize = hAvail / 2;

			float diceSize = Math.Min(wAvail / 3f, maxSize);
			float xPos0 = 0f;
            float yPos = 0;


			if (diceCount <= 3)
			{
				// Three or fewer dice use a single row exactly one die tall.
				ContentSize = new CCSize(ContentSize.Width, diceSize);
			}

			// Rows are placed from the top down, so the first row's centre lies half a die below
			// the top edge.
			yPos = ContentSize.Height - diceSize / 2;

			float xPos2 = xPos0;
            float yPos3 = yPos;
            for (int i = 0; i < Math.Min(diceCount, 6); ++i)
			{
				GameDiceAnimation die = new GameDiceAnimation(diceSize, diceSize, XQConsts.DiceTypes.Disarm, XQConsts.DiceColors.Disarm, diceResults[i]);
				die.AnchorPoint = new CCPoint(0, 0.5f);
				die.Position = new CCPoint(xPos2, yPos3);
				AddChild(die);

				xPos2 += diceSize + sideMargin;
				if (i == 2)
				{
					yPos3 -= diceSize + bottomMargin;
					xPos2 = xPos0;
				}
			}

			// A 300x200 panel gives gaps of 10 and 1.5 and a die size of min(99, 95) = 95, so two
			// dice make the width 2 * 95 + 1.5 = 191.5.
			float newWidth = diceSize * Math.Min(3, diceCount) + sideMargin * Math.Min(2, diceCount - 1);

			ContentSize = new CCSize(newWidth, ContentSize.Height);
		}

		#endregion

		public void StartAnimation()
		{
			// Each child is cast to a die. Any exception thrown during the loop is caught and
			// dropped, which leaves the dice after it untouched.
			try
			{
				foreach (GameDiceAnimation die in Children)
				{
					die.StartAnimation();
				}
			}
			catch
			{
			}
		}

		public void StopAnimation()
		{
			try {
			foreach (GameDiceAnimation die in Children)
			{
				die.StopAnimation();
			}
			}
			catch
			{
			}
		}
}
}
