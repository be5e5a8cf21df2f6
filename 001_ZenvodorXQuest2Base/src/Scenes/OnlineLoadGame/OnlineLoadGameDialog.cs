/*
 * Shows a modal confirmation for one online save slot, offering to load it or delete it. The
 * constructor stores the slot and sets Result to None, and CreateContent then builds two buttons
 * and a label with the slot title and save time. Each button handler writes its choice into Result
 * and closes the dialog with true, so the owner reads Result in its DialogClosed handler.
 */
using System;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Controls;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLoadGame
{
    public class OnlineLoadGameDialog : BaseDialog
    {
        private CDControlButton btnConfirm;
        private CDControlButton btnDelete;
        private SaveSlotInfo saveSlot;

        public OnlineLoadGameDialog(SaveSlotInfo saveSlot)
        {
            this.saveSlot = saveSlot;
            Result = OnlineLoadGameDialogResults.None;
        }

        /// <summary>
        /// A touch counts as inside only when it hits one of the three buttons; btnCloseDialog
        /// comes from BaseDialog, and the null checks cover touches that arrive before
        /// CreateContent has run.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (btnConfirm != null && btnConfirm.IsTouchInside(touch))
                return true;
            else if (btnDelete != null && btnDelete.IsTouchInside(touch))
                return true;
            else if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch))
                return true;

            return false;
        }

        protected override void CreateContent()
        {
            CCSize size = CCDirector.SharedDirector.WinSize;

            // buttonWidth only sets a lower bound for the button height, while yPositions is the
            // width of each button. Example: window height 600 and a 500x300 panel give
            // buttonWidth 72, yPositions 160 and buttonHeight max(72, 51) = 72.
            float buttonWidth = size.Height*0.12f;
            float yPositions = DialogPanel.ContentSize.Width * 0.32f;

            float buttonHeight = Math.Max(buttonWidth, DialogPanel.ContentSize.Height * 0.17f);

            float marginx = DialogPanel.ContentSize.Width * 0.015f;
            float yp = DialogPanel.ContentSize.Height * 0.12f + buttonHeight / 2;

            // The buttons mirror each other about the panel centre, each offset by half a button
            // width plus marginx; with the numbers above, delete sits at x 162.5 and confirm at
            // 337.5, both at y 72.
            float xp = (DialogPanel.ContentSize.Width/2 - yPositions/2) - marginx;
            
            btnDelete = UIHelper.CreateFixedSizeButton("controls/button-std", yPositions, buttonHeight, xp, yp,
                                                              XRes.onlineDeleteSave);
            btnDelete.OnButtonTap += btnDelete_OnButtonTap;
            // A very low priority value; cocos2d hands touches to lower values first.
            btnDelete.TouchPriority = -2147483646;
            DialogPanel.AddChild(btnDelete);

            xp = (DialogPanel.ContentSize.Width/2 + yPositions/2) + marginx;
            btnConfirm = UIHelper.CreateFixedSizeButton("controls/button-std", yPositions, buttonHeight, xp, yp,
                                                        XRes.onlineLoadSave);
            btnConfirm.OnButtonTap += btnConfirm_OnButtonTap;
            btnConfirm.TouchPriority = -2147483646;
            DialogPanel.AddChild(btnConfirm);

            var w = DialogPanel.ContentSize.Width*0.8f;
            var h = DialogPanel.ContentSize.Height*0.2f;
            marginx = DialogPanel.ContentSize.Width*0.1f;

            CCLabelBMFont l = new CCLabelBMFont(new string('a', 32), "fonts/std-spaced-font-export.fnt");
            // The scale makes a 32-character line of this font span w; for w 400 and a measured
            // width of 800, s is 0.5.
            float s = w/l.ContentSize.Width;

            CCLabelBMFont lb = new CCLabelBMFont(UIHelper.FormatStringForUI(FormatSlotTitle(saveSlot.Title) + "\n" + GetSaveTimeString(saveSlot.SaveTime)),
                                                     "fonts/std-spaced-font-export.fnt", w, CCTextAlignment.Center);
            lb.Scale = s;
            lb.AnchorPoint = new CCPoint(0.5f, 1f);
            lb.Position = new CCPoint(DialogPanel.ContentSize.Width/2, DialogPanel.ContentSize.Height - h);
            lb.Color = new CCColor3B(0,0,0);

            DialogPanel.AddChild(lb);
        }

        public OnlineLoadGameDialogResults Result;

        public enum OnlineLoadGameDialogResults
        {
            None, Load, Delete
        }

        void btnDelete_OnButtonTap(object sender)
        {
            Result = OnlineLoadGameDialogResults.Delete;
            Close(true);
        }

        void btnConfirm_OnButtonTap(object sender)
        {
            Result = OnlineLoadGameDialogResults.Load;
            Close(true);
        }

        private string FormatSlotTitle(string title)
        {
            string f = title;
            // Missing titles show as "???", and escaped single quotes become plain ones.
            if (string.IsNullOrEmpty(f))
                f = "???";

            f = f.Replace("\\'", "'");

            return f;
        }

        private string GetSaveTimeString(DateTime saveTime)
        {
            string s = saveTime.ToShortDateString() + " " + saveTime.ToShortTimeString();
            return s;
        }
    }
}
