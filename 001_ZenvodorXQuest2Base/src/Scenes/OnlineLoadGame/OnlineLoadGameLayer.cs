/*
 * Lets the player pick a downloaded online quest, then one of its saved games, and load or delete
 * that save. The constructor builds the quest list from every saved slot, creates a quest panel on
 * the left and a save panel on the right, then selects the first quest. Tapping a quest stores it
 * and fills the save panel with its slots. Tapping a save opens an OnlineLoadGameDialog, whose
 * close handler either loads the slot and moves to the game or hub scene, or deletes the slot and
 * refreshes the list. confirmDlg and selectedSlot are set only while that dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Domain.Status;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Game;
using Zenvodor.XQuest2Base.Scenes.OnlineLoadGame;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.QuestHub;

namespace Zenvodor.XQuest2Base.Scenes.OnlineLoadGame
{
    public class OnlineLoadGameLayer : BaseTitleBarLayer
    {
        private List<DownloadedQuest> quests;
        private List<SaveSlotInfo> slots;

        private CCNode mainPanel;
        private OnlineQuestsListPanel questsListPanel;
        private OnlineSavesListPanel savesListPanel;

        private OnlineLoadGameDialog confirmDlg;


        private DownloadedQuest selectedQuest;
        private SaveSlotInfo selectedSlot;

        public OnlineLoadGameLayer()
        {
            CreateBackground();
            CreateStdTitleBar(true);
            CreateStdTitleLabel(XRes.onlineLoadGameTitle);

            // Order matters: LoadQuests fills quests before CreateContents hands the list to the
            // quest panel, and SelectFirstQuest needs questsListPanel to exist.
            LoadQuests();
            CreateContents();
            SelectFirstQuest();
        }

        public override void OnBackButtonTap(object sender)
        {
            if (!BackButtonPressed())
            {
                base.OnBackButtonTap(sender);
            }
        }

        public bool BackButtonPressed()
        {
            // While a dialog is open, back closes it with false, so nothing is loaded or deleted,
            // and returns true so the base back handling is skipped.
            if (confirmDlg != null)
            {
                confirmDlg.Close(false);
                return true;
            }

            return false;
        }

        private void CreateContents()
        {
            CCSize winSize = CCDirector.SharedDirector.WinSize;

            mainPanel = new CCNode();
            mainPanel.ContentSize = winSize;
            AddChild(mainPanel);

            // The left column is 45% of the window wide and starts at 1%; the right column is 50%
            // wide and starts at 47%. Both hang from the window top, and each list is 88% of the
            // usable height. Example: a 1000x600 window with usable height 500 gives xSize 450,
            // ySize 440, yy 60 and a container height of 540.
            float xSize = winSize.Width * 0.90f * 0.5f ;
            float ySize = GetUsableHeight() * 0.88f;
            float xx = winSize.Width * 0.01f;
            float yy = GetUsableHeight() - ySize;
            float height = winSize.Height - yy;

            CCNode lCont = new CCNode();
            lCont.ContentSize = new CCSize(xSize, height);
            lCont.AnchorPoint = new CCPoint(0, 1);
            lCont.Position = new CCPoint(xx, winSize.Height);
            mainPanel.AddChild(lCont);

            xx = 0;
            yy = 0;
            xSize= lCont.ContentSize.Width;

            // Panels sit at the bottom-left corner of their container.
            questsListPanel = new OnlineQuestsListPanel(OnlineQuestsListPanel.QuestListModes.LoadGameQuests, quests, xSize, ySize, xx, yy);
            questsListPanel.QuestTapped += questsListPanel_QuestTapped;
            lCont.AddChild(questsListPanel);

            xSize = winSize.Width*0.5f;
            xx = winSize.Width*0.47f;
            yy = GetUsableHeight() - ySize;

            CCNode rcont = new CCNode();
            rcont.ContentSize = new CCSize(xSize, height);
            rcont.AnchorPoint = new CCPoint(0, 1);
            rcont.Position = new CCPoint(xx, winSize.Height);
            mainPanel.AddChild(rcont);

            xx = 0;
            yy = 0;
            xSize = rcont.ContentSize.Width;
            // slots is still the empty list from LoadQuests here, so the save panel stays empty
            // until a quest is chosen.
            savesListPanel = new OnlineSavesListPanel(slots, xSize, ySize, xx, yy);
            savesListPanel.SaveSlotTapped += savesListPanel_SaveSlotTapped;
            rcont.AddChild(savesListPanel);
        }

        private void SelectFirstQuest()
        {
            if (quests != null && quests.Count > 0)
            {
                questsListPanel.SelectFirstQuest();
            }
        }

        void savesListPanel_SaveSlotTapped(SaveSlotInfo slotInfo)
        {
            try
            {
                // Taps that arrive during a scene transition are ignored.
                if (IsInTransition)
                    return;

                selectedSlot = slotInfo;

                confirmDlg = new OnlineLoadGameDialog(slotInfo);
                confirmDlg.InitDialog(70f, 60f);
                confirmDlg.DialogClosed += confirmDlg_DialogClosed;
                // Z-order 1000 draws the dialog above both lists.
                AddChild(confirmDlg, 1000);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        void confirmDlg_DialogClosed(bool result)
        {
            try
            {
                try
                {
                    // result is true only after a button tap, which also set Result; a false
                    // close, such as from the back button, changes nothing.
                    if (result)
                    {
                        if (confirmDlg.Result == OnlineLoadGameDialog.OnlineLoadGameDialogResults.Load)
                        {
                            MPContext.LoadSavedSlot(selectedSlot);

                            // A quest with a dungeon in progress resumes in GameScene, otherwise
                            // in the quest hub; with no current quest status after loading, the
                            // layer stays where it is.
                            if (XQContext.Slot.CurrentQuestStatus != null)
                            {
                                if (XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus != null)
                                {
                                    GameScene qhs = new GameScene();
                                    NavigateTo(qhs, false);
                                }
                                else
                                {
                                    var qhs = new QuestHubScene();
                                    NavigateTo(qhs, false);
                                }
                            }
                        }
                        else if (confirmDlg.Result == OnlineLoadGameDialog.OnlineLoadGameDialogResults.Delete)
                        {
                            MPContext.DeleteGameSlot(selectedSlot);

                            // Re-queries the selected quest's slots so the deleted save drops out
                            // of the list.
                            if (selectedQuest != null)
                            {
                                LoadCurrentQuestSlots(selectedQuest);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    XQHelper.HandleCommonError(ex, this);
                    return;
                }
            }
            finally
            {
                // Runs even after the error return above, so the next tap always starts from a
                // cleared state.
                confirmDlg = null;
                selectedSlot = null;
            }
        }

        void questsListPanel_QuestTapped(DownloadedQuest item)
        {
            try
            {
                if (IsInTransition)
                    return;

                selectedQuest = item;
                LoadCurrentQuestSlots(item);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void LoadCurrentQuestSlots(DownloadedQuest item)
        {
            try
            {
                // Keeps only this quest's slots, newest save first; errors are reported here
                // instead of being thrown, so the tap handlers never see them.
                slots = MPContext.Slots.SavedSlotsInfos.Where(x => x.OnlineQuestId == item.QuestId).OrderByDescending(x => x.SaveTime).ToList();
                savesListPanel.SetSlots(slots);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void LoadQuests()
        {
            quests = new List<DownloadedQuest>();

            slots = new List<SaveSlotInfo>();

            // Walks the slots newest first, so quests are ordered by their latest save and appear
            // once each; slots whose quest is not in MPContext.Quests are skipped. Example: saves
            // for A (newest), B, then A give [A, B].
            var l = MPContext.Slots.SavedSlotsInfos.OrderByDescending(x => x.SaveTime).ToList();
            foreach (var slot in l)
            {
                var q = MPContext.Quests.Where(x => x.QuestId == slot.OnlineQuestId).FirstOrDefault();
                if (q != null)
                {
                    if (!quests.Contains(q))
                        quests.Add(q);
                }
            }
        }       

    }
}
