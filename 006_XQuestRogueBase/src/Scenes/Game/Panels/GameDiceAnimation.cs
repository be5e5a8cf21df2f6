/*
 * Shows one animated die: a horizontal strip of square frames is cut into a looping roll
 * animation, and a still face for the rolled result can replace it. The constructors store the die
 * type, colour and numeric result, then CreateContents builds the sprite and its looping action
 * from the roll strip. StartAnimation plays that action. StopAnimation halts it and swaps in the
 * result image, so the roll sprite must exist before either call does anything. Both image paths
 * come from the same type and colour mapping.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameDiceAnimation : CCNodeRGBA
    {
        /// <summary>
        /// Playback rate of the roll strip: each frame shows for 1/10 s.
        /// </summary>
        const int FPS = 10;

        private CCSprite rollSprite;
        private CCRepeatForever rollAnimation;
        private XQConsts.DiceTypes diceType;
        private XQConsts.DiceColors diceColor;
        /// <summary>
        /// Number appended to the result image path; for disarm dice it encodes the outcome as 0, 1
        /// or 2.
        /// </summary>
        private int diceResult;

        public GameDiceAnimation(float w, float h, XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor, int diceResult)
        {
            this.diceType = diceType;
            this.diceColor = diceColor;
            this.diceResult = diceResult;
            ContentSize = new CCSize(w, h);

            CreateContents();
        }

        public GameDiceAnimation(float w, float h, XQConsts.DiceTypes diceType, XQConsts.DiceColors diceColor, 
                                 XQConsts.DisarmDiceResult disarmDiceResult)
        {
            this.diceType = diceType;
            this.diceColor = diceColor;
            // Maps None to 0, Miss to 1 and Explode to 2; any value not listed here leaves
            // diceResult at its default of 0.
            if (disarmDiceResult == XQConsts.DisarmDiceResult.None)
                diceResult = 0;
            else if (disarmDiceResult == XQConsts.DisarmDiceResult.Miss)
                diceResult = 1;
            else if (disarmDiceResult == XQConsts.DisarmDiceResult.Explode)
                diceResult = 2;
            ContentSize = new CCSize(w, h);

            CreateContents();
        }

        private void CreateContents()
        {
            string aniRes = GetDiceAnimationSprite();
            if (aniRes != null)
            {
                var resSprite = new CCSprite(UIHelper.CI(aniRes));
                var texture = resSprite.Texture;
                // When there is no texture or the height is zero, rollSprite stays null and
                // StartAnimation and StopAnimation do nothing.
                if (texture != null && resSprite.ContentSize.Height != 0)
                {
                    // Frames are assumed square, so the count is width over height, truncated; for
                    // example a 600x100 strip gives 6 frames, each 100 wide.
                    var frameCount = (int)(resSprite.ContentSize.Width / resSprite.ContentSize.Height);
                    var frameWidth = resSprite.ContentSize.Width / frameCount;
                    var frameHeight = resSprite.ContentSize.Height;
                    var frames = new System.Collections.Generic.List<CCSpriteFrame>(frameCount);
                    int frameIndex = 0;
                    // A random starting frame makes dice that start together show different faces.
                    int frameStart = XQGameContext.Rnd.Next(frameCount);

                    // Walks all frames once from the random start, wrapping to 0 past the end;
                    // with 4 frames and a start of 2 the order is 2, 3, 0, 1.
                    while (frameIndex < frameCount)
                    {
                        var frame = new CCSpriteFrame(texture, new CCRect(resSprite.TextureRect.MinX + frameStart * frameWidth, resSprite.TextureRect.MinY, frameWidth, frameHeight));
                        frames.Add(frame);
                        if (rollSprite == null)
                        {
                            // The sprite first shows the random start frame, which is also the
                            // first frame of the animation.
                            rollSprite = new CCSprite(frame);
                        }
                        frameIndex++;
                        frameStart++;
                        if (frameStart >= frameCount)
                            frameStart = 0;
                    }

                    // Scaled so one frame fills the node's width, then centred in the node.
                    rollSprite.Scale = ContentSize.Width / rollSprite.ContentSize.Width;
                    rollSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    rollSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
                    AddChild(rollSprite);

                    var anim = new CCAnimation(frames, 1.0f / FPS);
                    var animAction = new CCAnimate(anim);
                    // Repeats forever, so it keeps running until StopAnimation removes it.
                    rollAnimation = new CCRepeatForever(animAction);
                }
            }
        }

        public void StartAnimation()
        {
            if (rollSprite != null)
            {
                rollSprite.RunAction(rollAnimation);
            }
        }

        public void StopAnimation()
        {
            if (rollSprite != null)
            {
                // Stops the roll before the texture changes, so later frames cannot overwrite the
                // result image.
                rollSprite.StopAllActions();
                string aniRes = GetDiceResultSprite();
                if (aniRes != null)
                {
                    rollSprite.InitWithFile(UIHelper.CI(aniRes));
                    // The result image may differ in size from a roll frame, so scale and centring
                    // are applied again.
                    rollSprite.Scale = ContentSize.Width / rollSprite.ContentSize.Width;
                    rollSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    rollSprite.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height / 2);
                }
            }
        }

        /// <summary>
        /// Builds the roll strip path, for example Normal and Black give game/dice/dice-atk-roll-a.
        /// Disarm and Special colours map to an empty code, giving game/dice/dice-dis-roll. An
        /// unmatched type or colour returns null, and no sprite is made.
        /// </summary>
        string GetDiceAnimationSprite()
        {
            string du = null, co = null;

            if (diceType == XQConsts.DiceTypes.Normal || diceType == XQConsts.DiceTypes.Spell)
                du = "atk";
            else if (diceType == XQConsts.DiceTypes.Disarm)
                du = "dis";
            else if (diceType == XQConsts.DiceTypes.Defense)
                du = "def";
            else if (diceType == XQConsts.DiceTypes.Special)
                du = "spe";

            if (diceColor == XQConsts.DiceColors.Black)
                co = "a";
            else if (diceColor == XQConsts.DiceColors.Green)
                co = "b";
            else if (diceColor == XQConsts.DiceColors.Red)
                co = "c";
            else if (diceColor == XQConsts.DiceColors.Violet)
                co = "d";
            else if (diceColor == XQConsts.DiceColors.Disarm)
                co = "";
            else if (diceColor == XQConsts.DiceColors.Special)
                co = "";

            if (du != null && co != null)
            {
                return "game/dice/dice-" + du + "-roll" + (string.IsNullOrEmpty(co) ? "" : ("-" + co));
            }
            return null;
        }

        /// <summary>
        /// Builds the result path from the same codes plus diceResult, for example Normal, Black
        /// and 3 give game/dice/dice-atk-a3, and a disarm Explode gives game/dice/dice-dis-2. It
        /// returns null for an unmatched type or colour.
        /// </summary>
        string GetDiceResultSprite()
        {
            string du = null, co = null;

            if (diceType == XQConsts.DiceTypes.Normal || diceType == XQConsts.DiceTypes.Spell)
                du = "atk";
            else if (diceType == XQConsts.DiceTypes.Disarm)
                du = "dis";
            else if (diceType == XQConsts.DiceTypes.Defense)
                du = "def";
            else if (diceType == XQConsts.DiceTypes.Special)
                du = "spe";

            if (diceColor == XQConsts.DiceColors.Black)
                co = "a";
            else if (diceColor == XQConsts.DiceColors.Green)
                co = "b";
            else if (diceColor == XQConsts.DiceColors.Red)
                co = "c";
            else if (diceColor == XQConsts.DiceColors.Violet)
                co = "d";
            else if (diceColor == XQConsts.DiceColors.Disarm)
                co = "";
            else if (diceColor == XQConsts.DiceColors.Special)
                co = "";

            if (du != null && co != null)
            {
                return "game/dice/dice-" + du + "-" + co + diceResult;
            }
            return null;
        }
    }
}
