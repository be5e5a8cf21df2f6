/*
 * Builds a square character icon tile from a centered inner node that holds, from back to front,
 * an optional selection highlight, a tinted holder background, the character image, a dark mask
 * for a disabled Hero, a holder foreground and an optional level number. When the panel is
 * clickable the inner node is a button, and its taps are re-raised as CharIconTapped with the
 * character and CharIndex. Selection state lives in IsSelected; changing it shows or hides the
 * highlight and, in side lists, slides the inner node sideways.
 */
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;

namespace Zenvodor.XQuestRogueBase.Scenes.Panels
{
    public class CharIconPanel : CCNode
    {
        #region events

        /// <summary>
        /// Raised with the panel, its character and the CharIndex value current at tap time; it can
        /// only fire when the panel was built clickable and not disabled.
        /// </summary>
        public delegate void CharIconTappedDelegate(CharIconPanel sender, LevelCharacter item, int idx);
        public event CharIconTappedDelegate CharIconTapped;

        #endregion

        #region fields

        private LevelCharacter character;
        private bool isClickable = false;
        private bool isLevelShown = false;
        private bool isInSideList = false;
        private bool isSelectable = false;
        private CCSprite frameSelectedIcon;
        bool _isSelected = false;
        /// <summary>
        /// Parent of every visual layer; UpdateSelected moves this node, so all layers shift
        /// together.
        /// </summary>
        CCNode mainPanel;

        #endregion

        #region properties

        public int CharIndex { get; set; }
        /// <summary>
        /// Assigning the current value is ignored, so UpdateSelected runs only on a real change.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    UpdateSelected();
                }
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Flags are stored before CreateContents because the layout reads them, and IsSelected is
        /// assigned only afterwards because UpdateSelected needs mainPanel and the highlight to
        /// exist. Since the backing field starts false, passing false causes no update and the
        /// panel keeps its unselected layout.
        /// </summary>
        public CharIconPanel(LevelCharacter character, int idx, bool isClickable, bool isLevelShown, bool isInSideList, bool isSelectable, bool isSelected, CCSize size, bool isButtonDisabled)
        {
            this.character = character;
            this.isClickable = isClickable;
            this.isLevelShown = isLevelShown;
            this.isInSideList = isInSideList;
            this.isSelectable = isSelectable;
            this.CharIndex = idx;

            this.ContentSize = size;

            CreateContents(isButtonDisabled);

            this.IsSelected = isSelected;
        }

        #endregion

        #region creation

        private void CreateContents(bool isButtonDisabled)
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);

            if (isClickable)
            {
                mainPanel = UIHelper.CreateFixedSizeButton("backgrounds/bg-empty", ContentSize.Width, ContentSize.Height, ContentSize.Width / 2f, ContentSize.Height / 2f);
                mainPanel.ContentSize = ContentSize;
                // A disabled button gets no tap handler, so CharIconTapped never fires for it.
                if (isButtonDisabled)
                    ((CCControlButton)mainPanel).Enabled = false;
                else
                    ((CCControlButton)mainPanel).OnButtonTap += CharIconPanel_OnButtonTap;
                AddChild(mainPanel);
            }
            else
            {
                mainPanel = new CCNode();
                mainPanel.ContentSize = ContentSize;
                mainPanel.AnchorPoint = new CCPoint(0.5f, 0.5f);
                mainPanel.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
                AddChild(mainPanel);
            }
            if (isSelectable)
            {
                // In a side list the highlight is scaled to 110% of the panel, e.g. 110 by 110 for
                // a 100 by 100 panel; otherwise it matches the panel size. It starts hidden until
                // UpdateSelected shows it.
                float zz1 = isInSideList ? 1.10f : 1f;

                frameSelectedIcon = new CCSprite(UIHelper.CI("game/controls/tl_char_highlight"));
                frameSelectedIcon.ScaleX = ContentSize.Width * zz1 / frameSelectedIcon.ContentSize.Width;
                frameSelectedIcon.ScaleY = ContentSize.Height * zz1 / frameSelectedIcon.ContentSize.Height;
                frameSelectedIcon.Visible = false;
                frameSelectedIcon.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
                mainPanel.AddChild(frameSelectedIcon);
            }
            // Holder size as a fraction of panel width is 0.98 for selectable side-list icons, 0.9
            // for other selectable ones and 1 otherwise. For a 100-wide selectable panel outside a
            // side list, size is 90 and the image below gets 81. Both axes use this width-based
            // value, so the holder is square even on a non-square panel.
            float z = (isSelectable ? (isInSideList ? 0.98f : 0.9f) : 1f);
            float size = ContentSize.Width * z;

            var frameIcon = new CCSprite(UIHelper.CI("characters/holder/char-icon-holder-bg"));
            frameIcon.ScaleX = size / frameIcon.ContentSize.Width;
            frameIcon.ScaleY = size / frameIcon.ContentSize.Height;
            frameIcon.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
            // The background is tinted per character, so one texture serves every character.
            frameIcon.Color = character.GetIconBgColor();
            mainPanel.AddChild(frameIcon);

            float iconSize = size * 0.9f;
            var mainIcon = new CCSprite(UIHelper.CI(character.GetIconFile()));
            mainIcon.ScaleX = iconSize / mainIcon.ContentSize.Width;
            mainIcon.ScaleY = iconSize / mainIcon.ContentSize.Height;
            mainIcon.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
            mainPanel.AddChild(mainIcon);

            // Only a Hero whose IsEnabled is false gets a black round overlay at 160 of 255
            // opacity, drawn over the image and under the foreground frame.
            if (character is Hero && !((Hero)character).IsEnabled)
            {
                var mainIconEnabledMask = new CCSprite("backgrounds/bg-black-round");
                mainIconEnabledMask.ScaleX = iconSize / mainIconEnabledMask.ContentSize.Width;
                mainIconEnabledMask.ScaleY = iconSize / mainIconEnabledMask.ContentSize.Height;
                mainIconEnabledMask.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
                mainIconEnabledMask.Opacity = 160;
                mainPanel.AddChild(mainIconEnabledMask);
            }

            // At equal z-order, children added later draw on top, so this foreground frame covers
            // the image and the mask.
            var holderIcon = new CCSprite(UIHelper.CI("characters/holder/char-icon-holder-fg"));
            holderIcon.ScaleX = size / holderIcon.ContentSize.Width;
            holderIcon.ScaleY = size / holderIcon.ContentSize.Height;
            holderIcon.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height / 2f);
            mainPanel.AddChild(holderIcon);

            // The level label is centered and bottom-anchored at 8% of panel height, and it is
            // fitted to half the image texture width and 17% of its height.
            if (isLevelShown)
            {
                float labelLvMaxW = mainIcon.ContentSizeInPixels.Width * 0.5f;
                float labelLvMaxH = mainIcon.ContentSizeInPixels.Height * 0.17f;
                var labelLv = new CCLabelBMFontFit(character.CharLevel.ToString(), "fonts/std-main-font-export.fnt", labelLvMaxW, labelLvMaxH);
                labelLv.AnchorPoint = new CCPoint(0.5f, 0f);
                labelLv.Position = new CCPoint(ContentSize.Width / 2f, ContentSize.Height * 0.08f);
                labelLv.Color = new CCColor3B(238, 226, 27);
                labelLv.Opacity = 150;
                mainPanel.AddChild(labelLv);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Forwards the button tap; when there are no subscribers, nothing happens.
        /// </summary>
        void CharIconPanel_OnButtonTap(object sender)
        {
            if (CharIconTapped != null)
                CharIconTapped(this, character, CharIndex);
        }

        #endregion

        #region main methods

        /// <summary>
        /// The highlight is null for non-selectable panels, hence the check. In a side list a
        /// selected icon shifts right by 15% of the width, so a 100-wide panel moves its center
        /// from x 50 to 65, and it moves back when deselected.
        /// </summary>
        private void UpdateSelected()
        {
            if (frameSelectedIcon != null)
                frameSelectedIcon.Visible = _isSelected;
            if (isInSideList)
                mainPanel.Position = new CCPoint(ContentSize.Width / 2f + (_isSelected ? ContentSize.Width * 0.15f : 0f), ContentSize.Height / 2f);
        }

        #endregion
    }
}
