/*
 * Resolves one combat exchange between an attacking and a defending character and shows it as a
 * dialog. The constructor rolls everything up front through CalculateResult and
 * HandleSpecialDiceEffects, storing totals, special-die outcomes and stun in public fields that
 * callers can read. CreateContent then builds a two-column layout (attacker left, defender right)
 * with every result element hidden. After a timed delay, ShowResults reveals the outcome, and the
 * effect panel shows defend, bleed or death. CheckAutoCloseTask may then schedule a tagged action
 * that closes the dialog, based on the saved auto-close setting, which the toggle buttons can
 * change while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using static Zenvodor.XQuest2Base.Common.XQConsts;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
    public class GameAttackDialog : BaseDialog
    {
        /// <summary>
        /// Hidden and disabled until ShowResults, so the dialog cannot be dismissed before the
        /// outcome is revealed.
        /// </summary>
        private CDControlButton btnConfirm;
        /// <summary>
        /// btnAutoClose and btnAutoCloseSelected sit at the same spot; exactly one is visible and
        /// enabled at a time, and which one mirrors the saved auto-close setting.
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
        /// Final totals after special effects, and for defense after the fixed base defense; they
        /// are read by ShowResults, ShowResultEffect and any caller inspecting the finished combat.
        /// </summary>
        public int AttackResult = 0;
        public int DefenseResult = 0;
        /// <summary>
        /// Stay false unless the matching special effect exists and its special roll succeeds,
        /// which lets HandleSpecialDiceEffects use the effect objects without null checks.
        /// </summary>
        public bool AttackSpecialResult = false;
        public bool DefenseSpecialResult = false;
        public bool IsDefenderStunned = false;
        public GameCardEquipmentSpecial AttackSpecialEffect;
        public GameCardEquipmentSpecial DefenseSpecialEffect;

        private List<DiceColors> attackDices;
        private List<DiceColors> defenseDices;

        /// <summary>
        /// Replaced in CalculateResult by the per-die values returned from the dice roll; the dice
        /// panels display these lists.
        /// </summary>
        private List<int> attackDiceResults = new List<int>();
        private List<int> defenseDiceResults = new List<int>();

        private AttackEffectPanel effectPanel;


        public GameAttackDialog(LevelCharacter charAttack, LevelCharacter charDefense)
            : base(DialogOpeningEffects.Slide)
        {
            this.CharAttack = charAttack;
            this.CharDefense = charDefense;

            // The outcome is rolled once here. CreateContent and ShowResults only display it, so
            // the result is fixed before any animation plays.
            this.CalculateResult();
        }

        private void CalculateResult()
        {
            attackDices = this.CharAttack.GetCurrentAttackDices(CharDefense);
            defenseDices = this.CharDefense.GetCurrentDefenseDices(this.CharAttack);

            AttackSpecialEffect = this.CharAttack.GetAttackSpecialEffect();
            DefenseSpecialEffect = this.CharDefense.GetDefenseSpecialEffect();

            // Per-die values come back as the list, and the summed total goes to the out field;
            // the bool argument marks the attack roll versus the defense roll.
            this.attackDiceResults = DiceHelper.GetCombatRollingResult(this.CharAttack.IsHero, attackDices, true, out AttackResult);
            this.defenseDiceResults = DiceHelper.GetCombatRollingResult(this.CharDefense.IsHero, defenseDices, false, out DefenseResult);

            // The special die is rolled only when the character has a special effect, so a missing
            // effect leaves the special result false.
            if (AttackSpecialEffect != null)
            {
                AttackSpecialResult = DiceHelper.GetSpecialRollingResult();
            }

            if (DefenseSpecialEffect != null)
            {
                DefenseSpecialResult = DiceHelper.GetSpecialRollingResult();
            }

            bool isIgnoreBaseDefense = false;

            // Special effects run before the base defense is added. A defense doubling therefore
            // multiplies only the dice total: dice 3, doubled to 6, plus base 2 gives 8, not 10.
            HandleSpecialDiceEffects(ref isIgnoreBaseDefense);

            // Add base defense only if it is not ignored
            if (!isIgnoreBaseDefense)
            {
                DefenseResult += this.CharDefense.GetCurrentDefenseFixed();
            }
 
            // Stun
            IsDefenderStunned = false;

            // Stun can only happen on a hit that gets through, meaning the attack is strictly
            // greater than the defense; a tie never stuns.
            if (AttackResult > DefenseResult)
            {
                var stun = CharAttack.GetAttackStunPct();

                if (stun > 0)
                {
                    // The roll is compared with <= against the stun value. With stun 30, a roll of
                    // 30 stuns and 31 does not, and a stun of 0 never reaches this check.
                    if (XQGameContext.Rnd.Next(100 + 1) <= stun)
                    {
                        IsDefenderStunned = true;
                    }
                }
            }

            // Counts one dice-roll event per resolved combat, whatever the outcome.
            AchievementContext.DiceRolled();
        }

        /// <summary>
        /// Attack modifiers apply in a fixed order: increase, then double, then cancel. For
        /// example, 5 plus 2 is 7, doubled is 14, and a cancel flag on the same effect still forces
        /// 0. Swapping the order would change the totals.
        /// </summary>
        private void HandleSpecialDiceEffects(ref bool isIgnoreBaseDefense)
        {
            if (AttackSpecialResult)
            {
                // Zero or negative increases are ignored rather than subtracted.
                if (AttackSpecialEffect.IncreaseResult > 0)
                {
                    AttackResult += AttackSpecialEffect.IncreaseResult;
                }

                if (AttackSpecialEffect.IsDoubleResult)
                {
                    AttackResult *= 2;
                }

                if (AttackSpecialEffect.IsCancelResult)
                {
                    AttackResult = 0;
                }

                // Only the attack effect can skip base defense; the flag goes back to
                // CalculateResult through the ref parameter.
                if (AttackSpecialEffect.IsIgnoreTargetBaseDefense)
                {
                    isIgnoreBaseDefense = true;
                }
            }

            // Defense modifiers use the same increase, double, cancel order, but they have no
            // base-defense option.
            if (DefenseSpecialResult)
            {
                if (DefenseSpecialEffect.IncreaseResult > 0)
                {
                    DefenseResult += DefenseSpecialEffect.IncreaseResult;
                }

                if (DefenseSpecialEffect.IsDoubleResult)
                {
                    DefenseResult *= 2;
                }

                if (DefenseSpecialEffect.IsCancelResult)
                {
                    DefenseResult = 0;
                }
            }
        }

        /// <summary>
        /// A touch counts as inside only when it lands on one of the three dialog buttons or on the
        /// close button. Null checks cover buttons that CreateContent has not built yet.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            // Only allow taps on the dialog buttons
            if ((btnConfirm == null || !btnConfirm.IsTouchInside(touch)) &&
                (btnAutoClose == null || !btnAutoClose.IsTouchInside(touch)) &&
                (btnAutoCloseSelected == null || !btnAutoCloseSelected.IsTouchInside(touch)))
            {
                return btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch);
            }

            return true;
        }

        public override void RegisterWithTouchDispatcher()
        {
            CCTouchDispatcher dispatcher = CCDirector.SharedDirector.TouchDispatcher;
            // Targeted registration with swallowing enabled keeps touches claimed by this dialog
            // from reaching other handlers. The strongly negative priority places it ahead of
            // handlers with higher priority values.
            dispatcher.AddTargetedDelegate(this, -2147483628, true);
        }

        protected override void CreateContent()
        {
            this.TouchEnabled = true;
            this.TouchPriority = 5;

            // Atk character
            var dialogSize = DialogPanel.ContentSize;

            // Worked layout for a 1000x600 panel: xmargin 70, ymargin 90, panelWidth 430,
            // panelHeight 360, avatar 129.6, label and value heights 28.8, spacing 7.2, leaving a
            // dice panel height of 165.6.
            float xmargin = dialogSize.Width * 0.07f;
            float ymargin = dialogSize.Height * 0.15f;

            float panelWidth = (dialogSize.Width - xmargin * 2) / 2;
            float panelHeight = dialogSize.Height * 0.6f;

            float yspacing = panelHeight * 0.02f;

            float atkCharSize = panelHeight * 0.36f;
            float atkLabelHeight = panelHeight * 0.08f;
            float atkLabelWidth = panelWidth * 0.98f;

            float atkValueHeight = panelHeight * 0.08f;
            float atkValueWidth = panelWidth * 0.66f;

            // The dice panel takes whatever height is left after the avatar, the special label,
            // the value label and the spacing. This keeps the column's total at panelHeight.
            float atkDicePanelHeight = panelHeight - atkCharSize - atkValueHeight - atkLabelHeight - yspacing;
            float atkDicePanelWidth = panelWidth * 0.98f;

            float attackX = xmargin + (panelWidth / 2);
            // Each column is laid out top-down from one running y, which moves past each element
            // in turn; the avatar's top edge sits ymargin below the panel top.
            float atkY = dialogSize.Height - ymargin;

            var attackAvatar = new CCSprite(UIHelper.CI(this.CharAttack.GetIconFile()));
            attackAvatar.Scale = atkCharSize / attackAvatar.ContentSize.Width;
            attackAvatar.AnchorPoint = new CCPoint(0.5f, 1.0f);
            attackAvatar.Position = new CCPoint(attackX, atkY);
            DialogPanel.AddChild(attackAvatar, 5);

            attackX = xmargin + (atkDicePanelWidth / 2);
            // Moves from the avatar's top edge to the dice panel's center: one avatar height plus
            // half the panel height lower.
            atkY -= (atkCharSize + (atkDicePanelHeight / 2));

            // Attack dice rollings
            this.attackDicePanel = new GameDicePanel(atkDicePanelWidth,
                                                            atkDicePanelHeight,
                                                            attackX,
                                                            atkY,
                                                            true,
                                                            DiceTypes.Attack,
                                                            this.attackDices,
                                                            this.attackDiceResults,
                                                            hasSpecialDie: AttackSpecialEffect != null,
                                                            specialResult: AttackSpecialResult);
            this.attackDicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            // Takes the smaller of the two ratios so the panel fits inside its box while keeping
            // its aspect ratio. For example, content of 500x200 into 421.4x165.6 gives min(0.843,
            // 0.828) = 0.828.
            this.attackDicePanel.Scale = Math.Min(atkDicePanelWidth / this.attackDicePanel.ContentSize.Width,
                                                atkDicePanelHeight / this.attackDicePanel.ContentSize.Height);
            DialogPanel.AddChild(attackDicePanel, 5);

            attackX = xmargin + (atkDicePanelWidth / 2);
            // The y now sits at the dice panel's bottom edge, and the top-anchored special label
            // hangs just below it.
            atkY -= (atkDicePanelHeight / 2);

            // Special effect
            if (AttackSpecialEffect != null)
            {
                attackSpecialLabel = new CCLabelBMFontFit(CardsHelper.GetEquipmentSpecialDescription(AttackSpecialEffect),
                                                                                "fonts/std-main-font-export.fnt",
                                                                                atkLabelWidth,
                                                                                atkLabelHeight);
                attackSpecialLabel.AnchorPoint = new CCPoint(0.5f, 1);
                attackSpecialLabel.Position = new CCPoint(attackX, atkY);
                attackSpecialLabel.Color = new CCColor3B(9, 6, 80);
                // Created hidden; ShowResults reveals it only when the special die succeeded and
                // the attacker won.
                attackSpecialLabel.Visible = false;
                DialogPanel.AddChild(attackSpecialLabel, 5);
            }

            attackX = xmargin + (panelWidth / 2);
            // Steps past the special-label slot using the value height, which equals the label
            // height (both 8% of panelHeight), plus spacing, whether or not a special label
            // exists.
            atkY -= atkValueHeight + yspacing;

            this.attackValueLabel = new CCLabelBMFontFit(Zenvodor.XQuest2Base.Res.Strings.XRes.gameAttackTotal + ": " + this.AttackResult,
                                                            "fonts/std-main-font-export.fnt",
                                                            atkValueWidth,
                                                            atkValueHeight);
            this.attackValueLabel.AnchorPoint = new CCPoint(0.5f, 1.0f);
            this.attackValueLabel.Position = new CCPoint(attackX, atkY);
            this.attackValueLabel.Color = new CCColor3B(60, 0, 0);
            this.attackValueLabel.Visible = false;
            DialogPanel.AddChild(attackValueLabel, 5);

            // Cross
            float crossSize = dialogSize.Width * 0.25f;
            float crossX = dialogSize.Width / 2;
            float crossY = dialogSize.Height - ymargin - (crossSize / 2);

            var cross = new CCSprite(UIHelper.CI("controls/stats-attack"));
            cross.Scale = crossSize / cross.ContentSize.Height;
            cross.AnchorPoint = new CCPoint(0.5f, 0.5f);
            cross.Position = new CCPoint(crossX, crossY);
            // A faint background emblem drawn at z-order 0, beneath the z-order 5 dice panels and
            // labels.
            cross.Opacity = 100;
            DialogPanel.AddChild(cross, 0);


            // Def character
            var defX = dialogSize.Width - xmargin - (panelWidth / 2) - atkCharSize * 0.4f;
            var defY = dialogSize.Height - ymargin;

            // Defense.....
            var defenseAvatar = new CCSprite(UIHelper.CI(this.CharDefense.GetIconFile()));
            defenseAvatar.Scale = atkCharSize / defenseAvatar.ContentSize.Width;
            defenseAvatar.AnchorPoint = new CCPoint(0.5f, 1.0f);
            defenseAvatar.Position = new CCPoint(defX, defY);
            DialogPanel.AddChild(defenseAvatar);

            // Base defense
            defX += atkCharSize / 2;

            float cadSize = atkCharSize * 0.8f;
            var cad = new CCSprite(UIHelper.CI("controls/stats-defense"));
            cad.Scale = cadSize / cad.ContentSize.Width;
            cad.AnchorPoint = new CCPoint(0, 1.0f);
            cad.Position = new CCPoint(defX, defY - (atkCharSize * 0.1f));
            DialogPanel.AddChild(cad);

            // Shows the fixed base defense as a number centered on the badge. This number is
            // displayed even when an attack effect ignored base defense in the total.
            var defFixValue = new CCLabelBMFontFit(this.CharDefense.GetCurrentDefenseFixed().ToString(),
                                                            "fonts/std-main-font-export.fnt",
                                                            cadSize * 0.5f,
                                                            cadSize * 0.5f);
            defFixValue.AnchorPoint = new CCPoint(0.5f, 0.5f);
            defFixValue.Position = new CCPoint(defX + cadSize / 2, defY - (atkCharSize * 0.1f) - (cadSize / 2));
            defFixValue.Color = new CCColor3B(250, 200, 60);
            DialogPanel.AddChild(defFixValue);

            // panel
            defX = dialogSize.Width - xmargin - (panelWidth / 2);
            float effectPanelSize = panelWidth * 0.6f;

            // Centered in the defender column at half the column height; z-order 20 draws the
            // defend, bleed and death effects above the dice and labels.
            this.effectPanel = new AttackEffectPanel(effectPanelSize,
                                                             effectPanelSize,
                                                             defX,
                                                             (dialogSize.Height - ymargin) - (panelHeight / 2));
            DialogPanel.AddChild(this.effectPanel, 20);

            // The defender column repeats the attacker's vertical steps, but measures x from the
            // right margin.
            defX = dialogSize.Width - xmargin - (atkDicePanelWidth / 2);
            defY -= (atkCharSize + (atkDicePanelHeight / 2));

            // Defense dice rollings
            this.defenseDicePanel = new GameDicePanel(atkDicePanelWidth,
                                                                atkDicePanelHeight,
                                                                defX,
                                                                defY,
                                                                false,
                                                                DiceTypes.Defense,
                                                                this.defenseDices,
                                                                this.defenseDiceResults,
                                                                hasSpecialDie: DefenseSpecialEffect != null,
                                                                specialResult: DefenseSpecialResult);
            this.defenseDicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
            this.defenseDicePanel.Scale = Math.Min(atkDicePanelWidth / defenseDicePanel.ContentSize.Width, atkDicePanelHeight / defenseDicePanel.ContentSize.Height);
            DialogPanel.AddChild(defenseDicePanel, 5);

            defX = dialogSize.Width - xmargin - (atkDicePanelWidth / 2);
            defY -= (atkDicePanelHeight / 2);

            if (DefenseSpecialEffect != null)
            {
                defenseSpecialLabel = new CCLabelBMFontFit(CardsHelper.GetEquipmentSpecialDescription(DefenseSpecialEffect),
                                                                               "fonts/std-main-font-export.fnt",
                                                                               atkLabelWidth,
                                                                               atkLabelHeight);
                defenseSpecialLabel.AnchorPoint = new CCPoint(0.5f, 1);
                defenseSpecialLabel.Position = new CCPoint(defX, defY);
                defenseSpecialLabel.Color = new CCColor3B(9, 6, 80);
                defenseSpecialLabel.Visible = false;
                DialogPanel.AddChild(defenseSpecialLabel, 5);
            }

            defX = dialogSize.Width - xmargin - (panelWidth / 2);
            defY -= atkValueHeight + yspacing;

            // Both totals are baked into the label text here because the results are already
            // final; the labels only become visible in ShowResults.
            this.defenseValueLabel = new CCLabelBMFontFit(Zenvodor.XQuest2Base.Res.Strings.XRes.gameAttackTotal + ": " + this.DefenseResult,
                                                                "fonts/std-main-font-export.fnt",
                                                                atkValueWidth,
                                                                atkValueHeight);
            this.defenseValueLabel.AnchorPoint = new CCPoint(0.5f, 1.0f);
            this.defenseValueLabel.Position = new CCPoint(defX, defY);
            this.defenseValueLabel.Color = new CCColor3B(60, 0, 0);
            this.defenseValueLabel.Visible = false;
            DialogPanel.AddChild(defenseValueLabel, 5);

            // Confirm
            float btnWidth = dialogSize.Width * 0.35f;
            float btnHeight = dialogSize.Height * 0.16f;

            atkY = dialogSize.Height * 0.18f;
            // Confirm and auto-close are offset by half a button width in opposite directions from
            // the center line, on the same row.
            attackX = dialogSize.Width * 0.5f - btnWidth / 2;

            btnConfirm = UIHelper.CreateFixedSizeButton(@"controls/button-std", btnWidth, btnHeight, attackX, atkY, XRes.stdClose);
            btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
            btnConfirm.Visible = btnConfirm.Enabled = false;
            DialogPanel.AddChild(btnConfirm);

            // Auto close button
            btnWidth = dialogSize.Width * 0.35f;

            attackX = dialogSize.Width * 0.5f + btnWidth / 2;

            btnAutoClose = UIHelper.CreateFixedSizeButton(@"controls/button-std", btnWidth, btnHeight,
                                                            attackX, atkY, XRes.stdAutoClose);
            btnAutoClose.OnButtonTap += btnAutoClose_OnButtonTap;
            // The unselected variant shows when auto-close is off. Its tag 500 is how the shared
            // tap handler knows this variant was tapped.
            btnAutoClose.Visible = btnAutoClose.Enabled = !XQContext.Settings.IsAutoCloseGameAttackDialogs;
            btnAutoClose.Tag = 500;
            DialogPanel.AddChild(btnAutoClose);

            btnAutoCloseSelected = UIHelper.CreateFixedSizeButton(@"controls/button-std-selected", btnWidth, btnHeight,
                                                            attackX, atkY, XRes.stdAutoClose);
            // Both variants share one handler. The selected variant has no tag of 500, so tapping
            // it switches auto-close off.
            btnAutoCloseSelected.OnButtonTap += btnAutoClose_OnButtonTap;
            btnAutoCloseSelected.Visible = btnAutoCloseSelected.Enabled = !btnAutoClose.Visible;
            DialogPanel.AddChild(btnAutoCloseSelected);

            // Hide close
            btnCloseDialog.Visible = btnCloseDialog.Enabled = false;

            // Fast combats skip the dice animation: both panels stay hidden until ShowResults
            // shows them after 0.7s.
            if (XQContext.Settings.IsFastCombats)
            {
                this.defenseDicePanel.Visible = false;
                this.attackDicePanel.Visible = false;

                RunAction(new CCSequence(new CCDelayTime(0.7f),
                                         new CCCallFunc(ShowResults)));
            }
            else
            {
                // In normal mode, dice start rolling at 0.22s and ShowResults stops them at 1.5s,
                // which gives about 1.28s of animation.
                RunAction(new CCSequence(new CCDelayTime(0.22f),
                                            new CCCallFunc(StartAnimation)));

                RunAction(new CCSequence(new CCDelayTime(1.5f),
                                            new CCCallFunc(ShowResults)));
            }
        }

        void btnAutoClose_OnButtonTap(object sender)
        {
            try
            {
                // The tag tells which variant was tapped: tag 500 (unselected) turns auto-close
                // on, any other tag turns it off.
                XQContext.Settings.IsAutoCloseGameAttackDialogs = ((CCNode)sender).Tag == 500;
                // Save it, has to be applied on next auto close dialog as well
                XQContext.Settings.Save();

                // Swaps which overlapping button is shown, then reschedules or cancels the pending
                // auto-close to match the new setting.
                btnAutoClose.Visible = btnAutoClose.Enabled = !XQContext.Settings.IsAutoCloseGameAttackDialogs;
                btnAutoCloseSelected.Visible = btnAutoCloseSelected.Enabled = !btnAutoClose.Visible;
                CheckAutoCloseTask();
            }
            catch (Exception exc)
            {
                XQHelper.HandleCommonError(exc, this);
            }
        }

        private void StartAnimation()
        {
            this.attackDicePanel.StartAnimation();
            this.defenseDicePanel.StartAnimation();

            UIHelper.PlayEffect(@"sounds/sfx/sfx_dice_rolling");
        }

        private void ShowResults()
        {
            this.attackDicePanel.StopAnimation();
            this.defenseDicePanel.StopAnimation();

            // Positive means the attacker wins; zero or negative means the defense holds, so ties
            // favor the defender.
            int winnerFlag = this.AttackResult - this.DefenseResult;

            this.attackDicePanel.Visible = true;
            this.attackValueLabel.Visible = true;

            // A successful special label is revealed only for the winning side. The null check on
            // the effect guarantees that the label was created.
            if (AttackSpecialEffect != null && AttackSpecialResult && winnerFlag > 0)
            {
                attackSpecialLabel.Visible = true;
            }

            this.defenseDicePanel.Visible = true;
            this.defenseValueLabel.Visible = true;

            if (DefenseSpecialEffect != null && DefenseSpecialResult && winnerFlag <= 0)
            {
                defenseSpecialLabel.Visible = true;
            }

            this.btnCloseDialog.Visible = this.btnCloseDialog.Enabled = true;
            this.btnConfirm.Visible = this.btnConfirm.Enabled = true;

            // The result effect and the auto-close scheduling run only after every result element
            // has become visible.
            ShowResultEffect();

            CheckAutoCloseTask();
        }

        private void CheckAutoCloseTask()
        {
            // Stop running task
            try
            {
                // Removes any auto-close scheduled earlier under tag 100, so toggling the setting
                // several times never queues more than one close.
                base.StopActionByTag(100);
            }
            catch { }

            // When auto-close is off, nothing is rescheduled, so a close pending from an earlier
            // toggle stays cancelled.
            if (XQContext.Settings.IsAutoCloseGameAttackDialogs)
            {
                if (XQContext.Settings.IsFastCombats)
                {
                    var seq = new CCSequence(new CCDelayTime(1.7f),
                                            new CCCallFunc(AutoCloseDialog));
                    seq.Tag = 100;
                    base.RunAction(seq);
                }
                else
                {
                    var seq = new CCSequence(new CCDelayTime(1.8f),
                                            new CCCallFunc(AutoCloseDialog));
                    seq.Tag = 100;
                    base.RunAction(seq);
                }
            }
        }

        private void ShowResultEffect()
        {
            // A tie plays the defend effect, matching the stun rule in CalculateResult that needs
            // a strictly greater attack.
            if (this.DefenseResult >= this.AttackResult)
            {
                this.effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Defend);
            }
            else if (this.AttackResult > this.DefenseResult)
            {
                // Damage is the margin over the defense. For example, attack 9 against defense 4
                // deals 5, which is death at 5 current HP and bleed at 6 HP.
                int dead = this.AttackResult - this.DefenseResult;
                bool isDead = dead >= this.CharDefense.CurrentHealthPoints;

                if (isDead)
                {
                    this.effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Death);
                }
                else
                {
                    this.effectPanel.CreateEffect(AttackEffectPanel.AttackEffectTypes.Bleed);
                    this.effectPanel.CreateText(AttackEffectPanel.AttackTextTypes.Damage, dead);

                    // The stun text is added only for a non-lethal hit; a killing blow shows only
                    // the death effect even if a stun was rolled.
                    if (IsDefenderStunned)
                    {
                        this.effectPanel.CreateText(AttackEffectPanel.AttackTextTypes.Stun, dead);
                    }
                }
            }
        }

        private void btnConfirm_OnButtonTap(object sender)
        {
            AutoCloseDialog(true);
        }

        public bool IsCloseEnabled()
        {
            // Reports true once the results are revealed, when the close button becomes visible,
            // or when no close button exists.
            return btnCloseDialog == null || btnCloseDialog.Visible;
        }
    }
}
