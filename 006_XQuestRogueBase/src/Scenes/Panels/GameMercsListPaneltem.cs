/*
 * The content of one list cell: a merc's top-view image as a square button inside a holder frame.
 * A highlight behind it shows only while the item is selected, and grayed entries get a
 * translucent black overlay. Tapping the button raises ItemTapped with the ItemIndex given at
 * construction, which the list panel treats as the merc's index. IsSelected toggles the highlight.
 */
using System;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class GameMercsListPaneltem : CCNode
    {
        public delegate void ItemTappedDelegate(int idx);
        public event ItemTappedDelegate ItemTapped;

        public Hero Hero;
        public int ItemIndex;

        private CCSprite iconSelected;

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            // Acts only on a change. When the constructor passes false, _isSelected is already
            // false, so UpdateSelected is skipped; iconSelected starts hidden anyway.
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    UpdateSelected();
                }
            }
        }

        public GameMercsListPaneltem(Hero hero, Enemy merc,
		    CCSize itemSize, int idx, bool isSelected, bool isGrayed)
        {
            this.Hero = hero;
            this.ItemIndex = idx;

            this.CreateContents(merc, itemSize, idx, isGrayed);

            this.IsSelected = isSelected;
        }

        private void UpdateSelected()
        {
            // iconSelected is null when no merc was given, so there is nothing to show.
            if (iconSelected != null)
            {
                iconSelected.Visible = _isSelected;
            }
        }

        private void CreateContents(Enemy merc, 
            CCSize itemSize, int idx, bool isGrayed)
        {
            try
            {
                // All children are centered on the node's origin.
                float x = 0;
		        float y = 0;

                this.ContentSize = itemSize;

                if (merc != null)
                {
                    // The highlight is 30% larger than the item so it shows around the frame; an
                    // 80 px item gets a 104 px highlight.
                    var selectableWidth = itemSize.Width * 1.3f;
                    var selectableHeight = itemSize.Height * 1.3f;
                    // Added first so it is drawn under the button and the frame.
                    iconSelected = new CCSprite(UIHelper.CI("controls/icon-highlight"));
                    iconSelected.ScaleX = selectableWidth / iconSelected.ContentSize.Width;
                    iconSelected.ScaleY = selectableHeight / iconSelected.ContentSize.Height;
                    iconSelected.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    iconSelected.Position = new CCPoint(x, y);
                    iconSelected.Visible = false;
                    this.AddChild(iconSelected);

                    var iconItem = UIHelper.CreateSquareSizeButton(
                        merc.GetTopViewFile(), Math.Min(itemSize.Width, itemSize.Height),
                        x, y);
                    iconItem.AnchorPoint = new CCPoint(0.5f, 0.5f);
                    iconItem.ZoomOnTouchDown = false;
                    iconItem.OnButtonTap += iconItem_OnButtonTap;
                    iconItem.TouchPriority = -150;

                    this.AddChild(iconItem);

                    if (isGrayed)
                    {
                        // The black sprite at opacity 150 out of 255 darkens the icon without
                        // hiding it.
                        var iconImageGray = new CCSprite(UIHelper.CI("backgrounds/bg-black"));
			
                        iconImageGray.ScaleX = itemSize.Width / iconImageGray.ContentSize.Width;
                        iconImageGray.ScaleY = itemSize.Height / iconImageGray.ContentSize.Height;

                        iconImageGray.AnchorPoint = new CCPoint(0.5f, 0.5f);
                        iconImageGray.Position = new CCPoint(x, y);
                        iconImageGray.Opacity = 150;

                        this.AddChild(iconImageGray);
                    }    
                }

                // Added last so the frame is drawn on top of everything else, and it is added even
                // when merc is null.
                var icon = new CCSprite("controls/icon-holder");
                icon.ScaleX = itemSize.Width / icon.ContentSize.Width;
                icon.ScaleY = itemSize.Height / icon.ContentSize.Height;
                icon.AnchorPoint = new CCPoint(0.5f, 0.5f);
                icon.Position = new CCPoint(x, y);
                this.AddChild(icon);
            }
            catch (Exception e)
            {
                // Errors are only logged, which can leave the item partly built.
                CCLog.Log("Error: " + e);
            }

        }

        private void iconItem_OnButtonTap(object sender)
        {
            if (ItemTapped != null)
            {
                ItemTapped(this.ItemIndex);
            }
        }

    }
}
