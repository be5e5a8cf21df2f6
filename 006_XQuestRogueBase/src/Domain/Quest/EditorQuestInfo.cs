/*
 * Editor-side description of a quest: identity, author and team settings, per-culture texts and
 * the level files it is made of. Equality compares QuestId alone. The text for the current
 * language is chosen by delegating to EditorQuestTranslatedData.GetCurrent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Domain.Quest
{
    public class EditorQuestInfo
    {
        public String FileName
        {
            get;
            set;
        }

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

        public bool IsPaidAppOnly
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
        /// Kept out of XML and JSON, so only LevelsFileNames is persisted. After deserialization
        /// this is the empty list the constructor creates.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public List<EditorLevelInfo> Levels
        {
            get;
            set;
        }

        public EditorQuestInfo()
        {
            // Each new instance gets a fresh GUID, so two separately constructed quests differ
            // until a deserialized or assigned QuestId replaces it.
            QuestId = Guid.NewGuid().ToString();
            TranslatedItems = new List<EditorQuestTranslatedData>();
            Levels = new List<EditorLevelInfo>();
            LevelsFileNames = new List<string>();
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorQuestInfo)
            {
                // Only QuestId is compared, so copies with different titles or levels still count
                // as equal.
                return ((EditorQuestInfo)obj).QuestId == this.QuestId;
            }
            return false;
        }

        public EditorQuestTranslatedData GetCurrentTranslatedData()
        {
            // Inherits GetCurrent's fallbacks, including its failure when TranslatedItems is
            // empty.
            return EditorQuestTranslatedData.GetCurrent(TranslatedItems);
        }
    }
}
