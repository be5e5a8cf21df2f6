/*
 * Holds the player's preferences plus the bookkeeping for the review prompt, persisted as JSON in
 * the settings folder. Load falls back to a default-constructed instance when the file is absent
 * or anything throws. Save likewise swallows every error without logging, so a failed write goes
 * unnoticed. ShouldPromptReview and SetReviewAnswer share ReviewRunCounter and ReviewAnswer, and
 * each writes the settings file itself whenever it changes them.
 */
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain
{
    public class GameSettings
    {
        const string PREF_FOLDER = "settings";
        const string PREF_NAME = "usrsets";

        public bool IsMusicOn { get; set; }

        public bool IsSoundOn { get; set; }

        public bool IsAutoCloseGameDialogs { get; set; }

        public bool IsAutoCloseGameAttackDialogs { get; set; }

        public bool IsFastMovements { get; set; }

        public bool IsFastCombats { get; set; }

        /// <summary>
        /// Dice-less ("Action") mode: the rolls are resolved without the dice dialogs.
        /// </summary>
        public bool IsDiceLess { get; set; }

        /// <summary>
        /// The turn ends by itself when the hero has nothing left to do (dice-less mode only).
        /// </summary>
        public bool IsAutoEndTurn { get; set; }

        /// <summary>
        /// The mode chosen on the options screen is kept for the next adventures.
        /// </summary>
        public bool IsRememberOptions { get; set; }

        public bool HasAlreadyPlayed { get; set; }

        /// <summary>
        /// Tiles visible on the board (zoom) kept between the levels.
        /// </summary>
        public int GameVisibleTiles { get; set; }

        /// <summary>
        /// Counts the ShouldPromptReview calls made while no answer is stored; it stops growing
        /// once ReviewAnswer becomes non-zero.
        /// </summary>
        public int ReviewRunCounter { get; set; }

        /// <summary>
        /// Zero means no answer is stored; any other value stops further prompts.
        /// </summary>
        public int ReviewAnswer { get; set; }

        public string AppLanguage { get; set; }

        /// <summary>
        /// GameVisibleTiles and AppLanguage are not set here, so a new instance starts with 0 tiles
        /// and a null language.
        /// </summary>
        public GameSettings()
        {
            IsMusicOn = true;
            IsSoundOn = true;
            IsAutoCloseGameDialogs = false;
            IsAutoCloseGameAttackDialogs = false;
            IsFastCombats = false;
            IsFastMovements = false;
            IsDiceLess = false;
            IsAutoEndTurn = false;
            IsRememberOptions = false;
            HasAlreadyPlayed = false;

            ReviewRunCounter = 0;
            ReviewAnswer = 0;
        }

        public static GameSettings Load()
        {
            GameSettings ret = null;
            try
            {
                if (Zenvodor.Common.Common.StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] cont = Zenvodor.Common.Common.StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    ret = ObjectHelper<GameSettings>.JSonDeserialize(cont);
                }
            }
            catch
            {
            }

            return ret ?? new GameSettings();
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectHelper<GameSettings>.JSonSerialize(this);
                Zenvodor.Common.Common.StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Before an answer is stored, each call increments and saves the counter and returns true
        /// only when the new count is a multiple of five. Starting from 3, the calls give 4 false,
        /// 5 true, then false up to 9 and true again at 10. Once a non-zero answer is stored, it
        /// returns false without touching the counter. An exception inside also ends in false.
        /// </summary>
        public bool ShouldPromptReview()
        {
            try
            {
                if (ReviewAnswer == 0)
                {
                    ReviewRunCounter += 1;
                    Save();
                    if (ReviewRunCounter % 5 == 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public void SetReviewAnswer(int reviewAnswer)
        {
            try
            {
                // Zero is ignored, so once a real answer is stored this method cannot put it back
                // to the unanswered state.
                if (reviewAnswer != 0)
                {
                    ReviewAnswer = reviewAnswer;
                    Save();
                }
            }
            catch
            {
            }
        }
    }
}
