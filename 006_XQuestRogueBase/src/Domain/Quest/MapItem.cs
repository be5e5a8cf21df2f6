/*
 * One cell of an editor level map: wall separators, the tile and item placed there, and prize,
 * special-character, portal and key data. The read-only ...Specified properties follow
 * XmlSerializer's convention. A false flag or a zero number is left out of the XML and reads back
 * as its default. For example, a cell with IsVSep true and PrizeGold 0 writes IsVSep but no
 * PrizeGold element.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Domain.Quest
{
    public class MapItem
    {
        public bool IsHSep
        {
            get;
            set;
        }

        public bool IsVSep
        {
            get;
            set;
        }

        public EditorItem Tile
        {
            get;
            set;
        }

        public EditorItem Item
        {
            get;
            set;
        }

        public int PrizeGold
        {
            get;
            set;
        }

        public int PrizeCardId
        {
            get;
            set;
        }

        public bool IsSpecial
        {
            get;
            set;
        }

        public string SpecialCharName
        {
            get;
            set;
        }


        public int PortalId
        {
            get;
            set;
        }

        public int RequiredKeyType
        {
            get;
            set;
        }





        /// <summary>
        /// Each ...Specified property is itself hidden from XML and JSON and only reports whether
        /// its partner is non-default. A zero PortalId, RequiredKeyType or PrizeCardId therefore
        /// cannot be told apart from an absent one.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsHSepSpecified
        {
            get
            {
                return IsHSep;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool IsVSepSpecified
        {
            get
            {
                return IsVSep;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool PrizeGoldSpecified
        {
            get
            {
                return PrizeGold != 0;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool PrizeCardIdSpecified
        {
            get
            {
                return PrizeCardId != 0;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool IsSpecialSpecified
        {
            get
            {
                return IsSpecial;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool PortalIdSpecified
        {
            get
            {
                return PortalId != 0;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool RequiredKeyTypeSpecified
        {
            get
            {
                return RequiredKeyType != 0;
            }
        }
    }
}
