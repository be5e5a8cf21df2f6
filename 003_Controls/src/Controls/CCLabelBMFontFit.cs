/*
 * Keeps a bitmap-font label within a maximum box by recomputing its scale after construction and
 * after every SetString. The label's size is read from ContentSize, and only Scale is changed to
 * fit it.
 */
using System;
using Cocos2D;

namespace Zenvodor.Common.Cocos2d.Controls
{
    /// <summary>
    /// A bitmap-font label whose text is fitted into maxWidth x maxHeight: when the text is larger, the label is scaled down.
    /// </summary>
    public class CCLabelBMFontFit : CCLabelBMFont
    {
        private float maxWidth;
        private float maxHeight;

        public CCLabelBMFontFit(string text, string fntFile, float maxWidth, float maxHeight)
            : this(text, fntFile, maxWidth, maxHeight, CCTextAlignment.Center)
        {
        }

        public CCLabelBMFontFit(string text, string fntFile, float maxWidth, float maxHeight, CCTextAlignment alignment)
            : base(text, fntFile, 0f, alignment)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
            FitToSize();
        }

        public override void SetString(string newString, bool needUpdateLabel)
        {
            base.SetString(newString, needUpdateLabel);
            FitToSize();
        }

        private void FitToSize()
        {
            CCSize size = ContentSize;
            float scale = 1f;
            // A limit of 0 or less means no limit on that side. The label is only shrunk, never
            // enlarged, and the tighter ratio applies: 300x50 text in a 150x40 box gives min(0.5,
            // 0.8) = 0.5.
            if (maxWidth > 0 && size.Width > maxWidth)
            {
                scale = Math.Min(scale, maxWidth / size.Width);
            }
            if (maxHeight > 0 && size.Height > maxHeight)
            {
                scale = Math.Min(scale, maxHeight / size.Height);
            }
            // Scale is set to 1 when the text fits, undoing a reduction left by a longer earlier
            // text.
            Scale = scale;
        }
    }
}
