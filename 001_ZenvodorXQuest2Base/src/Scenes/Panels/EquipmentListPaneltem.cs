/*
 * Builds one square cell of an equipment list as a Cocos2D node. A cell with a card shows the
 * card's image as a tappable button, with an optional dark overlay on top. A cell without a card
 * shows one of six decorative backgrounds instead. Every cell gets a hidden selection border that
 * the IsSelected setter shows or hides. A tap on the card button raises ItemTapped with the cell's
 * index.
 */
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Cards;

namespace Zenvodor.XQuest2Base.Scenes.Panels
{
	public class EquipmentListPaneltem : CCNode
	{

		public delegate void ItemTappedDelegate(int idx);
		/// <summary>
		/// Raised only from the card button, so empty decorative cells never fire it.
		/// </summary>
		public event ItemTappedDelegate ItemTapped;

		public int ItemIndex;

		CCSprite iconBackground;
		Controls.CDControlButton iconItem;
		CCSprite iconSelected;

		bool _isSelected = false;
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// Assigning the same value does nothing, so the border is touched only on a real
				// change.
				if (_isSelected != value)
				{
					_isSelected = value;
					UpdateSelected();
				}
			}
		}





		public EquipmentListPaneltem(GameCard item, CCSize itemSize, int idx, bool isSelected, bool isGrayed)
		{
			ItemIndex = idx;
			// Must run before IsSelected is set, because UpdateSelected reads iconSelected, which
			// CreateContents creates.
			CreateContents(item, itemSize, idx, isGrayed);

			IsSelected = isSelected;
		}


		void UpdateSelected()
		{
			iconSelected.Visible = _isSelected;
		}



		/// <summary>
		/// Shared by all instances, so the decorative pattern continues from cell to cell and list
		/// to list rather than restarting per list.
		/// </summary>
		static int bgItemIdx = 0;
		void CreateContents(GameCard item, CCSize itemSize, int idx, bool isGrayed)
		{
			ContentSize = itemSize;
			float xOffs = 0;
			float yOffs = 0;

			// item 
			if (item != null)
			{
				iconItem = UIHelper.CreateSquareSizeButton(item.GetImageFileName(), itemSize.Width, xOffs, yOffs);
				iconItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
				iconItem.ZoomOnTouchDown = false;
				iconItem.OnButtonTap += new CCButtonTapDelegate(iconItem_OnButtonTap);
				AddChild(iconItem);

				if (isGrayed == true)
				{
					// darken the image
					var imgGray = new CCSprite(UIHelper.CI("backgrounds/bg-black"));
					imgGray.ScaleX = itemSize.Width / imgGray.ContentSize.Width;
					imgGray.ScaleY = itemSize.Height / imgGray.ContentSize.Height;
					imgGray.AnchorPoint = new CCPoint(0.5f, 0.5f);
					imgGray.Position = new CCPoint(xOffs, yOffs);
					// About 59% of full opacity (150 of 255), so the card stays visible but
					// dimmed.
					imgGray.Opacity = 150;
					AddChild(imgGray);
				}
			}
			else
			{
				// decorative image
				if (bgItemIdx <= 0 || bgItemIdx > 100)
				{
					bgItemIdx = 0;
				}
				// Cycles ids 1 to 6: counter 0 gives 1, counter 5 gives 6, counter 6 gives 1
				// again; the counter returns to 0 once it passes 100.
				int bgItemId = (bgItemIdx % 6) + 1;
				bgItemIdx++;


				iconBackground = new CCSprite(UIHelper.CI("controls/items-list-bg-" + bgItemId.ToString("00")));
				iconBackground.ScaleX = (itemSize.Width) / iconBackground.ContentSize.Width;
				iconBackground.ScaleY = (itemSize.Height) / iconBackground.ContentSize.Height;
				iconBackground.AnchorPoint = new CCPoint(0.5f, 0.5f);
				iconBackground.Position = new CCPoint(xOffs, yOffs);
				AddChild(iconBackground);
			}


			// selected border
			float scaleSel = itemSize.Width * 1.2f;
			iconSelected = new CCSprite(UIHelper.CI("controls/items-list-selected"));
			iconSelected.ScaleX = scaleSel / iconSelected.ContentSize.Width;
			iconSelected.ScaleY = scaleSel / iconSelected.ContentSize.Height;
			iconSelected.AnchorPoint = new CCPoint(0.5f, 0.5f);
			iconSelected.Position = new CCPoint(xOffs, yOffs);
			iconSelected.Visible = false;
			AddChild(iconSelected);
		}



		#region Touch_Events


		void iconItem_OnButtonTap(object sender)
		{
			if (ItemTapped != null)
			{
				ItemTapped(ItemIndex);
			}
		}
		#endregion


	}
}
