/*
 * Builds a standard top bar for scene layers: a title label over a stretched background strip, a
 * row of equal-width buttons that starts with an optional back button, and an optional gold
 * counter with a shortcut to the purchase scene. Subclasses call CreateStdTitleBar, and optionally
 * CreateStdTitleLabel, while building their scene. A toolbar tap is routed through the button's
 * Tag back into the toolbarButtons array, toggle states are updated, and the index is passed to
 * the overridable ToolbarButtonTap. The gold text is refreshed from XQContext.Slot when the bar is
 * built and again each time the layer enters.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.IAP;

namespace Zenvodor.XQuest2Base.Scenes.Common {
	public class BaseTitleBarLayer : BaseSceneLayer {
		protected const int ZORDER_TOPBAR = 10;

		protected const float TOPBAR_HEIGHT_PCT = 0.16f;

		protected CCNode topbarPanel;

		protected ToolbarButton[] toolbarButtons;

		protected CDControlButton btnBackTitlebar;

		protected CCLabelBMFontFit playerGoldLabel;

		protected string customBackButtonText;

		/// <summary>
		/// Refreshing here means a gold change made while another scene was showing appears when
		/// this layer becomes active again.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			UpdateTitlebarValues();
		}

		protected void CreateStdTitleLabel(string title) {
			CreateStdTitleLabel(title, 0);
		}

		/// <summary>
		/// The title box is 58% of screen width and 6% of height on most displays, or 40% and 5% on
		/// 4:3 displays, centered horizontally with its top edge at 97% of the height. The label
		/// sits at zOrder + 1 so that it draws above its strip at zOrder.
		/// </summary>
		protected void CreateStdTitleLabel(string title, int zOrder) {
			var winSize = CCDirector.SharedDirector.WinSize;

			var lblWidth = winSize.Width * 0.58f;
			var lblHeight = winSize.Height * 0.06f;
			var lblX = winSize.Width / 2f;
			var lblY = winSize.Height * 0.97f;

			if (XQContext.IsDisplay43) {
				lblWidth = winSize.Width * 0.4f;
				lblHeight = winSize.Height * 0.05f;
			}

			var lblTitle = new CCLabelBMFontFit(title, "fonts/std-main-font-export.fnt", lblWidth, lblHeight);
			lblTitle.Color = new CCColor3B(247, 184, 14);
			lblTitle.AnchorPoint = new CCPoint(0.5f, 1f);
			lblTitle.Position = new CCPoint(lblX, lblY);
			AddChild(lblTitle, zOrder + 1);

			// The strip's top is 70% of the label box height below the label's top. It is half
			// that height, and 10% wider than the label's rendered width. Example on a 1000x600
			// screen: the box is 580x36 with its top at y=582, so the strip's top is at 556.8 and
			// it is 18 tall.
			lblY -= lblHeight * 0.7f;
			lblHeight /= 2f;
			lblWidth = lblTitle.ContentSizeInPixels.Width * 1.1f;

			var title_bg = new CCSprite(UIHelper.CI("controls/page-title-bg"));
			title_bg.ScaleY = lblHeight / title_bg.ContentSize.Height;
			title_bg.ScaleX = lblWidth / title_bg.ContentSize.Width;
			title_bg.AnchorPoint = new CCPoint(0.5f, 1f);
			title_bg.Position = new CCPoint(lblX, lblY);
			AddChild(title_bg, zOrder);
		}

		protected void CreateStdTitleBar(bool addBackButton) {
			CreateStdTitleBar(addBackButton, false, new ToolbarButton[0]);
		}

		protected void CreateStdTitleBar(bool addBackButton, bool addGold, params ToolbarButton[] toolbarButtons) {
			var winSize = CCDirector.SharedDirector.WinSize;

			// The array is kept so that taps, which carry only an index in Tag, can be mapped back
			// to their ToolbarButton.
			this.toolbarButtons = toolbarButtons;

			var totalItemCount = addBackButton ? 1 : 0;
			if (toolbarButtons != null) 
				totalItemCount += toolbarButtons.Length;

			var titleBarHeight = winSize.Height * TOPBAR_HEIGHT_PCT;

			var titleAreaWidth = addGold ? winSize.Width * 0.66f : winSize.Width * 0.90f;
			var goldAreaWidth = winSize.Width - titleAreaWidth;

			// Each button gets an equal share of the title area, capped at a third of it when gold
			// is shown and a quarter otherwise. Example at width 1000 with no gold and back plus
			// one button: area 900, min(225, 450) = 225. With no items at all, the float division
			// by zero gives infinity, so the cap is used.
			var toolbarButtonWidth = Math.Min(titleAreaWidth / (addGold ? 3 : 4), titleAreaWidth / totalItemCount);
			var toolbarButtonHeight = winSize.Height / 100f * 14;

			// The panel is anchored at its top-left and placed at the top of the screen, with a
			// height of 16% of the screen. All bar items are added to it, and it sits at
			// ZORDER_TOPBAR.
			topbarPanel = new CCNode();
			topbarPanel.ContentSize = new CCSize(winSize.Width, titleBarHeight);
			topbarPanel.AnchorPoint = new CCPoint(0, 1);
			topbarPanel.Position = new CCPoint(0, winSize.Height);
			AddChild(topbarPanel, ZORDER_TOPBAR);

			var currX = toolbarButtonWidth / 2f;
			var buttonOverlap = 0f;
			var currY = titleBarHeight - toolbarButtonHeight * 0.43f;
			// One font scale is shared by every button so their text looks uniform.
			var btnFontScale = GetLabelScale(toolbarButtonWidth, toolbarButtonHeight, toolbarButtons);

			// The z-order counts down from 100, so each button is drawn above the ones to its
			// right. This only shows if buttonOverlap makes the buttons overlap.
			var currZOrder = 100;
			if (addBackButton) {
				// customBackButtonText must be set before this call to replace the default
				// XRes.stdBack text.
				btnBackTitlebar = UIHelper.CreateFixedSizeButton(
					"controls/button-std", toolbarButtonWidth, toolbarButtonHeight, currX, currY,
					string.IsNullOrEmpty(customBackButtonText) ? XRes.stdBack : customBackButtonText, 0, false, btnFontScale);
				btnBackTitlebar.OnButtonTap += OnBackButtonTap;
				topbarPanel.AddChild(btnBackTitlebar, currZOrder--);
				currX += (toolbarButtonWidth - buttonOverlap);
			}

			if (toolbarButtons != null) {
				for (var i = 0; i < toolbarButtons.Length; i++) {
					var btnDefault = UIHelper.CreateFixedSizeButton(
						"controls/button-std", toolbarButtonWidth, toolbarButtonHeight, currX, currY,
						toolbarButtons[i].Text, 0, false, btnFontScale);
					// The Tag holds the array index that btn_OnButtonTap reads back. The back
					// button is not counted in it.
					btnDefault.Tag = i;
					btnDefault.OnButtonTap += btn_OnButtonTap;
					topbarPanel.AddChild(btnDefault, currZOrder--);
					toolbarButtons[i].ButtonDefault = btnDefault;

					// A toggle gets a second button with the selected look at the same spot and
					// z-order. It has no tap handler. SetSelected(false) starts the toggle showing
					// its default button, and zoom is turned off on both so swapping them is not
					// disturbed by a zoom effect.
					if (toolbarButtons[i].IsToggle) {
						var btnSelected = UIHelper.CreateFixedSizeButton(
							"controls/button-std-selected", toolbarButtonWidth, toolbarButtonHeight, currX, currY,
							toolbarButtons[i].Text, 0, false, btnFontScale);
						btnSelected.Tag = i;
						topbarPanel.AddChild(btnSelected, btnDefault.ZOrder);
						toolbarButtons[i].ButtonSelected = btnSelected;
						toolbarButtons[i].SetSelected(false);
						btnSelected.ZoomOnTouchDown = false;
						btnDefault.ZoomOnTouchDown = false;
					}

					currX += (toolbarButtonWidth - buttonOverlap);
				}
			}

			if (addGold) {
				// The gold group is laid out right to left from 99% of the screen width: the
				// purchase icon, a 1% gap, the right-aligned gold label, a 1% gap, then the coin
				// icon. Its vertical center is at 60% of the bar height.
				currX = winSize.Width * 0.99f;
				currY = titleBarHeight * 0.6f;

				var iapIconSize = Math.Min(goldAreaWidth * 0.2f, toolbarButtonHeight * 0.75f);
				currX -= iapIconSize / 2f;

				CDControlButton btnMore;

				// The icon's space is reserved even when purchases are unavailable, so the gold
				// label keeps the same position either way.
				if (IAPHelper.IsIAPAvailable()) {
					btnMore = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/button-more"), iapIconSize, currX, currY);
					btnMore.OnButtonTap += goldIAPButton_OnButtonTap;
					topbarPanel.AddChild(btnMore);
				}


				currX -= (iapIconSize / 2f + winSize.Width * 0.01f);

				var btnTextWidth = goldAreaWidth * 0.56f;
				var btnTextHeight = toolbarButtonHeight * 0.4f;
				// The label is measured with the placeholder "999,999". The coin icon is placed
				// from that width, and only after that does UpdateTitlebarValues put in the real
				// amount, so the icon does not move with the number of digits.
				playerGoldLabel = new CCLabelBMFontFit(
					"999,999", "fonts/std-main-font-export.fnt",
					btnTextWidth, btnTextHeight);
				playerGoldLabel.AnchorPoint = new CCPoint(1, 0.5f);
				playerGoldLabel.Position = new CCPoint(currX, currY);
				playerGoldLabel.Color = new CCColor3B(250, 225, 28);
				topbarPanel.AddChild(playerGoldLabel);

				currX = playerGoldLabel.Position.X - playerGoldLabel.ContentSizeInPixels.Width - winSize.Width * 0.01f;

				var btnImageSize = Math.Min(goldAreaWidth * 0.22f, toolbarButtonHeight * 0.7f);
				var image = new CCSprite(UIHelper.CI("controls/icon-gold"));
				image.Scale = btnImageSize / image.ContentSize.Width;
				image.AnchorPoint = new CCPoint(1, 0.5f);
				image.Position = new CCPoint(currX, currY);
				topbarPanel.AddChild(image);

				UpdateTitlebarValues();
			}
		}

		/// <summary>
		/// Opens the purchase scene in consumable mode, but not during a scene transition. Any
		/// exception goes to the common error handler.
		/// </summary>
		void goldIAPButton_OnButtonTap(object sender) {
			try {
				if (!IsInTransition) {
					var iapScene = new IAPScene(IAPLayer.IAPLayerModes.Consumable);
					NavigateTo(iapScene, true);
				}
			} catch (Exception excGeneral) {
				XQHelper.HandleCommonError(excGeneral, this);
			}
		}

		/// <summary>
		/// Selects only idx and deselects the rest. SetSelected ignores buttons that are not
		/// toggles, and an index such as -1 deselects every toggle.
		/// </summary>
		protected void SetToolbarButtonSelected(int idx) {
			for (var i = 0; i < toolbarButtons.Length; i++) {
				toolbarButtons[i].SetSelected(i == idx);
			}
		}

		/// <summary>
		/// Returns the largest scale at which the reference word "Equipment" and each button text
		/// fit into 75% of the button width and 26% of its height. Each text gets "ii" appended as
		/// padding, and the smallest ratio is kept. Example: a 225-wide button gives 168.75 units
		/// of free width.
		/// </summary>
		float GetLabelScale(float btnWidth, float btnHeight, params ToolbarButton[] toolbarButtons) {
			var freeSpace = btnWidth - (btnWidth * 0.25f);
			var freeSpaceHeight = btnHeight - (btnHeight * 0.74f);

			var checkLabel = new CCLabelBMFont("Equipment", "fonts/std-main-font-export.fnt");
			var scale = Math.Min(freeSpace / checkLabel.ContentSize.Width, freeSpaceHeight / checkLabel.ContentSize.Height);

			if (toolbarButtons != null && toolbarButtons.Length > 0) {
				foreach (var tb in toolbarButtons) {
					var tbLabel = new CCLabelBMFont(tb.Text + "ii", "fonts/std-main-font-export.fnt");
					var scaleTb = Math.Min(freeSpace / tbLabel.ContentSize.Width,
											freeSpaceHeight / tbLabel.ContentSize.Height);
					if (scale == 0f || scaleTb < scale) 
						scale = scaleTb;
				}
			}

			return scale;
		}

		/// <summary>
		/// Returns the screen height minus 70% of the bar height. Example: a 600-tall screen has a
		/// 96-tall bar, leaving 532.8.
		/// </summary>
		protected float GetUsableHeight() {
			var winSize = CCDirector.SharedDirector.WinSize;
			var titleBarHeight = winSize.Height * TOPBAR_HEIGHT_PCT;
			var usableHeight = winSize.Height - (titleBarHeight * 0.7f);
			return usableHeight;
		}

		/// <summary>
		/// Toggle state is changed before ToolbarButtonTap runs, so an override already sees the
		/// new selection.
		/// </summary>
		void btn_OnButtonTap(object sender) {
			var btn = sender as CDControlButton;
			var curentIdx = btn.Tag;

			if (toolbarButtons[curentIdx].IsToggle) {
				SetToolbarButtonSelected(curentIdx);
			}

			ToolbarButtonTap(curentIdx);
		}

		void btnHome_OnButtonTap(object sender) {
			try {
				if (!IsInTransition && CCDirector.SharedDirector.CanPopScene) {
					var displayScene = new CCScene();
					var t = new CCTransitionFade(0f, displayScene);

					CCDirector.SharedDirector.PopToSceneStackLevel(1, 0.7f, t);
				}
			} catch (Exception excGeneral) {
				XQHelper.HandleCommonError(excGeneral, this);
			}
		}

		/// <summary>
		/// Does nothing when no gold label was built or no slot is loaded. Otherwise it formats
		/// with group separators, for example 1234567 becomes "1,234,567" in cultures that use
		/// commas.
		/// </summary>
		public void UpdateTitlebarValues() {
			if (playerGoldLabel != null && XQContext.Slot != null) {
				playerGoldLabel.Text = XQContext.Slot.PlayerGold.ToString("#,##0");
			}
		}

		/// <summary>
		/// Override hook. buttonIdx indexes toolbarButtons and does not count the back button.
		/// </summary>
		public virtual void ToolbarButtonTap(int buttonIdx) { }

		/// <summary>
		/// Navigates back unless a transition is running. Errors go to the common handler.
		/// </summary>
		public virtual void OnBackButtonTap(object sender) {
			try {
				if (!IsInTransition) 
					NavigateBack();
			} catch (Exception excGeneral) {
				XQHelper.HandleCommonError(excGeneral, this);
			}
		}
	}

	/// <summary>
	/// Describes one toolbar entry. CreateStdTitleBar fills in ButtonDefault and, for toggles,
	/// ButtonSelected.
	/// </summary>
	public class ToolbarButton {
		public string Text;

		public bool IsToggle;

		public CDControlButton ButtonDefault;

		public CDControlButton ButtonSelected;

		public bool IsSelected;

		public ToolbarButton(string text, bool isToggle) {
			Text = text;
			IsToggle = isToggle;
		}

		/// <summary>
		/// Does nothing for entries that are not toggles. The default button is visible and
		/// tappable only while deselected. The selected button is never enabled, so tapping an
		/// already selected toggle does nothing.
		/// </summary>
		public void SetSelected(bool isSelected) {
			if (IsToggle) {
				IsSelected = isSelected;
				if (ButtonDefault != null) {
					ButtonDefault.Visible = ButtonDefault.Enabled = !IsSelected;
				}

				if (ButtonSelected != null) {
					ButtonSelected.Enabled = false;
					ButtonSelected.Visible = IsSelected;
				}
			}
		}
	}
}
