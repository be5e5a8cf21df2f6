/*
 * One cell of a level map. It holds an optional tile and item, horizontal and vertical separator
 * flags, gold and card prizes, a special marker with a character name, and custom attack and
 * defense dice. The XxxSpecified properties follow the XmlSerializer convention, so false flags
 * and zero numbers are not written and stored maps stay small. On reading, missing elements leave
 * the defaults of false and 0.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuest2Base.Domain.Quest
{
    public class MapItem : System.ComponentModel.INotifyPropertyChanged
    {
        public void TriggerChanged()
        {
            if (PropertyChanged != null)
            {
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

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

        /// <summary>
        /// The EditorItem is stored inline in each cell, so its file name, name, type and size are
        /// written again per cell; its FullPath and IsSelected are not stored.
        /// </summary>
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


        /// <summary>
        /// 0 is treated as "no custom value": CustomAttackDiceSpecified is then false and the
        /// element is not written.
        /// </summary>
        public int CustomAttackDice
        {
            get;
            set;
        }

        public int CustomDefenseDice
        {
            get;
            set;
        }





        /// <summary>
        /// A bool flag is written only when it is true, since the Specified value is the flag
        /// itself.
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

        /// <summary>
        /// The prize is written only when it is nonzero; a missing element reads back as 0.
        /// </summary>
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

        /// <summary>
        /// IsSpecial is written only when it is true. SpecialCharName has no Specified property and
        /// is handled by the serializer's own rules.
        /// </summary>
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
        public bool CustomAttackDiceSpecified
        {
            get
            {
                return CustomAttackDice != 0;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool CustomDefenseDiceSpecified
        {
            get
            {
                return CustomDefenseDice != 0;
            }
        }
    }
}
