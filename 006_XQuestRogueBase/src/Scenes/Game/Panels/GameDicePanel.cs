/*
 * Lays out a group of dice animations in rows of three, at most two rows, inside a panel anchored
 * at its top-left corner. One constructor places typed, coloured dice with an optional special die
 * beside them. The other places disarm dice. Each layout derives one square die size from the
 * given box, may shrink the height for a single row, and narrows the width to the dice actually
 * placed. StartAnimation and StopAnimation pass the same call to every child die.
 */
using System;
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Common;

using XRes = Zenvodor.XQuestRogueBase.Res.Strings.XRes;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameDicePanel : CCNodeRGBA
    {
        public GameDicePanel(float w, float h, float x, float y, bool isAlignLeft, 
                             XQConsts.DiceTypes diceType, System.Collections.Generic.List<XQConsts.DiceColors> diceColors, System.Collections.Generic.List<int> diceResults,
                             bool hasSpecialDie, bool specialResult)
        {
            ContentSize = new CCSize(w, h);
            Position = new CCPoint(x, y);
            // The top-left anchor keeps the panel's left and top edges in place when
            // CreateContents later shrinks its size.
            AnchorPoint = new CCPoint(0f, 1f);
            // Opacity changes on the panel also reach every die.
            CascadeOpacityEnabled = true;

            CreateContents(isAlignLeft, diceType, diceColors, diceResults, hasSpecialDie, specialResult);
        }

        public GameDicePanel(float w, float h, float x, float y, int diceCount, System.Collections.Generic.List<XQConsts.DisarmDiceResult> diceResults)
        {
            ContentSize = new CCSize(w, h);
            Position = new CCPoint(x, y);
            AnchorPoint = new CCPoint(0f, 1f);
            CascadeOpacityEnabled = true;

            CreateContents(diceCount, diceResults);
        }

        private void CreateContents(bool isAlignLeft, XQConsts.DiceTypes diceType, 
                                    System.Collections.Generic.List<XQConsts.DiceColors> diceColors, System.Collections.Generic.List<int> diceResults, 
                                    bool hasSpecialDie, bool specialResult)
        {
            float brInset = 0;
            float borderW = 0;
            // With no gaps, a die fits half the height and a quarter of the width, leaving room
            // for three dice plus a special die. For example, 400x200 gives a die size of 100.
            float borderH = (ContentSize.Height - brInset) / 2;
            float borderW2 = (ContentSize.Width - borderW * 3) / 4;
            float diceSize = Math.Min(borderW2, borderH);
            float spDiceInset = 0;
            float inset = 0;
            // A single row shrinks the height to one die plus 10% of the original height above and
            // below; 400x200 becomes 400x140.
            if (diceColors.Count <= 3)
            {
                inset = ContentSize.Height * 0.1f;
                ContentSize = new CCSize(ContentSize.Width, diceSize + inset * 2);
            }
            if (hasSpecialDie)
            {
                float diceX = 0, diceY =  ContentSize.Height / 2;
                // Left alignment puts the special die after up to three normal dice. Otherwise the
                // special die sits at x 0 and spDiceInset shifts the normal dice one die to the
                // right.
                if (isAlignLeft == true)
                {
                    diceX = diceSize * Math.Min(3, diceColors.Count) + borderW * 3;
                }
                else
                {
                    spDiceInset = diceSize + borderW;
                }
                // The special die's result is 1 for true and 0 for false, selecting its result
                // image.
                var diceSprite = new GameDiceAnimation(diceSize, diceSize, XQConsts.DiceTypes.Special, XQConsts.DiceColors.Special, specialResult == true ? 1 : 0);
                diceSprite.AnchorPoint = new CCPoint(0, 0.5f);
                diceSprite.Position = new CCPoint(diceX, diceY);
                AddChild(diceSprite);
            }
            // Dice are anchored at their left and vertical middle, so y is the centre of the top
            // row, below any inset.
            float diceX2 = spDiceInset, diceY2 = ContentSize.Height - diceSize / 2 - inset;
            // No more than six dice are placed, and diceResults needs an entry for each index
            // used.
            for (int i = 0; i < Math.Min(diceColors.Count, 6); i++)
            {
                var diceSprite = new GameDiceAnimation(diceSize, diceSize, diceType, diceColors[i], diceResults[i]);
                diceSprite.AnchorPoint = new CCPoint(0, 0.5f);
                diceSprite.Position = new CCPoint(diceX2, diceY2);
                AddChild(diceSprite);
                diceX2 += diceSize + borderW;
                // After the third die the next die starts a lower row at the left, after the
                // special die's inset when there is one.
                if (i == 2)
                {
                    diceY2 -= diceSize + brInset;
                    diceX2 = spDiceInset;
                }
            }
            // Final width covers up to three dice per row plus the special die; for example, 5
            // dice of size 100 with a special die give 400.
            var w = diceSize * Math.Min(3, diceColors.Count) + borderW * Math.Min(2, diceColors.Count - 1);
            if (hasSpecialDie) {
                w += diceSize + borderW;
            }
            ContentSize = new CCSize(w, ContentSize.Height);
        }

        private void CreateContents(int diceCount, System.Collections.Generic.List<XQConsts.DisarmDiceResult> diceResults)
        {
            // Disarm layout keeps small gaps: 5% of the height between rows and 0.5% of the width
            // between dice. For example, 300x200 gives gaps of 10 and 1.5, and a die size of
            // min(99, 95) = 95.
            float brInset = ContentSize.Height * 0.05f;
            float borderW = ContentSize.Width * 0.005f;
            float borderH = (ContentSize.Height - brInset) / 2;
            float borderW2 = (ContentSize.Width - borderW * 2) / 3;
            float diceSize = Math.Min(borderW2, borderH);
            float inset = 0;
            // Three or fewer dice use one row, so the height becomes exactly one die.
            if (diceCount <= 3)
            {
                ContentSize = new CCSize(ContentSize.Width, diceSize);
            }
            float diceX = inset, diceY = ContentSize.Height - diceSize / 2;
            for (int i = 0; i < Math.Min(diceCount, 6); i++)
            {
                // Each DisarmDiceResult goes through the disarm constructor of GameDiceAnimation,
                // which turns it into the image number.
                var diceSprite = new GameDiceAnimation(diceSize, diceSize, XQConsts.DiceTypes.Disarm, XQConsts.DiceColors.Disarm,  diceResults[i]);
                diceSprite.AnchorPoint = new CCPoint(0, 0.5f);
                diceSprite.Position = new CCPoint(diceX, diceY);
                AddChild(diceSprite);
                diceX += diceSize + borderW;
                if (i == 2)
                {
                    diceY -= diceSize + brInset;
                    diceX = inset;
                }
            }
            var w = diceSize * Math.Min(3, diceCount) + borderW * Math.Min(2, diceCount - 1);
            ContentSize = new CCSize(w, ContentSize.Height);
        }

        public void StartAnimation()
        {
            // Every child added by CreateContents is a GameDiceAnimation. Any exception in the
            // loop is swallowed by the empty catch.
            try
            {
                foreach (var child in Children)
                {
                    var animN = child as GameDiceAnimation;
                    animN.StartAnimation();
                }
            }
            catch { }
        }

        public void StopAnimation()
        {
            try
            {
                foreach (var child in Children)
                {
                    var animN = child as GameDiceAnimation;
                    animN.StopAnimation();
                }
            }
            catch { }
        }
    }
}
