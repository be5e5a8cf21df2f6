/*
 * Holds one culture's title, description and boss text for a quest. It also provides a lookup that
 * picks the best match for the running app's language from a list of them.
 */
using System;
using System.Collections.Generic;
using Zenvodor.XQuestRogueBase.Common;

namespace Zenvodor.XQuestRogueBase.Domain.Quest
{
    public class EditorQuestTranslatedData
    {
        public String CultureId 
        {
            get;
            set;
        }

        public String Title
        {
            get;
            set;
        }

        public String Description
        {
            get;
            set;
        }

        public String BossDescription
        {
            get;
            set;
        }


        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorQuestTranslatedData)
            {
                // Entries are equal when their CultureId matches, whatever their texts.
                return ((EditorQuestTranslatedData)obj).CultureId == this.CultureId;
            }
            return false;
        }

        /// <summary>
        /// The translation in the app's language, else the English one, else the first.
        /// </summary>
        public static EditorQuestTranslatedData GetCurrent(List<EditorQuestTranslatedData> items)
        {
            // The first pass needs an exact match with the non-specific culture name, so with "fr"
            // an item "fr-FR" is not picked. The second pass takes any id starting with "en" in
            // any case, e.g. "EN-us". Otherwise the first item is returned, so an empty list
            // throws at items[0].
            string curCult = XQHelper.GetCurrentNonSpecificCulture().Name;
            foreach (EditorQuestTranslatedData item in items)
            {
                if (item.CultureId == curCult)
                {
                    return item;
                }
            }
            foreach (EditorQuestTranslatedData item in items)
            {
                if (item.CultureId != null && item.CultureId.ToLower().StartsWith("en"))
                {
                    return item;
                }
            }
            return items[0];
        }
    }

}
