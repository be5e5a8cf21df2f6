/*
 * Runs one playable level scene. It builds the level, either fresh or restored from the save slot,
 * alternates player and CPU turns, and sends the player's moves, attacks, spells, searches, trap
 * disarms and NPC talks to the Level object and to a set of modal dialogs. Each dialog lives in a
 * field while it is open. Its DialogClosed handler applies the outcome and sets the field back to
 * null, and the back-button, pause and close-dialog logic all read those fields. When a level
 * ends, OpenResultDialog updates the XQContext slot according to the quest type and then shows the
 * end scene, a result dialog or a game-over dialog, or the end panel. The end panel tears the
 * layer down and calls CreateGameLayer again to load whatever level the slot now describes. Music
 * cycles through a shuffled playlist, and boss tracks take over while a boss is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosDenshion;
using Cocos2D;
using Zenvodor.Common.Services.Logging;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.XQuestRogueBase.Common;
using Zenvodor.XQuestRogueBase.Domain.Cards;
using Zenvodor.XQuestRogueBase.Domain.Quest;
using Zenvodor.XQuestRogueBase.Engine;
using Zenvodor.XQuestRogueBase.Engine.Achievements;
using Zenvodor.XQuestRogueBase.Engine.Handlers;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.XQuestRogueBase.Scenes.Controls;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Scenes.EndGame;
using Zenvodor.XQuestRogueBase.Scenes.Game.Chars;
using Zenvodor.XQuestRogueBase.Scenes.Game.Items;
using Zenvodor.XQuestRogueBase.Scenes.Game.Panels;

namespace Zenvodor.XQuestRogueBase.Scenes.Game
{
    /// <summary>
    /// Layer hosting the level node, the action bar, the pause button and every in-game dialog. The
    /// Level is built with a reference to this layer, and the public methods here expose turn
    /// control, selection and action entry points to it.
    /// </summary>
    public class GameLayer : BaseSceneLayer
    {
        /// <summary>
        /// Current phase of play. PlayerTurn and CpuTurn gate which actions and continuations run.
        /// GameComplete, GameOver and Exited make IsGamePlaying false, which turns off saving,
        /// pausing and turn changes.
        /// </summary>
        public XQConsts.GameStatuses Status;
        /// <summary>
        /// Character acting in the player's turn. SelectCharacter sets it only for an idle
        /// non-monster. Many action methods (SearchRoom, DisarmTrap, SearchItem, the dialog
        /// handlers) dereference it directly, so callers must only invoke them while a hero is
        /// selected.
        /// </summary>
        public LevelCharacter SelectedHero;

        /// <summary>
        /// Level for the current scene, replaced on every CreateGameLayer and mirrored in
        /// XQGameContext.Lvl so both point at the same instance.
        /// </summary>
        private Level level;
        /// <summary>
        /// Bottom action bar. CreateContents subscribes to its five tap events and CleanupGameLayer
        /// unsubscribes them before dropping the reference.
        /// </summary>
        private GameActionBarPanel actionsPanel;

        #region START_PANEs in game
        /// <summary>
        /// Non-null while the boss introduction text is on screen. BackButtonPressed checks it
        /// right after the help panel.
        /// </summary>
        private GameBossTextPanel bossPanel;
        #endregion

        #region END_PANEs in game
        /// <summary>
        /// Transition panel shown between levels. Its PanelShown event starts the teardown and
        /// rebuild of the layer.
        /// </summary>
        private GameEndPanel endPanel;
        #endregion

        #region DIALOGs in game
        /// <summary>
        /// Each dialog field holds the dialog while it is open. Its closed handler sets it back to
        /// null in a finally block, and CleanupDialogs also resets it when the layer is rebuilt.
        /// BackButtonPressed, CloseOtherDialogs and the pause/stop/resume helpers treat a non-null
        /// field as an open dialog.
        /// </summary>
        private GameItemDetailsDialog itemDetailsDlg;
        private GameEquipmentDetailsDialog equipmentDetailsDlg;
        private GameAttackDialog attackDlg;
        private GameTrapDisarmDialog disarmTrapDlg;
        private GameSpellDiceDialog spellDiceDlg;
        private GameResultDialog resultDlg;
        private GamePauseDialog pauseDlg;
        private GameCharInfoDialog charInfoDlg;
        /// <summary>
        /// Confirmation shared by the teleport-to-base spell or item and by leaving an outdoor
        /// quest through an exit. Its handler reads selectedItem and selectedSpell to know which of
        /// these asked for it.
        /// </summary>
        private ConfirmDialog returnToBaseConfirmDlg;
        private GameInventoryDialog inventoryDlg;
        private GameShopDialog shopDlg;
        private GameMercsDialog mercsDlg;
        private ConfirmDialog portalConfirmDlg;
        /// <summary>
        /// Shared by the exit-dungeon and the enter-dungeon confirmations. Each attaches its own
        /// closed handler, so only one of them can be open at a time.
        /// </summary>
        private ConfirmDialog dungeonConfirmDlg;

        private GameLevelUpDialog levelUpDlg;
        private GameConversationDialog conversationDlg;
        private GameMiniGameWheelDialog miniGameWheelDlg;
        private GameOverDialog gameOverDlg;
        private ConfirmDialog betaConfirmDlg;
        #endregion

        /// <summary>
        /// Created for each cast in CastSpell and kept until the spell dice dialog closes, because
        /// CompleteSpellEffects must run on the same instance that rolled the dice. Cleared in
        /// spellDiceDlg_DialogClosed.
        /// </summary>
        private SpellHandler spellHandler;
        /// <summary>
        /// Spell waiting for a target tap (CastSpellOnTarget) or for the return-to-base
        /// confirmation. Cleared after a cast, by HighlightsCleared, and in the confirmation and
        /// dice dialog handlers.
        /// </summary>
        private GameCardSpell selectedSpell;
        /// <summary>
        /// Item waiting for a target (PassItemToTarget, UseItemOnTarget) or for the return-to-base
        /// confirmation. Set by SetSelectedItem and by the two-argument UseItemOnTarget.
        /// </summary>
        private GameCardItem selectedItem;

        /// <summary>
        /// Decides whether startPanel_PanelClosed starts a fresh player turn or restores the saved
        /// game status.
        /// </summary>
        private bool isNewGame = false;
        private bool isQuestCompleted = false;

        /// <summary>
        /// Playlist of level tracks, shuffled once per layer in InitializeMusic. CheckPlayingMusic
        /// walks through it in a loop.
        /// </summary>
        private List<string> musicFiles;
        private int currentMusicIdx = 0;
        /// <summary>
        /// Non-null while a boss track is active. CheckPlayingMusic replays this track instead of
        /// advancing the playlist, and StopBossMusic clears it.
        /// </summary>
        private string currentBossMusic;
        /// <summary>
        /// Portal chosen in ShowPortalConfirmation. OpenResultDialog passes it to
        /// XQContext.EnterPortal when an OutdoorInitial level completes.
        /// </summary>
        public int currentPortalId;
        /// <summary>
        /// Exit or portal item remembered between showing a confirmation dialog and handling its
        /// answer. Both handlers clear it in their finally blocks.
        /// </summary>
        private LevelItem currentExitItem;
        /// <summary>
        /// True only until the first CreateGameLayer finishes, so unused textures are released only
        /// on the first build and not on later level changes.
        /// </summary>
        private bool isFirstEnter = true;
        /// <summary>
        /// Seconds between a level ending (LevelFailed or LevelCompleted) and OpenResultDialog
        /// running.
        /// </summary>
        private const float SHOW_RESULT_DELAY_SEC = 0.75f;
        /// <summary>
        /// The first load waits 1 second before building the level and later reloads wait 0.8
        /// seconds. In both cases the loading label stays on screen during the wait.
        /// </summary>
        private const float LOADING_TIME_SEC_FIRST_TIME = 1f;
        private const float LOADING_TIME_SEC = 0.8f;
        /// <summary>
        /// Pause before the CPU turn continues after an attack, a defended attack or a spell.
        /// </summary>
        private const float ATTACK_RESULT_DELAY = 1f;
        /// <summary>
        /// Short delay used in dice-less mode to simulate the spell dice dialog closing outside the
        /// current call chain.
        /// </summary>
        private const float IMMEDIATE_COMBATS_DELAY = 0.1f;
        /// <summary>
        /// Auto end-turn checks run 0.4 seconds after an action in the base room and 0.8 seconds
        /// elsewhere.
        /// </summary>
        private const float END_TURN_DELAY_FAST = 0.4f;
        private const float END_TURN_DELAY_SLOW = 0.8f;
        /// <summary>
        /// Interval, in seconds, at which CheckPlayingMusic polls whether background music has
        /// stopped.
        /// </summary>
        private const float CHECK_MUSIC_TIME_SEC = 5f;

        public GameLayer()
        {
            // Music is managed here and tracks do not loop. Because a track ends instead of
            // looping, the periodic CheckPlayingMusic poll can detect the end and start the next
            // track.
            IsMusicHandled = true;
            IsMusicLoopDisabled = true;
            InitializeMusic();
            CreateLoadingText();
            // The real build runs through an action one second later, so the loading label set up
            // above stays visible until CreateGameLayer clears it.
            RunAction(new CCSequence(new CCDelayTime(LOADING_TIME_SEC_FIRST_TIME), new CCCallFunc(CreateGameLayer)));
        }

        #region INIT and START
        private void CreateLoadingText()
        {
            // Centres the label and fits it to the full screen width and 8% of the screen height.
            CCSize sz = CCDirector.SharedDirector.WinSize;
            CCLabelBMFontFit lbl = new CCLabelBMFontFit(XRes.gameLoading, "fonts/std-main-font-export.fnt", sz.Width, sz.Height * 0.08f);
            lbl.Position = new CCPoint(sz.Width / 2, sz.Height / 2);
            lbl.AnchorPoint = new CCPoint(0.5f, 0.5f);
            AddChild(lbl);
        }

        private void CreateGameLayer()
        {
            // Removes the loading label and any node left from the previous level before building
            // a new one.
            RemoveAllChildrenWithCleanup(true);
            // References to the old level are dropped and the game cache is cleared before the new
            // Level is created, so nothing from the previous level stays reachable.
            XQGameContext.Lvl = null;
            level = null;
            XQContext.CleanupGameCache();
            if (isFirstEnter)
            {
                XQContext.CleanupUnusuedTextures();
            }
            // Only the references are reset here. The dialog nodes were already removed from the
            // scene by RemoveAllChildrenWithCleanup above.
            CleanupDialogs();

            // The real phase is set later by startPanel_PanelClosed. PlayerTurn here is only the
            // starting value.
            Status = XQConsts.GameStatuses.PlayerTurn;

            CCSize sz = CCDirector.SharedDirector.WinSize;
            // A null saved level means there is no level in progress in the slot, so a new level
            // is generated for the current quest.
            if (XQContext.Slot.LevelStatus.Level == null)
            {
                isNewGame = true;
                level = new Level(this, new CCRect(0, 0, sz.Width, sz.Height));
                level.InitNewGame();
            }
            else
            {
                isNewGame = false;
                level = XQContext.Slot.LevelStatus.Level;
                // A loaded level is attached to this layer and to the screen rectangle before its
                // saved state is restored. The slot's copy is then dropped, because the next
                // SaveGame stores a fresh clone.
                level.InitAfterLoad(this, new CCRect(0, 0, sz.Width, sz.Height));
                level.InitSavedGame();
                // al cargar, eliminar el estado guardado, no es necesario porque se va a sobreescribir el slot de nuevo
                XQContext.Slot.LevelStatus.Level = null;
            }
            AddChild(level.LevelNode);
            XQGameContext.Lvl = level;

            // CreateContents must run before startPanel_PanelClosed, because BeginPlayerTurn,
            // BeginCpuTurn and CheckTurnsLimit all use actionsPanel.
            CreateContents();
            startPanel_PanelClosed();

            isFirstEnter = false;

            // Muestra un anuncio intersticial si se ha indicado que es necesario, tipicamente se hace al salir de un nivel (fuera del slot)
            if (XQContext.IsInterstitialRequested)
            {
                // The request flag is reset before the ad is shown, so each request produces at
                // most one interstitial.
                XQContext.IsInterstitialRequested = false;
                ShowInterstialAds();
            }
        }

        private void CleanupDialogs()
        {
            // Fields not reset here, such as endPanel and miniGameWheelDlg, keep their previous
            // references across the rebuild.
            bossPanel = null;
            helpPanel = null;
            attackDlg = null;
            betaConfirmDlg = null;
            dungeonConfirmDlg = null;
            charInfoDlg = null;
            conversationDlg = null;
            disarmTrapDlg = null;
            equipmentDetailsDlg = null;
            gameOverDlg = null;
            inventoryDlg = null;
            itemDetailsDlg = null;
            levelUpDlg = null;
            mercsDlg = null;
            spellDiceDlg = null;
            shopDlg = null;
            resultDlg = null;
            returnToBaseConfirmDlg = null;
            portalConfirmDlg = null;
            pauseDlg = null;
        }

        private void InitializeMusic()
        {
            musicFiles = new List<string>();
            musicFiles.Add("sounds/music/music_game1");
            musicFiles.Add("sounds/music/music_game2");
            musicFiles.Add("sounds/music/music_game3");
            musicFiles.Add("sounds/music/music_game4");
            // Ordering by a random key per element shuffles the four tracks, so each layer starts
            // with a different play order.
            musicFiles = musicFiles.OrderBy(a => XQGameContext.Rnd.Next()).ToList();
            currentMusicIdx = 0;
        }

        private void StartLevelMusic()
        {
            try
            {
                // Nothing starts when music is off or the game does not control the media player.
                // In that case the polling action is not scheduled either.
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    // A level loaded with a boss already in play resumes with a random boss track
                    // instead of the playlist.
                    if (level.IsBossInPlay)
                    {
                        PlayBossMusic(false);
                    }
                    else
                    {
                        LayerMusicFile = musicFiles[currentMusicIdx];
                        MusicPlay();
                    }

                    // The poller is tagged 9966 and any existing one is stopped first, so repeated
                    // calls leave exactly one repeating check running.
                    StopActionByTag(9966);
                    CCRepeatForever action = new CCRepeatForever(new CCSequence(new CCDelayTime(CHECK_MUSIC_TIME_SEC), new CCCallFunc(CheckPlayingMusic)));
                    action.Tag = 9966;
                    RunAction(action);
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error starting level music: " + ex);
            }
        }

        private void CheckPlayingMusic()
        {
            try
            {
                // The check only acts when music is enabled and the audio engine reports that
                // nothing is playing, which with non-looping tracks means the last track has
                // ended.
                if (XQContext.Settings.IsMusicOn && !CCSimpleAudioEngine.SharedEngine.IsBackgroundMusicPlaying())
                {
                    if (string.IsNullOrEmpty(currentBossMusic))
                    {
                        // Advances and wraps the playlist. With four tracks, index 3 becomes 4,
                        // which is not less than Count, so it resets to 0.
                        currentMusicIdx = currentMusicIdx + 1;
                        if (currentMusicIdx >= musicFiles.Count)
                        {
                            currentMusicIdx = 0;
                        }
                        LayerMusicFile = musicFiles[currentMusicIdx];
                    }
                    else
                    {
                        LayerMusicFile = currentBossMusic;
                    }
                    MusicPlay();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error checking level music: " + ex);
            }
        }

        public void PlayBossMusic(bool isBossTextMusic)
        {
            try
            {
                if (XQContext.Settings.IsMusicOn && UIHelper.MediaGameHasControl)
                {
                    // The boss intro text gets its own track. Otherwise Rnd.Next(3) gives 0, 1 or
                    // 2, which selects boss1, boss2 or boss3.
                    if (isBossTextMusic)
                    {
                        currentBossMusic = "sounds/music/music_boss_text";
                    }
                    else
                    {
                        int rnd = XQGameContext.Rnd.Next(3);
                        currentBossMusic = "sounds/music/music_boss1";
                        if (rnd == 1)
                        {
                            currentBossMusic = "sounds/music/music_boss2";
                        }
                        else if (rnd == 2)
                        {
                            currentBossMusic = "sounds/music/music_boss3";
                        }
                    }
                    // Storing the choice in currentBossMusic makes CheckPlayingMusic replay this
                    // same boss track when it ends.
                    LayerMusicFile = currentBossMusic;
                    MusicPlay();
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("=== Error playing boss music: " + ex);
            }
        }

        public void StopBossMusic()
        {
            // With no boss track recorded, the next poll that finds music stopped goes back to the
            // playlist.
            currentBossMusic = null;
            MusicStop();
        }

        public void BossDiscovered(LevelCharacter bossEnemy)
        {
            // Shows the boss panel with intro music. When the panel closes, bossPanel_PanelClosed
            // switches to one of the random boss tracks.
            string bossDescTxt = GetBossDescriptionText();
            OpenBossText(bossEnemy, bossDescTxt);
            PlayBossMusic(true);
        }

        private string GetBossDescriptionText()
        {
            // Returns null when the quest has no editor level info, or when the translated boss
            // description is missing or blank. OpenBossText then receives null as its text.
            if (XQContext.Slot.QuestStatus.LevelInfo != null)
            {
                EditorLevelInfo levelInfo = XQContext.Slot.QuestStatus.LevelInfo;
                EditorQuestTranslatedData data = levelInfo.GetCurrentTranslatedData();
                if (data != null && !string.IsNullOrWhiteSpace(data.BossDescription))
                {
                    return data.BossDescription;
                }
            }
            return null;
        }

        private void OpenBossText(LevelCharacter bossEnemy, string text)
        {
            try
            {
                bossPanel = new GameBossTextPanel(bossEnemy, text);
                bossPanel.PanelClosed += new Action(bossPanel_PanelClosed);
                // Z order 90005 places the boss panel above gameplay dialogs (90000) and toasts
                // (90001) and below confirmation and pause dialogs (90020).
                AddChild(bossPanel, 90005);
            }
            catch (Exception ex)
            {
                CCLog.Log("Error showing help: " + ex);
            }
        }

        private void bossPanel_PanelClosed()
        {
            bossPanel = null;
            // Leaving the intro replaces the intro track with a random boss track.
            PlayBossMusic(false);
        }

        private void startPanel_PanelClosed()
        {
            // A new level starts with a normal player turn. A loaded one resumes in the phase it
            // was saved in.
            if (isNewGame)
            {
                BeginPlayerTurn(false);
            }
            else
            {
                RestoreGameStatus();
            }
            // The flag is cleared only after the turn has been started or restored, so it affects
            // that first turn only.
            XQContext.Slot.LevelStatus.IsSkipRestoreStats = false;
            StartLevelMusic();

            try
            {
                // Help for game start appears only in quests whose system file name begins with
                // this prefix. Any exception, such as a null file name, is ignored.
                if (XQContext.Slot.QuestStatus.QuestSystemFileName.StartsWith("Q001_baseroom"))
                {
                    CheckGameHelp("gamestart0");
                }
            }
            catch { }

            // Checked at the start as well, so a level loaded at or past its turn limit fails
            // immediately.
            CheckTurnsLimit();
        }

        public void OpenedItemsList()
        {
            CheckGameHelp("items");
        }

        public void HighlightedSearchOrDisarm()
        {
            CheckGameHelp("searchitems");
        }

        private void RestoreGameStatus()
        {
            // Coming back to an outdoor level discards the saved phase and always starts a fresh
            // player turn.
            if (XQContext.Slot.LevelStatus.IsReturnToOutdoor)
            {
                XQContext.Slot.LevelStatus.IsReturnToOutdoor = false;

                Status = XQConsts.GameStatuses.PlayerTurn;
                BeginPlayerTurn(false);
            }
            else
            {
                Status = XQContext.Slot.LevelStatus.GameStatus;
                if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    BeginPlayerTurn(true);
                }
                else if (Status == XQConsts.GameStatuses.CpuTurn)
                {
                    BeginCpuTurn(true);
                }
                else if (Status == XQConsts.GameStatuses.GameComplete || Status == XQConsts.GameStatuses.GameOver)
                {
                    // A level saved after it ended reopens the result flow through an action, so
                    // the dialog is built after the current setup call returns. Exited or any
                    // other status restores nothing.
                    RunAction(new CCCallFunc(OpenResultDialog));
                }
            }
        }
        public override void OnExit()
        {
            // The slot and the layer are cleaned up before the base class handles the exit.
            CleanupLevelOnExit();
            base.OnExit();
        }
        private void CleanupLevelOnExit()
        {
            // Each cleanup runs in its own try block, so a failure in one does not skip the other.
            try { XQContext.CleanupSlot(); }
            catch { }
            try { CleanupGameLayer(); }
            catch { }
        }

        #endregion

        #region ACTIONS
        private void CreateContents()
        {
            CCSize sz = CCDirector.SharedDirector.WinSize;

            actionsPanel = new GameActionBarPanel(this);
            actionsPanel.InventoryTapped += actionsPanel_InventoryTapped;
            actionsPanel.SpellTapped += actionsPanel_SpellTapped;
            actionsPanel.SearchTapped += actionsPanel_SearchTapped;
            actionsPanel.EndTurnTapped += actionsPanel_EndTurnTapped;
            actionsPanel.CharInfoTapped += actionsPanel_CharInfoTapped;
            AddChild(actionsPanel);

            // The pause button is square, with a side of the smaller of 7% of the width and 12% of
            // the height, and it sits in the top-left corner. At 1280x720 the side is min(89.6,
            // 86.4) = 86.4, so the centre is x = 6.4 + 43.2 = 49.6 and y = 720 - 43.2 = 676.8.
            float sbSize = Math.Min(sz.Width * 0.07f, sz.Height * 0.12f);
            float x = sz.Width * 0.005f + sbSize / 2;
            float y = sz.Height - sbSize * 0.5f;
            CDControlButton btnPause = UIHelper.CreateSquareSizeButton(UIHelper.CI("controls/button-pause"), sbSize, x, y);
            btnPause.OnButtonTap += new CCButtonTapDelegate(pauseButton_OnButtonTap);
            AddChild(btnPause);
        }

        private void pauseButton_OnButtonTap(object sender)
        {
            // Taps are ignored while the pause dialog is already open.
            if (pauseDlg == null)
            {
                PauseGame();
            }
        }

        public bool BackButtonPressed()
        {
            // Returns false only during a scene transition. Otherwise the press is always
            // consumed. It closes the first open item in this priority order, or pauses the game
            // if nothing is open.
            if (!IsInTransition)
            {
                if (helpPanel != null)
                {
                    helpPanel.Close();
                    return true;
                }
                else if (bossPanel != null)
                {
                    bossPanel.Close();
                    return true;
                }
                else if (returnToBaseConfirmDlg != null)
                {
                    returnToBaseConfirmDlg.Close(false);
                    return true;
                }
                else if (pauseDlg != null)
                {
                    pauseDlg.Close(false);
                    return true;
                }
                else if (itemDetailsDlg != null)
                {
                    itemDetailsDlg.Close(false);
                    return true;
                }
                else if (equipmentDetailsDlg != null)
                {
                    equipmentDetailsDlg.Close(false);
                    return true;
                }
                else if (charInfoDlg != null)
                {
                    charInfoDlg.Close(false);
                    return true;
                }
                else if (resultDlg != null)
                {
                    resultDlg.Close(false);
                    return true;
                }
                else if (gameOverDlg != null)
                {
                    gameOverDlg.Close(false);
                    return true;
                }
                else if (inventoryDlg != null)
                {
                    inventoryDlg.Close(false);
                    return true;
                }
                else if (shopDlg != null)
                {
                    shopDlg.Close(false);
                    return true;
                }
                else if (mercsDlg != null)
                {
                    mercsDlg.Close(false);
                    return true;
                }
                else if (attackDlg != null)
                {
                    // An attack dialog whose close is disabled still consumes the back press, so
                    // back cannot fall through to pausing in the middle of a combat roll.
                    if (attackDlg.IsCloseEnabled())
                    {
                        attackDlg.Close(false);
                    }
                    return true;
                }
                else if (portalConfirmDlg != null)
                {
                    portalConfirmDlg.Close(false);
                    return true;
                }
                else if (dungeonConfirmDlg != null)
                {
                    dungeonConfirmDlg.Close(false);
                    return true;
                }
                else if (levelUpDlg != null)
                {
                    levelUpDlg.Close(false);
                    return true;
                }
                else if (conversationDlg != null)
                {
                    conversationDlg.Close(false);
                    return true;
                }
                else if (miniGameWheelDlg != null)
                {
                    miniGameWheelDlg.Close(false);
                    return true;
                }
                else if (betaConfirmDlg != null)
                {
                    betaConfirmDlg.Close(false);
                    return true;
                }
                else
                {
                    PauseGame();
                    return true;
                }
            }
            return false;
        }

        public bool IsGamePlaying()
        {
            // Only the three terminal statuses count as not playing. Both turn phases count as
            // playing.
            return Status != XQConsts.GameStatuses.GameComplete
                    && Status != XQConsts.GameStatuses.GameOver
                    && Status != XQConsts.GameStatuses.Exited;
        }

        private void CloseOtherDialogs()
        {
            // Closes only browse-type dialogs (details, info, inventory, shop, mercenaries,
            // level-up, conversation, wheel). Combat, disarm, spell dice, result and confirmation
            // dialogs are left open. An exception stops the remaining closes and is only logged.
            try
            {
                if (itemDetailsDlg != null) { itemDetailsDlg.Close(false); }
                if (equipmentDetailsDlg != null) { equipmentDetailsDlg.Close(false); }
                if (charInfoDlg != null) { charInfoDlg.Close(false); }
                if (inventoryDlg != null) { inventoryDlg.Close(false); }
                if (shopDlg != null) { shopDlg.Close(false); }
                if (mercsDlg != null) { mercsDlg.Close(false); }
                if (levelUpDlg != null) { levelUpDlg.Close(false); }
                if (conversationDlg != null) { conversationDlg.Close(false); }
                if (miniGameWheelDlg != null) { miniGameWheelDlg.Close(false); }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error closing other dialogs: " + ex);
            }
        }

        private void PauseGame()
        {
            try
            {
                // Once the level is over or exited, pausing means leaving to the main menu. For
                // example, a back press after game over leads here through BackButtonPressed.
                if (IsGamePlaying() == true)
                {
                    // Pausing is refused with a wait toast while any character overlaps another.
                    if (level.IsAnyCharacterOverOthers() == false)
                    {
                        // Game actions and music are paused before the dialog is added, and
                        // pauseDlg_DialogClosed undoes both unless the player chose save and exit.
                        PauseAllGameActions();
                        MusicPause();

                        pauseDlg = new GamePauseDialog();
                        pauseDlg.InitDialog(50, 80);
                        pauseDlg.DialogClosed += new Action<bool>(pauseDlg_DialogClosed);
                        AddChild(pauseDlg, 90020);
                    }
                    else
                    {
                        ShowToastMessage(XRes.stdWait, 2, ToastMessage.ToastMessageSizes.Small);
                    }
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

        private void pauseDlg_DialogClosed(bool result)
        {
            try
            {
                // pauseDlg is read here before the finally block clears it. Any result other than
                // a confirmed SaveAndExit resumes play.
                if (result && pauseDlg.Result == GamePauseDialog.GamePauseDialogResults.SaveAndExit)
                {
                    SaveAndExitGame();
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

        private void ShowBackToBaseConfirm()
        {
            try
            {
                // Open browse dialogs are closed first so the confirmation is not stacked on top
                // of them.
                CloseOtherDialogs();

                returnToBaseConfirmDlg = new ConfirmDialog(XRes.gameReturnToBaseConfirm, 30, false);
                returnToBaseConfirmDlg.InitDialog(70, 60);
                returnToBaseConfirmDlg.DialogClosed += new Action<bool>(returnToBaseConfirmDlg_DialogClosed);
                AddChild(returnToBaseConfirmDlg, 90020);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void returnToBaseConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // On confirmation, the pending item is consumed by removing it from the hero,
                    // or the pending spell is counted in statistics. The item wins if both are
                    // set. A cancelled confirmation leaves the item with the hero.
                    if (SelectedHero != null && selectedItem != null)
                    {
                        SelectedHero.Items.Remove(selectedItem);
                    }
                    else if (SelectedHero != null && selectedSpell != null)
                    {
                        AchievementContext.SpellCasted();
                        XQContext.StatsIncreaseSpellsUsed();
                    }

                    // After returning to base, an interstitial is requested and the end panel
                    // rebuilds the layer from the updated slot.
                    XQContext.ReturnToBase();
                    XQContext.IsInterstitialRequested = true;
                    ShowEndPanel();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                // The pending item and spell are always cleared, whether the player confirmed or
                // cancelled.
                returnToBaseConfirmDlg = null;
                selectedItem = null;
                selectedSpell = null;
            }
        }

        private void StopAllGameActions()
        {
            try
            {
                // Unlike PauseAllGameActions, this discards running actions as well as pausing
                // them. It is used before the result flow so no level animation or delayed call
                // keeps running underneath.
                StopAllActions();
                PauseSchedulerAndActions();
                level.StopAllGameActions();
                if (attackDlg != null) { attackDlg.StopAllActions(); }
                if (disarmTrapDlg != null) { disarmTrapDlg.StopAllActions(); }
                if (spellDiceDlg != null) { spellDiceDlg.StopAllActions(); }
                if (itemDetailsDlg != null) { itemDetailsDlg.StopAllActions(); }
                if (equipmentDetailsDlg != null) { equipmentDetailsDlg.StopAllActions(); }
                if (charInfoDlg != null) { charInfoDlg.StopAllActions(); }
                if (inventoryDlg != null) { inventoryDlg.StopAllActions(); }
                if (shopDlg != null) { shopDlg.StopAllActions(); }
                if (levelUpDlg != null) { levelUpDlg.StopAllActions(); }
                if (conversationDlg != null) { conversationDlg.StopAllActions(); }
                if (mercsDlg != null) { mercsDlg.StopAllActions(); }
                if (miniGameWheelDlg != null) { miniGameWheelDlg.StopAllActions(); }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error: " + ex);
            }
        }

        private void PauseAllGameActions()
        {
            try
            {
                // Suspends the layer, the level and any open dialog without discarding their
                // actions, so ResumeAllGameActions can continue them where they stopped.
                PauseSchedulerAndActions();
                level.PauseAllGameActions();
                if (attackDlg != null) { attackDlg.PauseSchedulerAndActions(); }
                if (disarmTrapDlg != null) { disarmTrapDlg.PauseSchedulerAndActions(); }
                if (spellDiceDlg != null) { spellDiceDlg.PauseSchedulerAndActions(); }
                if (itemDetailsDlg != null) { itemDetailsDlg.PauseSchedulerAndActions(); }
                if (equipmentDetailsDlg != null) { equipmentDetailsDlg.PauseSchedulerAndActions(); }
                if (charInfoDlg != null) { charInfoDlg.PauseSchedulerAndActions(); }
                if (inventoryDlg != null) { inventoryDlg.PauseSchedulerAndActions(); }
                if (shopDlg != null) { shopDlg.PauseSchedulerAndActions(); }
                if (levelUpDlg != null) { levelUpDlg.PauseSchedulerAndActions(); }
                if (conversationDlg != null) { conversationDlg.PauseSchedulerAndActions(); }
                if (mercsDlg != null) { mercsDlg.PauseSchedulerAndActions(); }
                if (miniGameWheelDlg != null) { miniGameWheelDlg.PauseSchedulerAndActions(); }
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
                if (attackDlg != null) { attackDlg.ResumeSchedulerAndActions(); }
                if (disarmTrapDlg != null) { disarmTrapDlg.ResumeSchedulerAndActions(); }
                if (spellDiceDlg != null) { spellDiceDlg.ResumeSchedulerAndActions(); }
                if (itemDetailsDlg != null) { itemDetailsDlg.ResumeSchedulerAndActions(); }
                if (equipmentDetailsDlg != null) { equipmentDetailsDlg.ResumeSchedulerAndActions(); }
                if (charInfoDlg != null) { charInfoDlg.ResumeSchedulerAndActions(); }
                if (inventoryDlg != null) { inventoryDlg.ResumeSchedulerAndActions(); }
                if (shopDlg != null) { shopDlg.ResumeSchedulerAndActions(); }
                if (levelUpDlg != null) { levelUpDlg.ResumeSchedulerAndActions(); }
                if (conversationDlg != null) { conversationDlg.ResumeSchedulerAndActions(); }
                if (mercsDlg != null) { mercsDlg.ResumeSchedulerAndActions(); }
                if (miniGameWheelDlg != null) { miniGameWheelDlg.ResumeSchedulerAndActions(); }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error: " + ex);
            }
        }

        public void HandleGamePaused()
        {
            try
            {
                // Saves silently. Passing false suppresses the error message, so a failure here is
                // not shown to the player.
                SaveGame(false);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this, false);
            }
        }

        public void HandleGameResumed()
        {
            try
            {
                // A missing slot when play resumes means there is no game to continue, so the
                // layer navigates back.
                if (XQContext.Slot == null)
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this, false);
            }
        }

        private void SaveAndExitGame()
        {
            try
            {
                // Leaves for the main menu only when SaveGame reports success. On failure the
                // player stays in the level.
                if (SaveGame(true))
                {
                    XQContext.IsInterstitialRequested = true;
                    ExitGameToMainMenu();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private bool SaveGame(bool showErrorMessage)
        {
            try
            {
                // Nothing is written once the level has ended or been exited, and the method still
                // returns true in that case. It returns false only when an exception is caught.
                if (IsGamePlaying() == true)
                {
                    // The level is cloned so PrepareForSave changes the copy and not the live
                    // level, which keeps playing if this was a pause save.
                    Level cloneLev = ObjectHelper<Level>.Clone(level);
                    cloneLev.PrepareForSave();
                    XQContext.Slot.LevelStatus.Level = cloneLev;
                    XQContext.Slot.LevelStatus.GameStatus = Status;
                    // SavesCount is incremented on every successful save while playing.
                    XQContext.Slot.LevelStatus.SavesCount++;
                    XQContext.Slot.HasSavedLevelStatus = true;
                    XQContext.SaveCurrentSlot();
                    SaveLevelSettings();
                }
                return true;
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this, showErrorMessage);
            }
            finally
            {
                // The finally block always removes the clone from the in-memory slot. The saved
                // slot already holds it, and keeping it would make the next CreateGameLayer treat
                // it as a level to load.
                try { XQContext.Slot.LevelStatus.Level = null; }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Guarda los datos de configuración del nivel, en este casos las tiles visibles.
        /// No hay que guardar el estado completo del nivel
        /// </summary>
        private void SaveLevelSettings()
        {
            try
            {
                // Only the visible tiles are stored in the settings. Any failure is ignored, so
                // the save and result paths are never interrupted by it.
                XQContext.Settings.GameVisibleTiles = level.GetCurrentVisibleTiles();
            }
            catch { }
        }

        private void ExitGameToMainMenu()
        {
            ExitGameToMainMenu(true);
        }

        private void ExitGameToMainMenu(bool showTransition)
        {
            // Setting Exited first makes IsGamePlaying false, so later save, pause or turn calls
            // do nothing while the scene unwinds.
            Status = XQConsts.GameStatuses.Exited;
            // detener la musica
            MusicStop();
            try
            {
                // Scheduled selectors and actions are stopped, and any failure is ignored, so no
                // pending delayed call fires on a layer that is being left.
                UnscheduleAllSelectors();
                StopAllActions();
            }
            catch { }
            NavigateBack(showTransition);
        }

        public void LevelFailed()
        {
            try
            {
                // GameOver is set before UpdateEnabledActions. Any auto end-turn check it
                // schedules then finds a non-player phase and does nothing.
                Status = XQConsts.GameStatuses.GameOver;
                UpdateEnabledActions();
                RunAction(new CCSequence(new CCDelayTime(SHOW_RESULT_DELAY_SEC), new CCCallFunc(OpenResultDialog)));
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        public void LevelCompleted()
        {
            try
            {
                // Same sequence as LevelFailed. The status decides which branch OpenResultDialog
                // takes.
                Status = XQConsts.GameStatuses.GameComplete;
                UpdateEnabledActions();
                RunAction(new CCSequence(new CCDelayTime(SHOW_RESULT_DELAY_SEC), new CCCallFunc(OpenResultDialog)));
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }

            try
            {
                if (XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorInitial 
                    || XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorFinal)
                {
                    // Completing an initial or final outdoor level plays the portal sound, because
                    // those levels end by entering a portal or dungeon.
                    UIHelper.PlayEffect("sounds/sfx/sfx_enter_portal");
                }
            }
            catch { }
        }

        private void OpenResultDialog()
        {
            // Browse dialogs are closed before the result flow. The game actions are stopped too,
            // except in test auto start mode.
            CloseOtherDialogs();
            if (!XQContext.IsTestAutoStart)
            {
                try
                {
                    StopAllGameActions();
                }
                catch { }
            }
            SaveLevelSettings();

            try
            {
                // Complete levels branch on quest type: initial outdoor goes through a portal,
                // other outdoor levels go into a dungeon, and dungeons either finish the quest or
                // advance to the next level. Any other status is treated as game over.
                if (Status == XQConsts.GameStatuses.GameComplete)
                {
                    if (XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorInitial)
                    {
                        // Guarda todo el progreso en el slot que se usará para cargar el nivel inicializado
                        XQContext.EnterPortal(currentPortalId);
                        // The portal id recorded by ShowPortalConfirmation selects the
                        // destination, and the end panel then loads the level the slot now points
                        // to.
                        ShowEndPanel();
                    }
                    else if (
                        XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.Outdoor 
                        || XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorFinal)
                    {
                        // The hero that left the level supplies which exit it used and whether
                        // that exit was primary. Those values choose the dungeon entered.
                        Hero surviverHero = level.GetExitedHero();
                        // Hay que preparar la partida para guardar y mostrar el final de nivel.
                        // Como el slot ya contiene todos los datos necesarios se guarda en el con el estado del nivel encima
                        // y luego se carga el slot de nuevo para guardarlo con su status correcto.
                        level.PrepareForSave();
                        // The live level is prepared and stored in the slot before
                        // EnterDungeonFromOutdoor, so that call can save the slot with the outdoor
                        // state included.
                        XQContext.Slot.LevelStatus.Level = level;
                        XQContext.EnterDungeonFromOutdoor(surviverHero.ExitedExitIndex, surviverHero.ExitedExitIsPrimary);
                        ShowEndPanel();
                    }
                    else
                    {
                        // Only the last level of a quest ends it. Earlier levels move on to the
                        // next level through EnterNextLevel.
                        if (XQContext.IsCurrentLevelLastInQuest())
                        {
                            // Recompensa por completar la dungeon por primera vez
                            if (!XQContext.IsDungeonAlreadyCompleted())
                            {
                                // The prize depends on difficulty and, for a primary dungeon where
                                // the crystal was found, on that flag. It is awarded only the
                                // first time the dungeon is completed.
                                XQContext.AssignPrizeForDungeonCompleted(
                                    level.DifficultyLevel, 
                                    XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.DungeonPrimary && level.HasFoundCrystal);
                                XQContext.StoreDungeonCompleted();
                            }
                            else
                            {
                                // Repeating a completed dungeon zeroes the bonus gold in the quest
                                // stats, so no second bonus is reported.
                                XQContext.Slot.QuestStatus.Stats.TotalBonusGold = 0;
                            }
                            AchievementContext.QuestCompleted(XQContext.Slot.QuestStatus);
                            XQContext.StoreTmpQuestStats();

                            MusicStop();
                            
                            // The final dungeon leads to the end game scene only once. ShowEndGame
                            // sets IsGameCompleted, so later completions take the normal result
                            // path.
                            if (XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.DungeonFinal && !XQContext.Slot.IsGameCompleted)
                            {
                                ShowEndGame();
                                LogHelper.LogEvent("GAME", "GAME_COMPLETED");
                            }
                            else
                            {
                                if (XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.DungeonPrimary && level.HasFoundCrystal)
                                {
                                    // Guarda la partida que se carga con el estado COMPLETED
                                    XQContext.ConfirmStatusToSlot();
                                    // Primary dungeons with the crystal found show the primary
                                    // result dialog after the completed status has been confirmed
                                    // to the slot. Other completions return to the outdoor level
                                    // first and show the side dungeon result.
                                    ShowResultDialog(true);
                                    UIHelper.PlayEffect("sounds/sfx/sfx_level_end");
                                    try
                                    {
                                        LogHelper.LogEvent("GAME", "PRIMARY_COMPLETED", "HERO_" + XQContext.GetPlayerHero().CharLevel.ToString("00"), XQContext.Slot.PlayerGold);
                                        LogHelper.LogEvent("GAME", "PRIMARY_COMPLETED", "GEMS_" + XQContext.Slot.GemStatuses.Count, XQContext.Slot.PlayerGold);
                                    }
                                    catch { }
                                }
                                else
                                {
                                    // En entorno externo: Recompensa y Fama y regresar a la base
                                    XQContext.ReturnOutdoorFromDungeon(true);
                                    // The slot has already returned outdoors, which is why
                                    // resultDlg_DialogClosed skips the navigation step for
                                    // SideDungeon mode.
                                    ShowResultDialog(false);
                                    UIHelper.PlayEffect("sounds/sfx/sfx_level_end");
                                    try
                                    {
                                        LogHelper.LogEvent("GAME", "SIDE_COMPLETED", "HERO_" + XQContext.GetPlayerHero().CharLevel.ToString("00"), XQContext.Slot.LevelStatus.PlayerGold);
                                    }
                                    catch { }
                                }
                            }
                        }
                        else
                        {
                            // Entrar una nueva mazmorra el colocar lo necesario para entrar en el siguiente nivel
                            XQContext.EnterNextLevel();
                            ShowEndPanel();
                        }
                    }
                    // Achievement statistics are saved after every completed level, whichever
                    // branch ran.
                    AchievementContext.SaveStats();
                }
                else
                {
                    // Game over is handled in the context first. The game-over dialog then decides
                    // between restarting and leaving.
                    XQContext.HandleGameOver();
                    
                    MusicStop();

                    gameOverDlg = new GameOverDialog();
                    gameOverDlg.InitDialog(50, 60);
                    gameOverDlg.DialogClosed += new Action<bool>(gameOverDlg_DialogClosed);
                    AddChild(gameOverDlg, 90015);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void ShowEndGame()
        {
            try
            {
                // Protección contra volver a esta parte por algún problema
                XQContext.Slot.IsGameCompleted = true;
                // Completion is recorded, the slot returns to base and the status is confirmed
                // before navigating. Errors are only logged, so the end scene is reached even if
                // saving fails.
                XQContext.ReturnToBase();
                XQContext.ConfirmStatusToSlot();
            }
            catch (Exception exIn)
            {
                CCLog.Log("Error saving status: " + exIn);
            }

            try
            {
                // The global completion flag is stored separately, and its failure is logged
                // without blocking the transition.
                XQContext.GlobalResults.SetGameCompleted();
            }
            catch (Exception exSG)
            {
                CCLog.Log("Error saving global status: " + exSG);
            }

            EndGameScene nextScene = new EndGameScene();
            NavigateTo(nextScene, false);
        }

        private void ShowResultDialog(bool isPrimaryDungeon)
        {
            // NOTA: Si se necesitara hacer algún cálculo final de dinero/puntos etc... se haría aquí, antes de mostrar el panel de resultados
            resultDlg = new GameResultDialog(
                    isPrimaryDungeon ? GameResultDialog.GameResultDialogModes.PrimaryDungeon : GameResultDialog.GameResultDialogModes.SideDungeon);
            // Z order 90015 places result dialogs above gameplay dialogs and below pause and
            // confirmation dialogs.
            resultDlg.InitDialog(75, 85);
            resultDlg.DialogClosed += new Action<bool>(resultDlg_DialogClosed);
            AddChild(resultDlg, 90015);

            if (isPrimaryDungeon)
            {
                // The saved toast is shown only for primary dungeons, whose completed status was
                // saved just before.
                ShowToastMessage(XRes.gameResultSaved, 3f, ToastMessage.ToastMessageSizes.LongText, 90018);
            }
        }

        private void resultDlg_DialogClosed(bool result)
        {
            try
            {
                // Only the primary mode still needs a destination here, taken from the player's
                // choice: back outdoors or back to base.
                if (resultDlg.DialogMode != GameResultDialog.GameResultDialogModes.SideDungeon)
                {
                    if (resultDlg.GameDialogResult == GameResultDialog.GameResultDialogResults.BackToOutdoor)
                    {
                        XQContext.ReturnOutdoorFromDungeon(true);
                    }
                    else
                    {
                        XQContext.ReturnToBase();
                    }
                }

                // Every closed result dialog requests an interstitial and rebuilds the layer
                // through the end panel.
                XQContext.IsInterstitialRequested = true;
                ShowEndPanel();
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

        private void gameOverDlg_DialogClosed(bool result)
        {
            try
            {
                if (gameOverDlg != null && gameOverDlg.GameOverDialogResult == GameOverDialog.GameOverDialogResults.RestartGame)
                {
                    // After a restart, a slot that already holds the crystal is reloaded as it is.
                    // Without the crystal, a new slot is created for the same game mode, hero type
                    // and skin.
                    if (XQContext.Slot.HasFoundCrystal)
                    {
                        ShowEndPanel();
                    }
                    else
                    {
                        // Lo primero es cargar el hero con el que jugabas antes de guardar.
                        Hero hero = XQContext.GetPlayerHero();
                        // If no player hero can be found, the restart cannot keep the character,
                        // so the player is sent to the main menu instead.
                        if (hero != null)
                        {
                            // Guarda una nueva partida manteniendo el personaje
                            XQContext.CreateNewGameSlot(XQContext.Slot.GameMode, hero.HeroType, hero.SkinIndex);
                            XQContext.SaveCurrentSlot();
                            ShowEndPanel();
                        }
                        else
                        {
                            ExitGameToMainMenu();
                        }
                    }
                }
                else
                {
                    // Any choice other than restart leaves the scene.
                    ExitGameToMenu();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                gameOverDlg = null;
            }
        }

        private void ExitGameToMenu()
        {
            NavigateBack();
        }

        private void ShowEndPanel()
        {
            // Every level transition ends here. Once the panel is shown, the layer is torn down
            // and rebuilt from the slot.
            endPanel = new GameEndPanel();
            endPanel.PanelShown += endPanel_PanelShown;
            AddChild(endPanel, 90015);
        }

        private void endPanel_PanelShown()
        {
            // Teardown, then the loading label, then CreateGameLayer after 0.8 seconds. This is
            // the same sequence as the constructor with a shorter delay.
            CleanupGameLayer();
            CreateLoadingText();
            RunAction(new CCSequence(new CCDelayTime(LOADING_TIME_SEC), new CCCallFunc(CreateGameLayer)));
        }

        private void CleanupGameLayer()
        {
            try
            {
                // Each cleanup step is guarded on its own, so one failing step does not leave the
                // rest undone.
                if (level != null)
                {
                    level.CleanupReferences();
                }
            }
            catch { }

            try
            {
                XQGameContext.Lvl = null;
                level = null;
            }
            catch { }

            try
            {
                RemoveAllChildrenWithCleanup(true);
            }
            catch { }

            try
            {
                // Action bar events are detached before the reference is dropped. The finally
                // block clears the reference even if detaching fails.
                if (actionsPanel != null)
                {
                    actionsPanel.InventoryTapped -= actionsPanel_InventoryTapped;
                    actionsPanel.SpellTapped -= actionsPanel_SpellTapped;
                    actionsPanel.SearchTapped -= actionsPanel_SearchTapped;
                    actionsPanel.EndTurnTapped -= actionsPanel_EndTurnTapped;
                    actionsPanel.CharInfoTapped -= actionsPanel_CharInfoTapped;
                }
            }
            catch { }
            finally
            {
                actionsPanel = null;
            }

            try
            {
                XQContext.CleanupGameCache();
            }
            catch { }

            try
            {
                // A full garbage collection runs after the level, the children and the game cache
                // have been released.
                System.GC.Collect();
            }
            catch { }
        }
        #endregion

        #region ACTIONS
        #region Turn controllers
        private void BeginCpuTurn(bool isFromSavedGame)
        {
            // Turn changes are ignored once the level has ended or been exited.
            if (IsGamePlaying() == true)
            {
                Status = XQConsts.GameStatuses.CpuTurn;
                actionsPanel.IsPlayerTurn = false;
                // The CPU turn toast appears only when enemies are still playing. The level's CPU
                // turn starts either way.
                if (level.HasPlayingEnemies())
                {
                    ShowToastMessage(XRes.gameCpuTurn, 2f, ToastMessage.ToastMessageSizes.Small, 90001, false);
                }
                level.BeginCpuTurn(isFromSavedGame);
            }
        }

        public void BeginPlayerTurn(bool isFromSavedGame)
        {
            if (IsGamePlaying() == true)
            {
                Status = XQConsts.GameStatuses.PlayerTurn;
                // The action bar is switched to player mode before the level starts the turn, so
                // the enabled actions reflect whose turn it is.
                actionsPanel.IsPlayerTurn = true;
                ShowToastMessage(XRes.gamePlayerTurn, 2f, ToastMessage.ToastMessageSizes.Small, 90001, false);
                level.BeginPlayerTurn(isFromSavedGame);
            }
        }

        public void EndPlayerTurn()
        {
            if (IsGamePlaying() == true)
            {
                // No permitir el final de turno si hay algún personaje moviendose
                if (!level.IsAnyCharacterMoving())
                {
                    // The turn ends only after no character is moving. The limit is checked after
                    // the level has processed the end of the turn, and reaching it fails the level
                    // instead of starting the CPU turn.
                    level.EndPlayerTurn();
                    if (CheckTurnsLimit())
                    {
                        BeginCpuTurn(false);
                    }
                }
                else
                {
                    ShowToastMessage(XRes.gameWaitCharsMoving, 2f, ToastMessage.ToastMessageSizes.Small);
                }
            }
        }
        #endregion

        private bool CheckTurnsLimit()
        {
            try
            {
                // A TurnsLimit of zero or less means the level has no limit. With a limit of 10,
                // turn 10 fails the level and the method returns false. An exception is logged and
                // the method returns true, so play continues.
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

        #region Panel controllers
        private void charInfoDlg_DialogClosed(bool obj)
        {
            charInfoDlg = null;
        }

        private void actionsPanel_InventoryTapped()
        {
            try
            {
                // Only heroes and mercenaries have an inventory. A second tap while the inventory
                // is open closes it.
                if (SelectedHero != null && (SelectedHero.IsHero || SelectedHero.IsMercenary))
                {
                    if (inventoryDlg == null)
                    {
                        inventoryDlg = new GameInventoryDialog(this, SelectedHero);
                        inventoryDlg.InitDialog(84, 95);
                        inventoryDlg.DialogClosed += inventoryDlg_DialogClosed;
                        AddChild(inventoryDlg, 90000);
                        OpenedItemsList();
                    }
                    else
                    {
                        inventoryDlg.Close(false);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void inventoryDlg_DialogClosed(bool result)
        {
            try
            {
                // Stats are refreshed after the inventory closes, because equipping or using items
                // can change them.
                UpdateCharInfoStats();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                inventoryDlg = null;
            }
        }

        private void actionsPanel_SpellTapped(GameCardSpell spell, int idx)
        {
            try
            {
                // Casting needs the player's turn, a selected hero with attack or search actions
                // left, and a spell.
                if (Status == XQConsts.GameStatuses.PlayerTurn
                    && SelectedHero != null
                    && SelectedHero.HasAttackOrSearchActions()
                    && spell != null)
                {
                    // A cost of zero or less is free. Otherwise the hero needs at least that many
                    // magic points; for example, a cost of 3 with 2 points does nothing and shows
                    // no message.
                    if (spell.MagicCost <= 0 || SelectedHero.CurrentMagicPoints >= spell.MagicCost)
                    {
                        if (spell.IsAllowedCastOnEnemy || spell.IsAllowedCastOnAlly)
                        {
                            LevelCharacter target = null;
                            // When exactly one target is found, the level returns it and the spell
                            // is cast right away. Otherwise selectedSpell stays set until the
                            // player taps a highlighted target.
                            if (level.HighlightSpellTargets(SelectedHero, spell, out target))
                            {
                                if (target != null)
                                {
                                    // Cuando hay un objetivo no es necesario resaltar los cuadrados con los objetivos, ya que el alcance
                                    // del hechizo abarcará sólo a este personaje, se lanza el hechizo directamente.
                                    CastSpell(SelectedHero, target, spell);
                                }
                                else
                                {
                                    // Como hay más de un objetivo posible se resaltan los cuadrados, pero no se limpia el hechizo seleccionado
                                    // ya que de esto depende el que se realice el tap en el personaje con el que usar el hechizo, y
                                    // en ese momento se limpiará el hechizo seleccionado.
                                    selectedSpell = spell;
                                    // The toast prompts the player to tap one of the highlighted
                                    // targets.
                                    ShowToastMessage(XRes.gameToastTarget, 2f, ToastMessage.ToastMessageSizes.Small);
                                }
                            }
                            else
                            {
                                // No se puede lanzar el hechizo, al limpiar el seleccionado se desmarcan los cuadrados
                                level.HighlightPlayerActions(SelectedHero);
                                // Highlighting the player's actions again replaces the spell
                                // target highlights when no valid target exists.
                                ShowToastMessage(XRes.gameNoSpellTargets, 2f, ToastMessage.ToastMessageSizes.Small);
                            }
                        }
                        else if (spell.IsSelfCastableOnly)
                        {
                            // Spells that allow neither enemies nor allies but are self-only are
                            // cast on the caster. A spell that is none of these does nothing.
                            CastSpell(SelectedHero, SelectedHero, spell);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void actionsPanel_SearchTapped()
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn && SelectedHero != null)
                {
                    // Searching needs the player's turn and a selected hero.
                    SearchRoom();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void actionsPanel_EndTurnTapped()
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

        private void actionsPanel_CharInfoTapped(LevelCharacter character)
        {
            try
            {
                if (character != null)
                {
                    // A hero with a pending level increase gets the level-up dialog instead of the
                    // info dialog. The flag is cleared as it opens, so the next tap shows normal
                    // info.
                    if (character.IsHero && ((Hero)character).HasIncreasedLevel)
                    {
                        if (levelUpDlg == null)
                        {
                            levelUpDlg = new GameLevelUpDialog((Hero)character);
                            levelUpDlg.InitDialog(85, 90);
                            levelUpDlg.DialogClosed += new Action<bool>(levelUpDlg_DialogClosed);
                            AddChild(levelUpDlg, 90000);

                            // Quitar el avisador y refrescar
                            ((Hero)character).HasIncreasedLevel = false;
                            UpdateCharInfoStats();
                        }
                        else
                        {
                            levelUpDlg.Close(false);
                        }
                    }
                    else
                    {
                        // Tapping again while the dialog is open closes it, so the info button
                        // works as a toggle.
                        if (charInfoDlg == null)
                        {
                            charInfoDlg = new GameCharInfoDialog(character);
                            charInfoDlg.InitDialog(80, 85);
                            charInfoDlg.DialogClosed += new Action<bool>(charInfoDlg_DialogClosed);
                            AddChild(charInfoDlg, 90000);

                            CheckGameHelp("chardetails");
                        }
                        else
                        {
                            charInfoDlg.Close(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void levelUpDlg_DialogClosed(bool obj)
        {
            levelUpDlg = null;
        }
        #endregion
        #endregion

        #region SETTERs
        public void UnselectCharacter(LevelCharacter character)
        {
            try
            {
                // Monsters occupy only the second action bar slot. Heroes and mercenaries occupy
                // the first slot and may also be SelectedHero.
                if (!character.IsMonster)
                {
                    if (actionsPanel.SelectedChar1 != null && character == actionsPanel.SelectedChar1)
                    {
                        actionsPanel.SetCharacter1(null);
                    }
                    if (SelectedHero == character)
                    {
                        SelectedHero.IsSelected = false;
                        SelectedHero = null;
                        // Highlights and the first slot are cleared only during the player's turn.
                        // Otherwise the board is left as the CPU turn set it.
                        if (IsPlayerTurn())
                        {
                            level.ClearTileHighlights();
                            actionsPanel.SetCharacter1(null);
                        }
                    }
                }
                else
                {
                    if (actionsPanel.SelectedChar2 != null && character == actionsPanel.SelectedChar2)
                    {
                        actionsPanel.SetCharacter2(null);
                    }
                }
            }
            catch (Exception ex)
            {
                CCLog.Log("Error unselecting character: " + ex);
            }
        }

        public void SelectCharacter(LevelCharacter levelCharacter)
        {
            if (!levelCharacter.IsMonster)
            {
                // Selecciona un heroe el turno del jugador, además lo coloca el primer personaje
                if (IsPlayerTurn() && LevelCharacter.CharStatuses.Idle == levelCharacter.Status)
                {
                    // Selection takes effect only for an idle character in the player's turn.
                    // Others are deselected, and the new hero's possible actions are highlighted.
                    level.UnselectAllCharacters(true, false);
                    SelectedHero = levelCharacter;
                    SelectedHero.IsSelected = true;
                    level.HighlightPlayerActions(SelectedHero);
                    actionsPanel.SetCharacter1(SelectedHero);
                }
                else
                {
                    // Si no es el turno del jugador solo muestra los datos del personaje
                    actionsPanel.SetCharacter1(levelCharacter);
                }
            }
            else
            {
                // Mostrar info del enemigo en el huevo para atacar el enemigo. El enemigo debe estar
                // cerca del heroe para poder hacerlo.
                actionsPanel.SetCharacter2(levelCharacter);
            }
        }

        public void MoveCharacter(LevelSquare square)
        {
            // A move is attempted only when the selected hero still has movement steps. The
            // highlights are then cleared and the enabled actions updated.
            if (SelectedHero != null && SelectedHero.CurrentMovementSteps > 0)
            {
                level.MoveCharacter(SelectedHero, square);
                level.ClearTileHighlights();
                UpdateEnabledActions();
            }
        }

        public void UpdateEnabledActions()
        {
            // Each call schedules its own auto end-turn check when the setting is on. Several
            // calls close together each recheck the current state, so extra checks are harmless.
            actionsPanel.UpdateEnabledActions();

            // Al realizar acciones, comprobar al final de cada accion si hay que acabar el turno
            if (XQContext.Settings.IsAutoEndTurn)
            {
                if (XQContext.IsPlayingBaseRoom())
                {
                    // En la Sala base es muy rápido acabar el turno porque no hay cpu ni personajes que mover 
                    RunAction(new CCSequence(new CCDelayTime(END_TURN_DELAY_FAST), new CCCallFunc(CheckAutoEndTurn)));
                }
                else
                {
                    // The delay leaves time for the effects of the action, such as a started move,
                    // to show before the turn is judged finished.
                    RunAction(new CCSequence(new CCDelayTime(END_TURN_DELAY_SLOW), new CCCallFunc(CheckAutoEndTurn)));
                }
            }
        }

        private void CheckAutoEndTurn()
        {
            try
            {
                if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    bool isAnyActionPending = false;
                    // In the base room, a turn is still pending if any playing hero can still
                    // move. Elsewhere, only remaining attack or search actions count, so unused
                    // movement alone does not keep the turn open.
                    if (XQContext.IsPlayingBaseRoom())
                    {
                        foreach (LevelCharacter hero in level.Heroes)
                        {
                            if (hero.IsPlaying && hero.IsMovementAllowed())
                            {
                                isAnyActionPending = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (LevelCharacter hero in level.Heroes)
                        {
                            if (hero.IsPlaying && hero.HasAttackOrSearchActions())
                            {
                                isAnyActionPending = true;
                                break;
                            }
                        }
                    }

                    // The turn also stays open while any character is moving. EndPlayerTurn checks
                    // this again itself.
                    if (!isAnyActionPending && !level.IsAnyCharacterMoving())
                    {
                        EndPlayerTurn();
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this, false);
            }
        }

        private void UpdateCharInfoStats()
        {
            actionsPanel.UpdateCharsStats();
        }
        #endregion

        #region ACTION METHODS
        public bool IsPlayerTurn()
        {
            return Status == XQConsts.GameStatuses.PlayerTurn;
        }

        public void AttackEnemy(LevelCharacter enemy)
        {
            // Shows the enemy in the second slot before attacking with SelectedHero.
            SelectCharacter(enemy);
            AttackEnemy(SelectedHero, enemy);

            // The combat help appears only when dice are shown, because dice-less combat opens no
            // dialog.
            if (!XQContext.Settings.IsDiceLess)
            {
                CheckGameHelp("attack1");
            }
        }

        /// <summary>Acción genérica de atacar a un personaje, el personaje que realiza el ataque puede no ser el selecionado ya que los enemigos pueden atacar
        /// a los héroes.
        /// Cuando el turno es de Cpu, el flujo continúa cuando se ha cerrado el diálogo de combate. </summary>
        /// <param name="attacker"></param>
        /// <param name="enemy"></param>
        public void AttackEnemy(LevelCharacter attacker, LevelCharacter enemy)
        {
            // The attacker turns to face the target before anything else happens.
            attacker.RotateTowards(enemy);
            // A defending target gets no combat dialog. In the CPU turn the turn continues after a
            // delay. In the player's turn nothing more happens beyond consuming the attack.
            if (!enemy.IsDefendingAttack())
            {
                OpenAttackDialog(attacker, enemy);
            }
            else if (Status == XQConsts.GameStatuses.CpuTurn)
            {
                // Con la defensa mágica se continúa automáticamente después de un tiempo corto
                RunAction(new CCSequence(new CCDelayTime(ATTACK_RESULT_DELAY), new CCCallFunc(ContinueCpuTurn)));
            }

            // The attack counts as used whether or not the dialog opened. Highlights are refreshed
            // only for a selected non-monster.
            attacker.SetHasAttacked(true);
            if (!attacker.IsMonster && attacker.IsSelected)
            {
                level.HighlightPlayerActions(attacker);
                UpdateEnabledActions();
            }
        }

        public void HighlightsCleared()
        {
            // El personaje deselecciona el HECHIZO que estaba usando
            selectedSpell = null;
        }

        public void PassItemToTarget(LevelCharacter target)
        {
            if (selectedItem != null && SelectedHero != null && target != null)
            {
                // A full target inventory keeps the item with the current holder. Either way the
                // highlights are refreshed and the pending item is cleared.
                if (target.HasSpaceForMoreItems())
                {
                    SelectedHero.Items.Remove(selectedItem);
                    target.Items.Add(selectedItem);
                    SelectedHero.SetHasUsedItem();
                }
                else
                {
                    ShowToastMessage(XRes.gameInventoryFullPass, 3, ToastMessage.ToastMessageSizes.Small);
                }
                
                level.HighlightPlayerActions(SelectedHero);
                UpdateEnabledActions();
                selectedItem = null;
            }
        }

        public void UseItemOnTarget(GameCardItem item, LevelCharacter target)
        {
            // Selecting the item first lets the one-argument overload keep it pending if the
            // effect needs a confirmation.
            selectedItem = item;
            UseItemOnTarget(target);
        }

        public void UseItemOnTarget(LevelCharacter target)
        {
            if (selectedItem != null && SelectedHero != null && target != null)
            {
                // Almacena el item seleccionado en la variable cuando la acción requiere de la abertura de un diálogo
                // y por tanto el fin de la acción tiene que ejecutarse en un momento posterior.
                bool actionCompleted = HandleItemEffects(SelectedHero, target, selectedItem, true);
                // A false result (teleport waiting for confirmation) leaves selectedItem set for
                // returnToBaseConfirmDlg_DialogClosed. The item is not marked as used yet.
                if (actionCompleted)
                {
                    SelectedHero.SetHasUsedItem();
                    selectedItem = null;
                }
            }
        }

        public void CastSpellOnTarget(LevelCharacter target)
        {
            if (selectedSpell != null)
            {
                CastSpell(SelectedHero, target, selectedSpell);
            }
        }

        public void CastSpell(LevelCharacter caster, LevelCharacter target, GameCardSpell spell)
        {
            // Teleport spells are not resolved here. They wait for the return-to-base
            // confirmation, whose handler counts the spell.
            if (spell.Effect.IsTeleportToBase)
            {
                selectedSpell = spell;
                ShowBackToBaseConfirm();
                return;
            }

            spellHandler = new SpellHandler();
            // A new handler is created for each cast. Its result decides which follow-up runs: a
            // dice dialog, creature evocation, a target effect or a refreshed action bar.
            SpellHandler.SpellHandlerResults spellResult = spellHandler.HandleSpellEffects(level, caster, target, spell);
            if (spellResult == SpellHandler.SpellHandlerResults.RollSpellDice)
            {
                // A dice result with no dice listed skips the dialog, so CompleteSpellEffects does
                // not run for it.
                if (spellHandler.SpellDices != null && spellHandler.SpellDices.Count > 0)
                {
                    OpenSpellDiceDialog();
                }
            }
            else if (spellResult == SpellHandler.SpellHandlerResults.EvokeCreature)
            {
                // Evocar (o curar) a las criaturas para todos los heroes, quitar antes cualquier invocación previa
                level.RemoveEvokedCreatures(caster.CharId, false);
                // Previous evocations of this caster are removed first, so casting again replaces
                // them. For example, EvokeCreaturesCount = 2 evokes two creatures of the handler's
                // type and HP.
                for (int i = 0; i < spellHandler.EvokeCreaturesCount; i++)
                {
                    level.EvokeCreature(caster, spellHandler.EvokeEnemyType, spellHandler.EvokeCreaturesHP);
                }
            }
            else if (spellResult == SpellHandler.SpellHandlerResults.ShowSpellEffectOnTarget)
            {
                target.CreateEffectSpell();
                level.HandleSuccessfulSpellEffects(caster, target);
            }
            else if (spellResult == SpellHandler.SpellHandlerResults.TargetTransformed)
            {
                // A transformation changes the selected character, so the first action bar slot is
                // refreshed from SelectedHero.
                actionsPanel.SetCharacter1(SelectedHero);
            }
            // Whether the caster may keep moving after the spell comes from the handler.
            caster.SetHasCastSpell(spellHandler.IsAllowedMoreMovements);

            // Highlights, enabled actions and stats are refreshed only for a selected non-monster
            // caster.
            if (!caster.IsMonster && caster.IsSelected)
            {
                level.HighlightPlayerActions(caster);
                UpdateEnabledActions();
                UpdateCharInfoStats();
            }

            selectedSpell = null;

            if (Status == XQConsts.GameStatuses.CpuTurn)
            {
                // Los hechizos sin efecto no abren ningún diálogo y hay que continuar con la CPU después de un tiempo
                RunAction(new CCSequence(new CCDelayTime(ATTACK_RESULT_DELAY), new CCCallFunc(ContinueCpuTurn)));
            }

            if (!caster.IsMonster)
            {
                // Achievements and spell statistics count only casts by non-monster characters.
                AchievementContext.SpellCasted();
                XQContext.StatsIncreaseSpellsUsed();
            }
        }

        /// <summary>
        /// Busca secretos, recompensa en base al atributo Find del personaje.
        /// </summary>
        protected void SearchRoom()
        {
            // Nothing is dropped when the search finds no secret squares. Otherwise one is picked
            // at random, and its first two values are passed as the drop position for the reward.
            List<int[]> secretRows = level.SearchSecretsAndTreasures(SelectedHero);
            if (secretRows != null && secretRows.Count > 0)
            {
                ItemSearchHandlerResult searchResult = ItemSearchHandler.GetRewardForSearchArea(SelectedHero, level);
                int[] range = secretRows[XQGameContext.Rnd.Next(secretRows.Count)];
                level.DropRewardItem(range[0], range[1], searchResult);
            }

            // The search action is consumed even when nothing was found.
            SelectedHero.SetHasSearchedArea();
            level.HighlightPlayerActions(SelectedHero);
            UpdateEnabledActions();
        }

        public void AutoDisarmTrap(LevelCharacter character, LevelItem item)
        {
            // Used when no roll is needed. It removes the trap and pays the bonus with true as the
            // third argument, while the dice path in disarmTrapDlg_DialogClosed passes false.
            level.RemoveTrap(item);
            // Puntos extra por desmontar trampa
            character.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(character, level.DifficultyLevel, true));

            character.CreateEffectDisarmTrap();
            AchievementContext.TrapDisarmed();
        }

        public void DisarmTrap(LevelItem item)
        {
            SelectedHero.RotateTowards(item);
            // Characters that can pass over traps disarm them without a roll. Others go through
            // the disarm dialog, or its dice-less shortcut.
            if (SelectedHero.CanPassOverTraps())
            {
                level.RemoveTrap(item);
                // Puntos extra por desmontar trampa
                SelectedHero.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(SelectedHero, level.DifficultyLevel, true));
                SelectedHero.CreateEffectDisarmTrap();
                level.HighlightPlayerActions(SelectedHero);
                AchievementContext.TrapDisarmed();
            }
            else
            {
                OpenDisarmTrapDialog(SelectedHero, item);
            }
        }

        public void TriggerTrap(LevelCharacter character, LevelItem item)
        {
            // A triggered trap removes one life point and disappears from the board.
            level.RemoveCharacterLife(character, null, 1);
            character.CreateEffectTrap();
            level.RemoveTrap(item);

            if (!character.IsMonster)
            {
                // A non-monster that triggers a trap loses all its remaining actions for the turn.
                // The board is refreshed only if it is the selected character.
                character.ConsumeAllActions();
                if (character.IsSelected)
                {
                    level.HighlightPlayerActions(character);
                    UpdateEnabledActions();
                    UpdateCharInfoStats();
                }
                AchievementContext.TrapArmed();
            }
        }

        /// <summary>
        /// Desarma y busca en el cofre, recompensa en base al atributo Find del personaje
        /// Cuando hay que abrir algún diálogo la acción NO termina aquí sino que termina en HandleSearchResult().
        /// </summary>
        /// <param name="item"></param>
        public void SearchItem(LevelItem item)
        {
            // A required key is looked up before searching and removed afterwards, so the key is
            // consumed even if the search finds nothing.
            GameCardItem key = null;
            if (item.RequiredKeyType > 0)
            {
                key = SelectedHero.GetItemByRequiredKey(item.RequiredKeyType);
            }

            SelectedHero.RotateTowards(item);
            ItemSearchHandlerResult searchResult = ItemSearchHandler.GetRewardForSearchItem(SelectedHero, level, item);
            HandleSearchResult(searchResult, true);

            SelectedHero.SetHasSearchedItem();
            if (key != null)
            {
                SelectedHero.Items.Remove(key);
            }
            // Searched chests disappear unless they are item holders.
            if (item.ItemType == XQConsts.LevelItemTypes.chest && !LevelHelper.IsItemHolder(item))
            {
                level.RemoveItem(item);
            }
            
            level.HighlightPlayerActions(SelectedHero);
            UpdateEnabledActions();
        }

        private void HandleSearchResult(ItemSearchHandlerResult searchResult, bool showDialogForEmpty)
        {
            // Equipment goes straight into the context and is shown in its dialog. Other finds
            // become item cards.
            if (searchResult.IsEquipmentFound)
            {
                GameCardEquipment equipment = new GameCardEquipment(searchResult.FoundEquipmentType, searchResult.IsEquipmentBaseVersion);
                XQContext.AddEquipment(equipment, SelectedHero, false);
                OpenEquipmentDialog(equipment);
                UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
            }
            else
            {
                GameCardItem item = new GameCardItem(searchResult.FoundCardType, searchResult.FoundGoldAmount);

                // A damage trap card ends the hero's actions and its dialog plays the card when
                // closed.
                if (searchResult.FoundCardType == XQConsts.ItemCardTypes.TrapDamage)
                {
                    SelectedHero.ConsumeAllActions();
                    OpenItemDialog(item, true);
                    AchievementContext.TrapArmed();

                    UIHelper.PlayEffect("sounds/sfx/sfx_found_trap");
                }
                else
                {
                    bool playCardAfterShown = false;
                    bool showDialog = true;
                    if (searchResult.FoundCardType != XQConsts.ItemCardTypes.Nothing)
                    {
                        // The crystal is recorded in the context and on the level, which later
                        // decides the primary completion branch in OpenResultDialog.
                        if (item.IsCrystalItem())
                        {
                            XQContext.HandleCrystalFound(item.CrystalId);
                            level.HasFoundCrystal = true;
                        }
                        else if (LevelHelper.IsItemAddedToInventory(searchResult.FoundCardType))
                        {
                            // Inventory items go to the hero if there is room. Otherwise they are
                            // dropped on the hero's square and no dialog is shown.
                            if (SelectedHero.HasSpaceForMoreItems())
                            {
                                SelectedHero.Items.Add(item);
                                XQContext.StatsIncreaseItemsFound();
                            }
                            else
                            {
                                level.DropConsumableItem(SelectedHero.Row, SelectedHero.Col, item);
                                showDialog = false;
                            }
                        }
                        else
                        {
                            // La carta se aplica automáticamente una vez que se cierra el diálogo de detalles de la carta
                            playCardAfterShown = true;
                        }
                    }
                    else
                    {
                        // An empty result shows a dialog only when the caller asks for one.
                        showDialog = showDialogForEmpty;
                    }
                    if (showDialog)
                    {
                        OpenItemDialog(item, playCardAfterShown);
                        UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
                    }
                }
            }
        }

        /// <summary>
        /// Se agruparon en esta función todos los efectos de los items porque son funciones que pueden ser chamadas desde distintos eventos/dialogos.
        /// </summary>
        /// <param name="user">Personaje que ha usado el item</param>
        /// <param name="target">Personaje afectado en el efecto del item</param>
        /// <param name="item">Item usado</param>
        /// <param name="removeCard">Este valor se usa añadir o eliminar los items de las cartas del personaje.</param>
        /// <returns>Indica si la acción de usar el item ha finalizado por completo</returns>
        private bool HandleItemEffects(LevelCharacter user, LevelCharacter target, GameCardItem item, bool removeCard)
        {
            // The item handler resolves the effect on the target. The result decides the extra
            // work done here: trap damage of one life point, a spawned enemy, or a teleport
            // confirmation.
            ItemHandler.ItemHandlerResults result = ItemHandler.HandleItemEffects(level, target, item);
            if (result == ItemHandler.ItemHandlerResults.Trap)
            {
                level.RemoveCharacterLife(target, null, 1);
            }
            else if (result == ItemHandler.ItemHandlerResults.SpawnEnemy)
            {
                level.SpawnCreature(target, item.SpawnEnemyType, false, false, 1, 0);
                UIHelper.PlayEffect("sounds/sfx/sfx_spawn_enemy");
            }
            else if (result == ItemHandler.ItemHandlerResults.TeleportToBase)
            {
                ShowBackToBaseConfirm();
                // The teleport path returns before removing the card, so the item stays in the
                // inventory until returnToBaseConfirmDlg_DialogClosed removes it.
                return false;
            }
            else if (removeCard && result == ItemHandler.ItemHandlerResults.PlayEffect)
            {
                // The visual effect plays only for inventory cards (removeCard true). Cards played
                // from a found-item dialog skip it.
                target.CreateEffectItem();
            }

            // Found cards played after their dialog are not in the inventory, so removal and use
            // statistics apply only when removeCard is true.
            if (removeCard)
            {
                user.Items.Remove(item);
                XQContext.StatsIncreaseItemsUsed();
            }
            level.HighlightPlayerActions(user);
            UpdateEnabledActions();
            UpdateCharInfoStats();

            return true;
        }

        public void SpeakToItem(LevelItem item)
        {
            // Mercenarios
            // Store
            // Contenedor con texto
            if (item != null && SelectedHero != null)
            {
                // The NPC type, taken from the level item, picks the dialog. Shop NPCs open the
                // equipment or spells store.
                XQConsts.NpcTypes npcType = LevelHelper.GetNpcType(item);
                if (npcType == XQConsts.NpcTypes.shopItems)
                {
                    OpenGameShopDialog(item, false);
                }
                else if (npcType == XQConsts.NpcTypes.spells)
                {
                    OpenGameShopDialog(item, true);
                }
                else if (npcType == XQConsts.NpcTypes.mercenaries)
                {
                    OpenGameMercsDialog();
                }
                else if (npcType == XQConsts.NpcTypes.storyteller)
                {
                    OpenGameStoryTellerDialog(item);
                }
                else if (npcType == XQConsts.NpcTypes.talknpc)
                {
                    // A talk index of zero or less does nothing. Index 1 opens the wheel mini
                    // game, and higher indexes show random NPC text.
                    int talkIdx = LevelHelper.GetNpcTalkIndex(item.ImagePath);
                    if (talkIdx > 0) { HandleTalkNpc(item, talkIdx); }
                }
            }
        }

        private void HandleTalkNpc(LevelItem item, int npcTalkIndex)
        {
            if (npcTalkIndex == 1)
            {
                OpenMiniGameWheelDialog(item);
            }
            else
            {
                OpenNpcRandomDialog(item, npcTalkIndex);
            }
        }

        private void OpenNpcRandomDialog(LevelItem item, int npcTalkIndex)
        {
            try
            {
                string dialogText = LevelHelper.GetNpcText(npcTalkIndex);
                // An empty text opens no dialog.
                if (!string.IsNullOrEmpty(dialogText))
                {
                    OpenConversationDialog(item, dialogText);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this, false);
            }
        }

        private void OpenMiniGameWheelDialog(LevelItem item)
        {
            try
            {
                if (SelectedHero != null && SelectedHero.IsHero)
                {
                    // The spin cost depends on difficulty. For example, a cost of 50 with 40 gold
                    // opens a conversation explaining the cost instead of the wheel.
                    int goldToSpend = LevelHelper.GetGoldPerSpinAmount(level.DifficultyLevel);
                    if (XQContext.Slot.LevelStatus.PlayerGold >= goldToSpend)
                    {
                        miniGameWheelDlg = new GameMiniGameWheelDialog((Hero)SelectedHero, item, goldToSpend);
                        miniGameWheelDlg.DialogClosed += new Action<bool>(miniGameWheelDlg_DialogClosed);
                        miniGameWheelDlg.InitDialog(90, 90);
                        AddChild(miniGameWheelDlg, 90000);
                    }
                    else
                    {
                        OpenConversationDialog(item, UIHelper.FormatString(XNPCRes.npgWheelNoGold, goldToSpend));
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void miniGameWheelDlg_DialogClosed(bool obj)
        {
            try
            {
                // The wheel can change gold or items, so the enabled actions are refreshed when it
                // closes.
                UpdateEnabledActions();
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                miniGameWheelDlg = null;
            }
        }

        private void OpenGameStoryTellerDialog(LevelItem item)
        {
            try
            {
                string dialogText = "";
                bool isLongText = false;
                // Portals are checked from 5 down to 2, and the highest one open picks the story
                // text. With none of them open, story 1 is shown in the long format, and every
                // other story uses the medium format.
                if (XQContext.IsPortalOpen(5))
                {
                    dialogText = XNPCRes.npgStory5;
                }
                else if (XQContext.IsPortalOpen(4))
                {
                    dialogText = XNPCRes.npgStory4;
                }
                else if (XQContext.IsPortalOpen(3))
                {
                    dialogText = XNPCRes.npgStory3;
                }
                else if (XQContext.IsPortalOpen(2))
                {
                    dialogText = XNPCRes.npgStory2;
                }
                else
                {
                    dialogText = XNPCRes.npgStory1;
                    isLongText = true;
                }
                OpenConversationDialog(item, dialogText, isLongText, !isLongText);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void OpenGameMercsDialog()
        {
            try
            {
                // Solo los heroes pueden comprar mercenarios
                if (SelectedHero.IsHero)
                {
                    // Only heroes can recruit. Tapping again while the dialog is open closes it.
                    if (mercsDlg == null)
                    {
                        mercsDlg = new GameMercsDialog((Hero)SelectedHero);
                        mercsDlg.DialogClosed += new Action<bool>(mercsDlg_DialogClosed);
                        mercsDlg.InitDialog(75, 95);
                        AddChild(mercsDlg, 90000);
                        UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
                    }
                    else
                    {
                        mercsDlg.Close(false);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void mercsDlg_DialogClosed(bool result)
        {
            try
            {
                if (result && mercsDlg != null && mercsDlg.SelectedMerc != null)
                {
                    Enemy regMerc = mercsDlg.SelectedMerc;
                    // Eliminar el mercenario anterior y luego Spawnearlo. El comportamiento del Heroe debería ser el de invocar a la criatura, pero las
                    // cartas de Mercenario NO se guardan así que simulamos eliminando al mercenario anterior antes de añadir el spawn
                    level.RemoveMercenaries();
                    // Existing mercenaries are removed before the new one is spawned, so a hero
                    // keeps at most the one recruited here. A null spawn is not recruited.
                    Enemy merc = level.SpawnCreature(SelectedHero, regMerc.EnemyType, false, true, 0, regMerc.CharLevel);
                    if (merc != null)
                    {
                        XQContext.RecruitMercenary(merc, (Hero)SelectedHero);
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
                mercsDlg = null;
            }
        }

        private void OpenGameShopDialog(LevelItem item, bool isSpellsMerchant)
        {
            try
            {
                // Solo los heroes pueden comprar armas
                if (SelectedHero.IsHero)
                {
                    shopDlg = new GameShopDialog((Hero)SelectedHero, isSpellsMerchant ? GameShopDialog.GameShopModes.Spells : GameShopDialog.GameShopModes.Equipment);
                    // When the store has nothing for this hero, the dialog is discarded and the
                    // NPC says so in a conversation.
                    if (shopDlg.CheckItemsForHero())
                    {
                        shopDlg.DialogClosed += new Action<bool>(shopDlg_DialogClosed);
                        shopDlg.InitDialog(84, 95);
                        AddChild(shopDlg, 90000);
                        UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
                    }
                    else
                    {
                        shopDlg = null;
                        OpenConversationDialog(item, XRes.gameShopNoItems);
                    }
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void shopDlg_DialogClosed(bool result)
        {
            try
            {
                // Refreshes the first slot because purchases can change the hero's equipment and
                // gold.
                actionsPanel.SetCharacter1(SelectedHero);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                shopDlg = null;
            }
        }

        private void OpenConversationDialog(LevelItem item, string dialogText)
        {
            OpenConversationDialog(item, dialogText, false, false);
        }

        private void OpenConversationDialog(LevelItem item, string dialogText, bool isLongText, bool isMediumText)
        {
            try
            {
                conversationDlg = new GameConversationDialog(item, dialogText, isLongText, isMediumText);
                conversationDlg.DialogClosed += new Action<bool>(conversationDlg_DialogClosed);
                // Dialog size follows the text length: long 80x90, medium 70x80, otherwise 60x65.
                if (isLongText)
                {
                    conversationDlg.InitDialog(80, 90);
                }
                else if (isMediumText)
                {
                    conversationDlg.InitDialog(70, 80);
                }
                else
                {
                    conversationDlg.InitDialog(60, 65);
                }
                AddChild(conversationDlg, 90000);
                UIHelper.PlayEffect("sounds/sfx/sfx_found_item");
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void conversationDlg_DialogClosed(bool result)
        {
            conversationDlg = null;
        }

        public void OpenAttackDialog(LevelCharacter charAttack, LevelCharacter charDefense)
        {
            // In dice-less mode the dialog is created but never shown. The closed handler runs at
            // once and reads results that are already available after construction.
            if (XQContext.Settings.IsDiceLess)
            {
                // Resuelve el ataque sin mostrar el diálogo de combate
                attackDlg = new GameAttackDialog(charAttack, charDefense);
                attackDlg_DialogClosed(true);
            }
            else
            {
                CloseOtherDialogs();
                attackDlg = new GameAttackDialog(charAttack, charDefense);
                attackDlg.DialogClosed += new Action<bool>(attackDlg_DialogClosed);
                attackDlg.InitDialog(80, 88);
                AddChild(attackDlg, 90000);
            }
        }

        private void attackDlg_DialogClosed(bool r)
        {
            try
            {
                // dif is the attack result minus the defense result, passed to the level as the
                // life to remove. For example, 5 - 3 = 2, which applies the attacker's success
                // effects and its special effect.
                int dif = attackDlg.AttackResult - attackDlg.DefenseResult;
                bool charDead = level.RemoveCharacterLife(attackDlg.CharDefense, attackDlg.CharAttack, dif);
                // A stun applies only if the defender survived the blow.
                if (attackDlg.IsDefenderStunned && attackDlg.CharDefense.Status != LevelCharacter.CharStatuses.Dead)
                {
                    attackDlg.CharDefense.Stun();
                }

                if (dif > 0)
                {
                    level.HandleSuccessfulAttackEffects(attackDlg.CharAttack, attackDlg.CharDefense, dif);
                }

                // When dif is zero or negative, only the defender's special effect can trigger,
                // with the attacker as its target.
                if (dif > 0)
                {
                    if (attackDlg.AttackSpecialEffect != null && attackDlg.AttackSpecialResult)
                    {
                        level.HandleCombatSpecialEffects(attackDlg.CharAttack, attackDlg.CharDefense, dif, attackDlg.AttackSpecialEffect);
                    }
                }
                else
                {
                    if (attackDlg.DefenseSpecialEffect != null && attackDlg.DefenseSpecialResult)
                    {
                        level.HandleCombatSpecialEffects(attackDlg.CharDefense, attackDlg.CharAttack, dif, attackDlg.DefenseSpecialEffect);
                    }
                }

                UpdateCharInfoStats();

                if (Status == XQConsts.GameStatuses.CpuTurn)
                {
                    // In the CPU turn, control returns to the level after a delay. In the player's
                    // turn, highlights are refreshed only if the defender died and the selected
                    // hero is idle.
                    RunAction(new CCSequence(new CCDelayTime(ATTACK_RESULT_DELAY), new CCCallFunc(ContinueCpuTurn)));
                }
                else if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    if (charDead && SelectedHero != null && SelectedHero.Status == LevelCharacter.CharStatuses.Idle)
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
                // The finally block always clears the dialog, including the unshown dice-less one.
                attackDlg = null;
            }
        }

        private void ContinueCpuTurn()
        {
            level.ContinueCpuTurnAction();
        }

        public void OpenDisarmTrapDialog(LevelCharacter character, LevelItem trapItem)
        {
            // En los desafíos el desarme de trampas es automatico
            if (XQContext.Settings.IsDiceLess)
            {
                // Dice-less mode resolves the disarm immediately, using a dialog instance that is
                // never added to the scene.
                disarmTrapDlg = new GameTrapDisarmDialog(character, trapItem);
                disarmTrapDlg_DialogClosed(true);
            }
            else
            {
                CloseOtherDialogs();
                disarmTrapDlg = new GameTrapDisarmDialog(character, trapItem);
                disarmTrapDlg.DialogClosed += new Action<bool>(disarmTrapDlg_DialogClosed);
                disarmTrapDlg.InitDialog(60, 80);
                AddChild(disarmTrapDlg, 90000);
            }
        }

        private void disarmTrapDlg_DialogClosed(bool result)
        {
            try
            {
                if (disarmTrapDlg != null)
                {
                    // A disarm attempt uses the hero's attack action whatever the outcome.
                    SelectedHero.SetHasAttacked(true);
                    UpdateEnabledActions();

                    if (disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Success
                        || disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Explode)
                    {
                        // Both Success and Explode remove the trap. Success pays gold, while
                        // Explode costs one life point. Any other result only shows a miss.
                        level.RemoveTrap(disarmTrapDlg.TrapItem);
                        if (disarmTrapDlg.DisarmResult == XQConsts.DisarmDiceResult.Success)
                        {
                            // Puntos extra por desmontar trampa
                            SelectedHero.IncreasePlayerGold(null, LevelHelper.GetGoldPerDisarmTrap(SelectedHero, level.DifficultyLevel, false));
                            SelectedHero.CreateEffectDisarmTrap();
                            AchievementContext.TrapDisarmed();
                        }
                        else
                        {
                            level.RemoveCharacterLife(SelectedHero, disarmTrapDlg.CharacterDisarm, 1);
                            UpdateCharInfoStats();
                            AchievementContext.TrapArmed();
                        }
                    }
                    else
                    {
                        SelectedHero.CreateEffectMiss();
                    }

                    // Board highlights are refreshed after every attempt so the used action is
                    // reflected.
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

        public void OpenEquipmentDialog(GameCardEquipment equipment)
        {
            CloseOtherDialogs();
            // Equipment has already been added by the caller. The dialog only shows it, and its
            // close handler just clears the field.
            equipmentDetailsDlg = new GameEquipmentDetailsDialog(equipment);
            equipmentDetailsDlg.DialogClosed += new Action<bool>(equipmentDetailsDlg_DialogClosed);
            equipmentDetailsDlg.InitDialog(48, 85);
            AddChild(equipmentDetailsDlg, 90000);
        }

        private void equipmentDetailsDlg_DialogClosed(bool r)
        {
            equipmentDetailsDlg = null;
        }

        /// <summary>Abre el diálogo con los detalles del Item encontrado.
        /// La carta se jugara automáticamente al llevarse cerrado su diálogo si se indica con el valor playCardAfterShown</summary>
        /// <param name="item"></param>
        /// <param name="playCardAfterShown"></param>
        public void OpenItemDialog(GameCardItem item, bool playCardAfterShown)
        {
            // Browse dialogs are closed first so only the new item detail is shown.
            CloseOtherDialogs();
            itemDetailsDlg = new GameItemDetailsDialog(item, playCardAfterShown);
            itemDetailsDlg.DialogClosed += new Action<bool>(itemDetailsDlg_DialogClosed);
            itemDetailsDlg.InitDialog(48, 85);
            AddChild(itemDetailsDlg, 90000);
        }

        private void itemDetailsDlg_DialogClosed(bool result)
        {
            try
            {
                // Only dialogs marked to play their card apply the effect on close. The card
                // targets the selected hero itself and is not taken from the inventory.
                if (itemDetailsDlg != null && itemDetailsDlg.IsCardPlayerAfterShown && itemDetailsDlg.Item != null)
                {
                    if (itemDetailsDlg.Item != null)
                    {
                        HandleItemEffects(SelectedHero, SelectedHero, itemDetailsDlg.Item, false);
                    }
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

        public void OpenSpellDiceDialog()
        {
            if (XQContext.Settings.IsDiceLess)
            {
                // El diálogo de hechizo, de ser necesario, se abre sobre otro diálogo, y como no recibe el DialogClosed hay que simularlo
                // con el RunAction para Salirse del LOOP del DialogInContext
                spellDiceDlg = new GameSpellDiceDialog(spellHandler);
                // spellDiceDlg is created but never shown. Its closed handler is called by the
                // scheduled action after 0.1 seconds.
                RunAction(new CCSequence(new CCDelayTime(IMMEDIATE_COMBATS_DELAY), new CCCallFunc(SimulateSpellDiceClosed)));
            }
            else
            {
                CloseOtherDialogs();
                spellDiceDlg = new GameSpellDiceDialog(spellHandler);
                spellDiceDlg.DialogClosed += new Action<bool>(spellDiceDlg_DialogClosed);
                spellDiceDlg.InitDialog(50, 80);
                AddChild(spellDiceDlg, 90000);
            }
        }

        private void SimulateSpellDiceClosed()
        {
            spellDiceDlg_DialogClosed(true);
        }

        private void spellDiceDlg_DialogClosed(bool r)
        {
            try
            {
                // The dice result completes the pending spell. A result above zero also applies
                // the level's success effects for the recorded caster and target.
                int diceResult = spellDiceDlg.SpellDiceResult;
                bool actionCompleted = spellHandler.CompleteSpellEffects(level, diceResult);
                if (diceResult > 0)
                {
                    level.HandleSuccessfulSpellEffects(spellHandler.Caster, spellHandler.Target);
                }
                UpdateCharInfoStats();

                if (Status == XQConsts.GameStatuses.CpuTurn)
                {
                    RunAction(new CCSequence(new CCDelayTime(ATTACK_RESULT_DELAY), new CCCallFunc(ContinueCpuTurn)));
                }
                else if (Status == XQConsts.GameStatuses.PlayerTurn)
                {
                    // Highlights are refreshed only if the handler reports the action complete and
                    // the selected hero is idle.
                    if (actionCompleted && SelectedHero != null && SelectedHero.Status == LevelCharacter.CharStatuses.Idle)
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
                // The dialog, the handler and the pending spell are all cleared, ending the cast
                // whatever the outcome.
                spellDiceDlg = null;
                spellHandler = null;
                selectedSpell = null;
            }
        }

        public void ShowExitToOutdoorConfirmation(LevelItem exitItem)
        {
            try
            {
                CloseOtherDialogs();

                // Exits on outdoor levels ask to return to base. In dungeons past the first level
                // the player goes back a level without confirmation. On the first dungeon level,
                // the player is asked before leaving for outside.
                if (XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.Outdoor 
                    || XQContext.Slot.QuestStatus.QuestType == XQConsts.QuestTypes.OutdoorFinal)
                {
                    ShowBackToBaseConfirm();
                }
                else if (XQContext.Slot.QuestStatus.LastCompletedLevelNumber > 0)
                {
                    ReturnToPreviousLevelDungeon();
                }
                else
                {
                    dungeonConfirmDlg = new ConfirmDialog(XRes.gameExitDungeonConfirm, 30, false);
                    dungeonConfirmDlg.InitDialog(70, 60);
                    dungeonConfirmDlg.DialogClosed += new Action<bool>(exitDungeonConfirmDlg_DialogClosed);
                    AddChild(dungeonConfirmDlg, 90020);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void ReturnToPreviousLevelDungeon()
        {
            // Moves the slot back to the previous level, then rebuilds the layer from it through
            // the end panel.
            XQContext.ReturnToPreviousDungeon();
            ShowEndPanel();
        }


        private void exitDungeonConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // Fin de nivel en mazmorra normal hacia encuentro exterior
                    XQContext.ReturnOutdoorFromDungeon(false);
                    // Leaving for outside is not a completion (false), and the end panel then
                    // loads the outdoor level.
                    ShowEndPanel();
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                dungeonConfirmDlg = null;
            }
        }

        public void ShowEnterDungeonConfirmation(LevelItem exitItem)
        {
            try
            {
                CloseOtherDialogs();

                // Recordar el item por si al cerrar el diálogo se ha seleccionado entrar en la mazmorra
                currentExitItem = exitItem;

                // The remembered exit item is used by the handler only when the player accepts.
                dungeonConfirmDlg = new ConfirmDialog(XRes.gameEnterDungeonConfirm, 25, false);
                dungeonConfirmDlg.InitDialog(70, 60);
                dungeonConfirmDlg.DialogClosed += new Action<bool>(enterDungeonConfirmDlg_DialogClosed);
                AddChild(dungeonConfirmDlg, 90020);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void enterDungeonConfirmDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // Entrada a nuevo Nivel mazmorra normal, usar el item con el que se abrió el diálogo
                    SelectedHero.ExitDungeon(currentExitItem);
                    // After the hero has left through the chosen exit, CheckLevel lets the level
                    // decide whether the level is complete.
                    level.CheckLevel(SelectedHero);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                currentExitItem = null;
                dungeonConfirmDlg = null;
            }
        }

        public void ShowPortalConfirmation(LevelItem exitItem)
        {
            try
            {
                CloseOtherDialogs();

                // Recordar el item por si al cerrar el diálogo se ha seleccionado entrar en la mazmorra
                currentExitItem = exitItem;
                // The portal id is kept in a field that outlives the dialog, because
                // OpenResultDialog needs it after the level completes.
                currentPortalId = exitItem.PortalId;

                portalConfirmDlg = new ConfirmDialog(XRes.gameEnterPortalConfirm, 25, false);
                portalConfirmDlg.InitDialog(70, 60);
                portalConfirmDlg.DialogClosed += new Action<bool>(portalDlg_DialogClosed);
                AddChild(portalConfirmDlg, 90020);
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
        }

        private void portalDlg_DialogClosed(bool result)
        {
            try
            {
                if (result)
                {
                    // Se abre el portal al haber aceptado el diálogo multidimensional
                    SelectedHero.ExitDungeon(currentExitItem);
                    // Same flow as entering a dungeon. The level completion then goes through
                    // OpenResultDialog using currentPortalId.
                    level.CheckLevel(SelectedHero);
                }
            }
            catch (Exception ex)
            {
                XQHelper.HandleCommonError(ex, this);
            }
            finally
            {
                portalConfirmDlg = null;
                currentExitItem = null;
            }
        }

        public void SetSelectedItem(GameCardItem item)
        {
            // Marks an item as pending so the next target tap (PassItemToTarget or
            // UseItemOnTarget) knows which item to use.
            selectedItem = item;
        }
        #endregion
    }
}
