/*
 * Describes an editor entry of one of three kinds (tile, item or character) with its file name,
 * its name and a size in WCols and HRows.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zenvodor.XQuestRogueBase.Domain.Quest
{
    public class EditorItem
    {
        /// <summary>
        /// Explicit values keep stored numbers stable if the members are reordered.
        /// </summary>
        public enum EditorItemTypes
        {
            Tile = 0,
            Item = 1,
            Character = 2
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
        /// Under XmlSerializer's Specified convention, WCols is left out of the XML when it is
        /// zero. JsonIgnore keeps this flag from appearing as its own JSON field.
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
    }
}
