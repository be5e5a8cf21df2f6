/*
 * Gives CCControlButton a fixed-size layout by overriding NeedsLayout. Until the full constructor
 * has stored the size, padding, alignment and scale and set isFixedSize, layout falls through to
 * the base class. After that, each layout stretches the background to width x height and centres
 * it. It also sets the title's scale, either to labelScale or to a fitted value, and positions the
 * title.
 */
using System;
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// A button of a fixed size: the background is stretched to width x height and the label is fitted inside it,
    /// leaving labelPaddingPct percent of the size as padding (or scaled by labelScale when that is above 0),
    /// centred or aligned to the right.
    /// </summary>
    public class CCControlButtonStd : CCControlButton
    {
        private const float DefaultLabelPaddingPct = 35f;

        /// <summary>
        /// False for the parameterless constructor and until the end of the full constructor, so a
        /// NeedsLayout before the fields are set uses the base layout.
        /// </summary>
        private bool isFixedSize;
        private float width;
        private float height;
        private float labelPaddingPct;
        private bool isRightAlign;
        private float labelScale;

        public CCControlButtonStd()
            : base()
        {
        }

        public CCControlButtonStd(CCNode label, CCScale9Sprite backgroundSprite, float width, float height)
            : this(label, backgroundSprite, width, height, DefaultLabelPaddingPct, false)
        {
        }

        public CCControlButtonStd(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign)
            : this(label, backgroundSprite, width, height, labelPaddingPct, isRightAlign, 0f)
        {
        }

        public CCControlButtonStd(CCNode label, CCScale9Sprite backgroundSprite, float width, float height, float labelPaddingPct, bool isRightAlign, float labelScale)
            : base(label, backgroundSprite)
        {
            this.width = width;
            this.height = height;
            this.labelPaddingPct = labelPaddingPct;
            this.isRightAlign = isRightAlign;
            this.labelScale = labelScale;
            this.isFixedSize = true;
            NeedsLayout();
        }

        protected override void NeedsLayout()
        {
            if (!isFixedSize)
            {
                base.NeedsLayout();
                return;
            }

            CCSize size = new CCSize(width, height);
            ContentSize = size;

            if (BackgroundSprite != null)
            {
                BackgroundSprite.AnchorPoint = new CCPoint(0.5f, 0.5f);
                BackgroundSprite.ContentSize = size;
                BackgroundSprite.Position = size.Center;
            }

            CCNode label = TitleLabel;
            if (label == null)
            {
                return;
            }

            // The padding percentage is clamped to 0–100 and turned into a fraction: 35 gives
            // 0.35, leaving 65% of each side for the label.
            float padding = Math.Max(0f, Math.Min(100f, labelPaddingPct)) / 100f;
            if (labelScale > 0)
            {
                label.Scale = labelScale;
            }
            else
            {
                float availableWidth = width * (1f - padding);
                float availableHeight = height * (1f - padding);
                CCSize labelSize = label.ContentSize;
                float scale = 1f;
                if (labelSize.Width > 0)
                {
                    // The smaller of the width and height ratios wins, so the label keeps its
                    // proportions. A 200x40 button with 35% padding leaves 130x26, and a 260x20
                    // label gets min(0.5, 1.3) = 0.5. A label with no size keeps scale 1.
                    scale = availableWidth / labelSize.Width;
                }
                if (labelSize.Height > 0)
                {
                    scale = Math.Min(scale, availableHeight / labelSize.Height);
                }
                label.Scale = scale;
            }

            if (isRightAlign)
            {
                label.AnchorPoint = new CCPoint(1f, 0.5f);
                // The label's right edge sits half the padding in from the button's right edge:
                // width 200 and padding 0.35 put it at 165.
                label.Position = new CCPoint(width - width * padding / 2f, height / 2f);
            }
            else
            {
                label.AnchorPoint = new CCPoint(0.5f, 0.5f);
                label.Position = size.Center;
            }
        }
    }
}
