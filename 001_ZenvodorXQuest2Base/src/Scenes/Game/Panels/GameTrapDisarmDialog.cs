/*
 * Runs a trap-disarm roll in a dialog. The outcome is rolled in the constructor, before anything
 * is shown; the dialog then plays a dice animation and reveals that fixed result. CreateContent
 * lays out a title, a hidden result label, a dice panel sized to fit between them and a hidden OK
 * button. It then schedules either the rolling animation followed by ShowResults or, with fast
 * combats on, ShowResults alone. ShowResults stops the dice on their faces, shows the label and
 * both buttons, and can schedule an automatic close. The outcome stays in the public DisarmResult
 * field.
 */
using Cocos2D;
using System.Collections.Generic;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;

namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameTrapDisarmDialog : BaseDialog
	{
		#region Fields

		CDControlButton btnConfirm = null;

		public LevelCharacter CharacterDisarm = null;
		public LevelItem TrapItem = null;

        private GameDicePanel dicePanel;
		private CCLabelBMFontFit resultLabel;

		/// <summary>
		/// Filled through the out argument in CalculateResult, so it holds the rolled outcome from
		/// construction onward.
		/// </summary>
		public XQConsts.DisarmDiceResult DisarmResult = XQConsts.DisarmDiceResult.None;
		private List<XQConsts.DisarmDiceResult> diceResults = null;

		#endregion

		#region Constructors

		public GameTrapDisarmDialog(LevelCharacter charDisarm, LevelItem trapItem)
		: base(DialogOpeningEffects.Slide)
		{
			CharacterDisarm = charDisarm;
			TrapItem = trapItem;

			CalculateResult();
		}

		#endregion


		private void CalculateResult()
		{
			// The dice count comes from the character, and CreateContent passes the same count to
			// the dice panel, which reads one entry of diceResults for each of up to six dice.
			diceResults = DiceHelper.GetDisarmRollingResult(CharacterDisarm.GetCurrentDisarmTrapDiceCount(), out DisarmResult);
			AchievementContext.DiceRolled();
        }

		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			// A touch counts as inside only when it lands on the confirm or close button; a touch
			// elsewhere on the panel does not.
			return (btnConfirm != null && btnConfirm.IsTouchInside(touch))
				|| (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch));
		}

		public override void RegisterWithTouchDispatcher()
		{
			CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
			// Registers a swallowing targeted delegate at a priority close to int.MinValue. Lower
			// values are dispatched first in cocos2d, so this dialog receives touches ahead of
			// ordinary nodes.
			touchDispatcher.AddTargetedDelegate(this, int.MinValue + 20, true);
		}

		protected override void CreateContent()
		{
			this.TouchEnabled = true;
			this.TouchPriority = 5;

			#region Title

			CCSize size0 = DialogPanel.ContentSize;
			float labelW = size0.Width * 0.9f;
			float labelH = size0.Height * 0.06f;
			float titlePosX = size0.Width * 0.5f;
			float titlePosY = size0.Height * 0.82f;

			CCLabelBMFontFit titleLabel = new CCLabelBMFontFit(XRes.gameDisarmTrap, "fonts/std-main-font-export.fnt", labelW, labelH);
			titleLabel.AnchorPoint = new CCPoint(0.5f, 1.0f);
			titleLabel.Position = new CCPoint(titlePosX, titlePosY);
			titleLabel.Color = new CCColor3B(60, 0, 0);
			DialogPanel.AddChild(titleLabel);

			#endregion

			#region Results text

			labelW = size0.Width * 0.9f;
			labelH = size0.Height * 0.06f;
			titlePosX = size0.Width * 0.5f;
			titlePosY = size0.Height * 0.33f;

			resultLabel = new CCLabelBMFontFit(GetResultString(), "fonts/std-main-font-export.fnt", labelW, labelH);
			resultLabel.AnchorPoint = new CCPoint(0.5f, 1.0f);
			resultLabel.Position = new CCPoint(titlePosX, titlePosY);
			resultLabel.Color = new CCColor3B(60, 0, 0);
			resultLabel.Visible = false;
			DialogPanel.AddChild(resultLabel);

			#endregion

			#region Dice panel

			labelW = size0.Width * 0.9f;
			CCRect titleBB = titleLabel.BoundingBox;
			// The dice panel is 95% of the gap between the title's bottom edge and the result
			// label's top. Its centre sits half its own height plus 1% of the dialog height below
			// the title.
			labelH = (titleBB.LowerLeft.Y - resultLabel.Position.Y) * 0.95f;
			titlePosX = size0.Width * 0.5f;
			titlePosY = titleBB.LowerLeft.Y - labelH / 2f - size0.Height * 0.01f;

			dicePanel = new GameDicePanel(labelW, labelH, titlePosX, titlePosY, CharacterDisarm.GetCurrentDisarmTrapDiceCount(), diceResults);
			// Re-anchors the panel at its centre, replacing the top-left anchor set in its
			// constructor, so the position computed above becomes its centre.
			dicePanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
			DialogPanel.AddChild(dicePanel);

			#endregion

			#region Confirm button
			labelW = size0.Width * 0.28f;
			labelH = size0.Height * 0.16f;
			titlePosY = size0.Height * 0.18f;
			titlePosX = size0.Width / 2;

			btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", labelW, labelH, titlePosX, titlePosY, XRes.stdOK);
			btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
			// Kept hidden and disabled until ShowResults, so the dialog cannot be confirmed before
			// the result is shown.
			btnConfirm.Visible = btnConfirm.Enabled = false;
			DialogPanel.AddChild(btnConfirm);
			#endregion

			btnCloseDialog.Visible = btnCloseDialog.Enabled = false;

			// Fast combats skip the roll: the dice stay hidden and results appear after 0.7 s.
			// Otherwise the two sequences run side by side, so the roll starts at 0.22 s and
			// results appear at 1.5 s, both counted from the same moment.
			if (XQContext.Settings.IsFastCombats)
			{
				dicePanel.Visible = false;
				this.RunAction(new CCSequence(new CCDelayTime(0.7f), new CCCallFunc(ShowResults)));
			}
			else
			{
				this.RunAction(new CCSequence(new CCDelayTime(0.22f), new CCCallFunc(StartAnimation)));
 				this.RunAction(new CCSequence(new CCDelayTime(1.5f), new CCCallFunc(ShowResults)));
			}
		}

        /// <summary>
        /// Disarm and Explode have their own texts; None and any other value fall through to the
        /// "nothing" text.
        /// </summary>
        private string GetResultString()
        {
			if (DisarmResult == XQConsts.DisarmDiceResult.Disarm)
				return XRes.gameDisarmResultDisarmed;

			if (DisarmResult == XQConsts.DisarmDiceResult.Explode)
                return XRes.gameDisarmResultExploded;

            return XRes.gameDisarmResultNothing;
        }

        private void StartAnimation()
		{
			dicePanel.StartAnimation();
            UIHelper.PlayEffect("sounds/sfx/sfx_dice_rolling");
		}

		private void ShowResults()
		{
            // Stopping swaps each die to its face image. In fast mode the dice never rolled, so
            // this only sets their faces before the panel is made visible.
            dicePanel.StopAnimation();
			dicePanel.Visible = true;
			resultLabel.Visible = true;
			btnCloseDialog.Visible = btnCloseDialog.Enabled = true;
			btnConfirm.Visible = btnConfirm.Enabled = true;

			// The automatic close waits 1.7 s in fast mode and 1.8 s otherwise, counted from when
			// the results appear.
			if (XQContext.Settings.IsAutoCloseGameDialogs)
			{
				if (XQContext.Settings.IsFastCombats)
					this.RunAction(new CCSequence(new CCDelayTime(1.7f), new CCCallFunc(AutoCloseDialog)));
				else
					this.RunAction(new CCSequence(new CCDelayTime(1.8f), new CCCallFunc(AutoCloseDialog)));
			}
		}

        private void btnConfirm_OnButtonTap(object sender)
        {
            // Confirming closes through the same AutoCloseDialog method that the timed close uses,
            // passing true.
            AutoCloseDialog(true);
        }
	}
}
