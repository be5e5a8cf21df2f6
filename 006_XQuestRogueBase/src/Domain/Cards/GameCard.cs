using System;
using System.Xml.Serialization;
using Zenvodor.XQuestRogueBase.Engine;

namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    /// <summary>
    /// Game card class.
    /// </summary>
    public abstract class GameCard
    {
        /// <summary>
        /// Card ID (GUID).
        /// </summary>
        public string AssignedCardId;

        /// <summary>
        /// Card name.
        /// </summary>
        [XmlIgnore]
        public string Name { get; set; }

        /// <summary>
        /// Description.
        /// </summary>
        [XmlIgnore]
        public string Description { get; set; }

        /// <summary>
        /// Gold cost (shop price).
        /// </summary>
        [XmlIgnore]
        public int GoldCost;

        /// <summary>
        /// Init a game card.
        /// </summary>
        public GameCard()
        {
            // generate a new uniqueId
            AssignedCardId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Determines whether the specified object has the same value as the current object.
        /// </summary>
        /// <param name="o">Object to determine if it has the same value.</param>
        /// <returns>True if it has the same value. False if not.</returns>
        public override bool Equals(object o)
        {
            // Identity rests only on AssignedCardId, so any two GameCard objects with the same id
            // are equal whatever their concrete type. GameCardEquipment overrides this with its
            // own rule.
            return (o != null && o is GameCard && ((GameCard)o).AssignedCardId == this.AssignedCardId);
        }

        /// <summary>
        /// Get the image file name (resource).
        /// </summary>
        /// <returns>The image file name</returns>
        public abstract string GetImageFileName();

        /// <summary>
        /// Format a string using several parameters.
        /// </summary>
        /// <param name="value">Format string.</param>
        /// <param name="parameters">Parameters.</param>
        /// <returns>Formated string.</returns>
        protected string FormatString(string value, params object[] parameters)
        {
            // Wraps CardsHelper.FormatString so subclasses build descriptions from resource
            // strings through one shared formatter.
            return CardsHelper.FormatString(value, parameters);
        }
    }
}
