/*
 * Editor-side model of one quest level: its identity, tileset, optional generator options, texts
 * per culture, map grid and turn limit. Identity is a GUID string made at construction and
 * compared by Equals. GetCurrentTranslatedData picks the text block for the UI language and falls
 * back to English.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.XQuest2Base.Engine.Autogen;
using Zenvodor.XQuest2Base.Common;
using Zenvodor.XQuest2Base.Online;
using Newtonsoft.Json;

namespace Zenvodor.XQuest2Base.Domain.Quest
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

        public String TilesetName
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as an XML attribute of the level element rather than as a child element.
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

        /// <summary>
        /// Jagged grid of cells, a list of lists; nothing here checks that the rows have equal
        /// length.
        /// </summary>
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

        /// <summary>
        /// A new GUID is made on each construction. When deserializing, the stored LevelUniqueId
        /// overwrites it, so loaded levels keep their identity.
        /// </summary>
        public EditorLevelInfo()
        {
            TranslatedItems = new List<EditorQuestTranslatedData>();
            LevelUniqueId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Two levels are equal when their LevelUniqueId matches, whatever their other contents.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorLevelInfo)
            {
                return ((EditorLevelInfo)obj).LevelUniqueId == this.LevelUniqueId;
            }
            return false;
        }

        /// <summary>
        /// Lookup order: an exact culture match such as "de", then the first entry whose id starts
        /// with "en" in any case, then the first entry. An empty list makes TranslatedItems[0]
        /// throw ArgumentOutOfRangeException.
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
