/*
 * Shows one combat exchange between an attacking and a defending LevelCharacter and works out its
 * outcome. The constructor rolls every result up front through CalculateResult, so the public
 * result fields can be read before any UI exists. CreateContent then builds both sides and the
 * buttons, hidden at first, and schedules timed actions that run the dice animation and call
 * ShowResults. ShowResults reveals the totals, plays the hit, bleed or death effect and, if the
 * saved setting asks for it, schedules an auto-close under action tag 100, which the auto-close
 * toggle can cancel or restart.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Engine;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameAttackDialog : BaseDialog
    {
        /// <summary>
        /// Hidden until ShowResults; tapping it closes the dialog through AutoCloseDialog(true).
        /// </summary>
        private CDControlButton btnConfirm;
        /// <summary>
        /// The auto-close toggle is two buttons in the same spot with exactly one visible: this
        /// one, tagged 500, turns auto-close on, and btnAutoCloseSelected turns it off.
        /// </summary>
        private CDControlButton btnAutoClose;
        private CDControlButton btnAutoCloseSelected;

        public LevelCharacter CharAttack;
        public LevelCharacter CharDefense;

        private GameDicePanel defenseDicePanel;
        private GameDicePanel attackDicePanel;

        private CCLabelBMFontFit defenseValueLabel;
        private CCLabelBMFontFit attackValueLabel;

        private CCLabelBMFontFit defenseSpecialLabel;
        private CCLabelBMFontFit attackSpecialLabel;

        /// <summary>
        /// Final attack total: dice roll, then special effect, then the spell doubling. It is shown
        /// on screen and compared with DefenseResult.
        /// </summary>
        public int AttackResult;

        /// <summary>
        /// Final defense total: dice roll, then special effect, plus the fixed defense unless the
        /// attacker's special ignores base defense.
        /// </summary>
        public int DefenseResult;

        /// <summary>
        /// Only rolled when AttackSpecialEffect is not null and otherwise stays false, which lets
        /// HandleSpecialDiceEffects read the effect without a null check.
        /// </summary>
        public bool AttackSpecialResult;

        public bool DefenseSpecialResult;

        /// <summary>
        /// Set only when the attack wins, after the stun chance roll in CalculateResult.
        /// </summary>
        public bool IsDefenderStunned;

        public GameCardEquipmentSpecial AttackSpecialEffect;
        public GameCardEquipmentSpecial DefenseSpecialEffect;

        /// <summary>
        /// Dice colours that were rolled. The colour lists and the result lists below are handed to
        /// the two GameDicePanel instances.
        /// </summary>
        private List<XQConsts.DiceColors> attackDices;
        private List<XQConsts.DiceColors> defenseDices;

        private List<int> attackDiceResults;
        private List<int> defenseDiceResults;

        private AttackEffectPanel effectPanel;

        /// <summary>
        /// Results are fixed here, before CreateContent runs, so the panels only display values
        /// that are already decided.
        /// </summary>
        public GameAttackDialog(LevelCharacter charAttack, LevelCharacter charDefense)
        {
            this.CharAttack = charAttack;
            this.CharDefense = charDefense;

            CalculateResult();
        }

        /// <summary>
        /// Result order matters: roll dice, roll the special triggers, apply specials, apply
        /// spells, add fixed defense, then roll stun. For example, an attack roll of 3 with a
        /// triggered +2 special that also doubles gives (3+2)*2=10, and double damage makes it 20.
        /// A defense roll of 4 plus fixed defense 2 gives 6, so the attack wins by 14.
        /// </summary>
        private void CalculateResult()
        {
            // A character whose attack and defense are switched rolls its defense dice when
            // attacking, with itself as the argument. The normal path passes the opponent.
            if (CharAttack.IsAttackDefenseSwitched())
                attackDices = CharAttack.GetCurrentDefenseDices(CharAttack);
            else
                attackDices = CharAttack.GetCurrentAttackDices(CharDefense);
            // Same swap for the defender: when switched it rolls its attack dice, passing itself.
            if (CharDefense.IsAttackDefenseSwitched())
                defenseDices = CharDefense.GetCurrentAttackDices(CharDefense);
            else
                defenseDices = CharDefense.GetCurrentDefenseDices(CharAttack);
            AttackSpecialEffect = CharAttack.GetAttackSpecialEffect();
            DefenseSpecialEffect = CharDefense.GetDefenseSpecialEffect();

            // The bool argument separates the attack roll (true) from the defense roll (false).
            // The total comes back through the out parameter and the per-die faces as the returned
            // list.
            attackDiceResults = DiceHelper.GetCombatRollingResult(CharAttack.IsHero, attackDices, true, out AttackResult);
            defenseDiceResults = DiceHelper.GetCombatRollingResult(CharDefense.IsHero, defenseDices, false, out DefenseResult);

            // A special only gets a trigger roll when the character has one, so
            // AttackSpecialResult and DefenseSpecialResult imply a non-null effect.
            if (AttackSpecialEffect != null)
            {
                AttackSpecialResult = DiceHelper.GetSpecialRollingResult();
            }
            if (DefenseSpecialEffect != null)
            {
                DefenseSpecialResult = DiceHelper.GetSpecialRollingResult();
            }

            // Set by the attacker's special. The fixed defense is added only after the specials
            // run, so a defense special that doubles or cancels acts on the dice total alone.
            bool isIgnoreBaseDefense = false;
            HandleSpecialDiceEffects(ref isIgnoreBaseDefense);
            HandleSpellsEffects();

            if (!isIgnoreBaseDefense)
            {
                DefenseResult = DefenseResult + CharDefense.GetCurrentDefenseFixed();
            }
            this.IsDefenderStunned = false;
            // Stun is only considered on a strict win. A tie counts as a successful defense here
            // and in ShowResultEffect.
            if (AttackResult > DefenseResult)
            {
                float stunPct = this.CharAttack.GetAttackStunPct();
                // stunPct is compared against a draw from Next(101). With stunPct 25, any draw at
                // or below 25 stuns; a zero or negative stunPct never stuns.
                if (stunPct > 0 && XQGameContext.Rnd.Next(101) <= stunPct)
                {
                    this.IsDefenderStunned = true;
                }
            }
        }

        /// <summary>
        /// Runs after the special dice effects, so double damage also doubles any special bonus: a
        /// 5 raised to 7 by a special becomes 14.
        /// </summary>
        private void HandleSpellsEffects()
        {
            if (CharAttack.HasDoubleDamage())
            {
                AttackResult = AttackResult * 2;
            }
        }

        /// <summary>
        /// Within each side the steps run add, then double, then cancel. A cancel therefore wins
        /// over any bonus: +3 then double then cancel still gives 0.
        /// </summary>
        private void HandleSpecialDiceEffects(ref bool isIgnoreBaseDefense)
        {
            if(AttackSpecialResult)
            {
                if (AttackSpecialEffect.IncreaseResult > 0)
                {
                    AttackResult = AttackResult + AttackSpecialEffect.IncreaseResult;
                }
                if (AttackSpecialEffect.IsDoubleResult)
                {
                    AttackResult = AttackResult * 2;
                }
                if (AttackSpecialEffect.IsCancelResult)
                {
                    AttackResult = 0;
                }
                if (AttackSpecialEffect.IsIgnoreTargetBaseDefense)
                {
                    isIgnoreBaseDefense = true;
                }
            }
            // The defense special has no counterpart to ignoring base defense; it only changes
            // DefenseResult.
            if (DefenseSpecialResult)
            {
                if (DefenseSpecialEffect.IncreaseResult > 0)
                {
                    DefenseResult = DefenseResult + DefenseSpecialEffect.IncreaseResult;
                }
                if (DefenseSpecialEffect.IsDoubleResult)
                {
                    DefenseResult = DefenseResult * 2;
                }
                if (DefenseSpecialEffect.IsCancelResult)
                {
                    DefenseResult = 0;
                }
            }
        }

        /// <summary>
        /// Reports a touch as inside the dialog only when it lands on one of its buttons, including
        /// the inherited close button. Null checks cover touches that arrive before CreateContent
        /// has built them.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (this.btnConfirm != null && this.btnConfirm.IsTouchInside(touch))
            {
                return true;
            }
            if (this.btnAutoClose != null && this.btnAutoClose.IsTouchInside(touch))
            {
                return true;
            }
            if (this.btnAutoCloseSelected != null && this.btnAutoCloseSelected.IsTouchInside(touch))
            {
                return true;
            }
            return this.btnCloseDialog != null && this.btnCloseDialog.IsTouchInside(touch);
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Registers as a targeted touch delegate. The final true swallows claimed touches so
            // they do not reach nodes underneath.
            touchDispatcher.AddTargetedDelegate(this, -2147483628, true);
        }

        /// <summary>
        /// Layout is built from fractions of the dialog panel size. For a 1000x600 panel: panelX=70
        /// and panelSeparatorX=(1000-140)/2=430, so each side column is 430 wide.
        /// middlePanelHeight=384, the character icon is 161.28, each value row is 30.72, the gap is
        /// 7.68, and the dice area gets what is left: 384-161.28-61.44-7.68=153.6.
        /// </summary>
        protected override void CreateContent()
        {
            this.TouchEnabled = true;
            CCSize contentSize = this.DialogPanel.ContentSize;
            float panelX = contentSize.Width * 0.07f;
            float panelSeparatorX = (contentSize.Width - panelX * 2) / 2;
            float panelBottomY = contentSize.Height * 0.11f;
            float panelTopY = contentSize.Height - panelBottomY;
            float middlePanelHeight = contentSize.Height * 0.64f;
            float middlePanelGap = middlePanelHeight * 0.02f;
            float middlePanelCharSize = middlePanelHeight * 0.42f;
            float middlePanelCharX = panelSeparatorX * 0.98f;
            float middlePanelValueSize = middlePanelHeight * 0.08f;
            float middlePanelValueWidth = panelSeparatorX * 0.66f;
            float middlePanelDiceHeight = middlePanelHeight - middlePanelCharSize - middlePanelValueSize - middlePanelValueSize - middlePanelGap;
            float middlePanelDiceWidth = panelSeparatorX * 0.98f;
            // middlePanelX and middlePanelY act as a moving cursor: each block below steps them
            // down from the previous block's position, so reordering blocks shifts everything
            // after them.
            float middlePanelX = panelX + panelSeparatorX / 2;
            float middlePanelY = panelTopY;

            #region Left panel
            // Char
            var attLef = new CharIconPanel(this.CharAttack, 0, false, true, false, false, false,
                new CCSize(middlePanelCharSize, middlePanelCharSize), false);
            attLef.AnchorPoint = new CCPoint(0.5f, 1);
            attLef.Position = new CCPoint(middlePanelX, middlePanelY);
            this.DialogPanel.AddChild(attLef, 5);
            // Attack dice results
            middlePanelX = panelX + middlePanelDiceWidth / 2;
            middlePanelY = middlePanelY - middlePanelCharSize - middlePanelDiceHeight / 2;

            this.attackDicePanel = new GameDicePanel(middlePanelDiceWidth, middlePanelDiceHeight, middlePanelX, middlePanelY, true, XQConsts.DiceTypes.Attack,
                this.attackDices, attackDiceResults, this.AttackSpecialEffect != null, this.AttackSpecialResult);
            this.attackDicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            // Scales the dice panel to fit its box without distortion, using the smaller of the
            // width and height ratios.
            this.attackDicePanel.Scale = Math.Min(middlePanelDiceWidth / this.attackDicePanel.ContentSize.Width, middlePanelDiceHeight / this.attackDicePanel.ContentSize.Height);
            this.DialogPanel.AddChild(this.attackDicePanel, 5);

            middlePanelX = panelX + middlePanelDiceWidth / 2;
            middlePanelY = middlePanelY - middlePanelDiceHeight / 2;
            // The special label exists only when the side has a special effect. ShowResults checks
            // for the effect before touching the label, so it is never dereferenced when absent.
            if (this.AttackSpecialEffect != null)
            {
                attackSpecialLabel = new CCLabelBMFontFit(Zenvodor.XQuestRogueBase.Engine.CardsHelper.GetEquipmentSpecialDescription(this.AttackSpecialEffect),
                    "fonts/std-main-font-export.fnt", middlePanelCharX, middlePanelValueSize);
                attackSpecialLabel.AnchorPoint = new CCPoint(0.5f, 1);
                attackSpecialLabel.Position = new CCPoint(middlePanelX, middlePanelY);
                attackSpecialLabel.Color = new CCColor3B(185, 189, 255);
                attackSpecialLabel.Visible = false;
                this.DialogPanel.AddChild(attackSpecialLabel, 5);
            }

            middlePanelX = panelX + panelSeparatorX / 2;
            middlePanelY = middlePanelY - middlePanelValueSize - middlePanelGap;
            // Attack value as text
            attackValueLabel = new CCLabelBMFontFit(Res.Strings.XRes.gameAttackTotal + ": " + AttackResult,
                "fonts/std-main-font-export.fnt", middlePanelValueWidth, middlePanelValueSize);
            attackValueLabel.AnchorPoint = new CCPoint(0.5f, 1);
            attackValueLabel.Position = new CCPoint(middlePanelX, middlePanelY);
            attackValueLabel.Visible = false;
            this.DialogPanel.AddChild(attackValueLabel, 5);

            // Attack icon
            float iconSize = contentSize.Width * 0.25f;
            Cocos2D.CCSprite spAtt = new Cocos2D.CCSprite(UIHelper.CI("controls/stats-attack"));
            spAtt.Scale = iconSize / spAtt.ContentSize.Height;
            spAtt.AnchorPoint = new CCPoint(0.5f, 0.5f);
            middlePanelX = contentSize.Width / 2;
            middlePanelY = contentSize.Height - panelBottomY - iconSize / 2;
            spAtt.Position = new CCPoint(middlePanelX, middlePanelY);
            // Drawn at z-order 0 and partly transparent, so it sits as a faint background behind
            // the z-order 5 content.
            spAtt.Opacity = 100;
            DialogPanel.AddChild(spAtt, 0);
            #endregion
            #region Right panel
            // Char
            middlePanelX = (contentSize.Width - panelX - panelSeparatorX / 2 - middlePanelCharSize * 0.4f);
            middlePanelY = contentSize.Height - panelBottomY;
            var defLef = new CharIconPanel(this.CharDefense, 0, false, true, false, false, false,
                new CCSize(middlePanelCharSize, middlePanelCharSize), false);
            defLef.AnchorPoint = new CCPoint(0.5f, 1);
            defLef.Position = new CCPoint(middlePanelX, middlePanelY);
            this.DialogPanel.AddChild(defLef);

            middlePanelX = middlePanelX + middlePanelCharSize / 2;
            float shieldSize = middlePanelCharSize * 0.8f;
            Cocos2D.CCSprite defShield = new CCSprite(UIHelper.CI("controls/stats-defense"));
            defShield.Scale = shieldSize / defShield.ContentSize.Width;
            defShield.AnchorPoint = new CCPoint(0, 1);
            defShield.Position = new CCPoint(middlePanelX, middlePanelY - middlePanelCharSize * 0.1f);
            this.DialogPanel.AddChild(defShield);
            // Shows the fixed defense on its own, separate from the rolled total. It is the same
            // value CalculateResult adds unless base defense is ignored.
            CCLabelBMFontFit defFixValue = new CCLabelBMFontFit(this.CharDefense.GetCurrentDefenseFixed().ToString(), "fonts/std-main-font-export.fnt", shieldSize * 0.5f, shieldSize * 0.5f);
            defFixValue.AnchorPoint = new CCPoint(0.5f, 0.5f);
            defFixValue.Position = new CCPoint(middlePanelX + shieldSize / 2, middlePanelY - middlePanelCharSize * 0.1f - shieldSize / 2);
            defFixValue.Color = new CCColor3B(250, 210, 90);
            this.DialogPanel.AddChild(defFixValue);

            middlePanelX = contentSize.Width - panelX - panelSeparatorX / 2;
            float effectPanelWidth = panelSeparatorX * 0.6f;
            // Added at z-order 20 so hit, bleed and death effects draw above the dice and labels.
            effectPanel = new AttackEffectPanel(effectPanelWidth, effectPanelWidth,
                middlePanelX, contentSize.Height - panelBottomY - middlePanelHeight / 2);
            this.DialogPanel.AddChild(effectPanel, 20);
            middlePanelX = contentSize.Width - panelX - middlePanelDiceWidth / 2;
            middlePanelY = middlePanelY - middlePanelCharSize - middlePanelDiceHeight / 2;

            this.defenseDicePanel = new GameDicePanel(middlePanelDiceWidth, middlePanelDiceHeight, middlePanelX, middlePanelY, false, XQConsts.DiceTypes.Defense,
                this.defenseDices, defenseDiceResults, this.DefenseSpecialEffect != null, this.DefenseSpecialResult);
            this.defenseDicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.defenseDicePanel.Scale = Math.Min(middlePanelDiceWidth / this.defenseDicePanel.ContentSize.Width, middlePanelDiceHeight / this.defenseDicePanel.ContentSize.Height);

            this.DialogPanel.AddChild(this.defenseDicePanel, 5);

            middlePanelY = middlePanelY - middlePanelDiceHeight / 2;
            if (this.DefenseSpecialEffect != null)
            {
                defenseSpecialLabel = new CCLabelBMFontFit(Zenvodor.XQuestRogueBase.Engine.CardsHelper.GetEquipmentSpecialDescription(this.DefenseSpecialEffect),
                    "fonts/std-main-font-export.fnt", middlePanelCharX, middlePanelValueSize);
                defenseSpecialLabel.AnchorPoint = new CCPoint(0.5f, 1);
                defenseSpecialLabel.Position = new CCPoint(middlePanelX, middlePanelY);
                defenseSpecialLabel.Color = new CCColor3B(185, 189, 255);
                defenseSpecialLabel.Visible = false;
                this.DialogPanel.AddChild(defenseSpecialLabel, 5);
            }

            middlePanelX = contentSize.Width - panelX - panelSeparatorX / 2;
            middlePanelY = middlePanelY - middlePanelValueSize - middlePanelGap;
            // Defense value as text
            defenseValueLabel = new CCLabelBMFontFit(Res.Strings.XRes.gameAttackTotal + ": " + DefenseResult,
                "fonts/std-main-font-export.fnt", middlePanelValueWidth, middlePanelValueSize);
            defenseValueLabel.AnchorPoint = new CCPoint(0.5f, 1);
            defenseValueLabel.Position = new CCPoint(middlePanelX, middlePanelY);
            defenseValueLabel.Visible = false;
            this.DialogPanel.AddChild(defenseValueLabel, 5);
            #endregion
            #region Buttons
            float btnWidth = contentSize.Width * 0.3f;
            float btnHeight = contentSize.Height * 0.14f;
            float btnX = contentSize.Width * 0.48f - btnWidth / 2;
            float btnY = contentSize.Height * 0.14f;
            
            // The confirm button starts hidden and disabled. The base close button is also hidden
            // further down, so nothing can close the dialog before ShowResults.
            this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, Res.Strings.XRes.stdClose);
            this.btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
            this.btnConfirm.Visible = this.btnConfirm.Enabled = false;
            this.DialogPanel.AddChild(this.btnConfirm);

            btnX = contentSize.Width * 0.52f + btnWidth / 2;

            this.btnAutoClose = UIHelper.CreateFixedSizeButton("controls/button-std", btnWidth, btnHeight, btnX, btnY, Res.Strings.XRes.stdAutoClose);
            this.btnAutoClose.OnButtonTap += btnAutoClose_OnButtonTap;
            // Shows the "turn on" button only while the setting is off; btnAutoCloseSelected takes
            // the opposite state.
            this.btnAutoClose.Visible = this.btnAutoClose.Enabled = !XQContext.Settings.IsAutoCloseGameAttackDialogs;
            // The tap handler reads this tag to tell which of the two shared-handler buttons was
            // pressed.
            this.btnAutoClose.Tag = 500;
            this.DialogPanel.AddChild(this.btnAutoClose);

            this.btnAutoCloseSelected = UIHelper.CreateSelectedFixedSizeButton("controls/button-std-selected", btnWidth, btnHeight, btnX, btnY, Res.Strings.XRes.stdAutoClose);
            this.btnAutoCloseSelected.OnButtonTap += btnAutoClose_OnButtonTap;
            this.btnAutoCloseSelected.Visible = this.btnAutoCloseSelected.Enabled = !this.btnAutoClose.Visible;
            this.DialogPanel.AddChild(this.btnAutoCloseSelected);
            #endregion

            this.btnCloseDialog.Visible = this.btnCloseDialog.Enabled = false;
            // Fast combats hide the dice and skip the rolling animation, revealing results after
            // 0.7s. Otherwise both actions start now: the animation at 0.25s and the results at
            // 1.1s, leaving about 0.85s of rolling.
            if (XQContext.Settings.IsFastCombats)
            {
                this.defenseDicePanel.Visible = false;
                this.attackDicePanel.Visible = false;
                this.RunAction(new CCSequence(new CCDelayTime(0.7f), new CCCallFunc(this.ShowResults)));
            }
            else
            {
                this.RunAction(new CCSequence(new CCDelayTime(0.25f), new CCCallFunc(this.StartAnimation)));
                this.RunAction(new CCSequence(new CCDelayTime(1.1f), new CCCallFunc(this.ShowResults)));
            }
        }

        /// <summary>
        /// Both toggle buttons share this handler. Tag 500 turns auto-close on and the untagged
        /// selected button turns it off. The setting is saved right away, and the pending close
        /// timer is rescheduled or cancelled.
        /// </summary>
        void btnAutoClose_OnButtonTap(object sender)
        {
            try
            {
                XQContext.Settings.IsAutoCloseGameAttackDialogs = ((CCNode)sender).Tag == 500;
                XQContext.Settings.Save();
                this.btnAutoClose.Visible = this.btnAutoClose.Enabled = !XQContext.Settings.IsAutoCloseGameAttackDialogs;
                this.btnAutoCloseSelected.Visible = this.btnAutoCloseSelected.Enabled = !this.btnAutoClose.Visible;
                // May run before ShowResults has fired. ShowResults calls CheckAutoCloseTask
                // again, which stops and restarts the timer, so the close delay is counted from
                // when results appear.
                this.CheckAutoCloseTask();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }

        }

        /// <summary>
        /// Sets both dice panels rolling. ShowResults stops them.
        /// </summary>
        private void StartAnimation()
        {
            attackDicePanel.StartAnimation();
            defenseDicePanel.StartAnimation();
            UIHelper.PlayEffect("sounds/sfx/sfx_dice_rolling");
        }

        /// <summary>
        /// Called exactly once from the timed sequence set in CreateContent. It makes the dice
        /// visible again because the fast-combat path hid them.
        /// </summary>
        private void ShowResults()
        {
            this.attackDicePanel.StopAnimation();
            this.defenseDicePanel.StopAnimation();

            int attackDefenseDiff = AttackResult - DefenseResult;

            this.attackDicePanel.Visible = true;
            this.attackValueLabel.Visible = true;
            // Each side's special label only appears when its special triggered and that side won:
            // the attacker's on a strict win, the defender's on a tie or better.
            if (AttackSpecialEffect != null && AttackSpecialResult && attackDefenseDiff > 0)
            {
                this.attackSpecialLabel.Visible = true;
            }
            this.defenseDicePanel.Visible = true;
            this.defenseValueLabel.Visible = true;
            if (DefenseSpecialEffect != null && DefenseSpecialResult && attackDefenseDiff <= 0)
            {
                this.defenseSpecialLabel.Visible = true;
            }

            // Closing is enabled only now, which is what IsCloseEnabled reports.
            this.btnCloseDialog.Visible = this.btnCloseDialog.Enabled = true;
            this.btnConfirm.Visible = this.btnConfirm.Enabled = true;
            
            ShowResultEffect();
            CheckAutoCloseTask();
        }

        /// <summary>
        /// Any earlier auto-close timer is stopped first, so toggling or re-entry never leaves two
        /// timers running. When auto-close is off, this only cancels the timer.
        /// </summary>
        private void CheckAutoCloseTask()
        {
            try
            {
                // Empty catch: failing to stop the action is ignored so that rescheduling still
                // goes ahead.
                this.StopActionByTag(100);
            }
            catch
            {
            }
            if (XQContext.Settings.IsAutoCloseGameAttackDialogs)
            {
                if (XQContext.Settings.IsFastCombats)
                {
                    // Fast combats close 1.4s after results; normal combats wait 1.8s. The tag 100
                    // is what the stop call above looks for.
                    CCSequence seq = new CCSequence(new CCDelayTime(1.4f), new CCCallFunc(this.AutoCloseDialog));
                    seq.Tag = 100;
                    this.RunAction(seq);
                }
                else
                {
                    CCSequence seq = new CCSequence(new CCDelayTime(1.8f), new CCCallFunc(this.AutoCloseDialog));
                    seq.Tag = 100;
                    this.RunAction(seq);
                }
            }
        }

        /// <summary>
        /// Shows the result effect from the final totals: defend on a tie or defense win, otherwise
        /// death or bleed with the damage number.
        /// </summary>
        private void ShowResultEffect()
        {
            if (DefenseResult >= AttackResult)
                effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Defend);
            else if (AttackResult > DefenseResult)
            {
                int attackDefenseDiff = AttackResult - DefenseResult;

                // Damage equal to or above current health counts as a kill. For example, health 5
                // and a margin of 7 is a death.
                bool isDeath = attackDefenseDiff >= CharDefense.CurrentHealthPoints;
                // An unkillable defender is shown surviving with 1 health point. In the example
                // above, the displayed damage becomes 5-1=4 instead of 7.
                if (isDeath && CharDefense.IsUnkillable())
                {
                    isDeath = false;
                    attackDefenseDiff = CharDefense.CurrentHealthPoints - 1;
                }


                if (isDeath)
                    effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Death);
                else
                {
                    effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Bleed);
                    effectPanel.CreateText(AttackEffectPanel.AttackTextTypes.Damage, attackDefenseDiff);
                    if (this.IsDefenderStunned)
                    {
                        // The stun text is passed the same damage value as the damage text. The
                        // stun only shows on the non-lethal branch, so a killing blow never
                        // displays it.
                        effectPanel.CreateText(AttackEffectPanel.AttackTextTypes.Stun, attackDefenseDiff);
                    }
                }
            }

        }

        void btnConfirm_OnButtonTap(object sender)
        {
            AutoCloseDialog(true);
        }
        /// <summary>
        /// True once results are shown, or if the close button was never created.
        /// </summary>
        public bool IsCloseEnabled()
        {
            return this.btnCloseDialog == null || this.btnCloseDialog.Visible;
        }
    }
}
