/*
 * User preferences and counters, stored as XML in the "settings" storage folder under a fixed file
 * name. Load starts from the constructor's defaults and replaces them with the deserialized file
 * when one exists; a read or parse error leaves the defaults silently. ShouldPromptReview,
 * SetReviewAnswer and SetAchievementsSynched write the whole object back through Save at once, so
 * each change is persisted when the write succeeds. Save ignores every error. The public
 * read/write properties are what XmlSerializer stores.
 */
using System.Xml.Serialization;
using Zenvodor.Common.Common;

namespace Zenvodor.XQuest2Base.Domain
{
    public class GameSettings
    {
        /// <summary>
        /// The folder is shared with HelpMessages, which uses a different file name, so the two
        /// files sit side by side.
        /// </summary>
        const string PREF_FOLDER = "settings";
        const string PREF_NAME = "usrsets";

        public bool IsTutorialShown
        {
            get;
            set;
        }

        public bool IsMusicOn
        {
            get;
            set;
        }

        public bool IsSoundOn
        {
            get;
            set;
        }

        public bool IsAutoCloseGameDialogs
        {
            get;
            set;
        }

        public bool IsAutoCloseGameAttackDialogs
        {
            get;
            set;
        }

        public bool IsFastMovements
        {
            get;
            set;
        }

        public bool IsFastCombats
        {
            get;
            set;
        }

        public bool IsHighQuality
        {
            get;
            set;
        }

        public bool IsSlowDeviceChecked
        {
            get;
            set;
        }

        public int GameHelpCounter
        {
            get;
            set;
        }

        public int ReviewRunCounter
        {
            get;
            set;
        }

        /// <summary>
        /// 0 means not answered yet. Once this is nonzero, ShouldPromptReview stops counting runs.
        /// </summary>
        public int ReviewAnswer
        {
            get;
            set;
        }

        public bool IsWP7WarningShown
        {
            get;
            set;
        }

        public bool IsAQAAvailable
        {
            get;
            set;
        }

        public bool IsAQAPromptShown
        {
            get;
            set;
        }

        public string AQAAppId
        {
            get;
            set;
        }

        public bool IsAQARequested
        {
            get;
            set;
        }

        public string AQACouponCode
        {
            get;
            set;
        }

        /// <summary>
        /// Read by XQHelper.GetCurrentNonSpecificCulture. Null or empty means follow the device
        /// culture; otherwise only the first two characters are used.
        /// </summary>
        public string AppLanguage
        {
            get;
            set;
        }

        public bool IsAchievementsSynched
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults for a first run. XmlSerializer builds objects through this parameterless
        /// constructor before applying stored values, so properties missing from a stored file keep
        /// these defaults. String properties start as null.
        /// </summary>
        public GameSettings()
        {
            IsMusicOn = true;
            IsSoundOn = true;
            IsTutorialShown = false;
            GameHelpCounter = 0;
            IsHighQuality = false;
            IsSlowDeviceChecked = false;
            IsAutoCloseGameDialogs = false;
            IsAutoCloseGameAttackDialogs = false;
            IsWP7WarningShown = false;
            IsAchievementsSynched = false;
            IsFastCombats = false;
            IsFastMovements = false;

            ReviewRunCounter = 0;
            ReviewAnswer = 0;
        }

        public static GameSettings Load()
        {
            GameSettings ret = new GameSettings();
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    byte[] cont = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);
                    // If reading or deserializing throws, ret still holds the defaults built
                    // above.
                    ret = ObjectSerializer<GameSettings>.XmlDeserialize(cont);
                }
            }
            catch
            {
            }

            return ret;
        }

        public void Save()
        {
            try
            {
                byte[] data = ObjectSerializer<GameSettings>.XmlSerialize(this);
                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, data);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call made while unanswered adds one to the counter and saves. It returns true when
        /// the counter reaches a multiple of 5: 4 to 5 returns true, 5 to 6 returns false, and 10
        /// returns true again.
        /// </summary>
        public bool ShouldPromptReview()
        {
            try
            {
                // After an answer is stored, the counter no longer changes and the method returns
                // false.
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
                // A 0 argument is ignored, so this method cannot reset the answer to "not
                // answered".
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

        public void SetAchievementsSynched()
        {
            try
            {
                // The flag is set in memory even when Save fails.
                IsAchievementsSynched = true;
                Save();
            }
            catch
            {
            }
        }
    }
}
