/*
 * Shows the dice roll for a spell prepared by a SpellHandler. The roll is made in the constructor,
 * so SpellDiceResult and the per-die results exist before any content is built. CreateContent lays
 * out a title, a hidden total, a dice panel sized to the space between them, and a hidden,
 * disabled OK button. Timed actions animate the dice and then reveal the result. The fast-combat
 * setting skips the animation, and the auto-close setting schedules closing after the reveal.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Engine.Handlers;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;
using System.Collections.Generic;
namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameSpellDiceDialog : BaseDialog
	{
		private CDControlButton btnConfirm;

		private SpellHandler spellHandler;

		private GameDicePanel dicePanel;

		private CCLabelBMFontFit resultLabel;

		/// <summary>
		/// Total of the roll, readable by the caller once the dialog has been constructed.
		/// </summary>
		public int SpellDiceResult;

		private List<int> diceResults;

		public GameSpellDiceDialog(SpellHandler spellHandler)
			: base(BaseDialog.DialogOpeningEffects.Slide)
		{
			this.spellHandler = spellHandler;
			// Rolling here means the dice panel built in CreateContent can read diceResults.
			this.CalculateResult();
		}

		private void CalculateResult()
		{
			// The out parameter receives the total, and the returned list holds one result per
			// die.
			this.diceResults = DiceHelper.GetSpellRollingResult(this.spellHandler.SpellDices, out this.SpellDiceResult);
			// Counts one rolled dice set for achievements each time the dialog is constructed.
			AchievementContext.DiceRolled();
		}

		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			return (this.btnConfirm != null && this.btnConfirm.IsTouchInside(touch)) || (base.btnCloseDialog != null && base.btnCloseDialog.IsTouchInside(touch));
		}

		public override void RegisterWithTouchDispatcher()
		{
			CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
			touchDispatcher.AddTargetedDelegate(this, -2147483628, true);
		}

		protected override void CreateContent()
		{
			base.TouchEnabled = true;
			base.TouchPriority = 5;
			CCSize contentSize = base.DialogPanel.ContentSize;
			float width = contentSize.Width * 0.9f;
			float height = contentSize.Height * 0.06f;
			float x = contentSize.Width * 0.5f;
			float y = contentSize.Height * 0.82f;
			CCLabelBMFontFit titleLabel = new CCLabelBMFontFit(XRes.gameSpellEffect, "fonts/std-main-font-export.fnt", width, height);
			titleLabel.AnchorPoint = new CCPoint(0.5f, 1f);
			titleLabel.Position = new CCPoint(x, y);
			titleLabel.Color = new CCColor3B(60, 0, 0);
			base.DialogPanel.AddChild(titleLabel);
			width = contentSize.Width * 0.9f;
			height = contentSize.Height * 0.06f;
			x = contentSize.Width * 0.5f;
			y = contentSize.Height * 0.33f;
			// The total is already known, but the label stays hidden until ShowResults.
			this.resultLabel = new CCLabelBMFontFit(XRes.gameAttackTotal + ": " + this.SpellDiceResult, "fonts/std-main-font-export.fnt", width, height);
			this.resultLabel.AnchorPoint = new CCPoint(0.5f, 1f);
			this.resultLabel.Position = new CCPoint(x, y);
			this.resultLabel.Color = new CCColor3B(60, 0, 0);
			this.resultLabel.Visible = false;
			base.DialogPanel.AddChild(this.resultLabel);
			width = contentSize.Width * 0.9f;
			CCRect boundingBox = titleLabel.BoundingBox;
			// The dice panel takes 95% of the vertical gap between the title's bottom edge and the
			// total label, and is centred just under the title with a 0.01H margin. For example, a
			// title bottom at 0.76H gives a height of about 0.41H and a centre at about 0.55H.
			height = (boundingBox.LowerLeft.Y - this.resultLabel.Position.Y) * 0.95f;
			x = contentSize.Width * 0.5f;
			y = titleLabel.BoundingBox.LowerLeft.Y - height / 2f - contentSize.Height * 0.01f;
			this.dicePanel = new GameDicePanel(width, height, x, y, true, XQConsts.DiceTypes.Spell, this.spellHandler.SpellDices, this.diceResults, false, false);
			this.dicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			base.DialogPanel.AddChild(this.dicePanel);
			width = contentSize.Width * 0.4f;
			height = contentSize.Height * 0.16f;
			y = contentSize.Height * 0.18f;
			x = contentSize.Width / 2f;
			this.btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.stdOK);
			this.btnConfirm.OnButtonTap += new CCButtonTapDelegate(this.btnConfirm_OnButtonTap);
			// The OK and close buttons stay hidden and disabled until ShowResults, so the dialog
			// cannot be dismissed while the dice are rolling.
			this.btnConfirm.Visible = this.btnConfirm.Enabled = false;
			base.DialogPanel.AddChild(this.btnConfirm);
			base.btnCloseDialog.Visible = base.btnCloseDialog.Enabled = false;
			// In fast-combat mode the dice panel is hidden, no animation runs, and the result
			// appears after 0.7 seconds.
			if (XQContext.Settings.IsFastCombats)
			{
				this.dicePanel.Visible = false;
				base.RunAction(new CCSequence(new CCFiniteTimeAction[]
				{
					new CCDelayTime(0.7f),
					new CCCallFunc(new Action(this.ShowResults))
				}));
				return;
			}
			// The two sequences run in parallel from this point: the animation starts at 0.22
			// seconds and the results show at 1.5 seconds, so the dice spin for about 1.28
			// seconds.
			base.RunAction(new CCSequence(new CCFiniteTimeAction[]
			{
				new CCDelayTime(0.22f),
				new CCCallFunc(new Action(this.StartAnimation))
			}));
			base.RunAction(new CCSequence(new CCFiniteTimeAction[]
			{
				new CCDelayTime(1.5f),
				new CCCallFunc(new Action(this.ShowResults))
			}));
		}

		private void StartAnimation()
		{
			this.dicePanel.StartAnimation();
			UIHelper.PlayEffect("sounds/sfx/sfx_dice_rolling");
		}

		/// <summary>
		/// Stops the animation and makes the panel visible again, which also restores it after fast
		/// mode hid it. It then reveals the total and enables both dismiss buttons.
		/// </summary>
		private void ShowResults()
		{
			this.dicePanel.StopAnimation();
			this.dicePanel.Visible = true;
			this.resultLabel.Visible = true;
			base.btnCloseDialog.Visible = base.btnCloseDialog.Enabled = true;
			this.btnConfirm.Visible = this.btnConfirm.Enabled = true;
			if (XQContext.Settings.IsAutoCloseGameDialogs)
			{
				// Auto-close waits 1.7 seconds after the reveal in fast mode and 1.8 seconds
				// otherwise.
				if (XQContext.Settings.IsFastCombats)
				{
					base.RunAction(new CCSequence(new CCFiniteTimeAction[]
					{
						new CCDelayTime(1.7f),
						new CCCallFunc(new Action(this.AutoCloseDialog))
					}));
					return;
				}
				base.RunAction(new CCSequence(new CCFiniteTimeAction[]
				{
					new CCDelayTime(1.8f),
					new CCCallFunc(new Action(this.AutoCloseDialog))
				}));
			}
		}

		private void btnConfirm_OnButtonTap(object sender)
		{
			this.AutoCloseDialog(true);
		}
	}
}
