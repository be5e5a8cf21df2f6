/*
 * Holds the settings for a generation run: room count, hero-separation flags, difficulty, corridor
 * factor, boss details and the enemy types allowed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Newtonsoft.Json;

namespace Zenvodor.XQuest2Base.Engine.Autogen
{
    public class GeneratorOptions
    {
        #region " Properties "

        public int RoomsCount { get; set; }

        public bool SeparateHeroes2 { get; set; }

        public bool SeparateHeroes4 { get; set; }

        public int DifficultyLevel { get; set; }

        public int CorridorsFactor { get; set; }

        public string BossEnemyType { get; set; }

        public string BossName { get; set; }

        public int BossPrizeGold { get; set; }

        public List<string> AllowedEnemiesTypes { get; set; }

        /// <summary>
        /// MaxCol and MaxRow are plain fields that both Json.NET and XmlSerializer skip, so they
        /// stay out of saved options.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int MaxCol;

        [JsonIgnore]
        [XmlIgnore]
        public int MaxRow;

        #endregion

        #region " Constructurs "

        public GeneratorOptions()
        {
            // Starts the list empty rather than null, so callers can add enemy types directly.
            AllowedEnemiesTypes = new List<string>();
        }

        #endregion
    }
}
