namespace Zenvodor.XQuestRogueBase.Domain
{
    /// <summary>
    /// A pack of perk cards bought in the store: each card is sold to a merchant for PerksValue gold.
    /// </summary>
    public class IAPPerksPack
    {
        public int PerkType;
        public int PerksCount;
        public int PerksValue;

        public int GetTotalValue()
        {
            // Example: 3 cards worth 50 gold each give 150. The product is not checked for
            // overflow.
            return this.PerksCount * this.PerksValue;
        }
    }
}
