/*
 * Editor-side model of a whole quest. It holds identity, authoring metadata, version and
 * publication state for a test channel and a release channel, texts per culture, and the levels.
 * Levels are kept only in memory and excluded from XML and JSON; only LevelsFileNames is stored
 * with the quest. So the level objects are persisted as separate files, and the two lists describe
 * the same levels. Equality and the text lookup work as in EditorLevelInfo: GUID identity, and
 * exact culture, then English, then the first entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Common;
using Newtonsoft.Json;

namespace Zenvodor.XQuest2Base.Domain.Quest
{
    public class EditorQuestInfo
    {
        public String FileName
        {
            get;
            set;
        }

        /// <summary>
        /// A GUID string from the constructor, replaced by the stored value on load. Equals
        /// compares this field alone.
        /// </summary>
        public string QuestId 
        {
            get;
            set;
        }

        public int GameVersion
        {
            get;
            set;
        }

        public int SuggestedTeamSize
        {
            get;
            set;
        }

        public string Author
        {
            get;
            set;
        }

        public bool IsLevelsAutogen
        {
            get;
            set;
        }

        public List<int> MandatoryHeroesTypes
        {
            get;
            set;
        }

        public bool IsPaidAppOnly
        {
            get;
            set;
        }

        public int CurrentVersionNumber
        {
            get;
            set;
        }

        public DateTime CurrentVersionDate
        {
            get;
            set;
        }

        /// <summary>
        /// Test and release publication are tracked separately, each with its own publish date,
        /// version number and version date, so a quest can be published in both at once.
        /// </summary>
        public bool IsPublishedTest
        {
            get;
            set;
        }

        public bool IsPublishedRelease
        {
            get;
            set;
        }

        public DateTime PubTestDate
        {
            get;
            set;
        }

        public int PubTestVersionNumber
        {
            get;
            set;
        }

        public DateTime PubTestVersionDate
        {
            get;
            set;
        }

        public DateTime PubReleaseDate
        {
            get;
            set;
        }

        public int PubReleaseVersionNumber
        {
            get;
            set;
        }

        public DateTime PubReleaseVersionDate
        {
            get;
            set;
        }

        public List<EditorQuestTranslatedData> TranslatedItems
        {
            get;
            set;
        }

        public List<String> LevelsFileNames
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized. After loading it holds the empty list from the constructor, not the
        /// levels named in LevelsFileNames.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public List<EditorLevelInfo> Levels
        {
            get;
            set;
        }

        /// <summary>
        /// Creates every collection, so a new quest serializes with empty lists rather than nulls
        /// and callers can add to them at once.
        /// </summary>
        public EditorQuestInfo()
        {
            QuestId = Guid.NewGuid().ToString();
            TranslatedItems = new List<EditorQuestTranslatedData>();
            Levels = new List<EditorLevelInfo>();
            LevelsFileNames = new List<string>();
            MandatoryHeroesTypes = new List<int>();
        }

        /// <summary>
        /// Matches on QuestId only, so two copies of a quest with different contents compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorQuestInfo)
            {
                return ((EditorQuestInfo)obj).QuestId == this.QuestId;
            }
            return false;
        }

        /// <summary>
        /// Example: with the UI in "fr" and items "de" and "EN-us", no exact match is found, and
        /// "EN-us" is returned because it is lowercased before the "en" check. An empty list throws
        /// on TranslatedItems[0].
        /// </summary>
        public EditorQuestTranslatedData GetCurrentTranslatedData()
        {
            string curCult = XQHelper.GetCurrentNonSpecificCulture().Name;
            foreach (EditorQuestTranslatedData item in TranslatedItems)
            {
                if (item.CultureId == curCult)
                {
                    return item;
                }
            }
            foreach (EditorQuestTranslatedData item in TranslatedItems)
            {
                if (item.CultureId != null && item.CultureId.ToLower().StartsWith("en"))
                {
                    return item;
                }
            }
            return TranslatedItems[0];
        }
    }
}
