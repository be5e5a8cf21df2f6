/*
 * Rolls a character's trap-disarm dice and shows the outcome in a modal dialog. The roll is made
 * once in the constructor from the character's current disarm dice count, and it stores both the
 * overall DisarmResult and the face of each die. CreateContent then lays out a title, a dice panel
 * and a result text chosen by GetResultString, with both buttons hidden. Timed actions either
 * animate the dice from 0.25 s and reveal the results at 1.1 s, or, in fast-combat mode, skip the
 * animation and reveal at 0.7 s. ShowResults enables the buttons and can queue an automatic close.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Microsoft.Xna.Framework;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameTrapDisarmDialog : BaseDialog
    {
        public LevelCharacter CharacterDisarm;
        public LevelItem TrapItem;
        /// <summary>
        /// Starts as Blank and is overwritten by the dice helper's out parameter during
        /// construction, so callers see the rolled outcome as soon as the dialog exists.
        /// </summary>
        public XQConsts.DisarmDiceResult DisarmResult = XQConsts.DisarmDiceResult.Blank;

        CDControlButton btnConfirm = null;

        GameDicePanel dicePanel = null;
        CCLabelBMFontFit resultLabel = null;

        /// <summary>
        /// Per-die outcome faces handed to the dice panel so its display matches DisarmResult.
        /// </summary>
        List<XQConsts.DisarmDiceResult> diceResults;

        public GameTrapDisarmDialog(LevelCharacter charDisarm, LevelItem trapItem)
            : base()
        {
            CharacterDisarm = charDisarm;
            TrapItem = trapItem;
            // Must run before CreateContent, which builds the result text from DisarmResult and
            // passes diceResults to the panel.
            CalculateResult();
        }

        void CalculateResult()
        {
            diceResults = Engine.DiceHelper.GetDisarmRollingResult(CharacterDisarm.GetCurrentDisarmTrapDiceCount(), out DisarmResult);
        }

        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Only the buttons count as inside. && binds tighter than ||, so each button is
            // null-checked before its hit test.
            return btnConfirm != null && btnConfirm.IsTouchInside(touch)
                || btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch);
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher pDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registers as a targeted touch delegate with a priority value near the minimum, which
            // Cocos2D dispatches ahead of higher values. Passing true swallows claimed touches, so
            // nodes underneath do not receive them.
            pDispatcher.AddTargetedDelegate(this, int.MinValue + 20, true);
        }

		protected override void CreateContent()
        {
            TouchEnabled = true;
            CCSize csize = DialogPanel.ContentSize;
            float width = csize.Width * 0.9f;
            float height = csize.Height * 0.06f;
            float xpos = csize.Width * 0.5f;
            float ypos = csize.Height * 0.82f;

            CCLabelBMFontFit label = new CCLabelBMFontFit(Res.Strings.XRes.gameDisarmTrap,
                "fonts/std-main-font-export.fnt", width, height);
            label.AnchorPoint = new CCPoint(0.5f, 1f);
            label.Position = new CCPoint(xpos, ypos);
            DialogPanel.AddChild(label);

            width = csize.Width * 0.9f;
            height = csize.Height * 0.06f;
            xpos = csize.Width * 0.5f;
            ypos = csize.Height * 0.33f;
            // The text is fixed at build time from the already-rolled result. The label stays
            // hidden until ShowResults and is placed before the dice panel, whose height is
            // measured down to it.
            resultLabel = new CCLabelBMFontFit(GetResultString(),
                "fonts/std-main-font-export.fnt", width, height);
            resultLabel.AnchorPoint = new CCPoint(0.5f, 1f);
            resultLabel.Position = new CCPoint(xpos, ypos);
            resultLabel.Visible = false;
            DialogPanel.AddChild(resultLabel);

            width = csize.Width * 0.9f;
            CCRect cr = label.BoundingBox;
            // The dice panel takes 95% of the space between the title's bottom edge and the result
            // label. It is centred there, with an extra 1% of panel height as spacing under the
            // title.
            height = (cr.LowerLeft.Y - resultLabel.Position.Y) * 0.95f;
            xpos = csize.Width * 0.5f;
            ypos = label.BoundingBox.LowerLeft.Y - height / 2f - csize.Height * 0.01f;

            // This panel receives a dice count and the list of disarm faces, not a set of spell
            // dice.
            dicePanel = new GameDicePanel(width, height, xpos, ypos, CharacterDisarm.GetCurrentDisarmTrapDiceCount(), diceResults);
            dicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            DialogPanel.AddChild(dicePanel);

            width = csize.Width * 0.4f;
            height = csize.Height * 0.16f;
            ypos = csize.Height * 0.15f;
            xpos = csize.Width / 2;
            btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std",
                width, height, xpos, ypos, Res.Strings.XRes.stdOK);
            btnConfirm.OnButtonTap += new CCButtonTapDelegate(btnConfirm_OnButtonTap);
            // Buttons remain hidden and disabled until ShowResults, so the roll cannot be
            // dismissed early.
            btnConfirm.Visible = btnConfirm.Enabled = false;
            DialogPanel.AddChild(btnConfirm);

            btnCloseDialog.Visible = btnCloseDialog.Enabled = false;

            if (XQContext.Settings.IsFastCombats)
            {
                // Fast-combat mode keeps the dice hidden and plays no rolling sound; only the
                // result reveal is scheduled.
                dicePanel.Visible = false;

                RunAction(new CCSequence(new CCDelayTime(0.7f),
                    new CCCallFunc(new Action(delegate { ShowResults(); }))));
            }
            else
            {
                // Both sequences start together, so the dice roll for about 0.85 s before
                // ShowResults stops them.
                RunAction(new CCSequence(new CCDelayTime(0.25f),
                    new CCCallFunc(new Action(delegate { StartAnimation(); }))));

                RunAction(new CCSequence(new CCDelayTime(1.1f),
                    new CCCallFunc(new Action(delegate { ShowResults(); }))));
            }
        }

        /// <summary>
        /// Success maps to the disarmed text and Explode to the exploded text. Blank, and any other
        /// value, falls back to the nothing-happened text.
        /// </summary>
        string GetResultString()
        {
            if (DisarmResult == XQConsts.DisarmDiceResult.Success)
            {
                return Res.Strings.XRes.gameDisarmResultDisarmed;
            }
            else if (DisarmResult == XQConsts.DisarmDiceResult.Explode)
            {
                return Res.Strings.XRes.gameDisarmResultExploded;
            }
            else
            {
                return Res.Strings.XRes.gameDisarmResultNothing;
            }
        }

        void StartAnimation()
        {
            dicePanel.StartAnimation();
            UIHelper.PlayEffect("sounds/sfx/sfx_dice_rolling");
        }

        void ShowResults()
        {
            dicePanel.StopAnimation();
            dicePanel.Visible = true;
            resultLabel.Visible = true;

            btnCloseDialog.Visible = btnCloseDialog.Enabled = true;
            btnConfirm.Visible = btnConfirm.Enabled = true;

            // With auto-close on, the dialog closes 1.4 s (fast combat) or 1.8 s after the results
            // appear.
            if (XQContext.Settings.IsAutoCloseGameDialogs)
            {
                if (XQContext.Settings.IsFastCombats)
                {
                    RunAction(new CCSequence(new CCDelayTime(1.4f),
                        new CCCallFunc(new Action(delegate { AutoCloseDialog(); }))));
                }
                else
                {
                    RunAction(new CCSequence(new CCDelayTime(1.8f),
                        new CCCallFunc(new Action(delegate { AutoCloseDialog(); }))));
                }
            }
        }

        private void btnConfirm_OnButtonTap(object sender)
        {
            // Tapping OK calls AutoCloseDialog with true, the same method the timer calls with no
            // argument.
            AutoCloseDialog(true);
        }
	}
}
