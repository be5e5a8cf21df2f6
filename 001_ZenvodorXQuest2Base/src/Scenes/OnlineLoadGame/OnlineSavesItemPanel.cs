/*
 * Draws one row of the saves list: a background stretched to the item size, the slot title in a
 * fitted label and the save time beneath it. Content is laid out around the node's origin, which
 * the list places at the cell centre.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Res.Strings;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLoadGame
{
    public class OnlineSavesItemPanel : CCNode
    {
        private OnlineSavesListPanel parent;
        private SaveSlotInfo slot;
        private int slotIndex;

        public OnlineSavesItemPanel(OnlineSavesListPanel parent, SaveSlotInfo slot, int slotIndex, CCSize itemSize)
        {
            this.parent = parent;
            this.slot = slot;
            this.slotIndex = slotIndex;

            CreateContents(itemSize);
        }

        private void CreateContents(CCSize itemSize)
        {
            ContentSize = itemSize;

            CCSprite s = new CCSprite(UIHelper.CI("controls/quest-info-bg"));
            s.ScaleX = ContentSize.Width / s.ContentSize.Width;
            s.ScaleY = ContentSize.Height / s.ContentSize.Height;
            AddChild(s);

            string slotTitle = FormatSlotTitle(slot.Title);
            // The title's top-left corner sits 46% of the width left of centre and 39% of the
            // height above it; a multi-line title gets 45% of the height instead of 25%.
            float xPos = -ContentSize.Width * 0.46f;
            float yPos = ContentSize.Height * 0.39f;
            float labelWidth = ContentSize.Width * 0.75f;
            float labelHeight = ContentSize.Height * 0.25f;

            if (slotTitle.Contains("\n"))
            {
                labelHeight = ContentSize.Height * 0.45f;
            }

            CCLabelBMFontFit lb = new CCLabelBMFontFit(slotTitle, "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            lb.AnchorPoint = new CCPoint(0f, 1f);
            lb.Position = new CCPoint(xPos, yPos);
            lb.Color = new CCColor3B(80, 7, 7);
            AddChild(lb);

            xPos = 0;
            // The time label hangs below the title by the title's height plus a 6% gap, centred
            // horizontally.
            yPos -= lb.ContentSizeInPixels.Height + ContentSize.Height * 0.06f;
            labelHeight = ContentSize.Height * 0.24f;

            CCLabelBMFontFit sb = new CCLabelBMFontFit(GetSaveTimeString(slot.SaveTime), "fonts/std-main-font-export.fnt", labelWidth, labelHeight);
            sb.AnchorPoint = new CCPoint(0.5f, 1f);
            sb.Position = new CCPoint(xPos, yPos);
            sb.Color = new CCColor3B(7, 7, 80);
            AddChild(sb);
        }

        private string FormatSlotTitle(string title)
        {
            string f = title;
            // Uses the same text rules as the dialog, "???" for a missing title and escaped quotes
            // made plain, so the row and the dialog show the same text.
            if (string.IsNullOrEmpty(f))
                f = "???";

            f = f.Replace("\\'", "'");

            return f;
        }

        private string GetSaveTimeString(DateTime saveTime)
        {
            // Uses the current culture's short date and short time patterns.
            string s = saveTime.ToShortDateString() + " " + saveTime.ToShortTimeString();
            return s;
        }
    }
}
