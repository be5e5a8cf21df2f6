/*
 * Pushes the game's locally recorded achievement progress to an online achievement service through
 * a GameHelper. SyncAchievementsToGPlay first unlocks every achievement in
 * AchievementContext.UnlockedAchievements. It then calls SyncIncrement with an internal code name
 * and the counter value for each positive counter in AchievementContext.Stats. Both paths turn the
 * internal code into a service identifier with GetAndroidIdByAchievementCode, a fixed chain of
 * exact string matches. Data is read only from the static AchievementContext, and exceptions are
 * caught and discarded instead of reaching the caller.
 */
using GoogleMobile;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Zenvodor.Common.Services;
using Zenvodor.XQuest2Base.Engine.Achievements;
using System;

namespace Zenvodor.XQuest2Lite.MonoDroid.GamerService
{
    /// <summary>
    /// Stateless static helpers that keep no fields and work only from AchievementContext and their
    /// arguments.
    /// </summary>
    public class AndAchievementsHelper
    {
        /// <summary>
        /// Returns true once every unlocked achievement has been sent without an exception, and the
        /// counter step that follows cannot turn the result back to false. If an unlock call
        /// throws, the remaining unlocks and all counters are skipped and false is returned.
        /// </summary>
        public static bool SyncAchievementsToGPlay(GameHelper helper)
        {
            bool result = false;
            try
            {
                // Each Code is mapped to a service identifier first. A Code with no match yields
                // null, which is passed to UnlockAchievement unchanged.
                foreach (Achievement ar in AchievementContext.UnlockedAchievements)
                {
                    helper.UnlockAchievement(GetAndroidIdByAchievementCode(ar.Code));
                }
                // Set before the counters are sent, so an exception that the outer handler catches
                // later still leaves the result true.
                result = true;

                // Counters at zero or below are skipped. The full stored count is sent on every
                // call, not the change since an earlier sync.
                if (AchievementContext.Stats.goblinKilled > 0)
                {
                    // The same goblin count feeds both a low and a high code. The other paired
                    // counters below follow the same pattern.
                    SyncIncrement(helper, "killedgoblow", AchievementContext.Stats.goblinKilled);
                    SyncIncrement(helper, "killedgobhigh", AchievementContext.Stats.goblinKilled);
                }

                if (AchievementContext.Stats.undeadKilled > 0)
                {
                    SyncIncrement(helper, "killedundlow", AchievementContext.Stats.undeadKilled);
                    SyncIncrement(helper, "killedundhigh", AchievementContext.Stats.undeadKilled);
                }

                if (AchievementContext.Stats.evokedCreaturesKilled > 0)
                {
                    SyncIncrement(helper, "killedevoked", AchievementContext.Stats.evokedCreaturesKilled);    
                }

                if (AchievementContext.Stats.creaturesKilled > 0)
                {
                    SyncIncrement(helper, "killedcreatlow", AchievementContext.Stats.creaturesKilled);
                    SyncIncrement(helper, "killedcreathigh", AchievementContext.Stats.creaturesKilled);
                }

                if (AchievementContext.Stats.diceRolled > 0)
                {
                    SyncIncrement(helper, "diceroll", AchievementContext.Stats.diceRolled);
                }

                if (AchievementContext.Stats.totalGoldSpent > 0)
                {
                    SyncIncrement(helper, "goldspent", AchievementContext.Stats.totalGoldSpent);
                }

                if (AchievementContext.Stats.totalGoldFromSales > 0)
                {
                    SyncIncrement(helper, "goldfromsales", AchievementContext.Stats.totalGoldFromSales);
                }

                if (AchievementContext.Stats.questSideHardcoreCompleted > 0)
                {
                    SyncIncrement(helper, "questsidehc", AchievementContext.Stats.questSideHardcoreCompleted);
                }

                if (AchievementContext.Stats.questSideCompleted > 0)
                {
                    SyncIncrement(helper, "questside", AchievementContext.Stats.questSideCompleted);
                }

                if (AchievementContext.Stats.trapsDiscovered > 0)
                {
                    SyncIncrement(helper, "trapsdiscovered", AchievementContext.Stats.trapsDiscovered);
                }

                if (AchievementContext.Stats.trapsArmed > 0)
                {
                    SyncIncrement(helper, "trapsarmed", AchievementContext.Stats.trapsArmed);
                }

                if (AchievementContext.Stats.trapsDisarmed > 0)
                {
                    SyncIncrement(helper, "trapsdisarmed", AchievementContext.Stats.trapsDisarmed);
                }

                if (AchievementContext.Stats.spellsCasted > 0)
                {
                    SyncIncrement(helper, "spellscasted", AchievementContext.Stats.spellsCasted);
                }

                // Gold found while searching is sent under the code goldfound, whose name differs
                // from the counter's name.
                if (AchievementContext.Stats.totalGoldFromSearch > 0)
                {
                    SyncIncrement(helper, "goldfound", AchievementContext.Stats.totalGoldFromSearch);
                }

                if (AchievementContext.Stats.itemsSearched > 0)
                {
                    SyncIncrement(helper, "itemsearched", AchievementContext.Stats.itemsSearched);
                }

                if (AchievementContext.Stats.itemsEmptyFound > 0)
                {
                    SyncIncrement(helper, "itemsempty", AchievementContext.Stats.itemsEmptyFound);
                }
            }
            catch (Exception ex)
            {
            }

            // An empty UnlockedAchievements list with no exception still yields true, even if
            // every counter was skipped.
            return result;
        }

        /// <summary>
        /// Sends one counter and swallows any exception from the mapping or the service call, so
        /// one failed counter does not stop the ones after it.
        /// </summary>
        private static void SyncIncrement(GameHelper helper, string achievementCode, long quantity)
        {
            try
            {
                // In an unchecked context the cast keeps only the low 32 bits of quantity. For
                // example, 2,147,483,648 arrives as -2,147,483,648. With checked arithmetic the
                // cast throws instead, and the catch discards the exception.
                helper.IncrementAchievement(GetAndroidIdByAchievementCode(achievementCode), (int)quantity);
            }catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Translates an internal code into its service identifier by testing it, in order, against
        /// each known code with exact, case-sensitive ordinal equality. For example, "diceroll"
        /// fails every earlier test and returns the string in its own branch. Codes such as
        /// rcherolvl5, klboss1 or arcane1 are never passed by SyncIncrement here and can only
        /// arrive through an unlocked achievement's Code.
        /// </summary>
        public static string GetAndroidIdByAchievementCode(string achievementCode)
        {
            // Each branch holds one code and identifier pair. A code with no branch here makes its
            // unlock or increment receive null.
            if(achievementCode == "rcherolvl5")
            {
                return "CgkI8rWd-IgXEAIQLQ";
            }
            else if(achievementCode == "killedcreathigh")
            {
                return "CgkI8rWd-IgXEAIQLg";
            }
            else if(achievementCode == "trapsdiscovered")
            {
                return "CgkI8rWd-IgXEAIQLw";
            }
            else if(achievementCode == "killedundlow")
            {
                return "CgkI8rWd-IgXEAIQMA";
            }
            else if(achievementCode == "trapsarmed")
            {
                return "CgkI8rWd-IgXEAIQMQ";
            }
            else if(achievementCode == "klboss1")
            {
                return "CgkI8rWd-IgXEAIQMg";
            }
            else if(achievementCode == "trapsdisarmed")
            {
                return "CgkI8rWd-IgXEAIQMw";
            }
            else if(achievementCode == "killedgoblow")
            {
                return "CgkI8rWd-IgXEAIQNA";
            }
            else if(achievementCode == "spellscasted")
            {
                return "CgkI8rWd-IgXEAIQNQ";
            }
            else if(achievementCode == "klboss2")
            {
                return "CgkI8rWd-IgXEAIQNg";
            }
            else if(achievementCode == "goldfound")
            {
                return "CgkI8rWd-IgXEAIQNw";
            }
            else if(achievementCode == "killedundhigh")
            {
                return "CgkI8rWd-IgXEAIQOA";
            }
            else if(achievementCode == "itemsearched")
            {
                return "CgkI8rWd-IgXEAIQOQ";
            }
            else if(achievementCode == "klboss3")
            {
                return "CgkI8rWd-IgXEAIQOg";
            }
            else if(achievementCode == "itemsempty")
            {
                return "CgkI8rWd-IgXEAIQOw";
            }
            else if(achievementCode == "rcherolvl10")
            {
                return "CgkI8rWd-IgXEAIQPA";
            }
            else if(achievementCode == "purchequiptypes")
            {
                return "CgkI8rWd-IgXEAIQPQ";
            }
            else if(achievementCode == "klboss4")
            {
                return "CgkI8rWd-IgXEAIQPg";
            }
            else if(achievementCode == "purchspellstypes")
            {
                return "CgkI8rWd-IgXEAIQPw";
            }
            else if(achievementCode == "killedevoked")
            {
                return "CgkI8rWd-IgXEAIQQA";
            }
            else if(achievementCode == "purchiapitem")
            {
                return "CgkI8rWd-IgXEAIQQQ";
            }
            else if(achievementCode == "diceroll")
            {
                return "CgkI8rWd-IgXEAIQQg";
            }
            else if(achievementCode == "questprim")
            {
                return "CgkI8rWd-IgXEAIQQw";
            }
            else if(achievementCode == "killedgobhigh")
            {
                return "CgkI8rWd-IgXEAIQRA";
            }
            else if(achievementCode == "questside")
            {
                return "CgkI8rWd-IgXEAIQRQ";
            }
            else if(achievementCode == "goldspent")
            {
                return "CgkI8rWd-IgXEAIQRg";
            }
            else if(achievementCode == "questprimhc")
            {
                return "CgkI8rWd-IgXEAIQRw";
            }
            else if(achievementCode == "killedcreatlow")
            {
                return "CgkI8rWd-IgXEAIQSA";
            }
            else if(achievementCode == "questsidehc")
            {
                return "CgkI8rWd-IgXEAIQSQ";
            }
            else if(achievementCode == "goldfromsales")
            {
                return "CgkI8rWd-IgXEAIQSg";
            }
            else if(achievementCode == "arcane1")
            {
                return "CgkI8rWd-IgXEAIQSw";
            }
            else if(achievementCode == "rcherolvl2")
            {
                return "CgkI8rWd-IgXEAIQTA";
            }
            else if(achievementCode == "arcane15")
            {
                return "CgkI8rWd-IgXEAIQTQ";
            }
            else if(achievementCode == "dungeoncompleted")
            {
                return "CgkI8rWd-IgXEAIQTg";
            }

            // Any unknown, null or differently cased code, such as "DiceRoll", falls through to
            // null. Callers in this class pass that null on without checking it.
            return null;
        }
    }
}
