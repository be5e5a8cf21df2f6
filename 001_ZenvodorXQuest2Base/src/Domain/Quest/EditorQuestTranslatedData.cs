/*
 * One culture's set of quest texts (title, descriptions and the ending and game-over texts),
 * identified by its culture id.
 */
using System;

namespace Zenvodor.XQuest2Base.Domain.Quest
{
    public class EditorQuestTranslatedData
    {
        public String CultureId 
        {
            get;
            set;
        }

        public String CultureDisplayName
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


        public String GameEndDescription
        {
            get;
            set;
        }


        public String GameOverDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Compares CultureId only, so List.Contains and IndexOf find an entry by culture alone:
        /// two objects with "de" and different titles are equal, and two null ids are equal too.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is EditorQuestTranslatedData)
            {
                return ((EditorQuestTranslatedData)obj).CultureId == this.CultureId;
            }
            return false;
        }
    }

}
