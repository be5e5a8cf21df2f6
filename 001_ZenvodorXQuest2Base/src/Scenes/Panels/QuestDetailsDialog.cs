/*
 * Shows a quest's translated title, a scrollable description, the suggested team size, the number
 * of level files and a begin button that closes the dialog. CreateContent places everything
 * relative to DialogPanel's size, using currentY as a vertical cursor that moves down the dialog.
 * Touches are taken by a targeted delegate registered ahead of most others and swallowed, while
 * IsTouchInsideDialog treats only the confirm and close buttons as inside.
 */
using System;
using System.Linq;
using Cocos2D;
using Android.Util;
using Zenvodor.XQuest2Base.Domain.QuestSystem;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Microsoft.Xna.Framework.GamerServices;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class QuestDetailsDialog : BaseDialog
	{
		public QuestSystemQuest Quest;

		CDControlButton btnConfirm;

		public QuestDetailsDialog (QuestSystemQuest quest)
		{
			this.Quest = quest;
		}

		protected override bool IsTouchInsideDialog(CCTouch touch)
		{
			// The null checks cover touches that arrive before CreateContent has created
			// btnConfirm.
			return (btnConfirm != null && btnConfirm.IsTouchInside (touch)) || (btnCloseDialog != null && btnCloseDialog.IsTouchInside (touch));
		}

		public override void RegisterWithTouchDispatcher ()
		{
			CCTouchDispatcher pDispatcher = CCDirector.SharedDirector.TouchDispatcher;
			// In the Cocos2D dispatcher lower priority values receive touches first, and true
			// swallows a claimed touch so nodes beneath do not get it.
			pDispatcher.AddTargetedDelegate(this, -2147483628, true);
		}

		protected override void CreateContent ()
		{
			TouchEnabled = true;
			TouchPriority = 5;

			var size = DialogPanel.ContentSize;

			var panelCenterX = size.Width / 2f;

			var currentY = size.Height * 0.82f;

			var w = size.Width * 0.74f;
			var h = size.Height * 0.06f;

			// Missing translation data, or a blank title or description, falls back to "???".
			var data = Quest.QuestInfo.GetCurrentTranslatedData ();
			var title = "???";
			var description = "???";
			if (data != null) {
				if (!string.IsNullOrWhiteSpace (data.Title))
					title = data.Title;

				if (!string.IsNullOrWhiteSpace (data.Description))
					description = data.Description;
			}
				
			CCLabelBMFontFit lblTitle = new CCLabelBMFontFit (title, "fonts/std-main-font-export.fnt", w, h);
			lblTitle.AnchorPoint = new CCPoint (0.5f, 1);
			lblTitle.Position = new CCPoint (panelCenterX, currentY);
			lblTitle.Color = new CCColor3B (25, 07, 116);
			DialogPanel.AddChild (lblTitle);

			w = size.Width * 0.74f;
			h = size.Height * 0.44f;
			// The cursor moves to the bottom of the description box: below the title, then a 1%
			// gap, then down by the box height h, because the scroll view is anchored at its
			// bottom-left.
			currentY = lblTitle.Position.Y - lblTitle.ContentSizeInPixels.Height - size.Height * 0.01f - h;
			var headerPanelX = (size.Width - w) / 2f;

			var scrollView = new CCScrollViewFront(new CCSize (w, h));
			scrollView.Direction = CCScrollViewDirection.Vertical;

			// A 46-character sample is measured in the spaced font, so the scale makes a line of
			// that sample exactly span w.
			var longText = new string ('A', 8) + new string ('a', 30) + new string (' ', 8);
			var testLabel = new CCLabelBMFont (longText, "fonts/std-spaced-font-export.fnt");
			var scale = w / testLabel.ContentSize.Width;

			var lblFormattedLongText = new CCLabelBMFont (" ", "fonts/std-spaced-font-export.fnt", w);
			lblFormattedLongText.Scale = scale;
			lblFormattedLongText.SetString (UIHelper.FormatLongText (description), true);
            
			lblFormattedLongText.AnchorPoint = new CCPoint (0, 0);
			lblFormattedLongText.Color = new CCColor3B (0, 0, 0);

			scrollView.Bounceable = false;
			scrollView.ClippingToBounds = true;
			// Zoom is fixed at 1, leaving only vertical scrolling.
			scrollView.MinScale = scrollView.MaxScale = scrollView.ZoomScale = 1;

			scrollView.AddChild(lblFormattedLongText, 0, 0);
			scrollView.AnchorPoint = new CCPoint (0, 0);
			scrollView.Position = new CCPoint (headerPanelX, currentY);
			// The content height is never less than the view height, so short text still fills the
			// scroll area.
			scrollView.ContentSize = new CCSize (w, Math.Max(h, lblFormattedLongText.ContentSizeInPixels.Height));

			// An offset of Min(0, view height - content height) shows the top of the text; for a
			// view of 200 and content of 500 the offset is -300, and shorter content gives 0.
			scrollView.SetContentOffset (new CCPoint (0, Math.Min (0, scrollView.BoundingBox.Size.Height - scrollView.Container.ContentSize.Height)), false);

			DialogPanel.AddChild(scrollView);

			// Text shorter than the view is pulled up by the difference so it starts just under
			// the title; for a view of 200 and text of 120 the view rises by 80.
			if (lblFormattedLongText.ContentSizeInPixels.Height < scrollView.BoundingBox.Size.Height) {
				scrollView.Position = new CCPoint (headerPanelX, currentY + (scrollView.BoundingBox.Size.Height - lblFormattedLongText.ContentSizeInPixels.Height));
			}

			// delimitador
			w = size.Width * 0.6f;
			h = size.Height * 0.02f;
			// The separator sits at a fixed 29% of the height, regardless of how long the
			// description is.
			currentY = size.Height * 0.29f;
			panelCenterX = size.Width / 2f;

			CCSprite separator = new CCSprite(UIHelper.CI("controls/separator-std"));
			separator.ScaleX = w / separator.ContentSize.Width;
			separator.ScaleY = h / separator.ContentSize.Height;
			separator.AnchorPoint = new  CCPoint (0.5f, 1);
			separator.Position = new CCPoint (panelCenterX, currentY);
			DialogPanel.AddChild (separator);

			// datos
			w = size.Width * 0.3f;
			h = size.Height * 0.045f;
			currentY -= size.Height * 0.03f;
			panelCenterX = size.Width * 0.13f;

			CCLabelBMFontFit lblSuggestedTeamSize = new CCLabelBMFontFit (XRes.questDetailsTeam + ": " + Quest.QuestInfo.SuggestedTeamSize, "fonts/std-main-font-export.fnt", w, h);
			lblSuggestedTeamSize.AnchorPoint = new CCPoint (0, 1);
			lblSuggestedTeamSize.Position = new CCPoint (panelCenterX, currentY);
			lblSuggestedTeamSize.Color = new CCColor3B (0, 0, 0);
			DialogPanel.AddChild (lblSuggestedTeamSize);

			currentY -= lblSuggestedTeamSize.ContentSizeInPixels.Height;
			currentY -= size.Height * 0.02f; // separador


			// A null level list counts as 0.
			int levelCount = Quest.QuestInfo.LevelsFileNames != null ? Quest.QuestInfo.LevelsFileNames.Count : 0;
			CCLabelBMFontFit lblLevelCount = new CCLabelBMFontFit (XRes.questDetailsDungeons + ": " + levelCount, "fonts/std-main-font-export.fnt", w, h);
			lblLevelCount.AnchorPoint = new CCPoint (0, 1);
			lblLevelCount.Position = new CCPoint (panelCenterX, currentY);
			lblLevelCount.Color = new CCColor3B (0, 0, 0);
			DialogPanel.AddChild (lblLevelCount);

			// la altura de los labels resultantes debe ser la misma
			UIHelper.NormalizeScales (lblSuggestedTeamSize, lblLevelCount);

			w = size.Width * 0.37f;
			h = size.Height * 0.16f;
			// The button is positioned vertically from the team-size label rather than from the
			// cursor, so it sits beside the two data labels.
			currentY = lblSuggestedTeamSize.Position.Y - h * 0.38f;
			panelCenterX = size.Width * 0.5f + w / 2f;

			btnConfirm = UIHelper.CreateFixedSizeButton ("controls/button-std", w, h, panelCenterX, currentY, XRes.questDetailsBegin);
			btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
			DialogPanel.AddChild (btnConfirm);
		}

		void btnConfirm_OnButtonTap (object sender)
		{
			// Confirming only closes the dialog, passing true to Close.
			Close (true);
		}
	}
}
