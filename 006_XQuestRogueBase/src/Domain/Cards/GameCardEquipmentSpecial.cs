namespace Zenvodor.XQuestRogueBase.Domain.Cards
{
    /// <summary>
    /// Equipment special effect class.
    /// </summary>
    public class GameCardEquipmentSpecial
    {
        /// <summary>
        /// Increase result value by this value.
        /// </summary>
        public int IncreaseResult;

        /// <summary>
        /// Increase hero's life by a percent of the attack's result.
        /// </summary>
        public float IncreaseLifeEqualToDamagePct;

        /// <summary>
        /// Increase hero's magic by a percent of the attack's result.
        /// </summary>
        public float IncreaseMagicEqualToDamagePct;

        /// <summary>
        /// Increase hero's life by this amount.
        /// </summary>
        public int IncreaseLifeAmount;

        /// <summary>
        /// Increase hero's magic by this amount.
        /// </summary>
        public int IncreaseMagicAmount;

        /// <summary>
        /// If true, target's base defense is ignored.
        /// </summary>
        public bool IsIgnoreTargetBaseDefense;

        /// <summary>
        /// If true, result is doubled.
        /// </summary>
        public bool IsDoubleResult;

        /// <summary>
        /// If true, target is skipping their next turn.
        /// </summary>
        public bool IsTargetSkipTurn;

        /// <summary>
        /// Increase or decrease the number of actions during this turn.
        /// </summary>
        public int IncreaseActions;

        /// <summary>
        /// If true, cancel the attack.
        /// </summary>
        public bool IsCancelResult;

        /// <summary>
        /// Decrease life by this amount.
        /// </summary>
        public int DecreaseLifeAmount;

        /// <summary>
        /// Decrease magic by this amount.
        /// </summary>
        public int DecreaseMagicAmount;

        /// <summary>
        /// Init a special effect instance.
        /// </summary>
        public GameCardEquipmentSpecial()
        {
        }
    }
}
