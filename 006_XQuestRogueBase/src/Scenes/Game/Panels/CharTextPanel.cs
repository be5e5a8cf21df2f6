/*
 * Shows floating text over a character: either a signed number or a fixed message for stun, trap,
 * miss or level-up, in a color set by the text type. CreateContents builds a colored label and a
 * black shadow copy just behind it, then CreateAnimation moves both upward while they wait and
 * fade out. When the 2.5 s run ends, RemoveEffect removes the whole panel from its parent and
 * RemoveShadow stops the shadow's actions. Callers only create the panel and add it to a parent.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class CharTextPanel : CCNodeRGBA
    {
        // MEMBERS --------------------------------
        public enum CharTextTypes
        {
            Damage,
            Gold,
            Heal,
            RestoreMagic,
            Stun,
            Trap,
            Miss,
            LevelUp,
        }

        private const float DELAY_SEC = 1.0f;
        private const float FADEOUT_SEC = 1.5f; //1 sec delay + 1.5 sec fade = 2.5 total sec

        #region CType
        private CCLabelBMFontFit valueLabel;
        private CCLabelBMFontFit shadowLabel;
        #endregion

        public CharTextPanel(CharTextTypes textType, int value, float w, float h, float x, float y)
        {
            ContentSize = new CCSize(w, h);
            Position = new CCPoint(x, y);
            AnchorPoint = new CCPoint(0.5f, 0.5f);

            CreateContents(textType, value);
        }

        private void CreateContents(CharTextTypes textType, int value)
        {
            // Black stays only if no branch matches; every current type sets its own color, and
            // Damage, Heal and Trap share the same red.
            CCColor3B color = new CCColor3B(0, 0, 0);
            if (textType == CharTextTypes.Damage)
            {
                color = new CCColor3B(180, 10, 10);
            }
            else if (textType == CharTextTypes.Gold)
            {
                color = new CCColor3B(255, 255, 0);
            }
            else if (textType == CharTextTypes.Heal)
            {
                color = new CCColor3B(180, 10, 10);
            }
            else if (textType == CharTextTypes.RestoreMagic)
            {
                color = new CCColor3B(18, 61, 148);
            }
            else if (textType == CharTextTypes.Stun)
            {
                color = new CCColor3B(50, 255, 70);
            }
            else if (textType == CharTextTypes.Trap)
            {
                color = new CCColor3B(180, 10, 10);
            }
            else if (textType == CharTextTypes.Miss)
            {
                color = new CCColor3B(242, 150, 90);
            }
            else if (textType == CharTextTypes.LevelUp)
            {
                color = new CCColor3B(0, 255, 255);
            }

            // Positive values get a plus sign and others print as they are: 5 becomes "+5", while
            // -3 stays "-3" and 0 stays "0".
            string wDamage = (value > 0 ? "+" : "") + value.ToString();
            // By default the label fits a box 1.2 times the panel width and 0.3 times its height,
            // centered vertically.
            float labelFitW = ContentSize.Width * 1.2f;
            float labelFitH = ContentSize.Height * 0.3f;
            float y = ContentSize.Height / 2;

            // For these four types the number is replaced by a resource string. Stun and Trap also
            // sit one fit-box height higher: in a 100-high panel, y becomes 50 + 30 = 80 instead
            // of 50.
            if (textType == CharTextTypes.Stun)
            {
                wDamage = Res.Strings.XRes.gameEffectStunned;
                labelFitW = ContentSize.Width * 1.2f;
                y = ContentSize.Height / 2 + labelFitH;
            }
            else if (textType == CharTextTypes.Trap)
            {
                wDamage = Res.Strings.XRes.gameEffectTrap;
                labelFitW = ContentSize.Width * 1.2f;
                y = ContentSize.Height / 2 + labelFitH;
            }
            else if (textType == CharTextTypes.Miss)
            {
                wDamage = Res.Strings.XRes.gameEffectMiss;
                labelFitW = ContentSize.Width * 1.2f;
            }
            else if (textType == CharTextTypes.LevelUp)
            {
                wDamage = Res.Strings.XRes.gameEffectLevelUp;
                // LevelUp gets a wider fit box, 1.3 times the panel width.
                labelFitW = ContentSize.Width * 1.3f;
            }

            #region CType
            valueLabel = new CCLabelBMFontFit(wDamage, "fonts/std-main-font-export.fnt", labelFitW, labelFitH);
            valueLabel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            valueLabel.Position = new CCPoint(ContentSize.Width / 2, y);
            valueLabel.Color = color;
            // Z-order 1 keeps the value drawn above the shadow, which is added at the default
            // order 0.
            AddChild(valueLabel, 1);

            //create shadow, set position
            shadowLabel = new CCLabelBMFontFit(wDamage, "fonts/std-main-font-export.fnt", labelFitW, labelFitH);
            shadowLabel.AnchorPoint = valueLabel.AnchorPoint;
            // The offset is a percentage of the label's position, so it grows with it: a label at
            // (50, 50) gets its shadow at (50.5, 49.5).
            shadowLabel.Position = new CCPoint(valueLabel.PositionX * 1.01f, valueLabel.PositionY * 0.99f);
            shadowLabel.Color = new CCColor3B(0,0,0);
            AddChild(shadowLabel);
            #endregion

            CreateAnimation();
        }

        private void CreateAnimation()
        {
            CCDelayTime delay = new CCDelayTime(DELAY_SEC);
            CCFadeOut fadeOut = new CCFadeOut(FADEOUT_SEC);
            // The fade waits DELAY_SEC and then lasts FADEOUT_SEC, so it ends together with the
            // 2.5 s move.
            CCSequence fadeOutSeq = new CCSequence(delay, fadeOut);

            CCPoint moveByPoint = new CCPoint(0, ContentSize.Height * 0.6f);
            // Moves the label up by 0.6 of the panel height over 2.5 s, the same total as delay
            // plus fade.
            CCMoveBy moveAction = new CCMoveBy(2.5f, moveByPoint);
            CCParallel para = new CCParallel(fadeOutSeq, moveAction);
            CCCallFunc removeFunc = new CCCallFunc(RemoveEffect);
            CCSequence seq = new CCSequence(para, removeFunc);
            valueLabel.RunAction(seq);

            //shadow
            CCCallFunc removeShadowFunc = new CCCallFunc(RemoveShadow);
            // The shadow gets a copy because one action instance runs on a single node; both
            // sequences therefore last the same 2.5 s and keep the shadow under the label.
            CCSequence seqShadow = new CCSequence((CCParallel)para.Copy(), removeShadowFunc);
            shadowLabel.RunAction(seqShadow);
        }

        private void RemoveEffect()
        {
            try
            {
                valueLabel.StopAllActions();
            }
            catch
            {
            }
            // Removing the panel also removes the shadow, since both labels are its children.
            RemoveFromParentAndCleanup(true);
        }

        private void RemoveShadow()
        {
            try
            {
                // Only stops the shadow's actions; the shadow node leaves together with the panel
                // in RemoveEffect.
                shadowLabel.StopAllActions();
            }
            catch
            {
            }
        }
    }
}
