/*
 * A dialog that lets the player pick one recruitable mercenary for the hero. CreateContent lays
 * out a header row with a warning text, the player's gold and a coin icon, puts a list panel on
 * the left and a details panel on the right, and then fills the list. Tapping a list entry stores
 * its index in currentItemIdx and shows that merc in the details panel. Tapping hire compares the
 * player's gold with the merc's GoldPerKill and, if the gold is enough, stores the merc in
 * SelectedMerc and closes with true. The mercs list and currentItemIdx are shared by both
 * handlers, and an index of -1 hides the details panel.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Scenes.Panels;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Scenes.Game.Panels
{
    public class GameMercsDialog : BaseDialog
    {
        /// <summary>
        /// Assigned only on a successful hire, just before Close(true); it stays null if the dialog
        /// closes any other way.
        /// </summary>
        public Enemy SelectedMerc;

        private Hero Hero;
        private List<Enemy> mercs;

        private GameMercsListPanel mercsListPanel;
        private GameMercDetailsPanel mercDetailsPanel;
        /// <summary>
        /// Index into mercs, or -1 for no selection; the list panel's indices match because both
        /// come from the same mercs list.
        /// </summary>
        private int currentItemIdx;

        private CCLabelBMFontFit playerGoldLabel;

        public GameMercsDialog(Hero hero)
            : base(XRes.gameMercsTitle)
        {
            this.Hero = hero;
        }

        private void LoadMercs()
        {
            mercs = EnemyStatsHelper.GetRecruitableMercenaries(Hero);
        }

        /// <summary>
        /// Only the close button and the details panel, while visible, count as inside; touches on
        /// the list panel or anywhere else return false, and any exception in the hit tests is
        /// treated as outside.
        /// </summary>
        protected override bool IsTouchInsideDialog(CCTouch touch)
        {
            try
            {
                if (btnCloseDialog != null && btnCloseDialog.IsTouchInside(touch))
                {
                    return true;
                }

                if (mercDetailsPanel != null && mercDetailsPanel.Visible && mercDetailsPanel.IsTouchInside(touch))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        protected override void CreateContent()
        {
            var dialogSize = DialogRect.Size;

            float x, y;

            var msgWidth = ContentRect.Size.Width * 0.9f;

            // The top 12% of the content height is the header row. For example, with 1000x500
            // content, msgWidth is 900, the header is 60 high and the warning label gets 675x36.
            var coinTextHeight = ContentRect.Size.Height * 0.12f;

            var textWidth = msgWidth * 0.75f;
            var textHeight = coinTextHeight * 0.6f;

            {
                x = ContentRect.MinX;
                // Slightly above the middle of the header row; the gold label and the coin icon
                // reuse this y.
                y = ContentRect.MaxY - coinTextHeight * 0.42f;

                var messageLbl = new CCLabelBMFontFit(XRes.gameMercsWarning,
                    "fonts/std-main-font-export.fnt",
                    textWidth, textHeight);
                messageLbl.AnchorPoint = new CCPoint(0f, 0.5f);
                messageLbl.Position = new CCPoint(x, y);
                messageLbl.Color = new CCColor3B(200, 200, 200);
                DialogPanel.AddChild(messageLbl);
            }

            textWidth = msgWidth * 0.15f;
            textHeight = coinTextHeight * 0.6f;
            x = ContentRect.MaxX;
            // Placeholder text that sizes the label until UpdatePlayerGold writes the real amount.
            playerGoldLabel = new CCLabelBMFontFit("0,000,000",
                "fonts/std-main-font-export.fnt",
                textWidth, textHeight);
            playerGoldLabel.AnchorPoint = new CCPoint(1f, 0.5f);
            playerGoldLabel.Position = new CCPoint(x, y);
            DialogPanel.AddChild(playerGoldLabel);

            //coin icon
            x = playerGoldLabel.Position.X - playerGoldLabel.ContentSizeInPixels.Width - msgWidth * 0.01f;
            var wantedCoinIconWidth = coinTextHeight * 0.9f;
            var coinIcon = new CCSprite(UIHelper.CI("controls/icon-gold"));
            coinIcon.Scale = wantedCoinIconWidth / coinIcon.ContentSize.Width;
            coinIcon.AnchorPoint = new CCPoint(1f, 0.5f);
            coinIcon.Position = new CCPoint(x, y);
            DialogPanel.AddChild(coinIcon);

            //List panel
            var listItemsWidth = ContentRect.Size.Width * 0.25f;
            // The list fills the content height below the header row.
            var listItemsHeight = ContentRect.Size.Height - coinTextHeight;

            {
                x = ContentRect.MinX;
                y = ContentRect.MaxY - coinTextHeight;

                mercsListPanel = new GameMercsListPanel(Hero,
                    listItemsWidth, listItemsHeight, x, y);

                mercsListPanel.ContentSize = new CCSize(listItemsWidth, listItemsHeight);
                mercsListPanel.AnchorPoint = new CCPoint(0f, 1f);
                mercsListPanel.Position = new CCPoint(x, y);
                mercsListPanel.MercTapped += mercsListPanel_MercTapped;
                DialogPanel.AddChild(mercsListPanel);
            }

            //details panel
            x = x + listItemsWidth + ContentRect.Size.Width * 0.04f;
            var detailsPanelWidth = ContentRect.Size.Width * 0.7f;
            {
                mercDetailsPanel = new GameMercDetailsPanel(detailsPanelWidth, listItemsHeight, x, y);
                mercDetailsPanel.HireTapped += mercDetailsPanel_HireTapped;
                DialogPanel.AddChild(mercDetailsPanel);
            }

            // Must run after both panels exist, because ReloadItemsList fills the list and toggles
            // the details panel.
            UpdatePlayerGold();
            ReloadItemsList();
        }

        void mercDetailsPanel_HireTapped()
        {
            try
            {
                // Hire does nothing while no merc is selected.
                if (currentItemIdx >= 0)
                {
                    var selMerc = mercs[currentItemIdx];

                    // The same gold test grays out entries in the list; here Parent is cast to
                    // GameLayer to show the refusal toast.
                    if (XQContext.Slot.LevelStatus.PlayerGold < selMerc.GoldPerKill)
                    {
                        ((GameLayer)this.Parent).ShowToastMessage(XRes.gameShopNoGold);
                        return;
                    }

                    SelectedMerc = selMerc;

                    this.Close(true);
                }
            }
            catch (Exception e)
            {
                // Any failure is reported and the dialog closes with false.
                XQHelper.HandleCommonError(e, this.Parent);
                this.Close(false);
            }
        }

        void mercsListPanel_MercTapped(int idx)
        {
            try
            {
                // idx comes from the list panel and indexes mercs directly; LoadCharDetails errors
                // are swallowed here.
                currentItemIdx = idx;
                LoadCharDetails();
            }
            catch { }
        }

        private void ReloadItemsList()
        {
            LoadMercs();
            // Resetting to -1 hides the details panel; SelectFirstItem then raises MercTapped(0),
            // which selects index 0 and shows it again, while an empty list leaves it hidden.
            currentItemIdx = -1;
            UpdateDetailsMode();

            mercsListPanel.LoadItemsList(mercs);
            mercsListPanel.SelectFirstItem();
        }

        private void UpdatePlayerGold()
        {
            // For example, 1234567 gold becomes "1,234,567", using the current culture's group
            // separator.
            playerGoldLabel.Text = XQContext.Slot.LevelStatus.PlayerGold.ToString("#,##0");
        }

        private void LoadCharDetails()
        {
            // Requires currentItemIdx to be a valid index into mercs.
            mercDetailsPanel.SetMerc(mercs[currentItemIdx]);

            UpdateDetailsMode();
        }

        private void UpdateDetailsMode()
        {
            this.mercDetailsPanel.Visible = currentItemIdx >= 0;
        }
    }
}
