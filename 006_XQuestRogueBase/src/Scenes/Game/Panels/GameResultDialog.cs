/*
 * Builds the end-of-quest result dialog: a title, a portal notice in PrimaryDungeon mode, the
 * player hero's picture, four quest statistics read from XQContext.TmpQuestStats, and one or two
 * return buttons. The constructor picks a default GameDialogResult from the mode. CreateContent
 * lays every node out in fractions of ContentRect, working from the top down. Each button tap
 * overwrites GameDialogResult with its choice and then closes the dialog, so the public field ends
 * up holding the player's choice.
 */
using System;
using Cocos2D;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Common;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameResultDialog : BaseDialog
    {
        #region Enums

        public enum GameResultDialogModes
        {
            SideDungeon,
            PrimaryDungeon
        }

        public enum GameResultDialogResults
        {
            BackToBase,
            BackToOutdoor
        }

        #endregion

        public GameResultDialogModes DialogMode;
        public GameResultDialogResults GameDialogResult;

        /// <summary>
        /// Both buttons stay null until CreateContent runs, and btnBackToBase is only ever created
        /// in PrimaryDungeon mode.
        /// </summary>
        private CDControlButton btnBackToBase;
        private CDControlButton btnBackToOutdoor;

        /// <summary>
        /// The default result stands unless a button is tapped: PrimaryDungeon gives BackToBase,
        /// and any other mode gives BackToOutdoor.
        /// </summary>
        public GameResultDialog(GameResultDialogModes mode)
        {
            DialogMode = mode;
            GameDialogResult = (mode == GameResultDialogModes.PrimaryDungeon) ? 
                GameResultDialogResults.BackToBase : 
                GameResultDialogResults.BackToOutdoor;
        }
        
        /// <summary>
        /// Only the return buttons and the inherited close button count as inside the dialog, so a
        /// touch on empty panel area counts as outside. The null checks cover the button that was
        /// never created, and the case where content has not yet been built.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            if (btnBackToBase != null && btnBackToBase.IsTouchInside(touch))
                return true;

            if (btnBackToOutdoor != null && btnBackToOutdoor.IsTouchInside(touch))
                return true;

            if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch))
                return true;

            return false;
        }

        protected override void CreateContent()
        {
            CCSize panelSize = DialogPanel.ContentSize;
            float w, h;
            float x, y;

            // The title takes a band 95% of the width and 7% of the height, hanging from the top
            // centre of ContentRect.
            w = ContentRect.Size.Width * 0.95f;
            h = ContentRect.Size.Height * 0.07f;
            
            x = ContentRect.MidX;
            y = ContentRect.MaxY;

            CCLabelBMFontFit lblTitle = new CCLabelBMFontFit(XRes.gameResultTitle, "fonts/std-main-font-export.fnt", w, h);
            lblTitle.AnchorPoint = new CCPoint(.5f, 1f);
            lblTitle.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblTitle);

            if (DialogMode == GameResultDialogModes.PrimaryDungeon)
            {
                // Moves below the title plus a 2% gap. With a ContentRect height of 1000, y drops
                // by 70 + 20 = 90, and the notice is then 60 tall.
                y -= h + ContentRect.Size.Height * 0.02f;

                h = ContentRect.Size.Height * 0.06f;

                CCLabelBMFontFit lblPortalOpen = new CCLabelBMFontFit(XRes.gameResultPortalOpen, "fonts/std-main-font-export.fnt", w, h);
                lblPortalOpen.AnchorPoint = new CCPoint(.5f, 1f);
                lblPortalOpen.Position = new CCPoint(x, y);
                lblPortalOpen.Color = new CCColor3B(123, 232, 255);
                DialogPanel.AddChild(lblPortalOpen);
            }

            Chars.Hero player = XQContext.GetPlayerHero();
            if (player != null)
            {
                // The hero is fitted into the left half, in a box 50% wide and 60% tall, centred
                // half a box-height below 85% of MaxY.
                w = ContentRect.Size.Width * 0.5f;
                h = ContentRect.Size.Height * 0.6f;
                x = ContentRect.MinX + w / 2f;
                y = ContentRect.MaxY * 0.85f - h / 2f;

                CCSprite playerImg = new CCSprite(UIHelper.CI(player.GetImageFile()));
                // Taking the smaller ratio fits the whole image inside the box without distorting
                // it. A 200x200 image in a 400x600 box gets min(2, 3) = 2, so it is drawn at
                // 400x400.
                playerImg.Scale = Math.Min(w / playerImg.ContentSize.Width, h / playerImg.ContentSize.Height);
                playerImg.AnchorPoint = new CCPoint(.5f, .5f);
                playerImg.Position = new CCPoint(x, y);
                DialogPanel.AddChild(playerImg);
            }

            #region Quest Stats

            // The stats column starts 3% right of centre. Labels are left-anchored at their top
            // edge, with the first row hanging from 70% of MaxY.
            x = ContentRect.MidX + ContentRect.Size.Width * 0.03f;

            h = ContentRect.Size.Height * 0.06f;

            y = ContentRect.MaxY * 0.7f;
            w = ContentRect.Size.Width * 0.4f;

            CCLabelBMFontFit lblEnemiesKilled = new CCLabelBMFontFit(XRes.gameResultKills + ": " + GetEnemiesKilled(), "fonts/std-main-font-export.fnt", w, h);
            lblEnemiesKilled.AnchorPoint = new CCPoint(0, 1f);
            lblEnemiesKilled.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblEnemiesKilled);

            // Each stat row steps down by its own height plus a 3% gap.
            y -= (h + ContentRect.Size.Height * 0.03f);
            CCLabelBMFontFit lblBonusGold = new CCLabelBMFontFit(XRes.gameResultDamageDone + ": " + GetDamageDone(), "fonts/std-main-font-export.fnt", w, h);
            lblBonusGold.AnchorPoint = new CCPoint(0, 1f);
            lblBonusGold.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblBonusGold);

            y -= (h + ContentRect.Size.Height * 0.03f);
            CCLabelBMFontFit lblDamageTaken = new CCLabelBMFontFit(XRes.gameResultDamageTaken + ": " + GetDamageTaken(), "fonts/std-main-font-export.fnt", w, h);
            lblDamageTaken.AnchorPoint = new CCPoint(0, 1f);
            lblDamageTaken.Position = new CCPoint(x, y);
            DialogPanel.AddChild(lblDamageTaken);

            // A wider 6% gap sets the gold line apart. That line is also taller (8%), wider (45%)
            // and tinted yellow.
            y -= (h + ContentRect.Size.Height * 0.06f);
            h = ContentRect.Size.Height * 0.08f;
            w = ContentRect.Size.Width * 0.45f;

            CCLabelBMFontFit lblGoldBonus = new CCLabelBMFontFit(XRes.gameLevelCompletedGold + ": " + GetBonusGold(), "fonts/std-main-font-export.fnt", w, h);
            lblGoldBonus.AnchorPoint = new CCPoint(0, 1f);
            lblGoldBonus.Position = new CCPoint(x, y);
            lblGoldBonus.Color = new CCColor3B(240, 220, 10);
            DialogPanel.AddChild(lblGoldBonus);

            #endregion

            h = ContentRect.Size.Height * 0.17f;
            // y is the button centre, so adding half the height leaves the bottom edges 3% above
            // MinY.
            y = ContentRect.MinY + ContentRect.Size.Height * 0.03f + h / 2f;

            #region Back buttons

            if (DialogMode == GameResultDialogModes.PrimaryDungeon)
            {
                w = ContentRect.Size.Width * 0.45f;
                // The two 45%-wide buttons sit 3% on either side of the centre line, leaving a 6%
                // gap between them. Outdoor goes on the left and base on the right.
                x = ContentRect.MidX - ContentRect.Size.Width * 0.03f - w / 2f;

                btnBackToOutdoor = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.gameResultReturnOutdoor);
                btnBackToOutdoor.OnButtonTap += btnBackToOutdoor_OnButtonTap;
                DialogPanel.AddChild(btnBackToOutdoor);

                x = ContentRect.MidX + ContentRect.Size.Width * 0.03f + w / 2f;

                btnBackToBase = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.gameResultReturnToBase);
                btnBackToBase.OnButtonTap += btnBackToBase_OnButtonTap;
                DialogPanel.AddChild(btnBackToBase);

                // Both title labels go to NormalizeScales in a single call, so the two buttons are
                // handled as a pair.
                UIHelper.NormalizeScales(new CCNode[] { btnBackToOutdoor.TitleLabel, btnBackToBase.TitleLabel});
            }
            else
            {
                // With only one choice, a single half-width button is centred.
                w = ContentRect.Size.Width * 0.5f;
                x = ContentRect.MidX;

                btnBackToOutdoor = UIHelper.CreateFixedSizeButton(
                    "controls/button-std", w, h, x, y, XRes.gameResultReturnOutdoor);
                btnBackToOutdoor.OnButtonTap += btnBackToOutdoor_OnButtonTap;
                DialogPanel.AddChild(btnBackToOutdoor);
            }

            #endregion
        }

        /// <summary>
        /// Formats with thousands separators, so 12345 becomes "12,345". Any exception thrown while
        /// reading or formatting the stat is swallowed and shown as "?", so the dialog still
        /// builds. The other three getters below follow the same pattern.
        /// </summary>
        private string GetBonusGold()
        {
            try
            {
                return XQContext.TmpQuestStats.TotalBonusGold.ToString("#,##0");
            }
            catch { }

            return "?";
        }

        private string GetDamageDone()
        {
            try
            {
                return XQContext.TmpQuestStats.DamageDone.ToString("#,##0");
            }
            catch { }

            return "?";
        }

        private string GetDamageTaken()
        {
            try
            {
                return XQContext.TmpQuestStats.DamageTaken.ToString("#,##0");
            }
            catch { }

            return "?";
        }

        private string GetEnemiesKilled()
        {
            try
            {
                return XQContext.TmpQuestStats.EnemiesKilled.ToString("#,##0");
            }
            catch { }

            return "?";
        }

        private void btnBackToOutdoor_OnButtonTap(object sender)
        {
            // The result is set before Close runs, so it already holds the tapped choice by the
            // time the dialog closes.
            GameDialogResult = GameResultDialogResults.BackToOutdoor;
            Close(true);
        }

        private void btnBackToBase_OnButtonTap(object sender)
        {
            GameDialogResult = GameResultDialogResults.BackToBase;
            Close(true);
        }
    }
}
