/*
 * Runs one dungeon session on screen. The constructor shows a loading label and, after a 0.7 s
 * delay, CreateGameLayer builds a new Level or restores the saved one, adds the info and action
 * panels, and shows a start panel. Closing that panel starts the first player turn or restores the
 * saved turn, then starts the music. Play then cycles through BeginPlayerTurn, EndPlayerTurn and
 * BeginCpuTurn, and the Status field decides which taps and callbacks are acted on. Attack,
 * disarm, spell dice, item, character, pause and result dialogs are each held in a field while
 * open and set back to null in their close handlers. LevelFailed or LevelCompleted opens the
 * result dialog, which leads to a retry, the quest hub or the quest result scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Cocos2D;
using CocosDenshion;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Scenes.Game.Items;
using Zenvodor.XQuest2Base.Scenes.Game.Chars;
using Zenvodor.XQuest2Base.Scenes.Game.Panels;
using Zenvodor.XQuest2Base.Domain.Cards;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Engine;
using Zenvodor.XQuest2Base.Engine.Achievements;
using Zenvodor.XQuest2Base.Engine.Handlers;
using Zenvodor.XQuest2Base.Online;
using Zenvodor.XQuest2Base.Scenes.QuestHub;
using Zenvodor.XQuest2Base.Scenes.Controls;
using Zenvodor.XQuest2Base.Scenes.Panels;
using Zenvodor.XQuest2Base.Scenes.QuestResult;
using Zenvodor.XQuest2Base.Domain.Quest;
using Zenvodor.XQuest2Base.Res;
using Microsoft.Xna.Framework.Input.Touch;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.XQuest2Base.Domain.Status;
using Microsoft.Xna.Framework.Media;

namespace Zenvodor.XQuest2Base.Scenes.Game
{
    /// <summary>
    /// Scene layer that owns the Level and every in-game panel and dialog. The Level receives this
    /// layer in its constructor, and the public methods here (turn control, attacks, spells, items,
    /// traps, selection) are the entry points that callers outside the layer use to change the game
    /// state.
    /// </summary>
    public class GameLayer : BaseSceneLayer
    {
        /// <summary>
        /// Help and boss text panels use this z-order. It puts them above the dialogs at 1000 and
        /// the HUD, but below the start panel at 100000 and the pause layer.
        /// </summary>
        private const int ZORDER_HELP = 99999;
        /// <summary>
        /// Pause, abandon-confirm and result dialogs use this z-order, which is above every other
        /// child, including the start panel at 100000.
        /// </summary>
        private const int ZORDER_PAUSE = 9999999;

        // Game status
        public XQConsts.GameStatuses Status;

        /// <summary>
        /// Stays null until the delayed CreateGameLayer runs. That is why OnExit checks it before
        /// cleanup, since the scene can be left during the 0.7 s loading delay.
        /// </summary>
        private Level level;

        // Characters info
        public LevelCharacter SelectedHero;

        // Panels
        private GameCharInfoPanel heroInfoPanel;
        private GameCharInfoPanel enemyInfoPanel;
        private GameActionsPanel actionsPanel;
        private GameItemDetailsDialog itemDetailsDlg;
        private GameAttackDialog attackDlg;
        private GameTrapDisarmDialog disarmTrapDlg;
        private GameSpellDiceDialog spellDiceDlg;
        private GameResultDialog resultDlg;
        private GamePauseDialog pauseDlg;
        private GameStartPanel startPanel;
        private GameCharInfoDialog charInfoDlg;
        private ConfirmDialog abandonConfirmDlg;
        private GameHelpPanel helpPanel;
        private GameBossTextPanel bossPanel;

        // Honoring
        private SpellHandler spellHandler;
        private GameCardSpell selectedSpell;
        private GameCardItem selectedItem;

        /// <summary>
        /// True when CreateGameLayer found no saved dungeon status. It chooses between
        /// BeginPlayerTurn and RestoreGameStatus when the start panel closes, and it is also passed
        /// to the result dialog.
        /// </summary>
        private bool isNewGame;
        /// <summary>
        /// Set only in OpenResultDialog, from ConfirmDungeonStatus, when the dungeon is completed.
        /// resultDlg_DialogClosed reads it to choose between the quest result scene and the quest
        /// hub.
        /// </summary>
        private bool isQuestCompleted;
        /// <summary>
        /// Playlist of level tracks, shuffled once per layer. currentMusicIdx walks it cyclically.
        /// </summary>
        private List<string> musicFiles;
        private int currentMusicIdx;
        /// <summary>
        /// Non-null while boss music should play. CheckPlayingMusic then replays this track instead
        /// of advancing the playlist, until StopBossMusic clears it.
        /// </summary>
        private string currentBossMusic;

        /// <summary>
        /// Sets the base layer flags and prepares the shuffled playlist. Level creation is deferred
        /// 0.7 s through a CCSequence, so the loading label is on screen for that delay before
        /// CreateGameLayer replaces it.
        /// </summary>
        public GameLayer()
        {
            IsAdsControllerDisabled = true;
            IsMusicHandled = true;
            IsMusicLoopDisabled = true;

            InitializeMusic();

            CreateLoadingText();
            RunAction(new CCSequence(new CCDelayTime(0.7f), new CCCallFunc(CreateGameLayer)));
        }

        private void CreateLoadingText()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            // The label is fitted to the full screen width and 8% of the screen height, then
            // centred with a 0.5/0.5 anchor.
            var lblLoading = new CCLabelBMFontFit(XRes.gameLoading, "fonts/std-main-font-export.fnt", winSize.Width, winSize.Height * 0.08f);
            lblLoading.Position = new CCPoint(winSize.Width / 2, winSize.Height / 2);
            lblLoading.AnchorPoint = new CCPoint(0.5f, 0.5f);

            AddChild(lblLoading);
        }

        /// <summary>
        /// Builds the playable scene. Besides the deferred call from the constructor,
        /// ReloadLastSavedGame also calls it to rebuild after a retry. For that reason it starts by
        /// removing every child, so each call starts from an empty layer.
        /// </summary>
        private void CreateGameLayer()
        {
            // Cleanup all texts, just keep the background to perform the next action (prevents flick on screen transition)
            RemoveAllChildrenWithCleanup(true);

            // removes all cache except the background (garantees the background is not removed as well)
            try { CCTextureCache.SharedTextureCache.RemoveUnusedTextures(); }
            catch { }

            // Create the level
            var winSize = CCDirector.SharedDirector.WinSize;

            // A null PlayingDungeonStatus means no dungeon was saved mid-play, so a fresh dungeon
            // with the next number is created. Otherwise the saved Level object is reused.
            if (XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus == null)
            {
                isNewGame = true;

                // Create a new dungeon status for the current quest
                int newDungeonNumber = XQContext.Slot.CurrentQuestStatus.GetNextDungeonNumber();
                // This must run before the new level is stored into PlayingDungeonStatus, because
                // this call is what creates that status object.
                XQContext.CreateNewDungeonStatus(newDungeonNumber);

                level = new Level(this, new CCRect(0, 0, winSize.Width, winSize.Height));
                level.InitNewGame();
                // Keeping the level inside the dungeon status is what lets SaveAndExitGame persist
                // it, and lets the else branch load it back later.
                XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Level = level;
            }
            else
            { // Load the saved level
                isNewGame = false;

                level = XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Level;
                // A loaded level is first re-attached to this layer and the current screen
                // rectangle, and only then initialised as a saved game.
                level.InitAfterLoad(this, new CCRect(0, 0, winSize.Width, winSize.Height));
                level.InitSavedGame();
            }

            AddChild(level.LevelNode);
            // Published globally for other game code. OnExit resets it to null.
            XQGameContext.Lvl = level;

            // Create panels
            CreateContents();

            // Display dungeon start panel
            startPanel = new GameStartPanel();
            // The actions panel stays hidden until this panel closes. The handler then starts or
            // restores play.
            startPanel.PanelClosed += new Action(startPanel_PanelClosed);
            AddChild(startPanel, 100000);

            // Game start sfx
            UIHelper.PlayEffect("sounds/sfx/sfx_level_start");
        }

        /// <summary>
        /// Shuffles by ordering on random keys. For example, if game1, game2 and game3 draw keys
        /// 812, 37 and 400, the ascending order gives game2, game3, game1. Playback always starts
        /// at index 0 of that shuffled list.
        /// </summary>
        private void InitializeMusic()
        {
            musicFiles = new List<string>();
            musicFiles.Add("sounds/music/music_game1");
            musicFiles.Add("sounds/music/music_game2");
            musicFiles.Add("sounds/music/music_game3");

            musicFiles = musicFiles.OrderBy(a => XQGameContext.Rnd.Next()).ToList();
            currentMusicIdx = 0;
        }

        /// <summary>
        /// Nothing plays unless music is enabled and the game has control of media playback. When a
        /// boss is already in play (a restored game), a boss track is chosen instead of the
        /// playlist. The 3-second poll is scheduled only inside that condition, so with music off,
        /// CheckPlayingMusic never runs for this layer.
        /// </summary>
        private void StartLevelMusic()
        {
            try
            {
                if (XQContext.Settings.IsMusicOn
                    && UIHelper.MediaGameHasControl)
                {
                    if (level.IsBossInPlay)
                        PlayBossMusic(false);
                    else
                    {
                        LayerMusicFile = musicFiles[currentMusicIdx];
                        MusicPlay();
                    }

                    // CheckPlayingMusic then runs every 3 seconds, restarting or advancing music
                    // whenever nothing is playing.
                    Schedule(CheckPlayingMusic, 3);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error starting level music: " + ex);
            }
        }

        /// <summary>
        /// Called by the 3-second schedule. When music is on but idle, it replays the boss track if
        /// one is set. Otherwise it advances the playlist with wrap-around: with three files, index
        /// 2 becomes 3, which resets to 0. Errors are only logged, so a failed track does not stop
        /// the schedule.
        /// </summary>
        private void CheckPlayingMusic(float dt)
        {
            try
            {
                if (XQContext.Settings.IsMusicOn && !CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                {
                    if (string.IsNullOrEmpty(currentBossMusic))
                    {
                        currentMusicIdx = currentMusicIdx + 1;
                        if (currentMusicIdx >= musicFiles.Count)
                            currentMusicIdx = 0;

                        LayerMusicFile = musicFiles[currentMusicIdx];
                    }
                    else
                        LayerMusicFile = currentBossMusic;

                    MusicPlay();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error checking level music: " + ex);
            }
        }

        /// <summary>
        /// Chooses a boss track and makes it the one the poll keeps replaying. The text track is
        /// used while the boss description panel is open. Otherwise Rnd.Next(2) yields 0 or 1,
        /// picking boss1 or boss2. With music off or without media control, currentBossMusic stays
        /// unchanged.
        /// </summary>
        public void PlayBossMusic(bool isBossTextMusic)
        {
            try
            {
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    if (isBossTextMusic)
                        currentBossMusic = "sounds/music/music_boss_text";
                    else
                    {
                        int bossMusicIdx = XQGameContext.Rnd.Next(2);
                        currentBossMusic = "sounds/music/music_boss1";
                        if (bossMusicIdx == 1)
                            currentBossMusic = "sounds/music/music_boss2";
                    }

                    LayerMusicFile = currentBossMusic;
                    MusicPlay();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error playing boss music: " + ex);
            }
        }

        /// <summary>
        /// Clearing currentBossMusic first means the next CheckPlayingMusic tick, seeing nothing
        /// playing, advances to the next playlist track instead of restarting boss music.
        /// </summary>
        public void StopBossMusic()
        {
            currentBossMusic = null;
            MusicStop();
        }

        /// <summary>
        /// When the current level has a translated boss description, the boss text panel opens with
        /// the text track. bossPanel_PanelClosed later swaps to a regular boss track. Without a
        /// description, a regular boss track starts at once.
        /// </summary>
        public void BossDiscovered(LevelCharacter bossEnemy)
        {
            string bossDescription = GetBossDescriptionText();
            if (!string.IsNullOrEmpty(bossDescription))
            {
                OpenBossText(bossEnemy, bossDescription);
                PlayBossMusic(true);
            }
            else
                PlayBossMusic(false);
        }

        /// <summary>
        /// Returns null when there is no current level info, no translation for it, or a
        /// description that is empty or whitespace.
        /// </summary>
        private string GetBossDescriptionText()
        {
            if (XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo != null)
            {
                var levelInfo = XQContext.Slot.CurrentQuestStatus.CurrentLevelInfo;
                var tran = levelInfo.GetCurrentTranslatedData();

                if (tran != null
                    && !string.IsNullOrWhiteSpace(tran.BossDescription))
                {
                    return tran.BossDescription;
                }
            }

            return null;
        }

        /// <summary>
        /// Failures while building the panel are only logged, leaving bossPanel at whatever value
        /// it had.
        /// </summary>
        private void OpenBossText(LevelCharacter bossEnemy, string text)
        {
            try
            {
                bossPanel = new GameBossTextPanel(bossEnemy, text);
                bossPanel.PanelClosed += new Action(bossPanel_PanelClosed);
                AddChild(bossPanel, ZORDER_HELP);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }

        /// <summary>
        /// The text track is replaced by a randomly chosen boss track once the description is
        /// dismissed.
        /// </summary>
        private void bossPanel_PanelClosed()
        {
            bossPanel = null;
            PlayBossMusic(false);
        }

        /// <summary>
        /// Runs once, when the dungeon start panel is dismissed. Play begins or resumes before
        /// music and help start. CheckTurnsLimit also fills in the turns display, and it fails the
        /// level right away if a restored game is already at its limit.
        /// </summary>
        private void startPanel_PanelClosed()
        {
            startPanel = null;
            actionsPanel.Visible = true;

            if (isNewGame)
                BeginPlayerTurn(false);
            else
                RestoreGameStatus();

            // Present game help
            StartLevelMusic();
            CheckGameHelp("gamestart1");

            // Present message if reached turn limit
            CheckTurnsLimit();
        }

        /// <summary>
        /// Hooks that callers use to show the first-time help for spells, items and search/disarm
        /// highlights.
        /// </summary>
        public void OpenedSpellsList()
        {
            CheckGameHelp("spells");
        }

        public void OpenedItemsList()
        {
            CheckGameHelp("items");
        }

        public void HighlighteSearchOrDisarm()
        {
            CheckGameHelp("searchitems");
        }

        /// <summary>
        /// Tutorial help is shown only while playing a quest whose system file name starts with the
        /// intro quest prefix, and only once per help code. The code is added and the help messages
        /// are saved as soon as the panel opens, so a code shown once is not shown again even if
        /// the game closes before the panel does.
        /// </summary>
        private void CheckGameHelp(string helpCode)
        {
            try
            {
                if (XQContext.Slot.CurrentQuestStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest")
                    && !XQContext.HelpMsgs.DisplayedMessagesCodes.Contains(helpCode))
                {
                    helpPanel = new GameHelpPanel(helpCode, 10, 90, 80, 80);
                    helpPanel.PanelClosed += new Action<string>(helpPanel_PanelClosed);
                    AddChild(helpPanel, ZORDER_HELP);

                    UIHelper.PlayEffect("sounds/sfx/sfx_game_help");

                    // Register help message code so it won't be shown anymore
                    XQContext.HelpMsgs.DisplayedMessagesCodes.Add(helpCode);
                    XQContext.HelpMsgs.Save();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }

        /// <summary>
        /// Chains two-part tutorials: closing "gamestart1" offers "gamestart2", and closing
        /// "attack1" offers "attack2". Each is still subject to the show-once rule in
        /// CheckGameHelp.
        /// </summary>
        private void helpPanel_PanelClosed(string helpCode)
        {
            helpPanel = null;

            if (helpCode == "gamestart1")
                CheckGameHelp("gamestart2");
            else if (helpCode == "attack1")
                CheckGameHelp("attack2");
        }

        /// <summary>
        /// Resumes the turn that was active when the game was saved. A saved GameComplete or
        /// GameOver status goes straight to the result dialog through a run action. Any other saved
        /// status starts no turn.
        /// </summary>
        private void RestoreGameStatus()
        {
            Status = XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.GameStatus;

            if (Status == XQConsts.GameStatuses.PlayerTurn)
                BeginPlayerTurn(true);
            else if (Status == XQConsts.GameStatuses.CpuTurn)
                BeginCpuTurn(true);
            else if (Status == XQConsts.GameStatuses.GameComplete
                     || Status == XQConsts.GameStatuses.GameOver)
            {
                RunAction(new CCCallFunc(OpenResultDialog));
            }
        }

        #region Cleanup

        /// <summary>
        /// Each cleanup step has its own empty catch, so a failure in one cannot skip the others or
        /// the base OnExit call. This also covers the case where the level was never created.
        /// </summary>
        public override void OnExit()
        {
            try
            {
                XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus = null;
            }
            catch { }

            try
            {
                XQGameContext.Lvl = null;
            }
            catch { }

            try
            {
                if (level != null)
                    level.CleanupOnExit();
            }
            catch { }

            base.OnExit();
        }
        #endregion

        /// <summary>
        /// Lays out the HUD. The info panels are squares of min(13% width, 23% height). On an
        /// 800x480 screen that is min(104, 110.4) = 104. The hero panel hangs from the top edge,
        /// and the enemy panel sits below it by the hero panel's height plus a 2% margin.
        /// </summary>
        private void CreateContents()
        {
            var winSize = CCDirector.SharedDirector.WinSize;

            // Actions status
            var squareWi = winSize.Width * 0.13f;
            var squareHi = winSize.Height * 0.23f;
            float squareSize = Math.Min(squareWi, squareHi);
            var yMargin = winSize.Height * 0.02f;

            // Hero info
            var posY = winSize.Height;
            heroInfoPanel = new GameCharInfoPanel(0, posY, squareSize, squareSize);
            heroInfoPanel.GameCharInfoTapped += new GameCharInfoPanel.GameCharInfoTappedDelegate(charInfoPanel_GameCharInfoTapped);
            AddChild(heroInfoPanel);

            // Enemy info
            posY = winSize.Height - heroInfoPanel.ContentSize.Height - yMargin;
            enemyInfoPanel = new GameCharInfoPanel(0, posY, squareSize, squareSize);
            enemyInfoPanel.GameCharInfoTapped += new GameCharInfoPanel.GameCharInfoTappedDelegate(charInfoPanel_GameCharInfoTapped);
            AddChild(enemyInfoPanel);

            // Bottom panel
            actionsPanel = new GameActionsPanel(this);
            actionsPanel.InventoryItemTapped += new GameActionsPanel.InventoryItemTappedDelegate(actionsPanel_InventoryItemTapped);
            actionsPanel.SpellTapped += new GameActionsPanel.SpellTappedDelegate(actionsPanel_SpellTapped);
            actionsPanel.SearchTapped += new GameActionsPanel.SearchTappedDelegate(actionsPanel_SearchTapped);
            actionsPanel.NextHeroTapped += new GameActionsPanel.NextHeroTappedDelegate(actionsPanel_NextHeroTapped);
            actionsPanel.EndTurnTapped += new GameActionsPanel.EndTurnTappedDelegate(actionsPanel_EndTurnTapped);
            actionsPanel.FollowTargetTapped += new GameActionsPanel.FollowTargetTappedDelegate(actionsPanel_FollowTargetTapped);
            // Stays hidden until startPanel_PanelClosed shows it, so no action can be tapped while
            // the start panel is up.
            actionsPanel.Visible = false;
            AddChild(actionsPanel);

            // Pause button
            squareSize = Math.Min(winSize.Width * 0.1f, winSize.Height * 0.2f);
            var posX = winSize.Width * 0.005f + squareSize / 2f;
            posY = squareSize * 0.4f;
            var btnPause = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/button-pause"), squareSize, posX, posY);
            btnPause.OnButtonTap += new CCButtonTapDelegate(pauseButton_OnButtonTap);
            AddChild(btnPause);
        }

        /// <summary>
        /// Taps are ignored while a pause dialog already exists, so pause dialogs cannot stack.
        /// </summary>
        void pauseButton_OnButtonTap(object sender)
        {
            if (pauseDlg == null)
                PauseGame();
        }

        /// <summary>
        /// Handles the hardware back button. It returns false only during a scene transition.
        /// Otherwise it closes the topmost open overlay in a fixed priority order and reports the
        /// press as handled. An attack dialog that cannot close yet still consumes the press. If
        /// nothing is open, it falls through to PauseGame, which exits to the main menu once the
        /// game has ended.
        /// </summary>
        public bool BackButtonPressed()
        {
            if (IsInTransition)
                return false;

            if (helpPanel != null)
            {
                // Close last help panel
                helpPanel.Close();
                return true;
            }

            if (bossPanel != null)
            {
                // Close boss text panel
                bossPanel.Close();
                return true;
            }

            if (startPanel != null)
            {
                // Close dungeon start panel (if pause wasn't pressed and touch wasn't forces close)
                startPanel.Close();
                return true;
            }

            if (abandonConfirmDlg != null)
            {
                // Close abandon dialog (cancel all)
                abandonConfirmDlg.Close(false);
                return true;
            }

            if (pauseDlg != null)
            {
                // Close pause (resume game)
                pauseDlg.Close(false);
                return true;
            }

            if (itemDetailsDlg != null)
            {
                // Close item details
                itemDetailsDlg.Close(false);
                return true;
            }

            if (charInfoDlg != null)
            {
                // Close char info dialog
                charInfoDlg.Close(false);
                return true;
            }

            if (resultDlg != null)
            {
                // Close victory/loss results
                resultDlg.Close(false);
                return true;
            }

            if (attackDlg != null)
            {
                // Close attack dialog (just in case to no hang if needed)
                if (attackDlg.IsCloseEnabled())
                    attackDlg.Close(false);
                return true;
            }

            if (actionsPanel.CloseActionsList())
            {
                // Close spells list or items list
                return true;
            }

            // Otherwise, if the game is in progress, pauses the game.
            PauseGame();
            return true;
        }

        /// <summary>
        /// GameComplete, GameOver and Exited all count as not playing. Turn changes and pausing
        /// check this to avoid acting on a finished game.
        /// </summary>
        public bool IsGamePlaying()
        {
            return (Status != XQConsts.GameStatuses.GameComplete
                    && Status != XQConsts.GameStatuses.GameOver
                    && Status != XQConsts.GameStatuses.Exited);
        }
        
        /// <summary>
        /// Closes only the item details and character info dialogs. It runs before the attack,
        /// disarm, spell dice, item and result dialogs open, so those two informational dialogs
        /// never sit under a combat dialog.
        /// </summary>
        private void CloseOtherDialogs()
        {
            try
            {
                if (itemDetailsDlg != null)
                    itemDetailsDlg.Close(false);

                if (charInfoDlg != null)
                    charInfoDlg.Close(false);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error closing other dialogs: " + ex);
            }
        }

        /// <summary>
        /// Pauses only when no character overlaps another, according to the level. Otherwise a
        /// short "wait" toast is shown and play continues. When the game is no longer playing, the
        /// same request leaves to the main menu instead of showing the pause dialog.
        /// </summary>
        private void PauseGame()
        {
            try
            {
                if (IsGamePlaying())
                {
                    if (!level.IsAnyCharacterOverOthers())
                    {
                        PauseAllGameActions();
                        MusicPause();
                        pauseDlg = new GamePauseDialog();
                        pauseDlg.InitDialog(50, 80);
                        pauseDlg.DialogClosed += new Action<bool>(pauseDlg_DialogClosed);
                        AddChild(pauseDlg, ZORDER_PAUSE);
                    }
                    else
                        ShowToastMessage(XRes.stdWait, 2, ToastMessage.ToastMessageSizes.Small);
                }
                else
                {
                    ExitGameToMainMenu();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Only a true result with one of the three explicit choices leaves the game. Any other
        /// close resumes actions and music. In the abandon case, everything stays paused while the
        /// confirmation is up. The finally block clears pauseDlg in every case, including after an
        /// error.
        /// </summary>
        private void pauseDlg_DialogClosed(bool result)
        {
            try
            {
                if (result && pauseDlg.Result == GamePauseDialog.GamePauseDialogResults.ExitWithoutSave)
                {
                    ExitGameToMainMenu();
                }
                else if (result && pauseDlg.Result == GamePauseDialog.GamePauseDialogResults.SaveAndExit)
                {
                    SaveAndExitGame();
                }
                else if (result && pauseDlg.Result == GamePauseDialog.GamePauseDialogResults.AbandonDungeon)
                {
                    ShowAbandonDungeonConfirm();
                }
                else
                {
                    ResumeAllGameActions();
                    MusicResume();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                pauseDlg = null;
            }
        }

        private void ShowAbandonDungeonConfirm()
        {
            try
            {
                abandonConfirmDlg = new ConfirmDialog(XRes.gameAbandonDungeonConfirm, 30, false);
                abandonConfirmDlg.InitDialog(70, 60);
                abandonConfirmDlg.DialogClosed += new Action<bool>(abandonConfirmDlg_DialogClosed);
                AddChild(abandonConfirmDlg, ZORDER_PAUSE);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Confirming drops the in-progress dungeon status and saves the slot before going to the
        /// quest hub, so the abandoned dungeon cannot be resumed. Cancelling resumes the actions
        /// and music that were paused when the pause dialog opened.
        /// </summary>
        private void abandonConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus = null;
                    XQContext.SaveCurrentSlot();
                    ExitGameToQuestHub();
                }
                else
                {
                    ResumeAllGameActions();
                    MusicResume();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                abandonConfirmDlg = null;
            }
        }

        /// <summary>
        /// Unlike PauseAllGameActions, this discards running actions on the layer, the level and
        /// any open combat or info dialog, rather than keeping them for a resume. It also pauses
        /// the scheduler, so ReloadLastSavedGame must resume it before rebuilding.
        /// </summary>
        private void StopAllGameActions()
        {
            try
            {
                StopAllActions();
                PauseSchedulerAndActions();

                level.StopAllGameActions();
                if (attackDlg != null)
                    attackDlg.StopAllActions();

                if (disarmTrapDlg != null)
                    disarmTrapDlg.StopAllActions();

                if (spellDiceDlg != null)
                    spellDiceDlg.StopAllActions();

                if (itemDetailsDlg != null)
                    itemDetailsDlg.StopAllActions();

                if (charInfoDlg != null)
                    charInfoDlg.StopAllActions();
            }
            catch (Exception ex)
            {
                CCLog.Log("Error: " + ex);
            }
        }

        /// <summary>
        /// Freezes the layer, the level and any open combat or info dialog in place.
        /// ResumeAllGameActions undoes this for the same set of objects.
        /// </summary>
        private void PauseAllGameActions()
        {
            try
            {
                PauseSchedulerAndActions();

                level.PauseAllGameActions();
                if (attackDlg != null)
                    attackDlg.PauseSchedulerAndActions();

                if (disarmTrapDlg != null)
                    disarmTrapDlg.PauseSchedulerAndActions();

                if (spellDiceDlg != null)
                    spellDiceDlg.PauseSchedulerAndActions();

                if (itemDetailsDlg != null)
                    itemDetailsDlg.PauseSchedulerAndActions();

                if (charInfoDlg != null)
                    charInfoDlg.PauseSchedulerAndActions();
            }
            catch (Exception ex)
            {
                CCLog.Log("Error: " + ex);
            }
        }

        private void ResumeAllGameActions()
        {
            try
            {
                ResumeSchedulerAndActions();

                level.ResumeAllGameActions();
                if (attackDlg != null)
                    attackDlg.ResumeSchedulerAndActions();

                if (disarmTrapDlg != null)
                    disarmTrapDlg.ResumeSchedulerAndActions();

                if (spellDiceDlg != null)
                    spellDiceDlg.ResumeSchedulerAndActions();

                if (itemDetailsDlg != null)
                    itemDetailsDlg.ResumeSchedulerAndActions();

                if (charInfoDlg != null)
                    charInfoDlg.ResumeSchedulerAndActions();
            }
            catch (Exception ex)
            {
                CCLog.Log("Error: " + ex);
            }
        }

        /// <summary>
        /// The order matters: the level prepares its state first, then the current Status is stored
        /// (RestoreGameStatus reads it on the next load), the save counter is incremented, and only
        /// then is the slot written and the scene left.
        /// </summary>
        private void SaveAndExitGame()
        {
            // Save game
            level.PrepareForSave();
            XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.GameStatus = Status;
            XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.SavesCount++;
            XQContext.SaveCurrentSlot();

            // Back to main menu
            ExitGameToMainMenu();
        }

        /// <summary>
        /// Setting Exited makes IsGamePlaying false, so any pending turn callbacks stop acting.
        /// Unscheduling also ends the 3-second music poll, so it cannot restart music after
        /// MusicStop.
        /// </summary>
        private void ExitGameToMainMenu()
        {
            Status = XQConsts.GameStatuses.Exited;
            MusicStop();

            try
            {
                UnscheduleAllSelectors();
                StopAllActions();
            }
            catch
            {
            }

            NavigateBack();
        }

        /// <summary>
        /// Outside the intro quest, this asks the quest hub to show an interstitial with the
        /// end-quest flag cleared. Errors reading the quest file name are swallowed, so navigation
        /// still happens.
        /// </summary>
        private void ExitGameToQuestHub()
        {
            try
            {
                // request interstitial messages to show at quest hub screen
                // (not for Intro)
                if (!XQContext.Slot.CurrentQuestStatus.QuestSystemFileName.StartsWith("Q001_IntroQuest"))
                {
                    XQContext.IsInterstitialRequested = true;
                    XQContext.IsInterstitialEndQuest = false;
                }
            }
            catch { }
            
            // Finish game
            var xmlScene = new QuestHubScene();
            NavigateTo(xmlScene, false);
        }

        /// <summary>
        /// Status changes at once, so IsGamePlaying turns false immediately. The result dialog
        /// opens only after a 0.6 s delay.
        /// </summary>
        public void LevelFailed()
        {
            try
            {
                Status = XQConsts.GameStatuses.GameOver;

                RunAction(new CCSequence(
                    new CCDelayTime(0.6f),
                    new CCCallFunc(OpenResultDialog)));
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// The dungeon prize, scaled by the level's difficulty, is granted immediately, before the
        /// 0.6 s delay and before the result dialog appears.
        /// </summary>
        public void LevelCompleted()
        {
            try
            {
                Status = XQConsts.GameStatuses.GameComplete;
                XQContext.AssignPrizeForDungeonCompleted(level.DifficultyLevel);

                RunAction(new CCSequence(
                    new CCDelayTime(0.6f),
                    new CCCallFunc(OpenResultDialog)));
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// The three steps are wrapped separately, so a failure while stopping actions does not
        /// block the dialog, and a failure creating the dialog does not block the dungeon
        /// confirmation. The dialog mode follows Status: GameComplete shows LevelComplete, and
        /// anything else shows GameOver.
        /// </summary>
        private void OpenResultDialog()
        {
            // Possibly the user just used a item attack card on his last attack
            CloseOtherDialogs();

            try
            {
                StopAllGameActions();
                MusicStop();
            }
            catch { }

            UIHelper.PlayEffect("sounds/sfx/sfx_level_end");

            try
            {
                resultDlg = new GameResultDialog(
                    (Status == XQConsts.GameStatuses.GameComplete ? GameResultDialog.GameResultDialogModes.LevelComplete : GameResultDialog.GameResultDialogModes.GameOver),
                    isNewGame);
                resultDlg.InitDialog(70, 94);
                resultDlg.DialogClosed += new Action<bool>(resultDlg_DialogClosed);
                AddChild(resultDlg, ZORDER_PAUSE);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }

            try
            {
                // Only a completed dungeon is confirmed. Single-player and online play use
                // different contexts, and the returned flag tells whether the whole quest is now
                // complete.
                if (Status == XQConsts.GameStatuses.GameComplete)
                {
                    if (XQContext.IsSinglePlay)
                        isQuestCompleted = XQContext.ConfirmDungeonStatus();
                    else
                        isQuestCompleted = MPContext.ConfirmDungeonStatus();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// After a game over, Retry reloads the last save. Any other choice clears the dungeon
        /// status, saves and returns to the quest hub. After a completion, the quest result scene
        /// opens if the quest was completed, and otherwise the quest hub opens.
        /// </summary>
        private void resultDlg_DialogClosed(bool res)
        {
            try
            {
                if (Status == XQConsts.GameStatuses.GameOver)
                {
                    if (resultDlg.GameDialogResult == GameResultDialog.GameResultDialogResults.Retry)
                    {
                        // retry
                        ReloadLastSavedGame();
                    }
                    else
                    {
                        // Finish game
                        XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus = null;
                        XQContext.SaveCurrentSlot();

                        ExitGameToQuestHub();
                    }
                }
                else
                {
                    if (isQuestCompleted)
                    {
                        // navigate to quest result screen
                        var xmlScene = new QuestResultScene();
                        NavigateTo(xmlScene, false);
                    }
                    else
                    {
                        // Finish game
                        ExitGameToQuestHub();
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                resultDlg = null;
            }
        }

        /// <summary>
        /// Reloads the stored slot and rebuilds the layer from it. Status is reset to PlayerTurn
        /// and the scheduler resumed, because OpenResultDialog paused everything. In online play, a
        /// slot id that no longer resolves leaves the layer as it is.
        /// </summary>
        private void ReloadLastSavedGame()
        {
            if (XQContext.IsSinglePlay)
            {
                var slot = XQContext.Slots.GetSlotByIndex(XQContext.Slot.SlotIndex);
                XQContext.LoadSavedSlot(slot);
                Status = XQConsts.GameStatuses.PlayerTurn;
                ResumeSchedulerAndActions();
                CreateGameLayer();
            }
            else
            {
                var slot = MPContext.Slots.GetSlotById(((OnlineSaveSlotStatus)XQContext.Slot).SlotId);
                if (slot != null)
                {
                    MPContext.LoadSavedSlot(slot);
                    Status = XQConsts.GameStatuses.PlayerTurn;
                    ResumeSchedulerAndActions();
                    CreateGameLayer();
                }
            }
        }

        /// <summary>
        /// Gives control to the level for the CPU turn. The "CPU turn" toast appears only when the
        /// level still has playing enemies. The isFromSavedGame flag is passed through unchanged.
        /// </summary>
        private void BeginCpuTurn(bool isFromSavedGame)
        {
            if (IsGamePlaying())
            {
                Status = XQConsts.GameStatuses.CpuTurn;
                actionsPanel.IsPlayerTurn = false;

                if (level.HasPlayingEnemies())
                    ShowToastMessage(XRes.gameCpuTurn, 2, ToastMessage.ToastMessageSizes.Small);

                level.BeginCpuTurn(isFromSavedGame);
            }
        }

        /// <summary>
        /// Sets the turn state that every tap handler checks, then lets the level start the heroes'
        /// turn.
        /// </summary>
        public void BeginPlayerTurn(bool isFromSavedGame)
        {
            if (IsGamePlaying())
            {
                Status = XQConsts.GameStatuses.PlayerTurn;
                actionsPanel.IsPlayerTurn = true;

                ShowToastMessage(XRes.gamePlayerTurn, 2, ToastMessage.ToastMessageSizes.Small);

                // Allow each player or creature to make its action
                level.BeginPlayerTurn(isFromSavedGame);
            }
        }

        /// <summary>
        /// The turn cannot end while any character is still moving; a toast asks the player to
        /// wait. After the level closes the player turn, the CPU turn begins only if the turns
        /// limit was not reached.
        /// </summary>
        public void EndPlayerTurn()
        {
            if (IsGamePlaying())
            {
                if (!level.IsAnyCharacterMoving())
                {
                    level.EndPlayerTurn();

                    // Check turns limit
                    if (CheckTurnsLimit())
                    {
                        // Begin next CPU turn
                        BeginCpuTurn(false);
                    }
                }
                else
                {
                    ShowToastMessage(XRes.gameWaitCharsMoving, 2, ToastMessage.ToastMessageSizes.Small);
                }
            }
        }

        /// <summary>
        /// A TurnsLimit of zero or less means unlimited. With a limit of 20, CurrentTurn 19 returns
        /// true and play continues, while CurrentTurn 20 calls LevelFailed and returns false.
        /// Exceptions are logged and treated as "continue".
        /// </summary>
        private bool CheckTurnsLimit()
        {
            // Check turns limit (if limit reached, just mark the game as lost)
            try
            {
                if (level.TurnsLimit > 0)
                {
                    actionsPanel.UpdateTurnsLimit(level.CurrentTurn, level.TurnsLimit);

                    if (level.CurrentTurn >= level.TurnsLimit)
                    {
                        LevelFailed();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error checking turns limit: " + ex);
            }

            return true;
        }

        /// <summary>
        /// Either info panel opens the same character dialog for the tapped character, and the
        /// first time this happens in the intro quest the character details help is shown too.
        /// </summary>
        private void charInfoPanel_GameCharInfoTapped(LevelCharacter character)
        {
            try
            {
                charInfoDlg = new GameCharInfoDialog(character);
                charInfoDlg.DialogClosed += new Action<bool>(charInfoDlg_DialogClosed);
                charInfoDlg.InitDialog(80, 85);
                AddChild(charInfoDlg, 1000);

                CheckGameHelp("chardetails");
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void charInfoDlg_DialogClosed(bool obj)
        {
            charInfoDlg = null;
        }

        #region Build Actions List

        /// <summary>
        /// Acts only during the player turn with a hero selected. When the level highlights valid
        /// targets, selectedItem waits for UseItemOnTarget or PassItemToTarget to consume it. When
        /// no target is highlighted, the item is used on the selected hero immediately.
        /// </summary>
        void actionsPanel_InventoryItemTapped(GameCardItem item, int idx)
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn && SelectedHero != null && item != null)
                {
                    // Store selected item
                    selectedItem = item;

                    // Highlight player actions and targets
                    if (level.HighlightItemTargets(SelectedHero))
                        ShowToastMessage(XRes.gameToastTarget, 2, ToastMessage.ToastMessageSizes.Small);
                    else
                        UseItemOnTarget(SelectedHero);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// The hero must still have attack or search actions. A cost of zero or less is free.
        /// Otherwise current magic must cover it: a cost of 3 with 2 points does nothing.
        /// Targetable spells wait for a target tap, or fall back to normal highlights plus a "no
        /// targets" toast. Self-only spells cast on the hero at once. A spell that is neither
        /// targetable nor self-only is ignored.
        /// </summary>
        void actionsPanel_SpellTapped(GameCardSpell spell, int idx)
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn && SelectedHero != null && SelectedHero.HasAttackOrSearchActions() && spell != null)
                {
                    if (spell.MagicCost <= 0 || SelectedHero.CurrentMagicPoints >= spell.MagicCost)
                    {
                        if (spell.IsAllowedCastOnEnemy || spell.IsAllowedCastOnAlly)
                        {
                            if (level.HighlightSpellTargets(SelectedHero, spell))
                            {
                                selectedSpell = spell;
                                ShowToastMessage(XRes.gameToastTarget, 2, ToastMessage.ToastMessageSizes.Small);
                            }
                            else
                            {
                                level.HighlightPlayerActions(SelectedHero);
                                ShowToastMessage(XRes.gameNoSpellTargets, 2, ToastMessage.ToastMessageSizes.Small);
                            }
                        }
                        else if (spell.IsSelfCastableOnly)
                            CastSpell(SelectedHero, SelectedHero, spell);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        void actionsPanel_SearchTapped()
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn && SelectedHero != null)
                    SearchRoom();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        void actionsPanel_NextHeroTapped()
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn && SelectedHero != null)
                {
                    // Null means no other hero is available, and the current selection then stays
                    // unchanged.
                    LevelCharacter nextHero = level.GetNextPlayingHero(SelectedHero);
                    if (nextHero != null)
                    {
                        SelectCharacter(nextHero);
                        level.CenterOnCharacter(nextHero);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        void actionsPanel_EndTurnTapped()
        {
            try
            {
                EndPlayerTurn();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        /// <summary>
        /// Reads the toggle state the panel has already flipped, and tells the level to start or
        /// stop following the enemy.
        /// </summary>
        void actionsPanel_FollowTargetTapped()
        {
            try
            {
                if (actionsPanel.IsFollowTargetSelected)
                    level.StartFollowingEnemy();
                else
                    level.StopFollowingEnemy();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        #endregion

        #region Character Selection

        /// <summary>
        /// For heroes and hero creatures, it clears the hero panel if it shows this character and
        /// drops the selection if this was SelectedHero. Highlights and the action panel are reset
        /// only during the player turn. For enemies, only the enemy panel is cleared.
        /// </summary>
        public void UnselectCharacter(LevelCharacter character)
        {
            try
            {
                if (character.IsHero || character.IsHeroCreature)
                {
                    if (heroInfoPanel.Character != null && character == heroInfoPanel.Character)
                        heroInfoPanel.SetCharacter(null);

                    if (SelectedHero == character)
                    {
                        SelectedHero.IsSelected = false;
                        SelectedHero = null;

                        // If in player turn, refresh actions
                        if (IsPlayerTurn())
                        {
                            level.ClearTileHighlights();
                            actionsPanel.SetSelectedHero(null);
                        }
                    }
                }
                else
                {
                    if (enemyInfoPanel.Character != null && character == enemyInfoPanel.Character)
                        enemyInfoPanel.SetCharacter(null);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error unselecting character: " + ex);
            }
        }

        /// <summary>
        /// A hero becomes the acting SelectedHero only during the player turn and while its status
        /// is Normal. In that case, other heroes are deselected and its actions highlighted.
        /// Otherwise the hero is only shown in the info panel. Enemies always go to the enemy
        /// panel.
        /// </summary>
        public void SelectCharacter(LevelCharacter levelCharacter)
        {
            if (levelCharacter.IsHero || levelCharacter.IsHeroCreature)
            {
                if (IsPlayerTurn() && levelCharacter.Status == LevelCharacter.CharStatuses.Normal)
                {
                    // Deselects selected heroes
                    level.UnselectAllCharacters(true, false);

                    SelectedHero = levelCharacter;
                    SelectedHero.IsSelected = true;
                    level.HighlightPlayerActions(SelectedHero);
                    heroInfoPanel.SetCharacter(SelectedHero);
                    actionsPanel.SetSelectedHero(SelectedHero);
                }
                else
                    heroInfoPanel.SetCharacter(levelCharacter);
            }
            else
                enemyInfoPanel.SetCharacter(levelCharacter);
        }

        #endregion

        /// <summary>
        /// Ignored without a selected hero or with no movement steps left. After the move, only the
        /// panel's enabled actions are refreshed and no new tile highlights are drawn.
        /// </summary>
        public void MoveCharacter(LevelSquare square)
        {
            if (SelectedHero != null && SelectedHero.CurrentMovementSteps > 0)
            {
                level.MoveCharacter(SelectedHero, square);

                // Remove previous highlights because the character has moved
                level.ClearTileHighlights();

                actionsPanel.UpdateEnabledActions();
            }
        }

        public void UpdateEnabledActions()
        {
            actionsPanel.UpdateEnabledActions();
        }

        private void UpdateCharInfoStats()
        {
            if (heroInfoPanel != null)
                heroInfoPanel.UpdateStats();

            if (enemyInfoPanel != null)
                enemyInfoPanel.UpdateStats();
        }

        public bool IsFollowTargetSelected()
        {
            return actionsPanel.IsFollowTargetSelected;
        }

        public bool IsPlayerTurn()
        {
            return Status == XQConsts.GameStatuses.PlayerTurn;
        }

        #region Attacking

        /// <summary>
        /// Player-initiated attack by the selected hero. It also triggers the first attack tutorial
        /// message.
        /// </summary>
        public void AttackEnemy(LevelCharacter enemy)
        {
            AttackEnemy(SelectedHero, enemy);
            CheckGameHelp("attack1");
        }

        /// <summary>
        /// The attack is marked as done when the dialog opens, before any dice are resolved. Damage
        /// is applied later, in attackDlg_DialogClosed. Highlights and the action panel are
        /// refreshed only for a selected hero or hero creature.
        /// </summary>
        public void AttackEnemy(LevelCharacter attacker, LevelCharacter enemy)
        {
            attacker.RotateTowards(enemy);

            // Begin attack
            OpenAttackDialog(attacker, enemy);

            // Update status
            attacker.SetHasAttacked(true);

            if (attacker.IsHero || attacker.IsHeroCreature)
            {
                if (attacker.IsSelected)
                {
                    level.HighlightPlayerActions(attacker);
                    actionsPanel.UpdateEnabledActions();
                }
            }
        }

        #endregion

        #region Honoring

        /// <summary>
        /// Drops the pending spell when the level clears its highlights, so a later target tap
        /// cannot cast it.
        /// </summary>
        public void HighlightsCleared()
        {
            selectedSpell = null;
        }

        /// <summary>
        /// The item moves only when the target has room, and only then does the giver spend its
        /// item use. A full inventory just shows a toast. In both cases the pending item is cleared
        /// and the hero's actions are re-highlighted.
        /// </summary>
        public void PassItemToTarget(LevelCharacter target)
        {
            if (selectedItem != null && SelectedHero != null && target != null)
            {
                if (target.HasSpaceForMoreItems())
                {
                    SelectedHero.Items.Remove(selectedItem);
                    target.Items.Add(selectedItem);

                    SelectedHero.SetHasUsedItem();
                }
                else
                    ShowToastMessage(XRes.gameInventoryFullPass, 3, ToastMessage.ToastMessageSizes.Small);

                level.HighlightPlayerActions(SelectedHero);
                actionsPanel.UpdateEnabledActions();
                selectedItem = null;
            }
        }

        /// <summary>
        /// Applies the pending item to the target. Passing removeCard as true removes the card from
        /// the user's inventory, counts it in the stats and shows the item effect.
        /// </summary>
        public void UseItemOnTarget(LevelCharacter target)
        {
            if (selectedItem != null && SelectedHero != null && target != null)
            {
                HandleItemEffects(SelectedHero, target, selectedItem, true);

                SelectedHero.SetHasUsedItem();
                level.HighlightPlayerActions(SelectedHero);
                actionsPanel.UpdateEnabledActions();
                selectedItem = null;
            }
        }

        public void CastSpellOnTarget(LevelCharacter target)
        {
            if (selectedSpell != null)
                CastSpell(SelectedHero, target, selectedSpell);
        }

        /// <summary>
        /// A fresh SpellHandler is created for each cast, and its result picks one of three
        /// outcomes. Dice rolls open the dice dialog only when dice exist. A summon evokes
        /// EvokeCreaturesCount creatures. A direct effect is shown on the target and resolved at
        /// once. The caster spends its cast whatever the outcome. The handler stays in the field
        /// because the dice dialog and its close handler read it.
        /// </summary>
        public void CastSpell(LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
        {
            spellHandler = new SpellHandler();
            var honoringResult = spellHandler.HandleSpellEffects(level, caster, target, spell);

            if (honoringResult == SpellHandler.SpellHandlerResults.RollSpellDice)
            {
                // Show dice results
                if (spellHandler.SpellDices != null && spellHandler.SpellDices.Count > 0)
                    OpenSpellDiceDialog();
            }
            else if (honoringResult == SpellHandler.SpellHandlerResults.EvokeCreature)
            {
                for (int i = 0; i < spellHandler.EvokeCreaturesCount; i++)
                    level.EvokeCreature(caster, spellHandler.EvokeEnemyType, spellHandler.EvokeCreaturesHP);
            }
            else if (honoringResult == SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget)
            {
                // Show effect and update the target player or creature
                target.CreateEffectSpell();

                level.HandleSuccessfulSpellEffects(caster, target);
            }

            // Update status
            caster.SetHasCastSpell();

            if (caster.IsHero || caster.IsHeroCreature)
            {
                if (caster.IsSelected)
                {
                    level.HighlightPlayerActions(caster);
                    actionsPanel.UpdateEnabledActions();
                    UpdateCharInfoStats();
                }
            }

            // Remove the selected spell (no longer selected)
            selectedSpell = null;

            // If is cpu turn, continue to the next cpu attack/movement after a delay
            if (Status == XQConsts.GameStatuses.CpuTurn && spellDiceDlg == null)
                RunAction(new CCSequence(
                    new CCDelayTime(1),
                    new CCCallFunc(ContinueCpuTurn)));


            //Achievements
            if (caster.IsHero || caster.IsHeroCreature)
            {
                AchievementContext.SpellCasted();
                XQContext.StatsIncreaseSpellsUsed();
            }
        }

        /// <summary>
        /// Secrets are searched before treasures, then the hero spends its search and its
        /// highlights and actions are refreshed.
        /// </summary>
        protected void SearchRoom()
        {
            // search secrets in case the character is inside or on the door
            SearchRoomSecrets();

            // find room treasures
            SearchRoomTreasures();

            SelectedHero.SetHasSearched();
            level.HighlightPlayerActions(SelectedHero);
            UpdateEnabledActions();
        }

        protected void SearchRoomTreasures()
        {
            if (level.IsInRoomSearchableAndSet(SelectedHero, true))
            {
                // The luck argument is one plus the hero's current luck factor. For example, a
                // luck factor of 2 passes 3 to the search.
                var searchResult = ItemSearchHandler.SearchRoom(false, 1 + SelectedHero.GetCurrentLuckFactor(), level.DifficultyLevel);
                HandleSearchResult(searchResult);
                CheckGameHelp("searchroom");
            }
        }

        protected void SearchRoomSecrets()
        {
            // Check if within door or room to search secrets
            level.SearchSecrets(SelectedHero);
            level.IsInRoomSearchableAndSet(SelectedHero, false);
        }

        /// <summary>
        /// Disarms without a dice dialog for the given character. The gold uses the same flag value
        /// as the pass-over path in DisarmTrap, unlike the dialog path, which passes false.
        /// </summary>
        public void AutoDisarmTrap(LevelCharacter character, LevelItem item)
        {
            // Remove the trap from the game
            level.RemoveTrap(item);

            // Reward player
            character.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(level.DifficultyLevel, true));
            character.CreateEffectDisarmTrap();

            // Achievements
            AchievementContext.TrapDisarmed();
        }

        /// <summary>
        /// A hero that can pass over traps removes the trap and is rewarded immediately. Any other
        /// hero must go through the disarm dice dialog.
        /// </summary>
        public void DisarmTrap(LevelItem item)
        {
            SelectedHero.RotateTowards(item);

            if (SelectedHero.CanPassOverTraps())
            {
                // Remove the trap from the game
                level.RemoveTrap(item);

                // Reward player
                SelectedHero.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(level.DifficultyLevel, true));
                SelectedHero.CreateEffectDisarmTrap();
                level.HighlightPlayerActions(SelectedHero);

                // Achievements
                AchievementContext.TrapDisarmed();
            }
            else
                OpenDisarmTrapDialog(SelectedHero, item);
        }

        /// <summary>
        /// A triggered trap always costs one life and is removed. Non-monsters lose all remaining
        /// actions. The hero's highlights and stats are refreshed only if that character is the
        /// selected one.
        /// </summary>
        public void TriggerTrap(LevelCharacter character, LevelItem item)
        {
            level.RemoveCharacterLife(character, null, 1);
            character.CreateEffectTrap();

            // Remove the trap in both cases (the trap was "used")
            level.RemoveTrap(item);

            // Consume all actions (if character has more actions than 1, the player could just press the trap again)
            if (!character.IsMonster)
            {
                character.ConsumeAllActions();

                if (character.IsSelected)
                {
                    // Is a hero, update the action panel
                    level.HighlightPlayerActions(character);
                    actionsPanel.UpdateEnabledActions();
                    UpdateCharInfoStats();
                }

                // Achievements
                AchievementContext.TrapArmed();
            }
        }

        /// <summary>
        /// Without attack or search actions, nothing is searched, but highlights and actions are
        /// still refreshed. A searched chest is removed from the level after its result is handled.
        /// </summary>
        public void SearchItem(LevelItem item)
        {
            if (SelectedHero.HasAttackOrSearchActions())
            {
                SelectedHero.RotateTowards(item);

                var searchResult = ItemSearchHandler.SearchItem(SelectedHero, level, item);
                HandleSearchResult(searchResult);
                SelectedHero.SetHasSearched();

                if (item.ItemType == XQConsts.LevelItemTypes.chest)
                {
                    level.RemoveItem(item);
                }
            }

            level.HighlightPlayerActions(SelectedHero);
            UpdateEnabledActions();
        }

        /// <summary>
        /// Turns a search result into a card. A trap card ends the hero's actions and is shown with
        /// play-after-shown set, so closing the dialog applies it to the hero through
        /// HandleItemEffects. Runes go to the dungeon's rune collection, and quest items are not
        /// added to the inventory. Inventory items need free space; with a full inventory only a
        /// toast appears and no dialog. Non-inventory cards are played when their dialog closes. An
        /// empty chest is shown with nothing added.
        /// </summary>
        private void HandleSearchResult(ItemSearchHandlerResult searchResult)
        {
            var foundItem = new GameCardItem(searchResult.FoundCardType, searchResult.FoundGoldAmount);

            // Check trap damage
            if (searchResult.FoundCardType == XQConsts.ItemCardTypes.TrapDamage)
            {
                SelectedHero.ConsumeAllActions();
                OpenItemDialog(foundItem, true);

                // Achievements
                AchievementContext.TrapArmed();

                // Trap triggered sfx
                UIHelper.PlayEffect("sounds/sfx/sfx_found_trap");
                return;
            }

            bool playCardAfterShown = false;
            bool showDialog = true;

            // Check if the card should be added to inventory, considering the max allowed
            if (searchResult.FoundCardType != XQConsts.ItemCardTypes.EmptyChest)
            {
                if (foundItem.IsRune())
                {
                    XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes.AddRune(foundItem);

                    // Achievements
                    AchievementContext.ArcaneItemFound(XQContext.Slot.CurrentQuestStatus.PlayingDungeonStatus.Runes);
                }
                else if (!foundItem.IsQuestItem())
                {
                    if (LevelHelper.IsItemAddedToInventory(searchResult.FoundCardType))
                    {
                        if (SelectedHero.HasSpaceForMoreItems())
                        {
                            SelectedHero.Items.Add(foundItem);
                            XQContext.StatsIncreaseItemsFound();
                        }
                        else
                        {
                            // Will not show dialog if inventory is full
                            showDialog = false;
                            ShowToastMessage(XRes.gameInventoryFull, 3, ToastMessage.ToastMessageSizes.Small);
                        }
                    }
                    else
                        playCardAfterShown = true;
                }
            }

            if (showDialog)
            {
                OpenItemDialog(foundItem, playCardAfterShown);

                // Play item found sfx
                UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
            }
        }

        /// <summary>
        /// Resolves an item card against the target. A trap result costs one life, and a spawn
        /// result asks the level for a creature of the item's SpawnEnemyType for the target. The
        /// visual effect and the card removal happen only when removeCard is true; cards played
        /// automatically from the item dialog pass false.
        /// </summary>
        private void HandleItemEffects(LevelCharacter user, LevelCharacter target, GameCardItem item, bool removeCard)
        {
            var itemResult = ItemHandler.HandleItemEffects(target, item);
            if (itemResult == ItemHandler.ItemHandlerResults.Trap)
            {
                level.RemoveCharacterLife(target, null, 1);
            }
            else if (itemResult == ItemHandler.ItemHandlerResults.SpawnEnemy)
            {
                level.SpawnCreature(target, item.SpawnEnemyType, false, 1);

                // Spawn enemy sfx
                UIHelper.PlayEffect("sounds/sfx/sfx_spawn_enemy");
            }
            else if (removeCard && itemResult == ItemHandler.ItemHandlerResults.PlayEffect)
            {
                target.CreateEffectItem();
            }

            if (removeCard)
            {
                user.Items.Remove(item);
                XQContext.StatsIncreaseItemsUsed();
            }

            level.HighlightPlayerActions(user);
            UpdateEnabledActions();
            UpdateCharInfoStats();
        }

        #endregion

        /// <summary>
        /// Only the item details and character info dialogs are closed first. The attack dialog
        /// then opens at z-order 1000, above the HUD.
        /// </summary>
        public void OpenAttackDialog(LevelCharacter charAttack, LevelCharacter charDefense)
        {
            CloseOtherDialogs();

            attackDlg = new GameAttackDialog(charAttack, charDefense);
            attackDlg.DialogClosed += new Action<bool>(attackDlg_DialogClosed);
            attackDlg.InitDialog(80, 88);
            AddChild(attackDlg, 1000);
        }

        /// <summary>
        /// Damage is the attack total minus the defense total. For example, 5 − 3 gives 2, which
        /// triggers the successful-attack effects and any attacker special effect. With 2 − 4 = −2,
        /// the defender's special effect runs with the roles swapped instead. A defender that is
        /// still alive after the hit is stunned if the dialog flags it.
        /// </summary>
        void attackDlg_DialogClosed(bool r)
        {
            try
            {
                var damageResult = attackDlg.AttackResult - attackDlg.DefenseResult;
                bool playerDead = level.RemoveCharacterLife(attackDlg.CharDefense, attackDlg.CharAttack, damageResult);

                if (attackDlg.IsDefenderStunned
                    && attackDlg.CharDefense.Status != LevelCharacter.CharStatuses.Dead)
                {
                    // every enemy hitten by attack card is stunned
                    attackDlg.CharDefense.Stun();
                }

                // Update states
                if (damageResult > 0)
                    level.HandleSuccessfulAttackEffects(attackDlg.CharAttack, attackDlg.CharDefense, damageResult);

                // Update after processing successful attack items
                if (damageResult > 0)
                {
                    if (attackDlg.AttackSpecialEffect != null && attackDlg.AttackSpecialResult)
                        level.HandleCombatSpecialEffects(attackDlg.CharAttack, attackDlg.CharDefense, damageResult, attackDlg.AttackSpecialEffect);
                }
                else if (attackDlg.DefenseSpecialEffect != null && attackDlg.DefenseSpecialResult)
                    level.HandleCombatSpecialEffects(attackDlg.CharDefense, attackDlg.CharAttack, damageResult, attackDlg.DefenseSpecialEffect);

                UpdateCharInfoStats();

                // If is cpu turn, continue to the next cpu attack/movement after a delay
                if (Status == XQConsts.GameStatuses.CpuTurn)
                    RunAction(new CCSequence(
                        new CCDelayTime(1),
                        new CCCallFunc(ContinueCpuTurn)));
                else if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    if (playerDead && SelectedHero != null && SelectedHero.Status == LevelCharacter.CharStatuses.Normal)
                        level.HighlightPlayerActions(SelectedHero);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                attackDlg = null;
            }
        }

        /// <summary>
        /// Target of the 1 s delayed callbacks that resume the level's CPU turn after an attack or
        /// spell resolves.
        /// </summary>
        void ContinueCpuTurn()
        {
            level.ContinueCpuTurnAction();
        }

        #region Disarm

        public void OpenDisarmTrapDialog(LevelCharacter character, LevelItem trapItem)
        {
            CloseOtherDialogs();

            disarmTrapDlg = new GameTrapDisarmDialog(character, trapItem);
            disarmTrapDlg.DialogClosed += new Action<bool>(disarmTrapDlg_DialogClosed);
            disarmTrapDlg.InitDialog(60, 80);
            AddChild(disarmTrapDlg, 1000);
        }

        /// <summary>
        /// The hero spends its remaining actions whatever the roll. Disarm and Explode both remove
        /// the trap. Disarm pays gold with the flag false, while Explode costs the hero one life.
        /// Any other result leaves the trap in place.
        /// </summary>
        void disarmTrapDlg_DialogClosed(bool result)
        {
            try
            {
                if (disarmTrapDlg != null)
                {
                    // Consume remaining actions, even if RUNEBAND is in use
                    SelectedHero.SetHasAttacked(true);
                    UpdateEnabledActions();

                    if (disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Disarm
                        || disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Explode)
                    {
                        // Remove the trap in both cases (the trap was "used")
                        level.RemoveTrap(disarmTrapDlg.TrapItem);

                        if (disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Disarm)
                        {
                            // Reward player
                            SelectedHero.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(level.DifficultyLevel, false));
                            SelectedHero.CreateEffectDisarmTrap();

                            // Achievements
                            AchievementContext.TrapDisarmed();
                        }
                        else if (disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Explode)
                        {
                            level.RemoveCharacterLife(SelectedHero, disarmTrapDlg.CharacterDisarm, 1);
                            UpdateCharInfoStats();

                            // Achievements
                            AchievementContext.TrapArmed();
                        }
                    }

                    level.HighlightPlayerActions(SelectedHero);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                disarmTrapDlg = null;
            }
        }

        #endregion

        /// <summary>
        /// Accepts any GameCard. When playCardAfterShown is set, the close handler applies the card
        /// to the selected hero.
        /// </summary>
        public void OpenItemDialog(GameCard item, bool playCardAfterShown)
        {
            CloseOtherDialogs();

            itemDetailsDlg = new GameItemDetailsDialog(item, playCardAfterShown);
            itemDetailsDlg.DialogClosed += new Action<bool>(itemDetailsDlg_DialogClosed);
            itemDetailsDlg.InitDialog(48, 85);
            AddChild(itemDetailsDlg, 1000);
        }

        /// <summary>
        /// Only GameCardItem cards flagged to play after being shown are applied, and only to the
        /// selected hero, without removing a card from the inventory.
        /// </summary>
        void itemDetailsDlg_DialogClosed(bool result)
        {
            try
            {
                if (itemDetailsDlg.IsCardPlayerAfterShown
                    && itemDetailsDlg.Item != null
                    && itemDetailsDlg.Item is GameCardItem)
                {
                    // Item just have a effect, no need to be used by player. Just trigger the effect in the player
                    HandleItemEffects(SelectedHero, SelectedHero, (GameCardItem)itemDetailsDlg.Item, false);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                itemDetailsDlg = null;
            }
        }

        /// <summary>
        /// Must follow CastSpell, because the dialog is built from the spellHandler that CastSpell
        /// stored.
        /// </summary>
        public void OpenSpellDiceDialog()
        {
            CloseOtherDialogs();

            spellDiceDlg = new GameSpellDiceDialog(spellHandler);
            spellDiceDlg.DialogClosed += new Action<bool>(spellDiceDlg_DialogClosed);
            spellDiceDlg.InitDialog(50, 80);
            AddChild(spellDiceDlg, 1000);
        }

        /// <summary>
        /// The rolled value completes the spell through the same handler. A result above zero also
        /// applies the successful spell effects. CPU continuation and player re-highlighting follow
        /// the same rules as for attacks. The finally block clears the handler and the pending
        /// spell, even after an error.
        /// </summary>
        void spellDiceDlg_DialogClosed(bool r)
        {
            try
            {
                int diceResult = spellDiceDlg.SpellDiceResult;
                bool playerDead = spellHandler.CompleteSpellEffects(level, diceResult);

                if (diceResult > 0)
                {
                    // Effects caused by dice results
                    level.HandleSuccessfulSpellEffects(spellHandler.Caster, spellHandler.Target);
                }

                UpdateCharInfoStats();

                // If is cpu turn, continue to the next cpu attack/movement after a delay
                if (Status == XQConsts.GameStatuses.CpuTurn)
                    RunAction(new CCSequence(
                        new CCDelayTime(1),
                        new CCCallFunc(ContinueCpuTurn)));
                else if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    if (playerDead && SelectedHero != null && SelectedHero.Status == LevelCharacter.CharStatuses.Normal)
                    {
                        level.HighlightPlayerActions(SelectedHero);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                spellDiceDlg = null;
                spellHandler = null;
                selectedSpell = null;
            }
        }
    }
}
