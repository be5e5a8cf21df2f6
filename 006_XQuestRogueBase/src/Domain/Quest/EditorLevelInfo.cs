/*
 * Holds one level as the editor stores it: an identity, a number, generator options, translations,
 * a grid of map items and a turn limit. Identity rests on LevelUniqueId alone: each constructed
 * instance draws a fresh GUID, and Equals compares only that string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuestRogueBase.Engine.Autogen;
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Domain.Quest
{
    public class EditorLevelInfo
    {
        public String LevelUniqueId
        {
            get;
            set;
        }

        public String FileName
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer writes LevelNumber as an attribute of the level element instead of as a
        /// child element.
        /// </summary>
        [XmlAttribute]
        public int LevelNumber
        {
            get;
            set;
        }

        public GeneratorOptions AutogenOptions
        {
            get;
            set;
        }

        public List<EditorQuestTranslatedData> TranslatedItems
        {
            get;
            set;
        }

        public List<List<MapItem>> MapItems
        {
            get;
            set;
        }

        public int TurnsLimit
        {
            get;
            set;
        }

        public EditorLevelInfo()
        {
            // MapItems and AutogenOptions stay null until set; only the translation list starts
            // empty.
            TranslatedItems = new List<EditorQuestTranslatedData>();
            LevelUniqueId = Guid.NewGuid().ToString();
        }

        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorLevelInfo)
            {
                // Two levels with different maps but the same id are equal, while two newly built
                // levels are not, since their GUIDs differ.
                return ((EditorLevelInfo)obj).LevelUniqueId == this.LevelUniqueId;
            }
            return false;
        }

        public EditorQuestTranslatedData GetCurrentTranslatedData()
        {
            // Choosing which translation is current is left to
            // EditorQuestTranslatedData.GetCurrent, given this level's list.
            return EditorQuestTranslatedData.GetCurrent(TranslatedItems);
        }
    }
}
