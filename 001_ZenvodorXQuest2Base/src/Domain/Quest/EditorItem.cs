/*
 * Describes one placeable editor element: a tile, an item or a character, with its file name,
 * name, type and footprint size, for XML and JSON storage. FullPath and IsSelected exist only at
 * run time and are excluded from both serializers; TriggerChanged lets bound views refresh the
 * selection.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Zenvodor.XQuest2Base.Domain.Quest
{
    public class EditorItem : INotifyPropertyChanged
    {
        public enum EditorItemTypes
        {
            /// <summary>
            /// Newtonsoft.Json writes enums as numbers by default, so these values end up in saved
            /// JSON and must stay stable.
            /// </summary>
            Tile = 0,
            Item = 1,
            Character = 2
        }

        [JsonIgnore]
        [XmlIgnore]
        public String FullPath
        {
            get;
            set;
        }

        public String FileName
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public EditorItemTypes ItemType
        {
            get;
            set;
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get;
            set;
        }


        public int WCols
        {
            get;
            set;
        }

        public int HRows
        {
            get;
            set;
        }

        /// <summary>
        /// Follows XmlSerializer's "XxxSpecified" pattern: when it is false, the WCols element is
        /// not written. On reading, a missing element leaves the size at 0.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool WColsSpecified
        {
            get
            {
                return WCols != 0;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool HRowsSpecified
        {
            get
            {
                return HRows != 0;
            }
        }
                
        /// <summary>
        /// Raises the event only for "IsSelected", whatever changed. The IsSelected setter raises
        /// nothing itself, so this call is how listeners learn of a selection change.
        /// </summary>
        public void TriggerChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
