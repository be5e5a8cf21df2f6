/*
 * Shows the end-of-level dialog in one of two modes. In game-over mode it shows a failure title,
 * an optional translated failure text for the quest, and either a single back button (new game) or
 * back and reload buttons side by side. In level-complete mode it shows the bonus gold, a panel
 * for each listed hero and a close button. Each button stores its choice in GameDialogResult
 * before closing, so the caller can read that value after the dialog closes. The value starts as
 * Close.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Common.IFaces;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using System;
namespace Zenvodor.XQuest2Base.Scenes.Game.Panels
{
	public class GameResultDialog : BaseDialog, IRewardVideoPostback
	{
		public enum GameResultDialogModes
		{
			GameOver,
			LevelComplete
		}

		public enum GameResultDialogResults
		{
			Close,
			Retry
		}

		private CDControlButton btnReload;

		private CDControlButton btnClose;

		/// <summary>
		/// Chosen in the constructor; CreateContent builds a different layout for each mode.
		/// </summary>
		private GameResultDialog.GameResultDialogModes DialogMode;

		private bool isNewGame;

		public GameResultDialog.GameResultDialogResults GameDialogResult;

		private CCLabelBMFontFit videoLabel;

		private int videoBonusGold;

		public GameResultDialog(GameResultDialog.GameResultDialogModes gameResult, bool isNewGame)
			: base(BaseDialog.DialogOpeningEffects.Slide)
		{
			this.DialogMode = gameResult;
			// Starts as Close, so a dialog closed without tapping reload still reports Close.
			this.GameDialogResult = GameResultDialog.GameResultDialogResults.Close;
			this.isNewGame = isNewGame;
		}

		/// <summary>
		/// Accepts a touch only when it lands on the reload, close or base close-dialog button.
		/// Each is null-checked because which buttons exist depends on the mode and on isNewGame.
		/// </summary>
		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			if (this.btnReload == null || !this.btnReload.IsTouchInside(touch))
			{
				if (this.btnClose == null || !this.btnClose.IsTouchInside(touch))
				{
					return base.btnCloseDialog != null && base.btnCloseDialog.IsTouchInside(touch);
				}
			}
			return true;
		}

		public override void RegisterWithTouchDispatcher()
		{
			CCTouchDispatcher touchDispatcher = CCDirector.SharedDirector.TouchDispatcher;
			// The third argument makes the dialog swallow the touches it claims, so they do not
			// reach nodes behind it.
			touchDispatcher.AddTargetedDelegate(this, -2147483628, true);
		}

		protected override void CreateContent()
		{
			base.TouchPriority = 5;
			CCSize contentSize = base.DialogPanel.ContentSize;
			if (this.DialogMode == GameResultDialog.GameResultDialogModes.GameOver)
			{
				float width = contentSize.Width * 0.8f;
				float height = contentSize.Height * 0.08f;
				float y = contentSize.Height * 0.78f;
				float x = contentSize.Width * 0.5f;
				CCLabelBMFontFit titleLabel = new CCLabelBMFontFit(XRes.gameLevelFailed, "fonts/std-main-font-export.fnt", width, height);
				titleLabel.AnchorPoint = new CCPoint(0.5f, 1f);
				titleLabel.Position = new CCPoint(x, y);
				titleLabel.Color = new CCColor3B(50, 0, 0);
				base.DialogPanel.AddChild(titleLabel);
				// Any exception while reading the quest status or its translation is logged, and
				// the dialog still shows its title and buttons without the description.
				try
				{
					EditorQuestInfo questInfo = XQContext.Slot.CurrentQuestStatus.Quest.QuestInfo;
					string text = null;
					if (questInfo != null)
					{
						EditorQuestTranslatedData currentTranslatedData = questInfo.GetCurrentTranslatedData();
						// Whitespace-only failure text is treated as absent, so no description
						// label is added.
						if (currentTranslatedData != null && !string.IsNullOrWhiteSpace(currentTranslatedData.GameOverDescription))
						{
							text = currentTranslatedData.GameOverDescription;
						}
					}
					if (!string.IsNullOrEmpty(text))
					{
						x = contentSize.Width * 0.5f;
						width = contentSize.Width * 0.8f;
						height = contentSize.Height * 0.6f;
						y = contentSize.Height * 0.68f;
						// Builds a 38-character sample line (5 capitals, 28 lowercase letters, 5
						// spaces) in the spaced font to measure it. The scale below is the target
						// width divided by that measured width; for example, a 400-unit width and
						// an 800-unit sample give a scale of 0.5.
						CCLabelBMFont measureLabel = new CCLabelBMFont(new string('A', 5) + new string('a', 28) + new string(' ', 5), "fonts/std-spaced-font-export.fnt");
						float scale = width / measureLabel.ContentSize.Width;
						CCLabelBMFont descriptionLabel = new CCLabelBMFont(UIHelper.FormatLongText(text), "fonts/std-spaced-font-export.fnt", width, CCTextAlignment.Center);
						descriptionLabel.Scale = scale;
						descriptionLabel.AnchorPoint = new CCPoint(0.5f, 1f);
						descriptionLabel.Color = new CCColor3B(20, 0, 0);
						descriptionLabel.Position = new CCPoint(x, y);
						base.DialogPanel.AddChild(descriptionLabel);
					}
				}
				catch (Exception ex)
				{
					CCLog.Log("Error creating quest failed text: " + ex);
				}
				// A new game gets only a centred back button; the early return skips the reload
				// button.
				if (this.isNewGame)
				{
					width = contentSize.Width * 0.4f;
					height = contentSize.Height * 0.19f;
					y = contentSize.Height * 0.22f;
					x = contentSize.Width * 0.5f;
					this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameBackToQuestHub);
					this.btnClose.OnButtonTap += new CCButtonTapDelegate(this.btnConfirm_OnButtonTap);
					base.DialogPanel.AddChild(this.btnClose);
					return;
				}
				width = contentSize.Width * 0.4f;
				height = contentSize.Height * 0.19f;
				y = contentSize.Height * 0.22f;
				// The two buttons are mirrored around the middle: with width 0.4W, x is 0.29W for
				// back and 0.71W for reload.
				x = contentSize.Width * 0.49f - width / 2f;
				this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameBackToQuestHub);
				this.btnClose.OnButtonTap += new CCButtonTapDelegate(this.btnConfirm_OnButtonTap);
				base.DialogPanel.AddChild(this.btnClose);
				x = contentSize.Width * 0.51f + width / 2f;
				this.btnReload = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.gameReloadLastSave);
				this.btnReload.OnButtonTap += new CCButtonTapDelegate(this.btnReload_OnButtonTap);
				base.DialogPanel.AddChild(this.btnReload);
				UIHelper.NormalizeScales(new CCNode[]
				{
					this.btnClose.TitleLabel,
					this.btnReload.TitleLabel
				});
				return;
			}
			else
			{
				float width = contentSize.Width * 0.48f;
				float height = contentSize.Height * 0.04f;
				float y = contentSize.Height * 0.82f;
				float x = contentSize.Width * 0.12f;
				CCLabelBMFontFit completedLabel = new CCLabelBMFontFit(XRes.gameLevelCompleted, "fonts/std-main-font-export.fnt", width, height);
				completedLabel.AnchorPoint = new CCPoint(0f, 1f);
				completedLabel.Position = new CCPoint(x, y);
				completedLabel.Color = new CCColor3B(0, 0, 60);
				base.DialogPanel.AddChild(completedLabel);
				x = contentSize.Width * 0.88f;
				// The "#,##0" format adds group separators from the current culture, so 12345
				// shows as "12,345" under an English culture.
				CCLabelBMFontFit goldLabel = new CCLabelBMFontFit(XRes.gameLevelCompletedGold + ": " + XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.ResultBonusGold.ToString("#,##0"), "fonts/std-main-font-export.fnt", width, height);
				goldLabel.AnchorPoint = new CCPoint(1f, 1f);
				goldLabel.Position = new CCPoint(x, y);
				goldLabel.Color = new CCColor3B(0, 0, 60);
				base.DialogPanel.AddChild(goldLabel);
				x = contentSize.Width * 0.12f;
				y = contentSize.Height * 0.75f;
				width = contentSize.Width * 0.76f;
				height = contentSize.Height * 0.12f;
				// Hero panels stack downward from 0.75H, each step being the panel height 0.12H
				// plus a 0.005H gap. With four heroes, their y values are 0.75H, 0.625H, 0.5H and
				// 0.375H.
				foreach (Hero hero in XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Heroes)
				{
					// In hardcore mode, dead heroes are left out and take no slot in the stack.
					if (!XQContext.IsHardcoreMode || hero.Status != LevelCharacter.CharStatuses.Dead)
					{
						GameResultHeroPanel gameResultHeroPanel = new GameResultHeroPanel(hero, x, y, width, height);
						base.DialogPanel.AddChild(gameResultHeroPanel);
						y -= height;
						y -= contentSize.Height * 0.005f;
					}
				}
				width = contentSize.Width * 0.45f;
				height = contentSize.Height * 0.15f;
				y = contentSize.Height * 0.15f;
				x = contentSize.Width * 0.5f;
				this.btnClose = UIHelper.CreateFixedSizeButton("controls/button-std", width, height, x, y, XRes.stdClose);
				this.btnClose.OnButtonTap += new CCButtonTapDelegate(this.btnConfirm_OnButtonTap);
				base.DialogPanel.AddChild(this.btnClose);
				return;
			}
		}

		public override void OnExit()
		{
			// Clears the global reward-video callback before the base exit logic runs.
			XQContext.RewardVideoPostback = null;
			base.OnExit();
		}

		public void RewardVideoCompleted(bool isWatched)
		{
		}

		/// <summary>
		/// The result is set before Close so that it is already in place once the dialog closes.
		/// </summary>
		private void btnReload_OnButtonTap(object sender)
		{
			this.GameDialogResult = GameResultDialog.GameResultDialogResults.Retry;
			base.Close(true);
		}

		private void btnConfirm_OnButtonTap(object sender)
		{
			this.GameDialogResult = GameResultDialog.GameResultDialogResults.Close;
			base.Close(true);
		}
	}
}
