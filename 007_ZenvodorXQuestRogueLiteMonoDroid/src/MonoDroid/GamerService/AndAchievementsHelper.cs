/*
 * Maps the game's thirty internal achievement codes to the fixed identifier strings that the
 * Android games service calls use, through one chain of string comparisons.
 */
namespace Zenvodor.XQuestRogueLite.MonoDroid.GamerService
{
    public class AndAchievementsHelper
    {
        /// <summary>
        /// Matching uses string ==, so it is exact and case-sensitive: "AQAARCHEROLVL5", or a code
        /// with a trailing space, matches nothing. A null code fails every comparison and falls
        /// through to null. Each code appears once, so the order of the branches does not change
        /// any result.
        /// </summary>
        public static string GetAndroidIdByAchievementCode(string achievementCode)
        {
            // Each branch pairs one code with one identifier. A new achievement needs its own
            // branch holding both values.
            if (achievementCode == "aqarcherolvl5")
                return "CgkIlJibrOsTEAIQAQ";
            else if (achievementCode == "aqarcherolvl10")
                return "CgkIlJibrOsTEAIQAg";
            else if (achievementCode == "aqarcherolvl20")
                return "CgkIlJibrOsTEAIQAw";
            else if (achievementCode == "aqakilledgoblow")
                return "CgkIlJibrOsTEAIQBA";
            else if (achievementCode == "aqakilledgobhigh")
                return "CgkIlJibrOsTEAIQBQ";
            else if (achievementCode == "aqakilledundlow")
                return "CgkIlJibrOsTEAIQBg";
            else if (achievementCode == "aqakilledundhigh")
                return "CgkIlJibrOsTEAIQBw";
            else if (achievementCode == "aqakilledcreatlow")
                return "CgkIlJibrOsTEAIQCA";
            else if (achievementCode == "aqakilledcreathigh")
                return "CgkIlJibrOsTEAIQCQ";
            else if (achievementCode == "aqaklboss1")
                return "CgkIlJibrOsTEAIQCg";
            else if (achievementCode == "aqaklboss2")
                return "CgkIlJibrOsTEAIQCw";
            else if (achievementCode == "aqaklboss3")
                return "CgkIlJibrOsTEAIQDA";
            else if (achievementCode == "aqaklboss4")
                return "CgkIlJibrOsTEAIQDQ";
            else if (achievementCode == "aqaklboss5")
                return "CgkIlJibrOsTEAIQDg";
            else if (achievementCode == "aqagoldspent")
                return "CgkIlJibrOsTEAIQDw";
            else if (achievementCode == "aqagoldfromsales")
                return "CgkIlJibrOsTEAIQEA";
            else if (achievementCode == "aqadungeoncompleted")
                return "CgkIlJibrOsTEAIQEQ";
            else if (achievementCode == "aqatrapsdiscovered")
                return "CgkIlJibrOsTEAIQEg";
            else if (achievementCode == "aqatrapsarmed")
                return "CgkIlJibrOsTEAIQEw";
            else if (achievementCode == "aqatrapsdisarmed")
                return "CgkIlJibrOsTEAIQFA";
            else if (achievementCode == "aqaspellscasted")
                return "CgkIlJibrOsTEAIQFQ";
            else if (achievementCode == "aqagoldfound")
                return "CgkIlJibrOsTEAIQFg";
            else if (achievementCode == "aqaitemsearched")
                return "CgkIlJibrOsTEAIQFw";
            else if (achievementCode == "aqaitemsempty")
                return "CgkIlJibrOsTEAIQGA";
            else if (achievementCode == "aqapurchequiptypes")
                return "CgkIlJibrOsTEAIQGQ";
            else if (achievementCode == "aqapurchspellstypes")
                return "CgkIlJibrOsTEAIQGg";
            else if (achievementCode == "aqapurchiapitem")
                return "CgkIlJibrOsTEAIQGw";
            else if (achievementCode == "aqaportalone")
                return "CgkIlJibrOsTEAIQHA";
            else if (achievementCode == "aqaportalall")
                return "CgkIlJibrOsTEAIQHQ";
            else if (achievementCode == "aqadungeonside")
                return "CgkIlJibrOsTEAIQHg";
            // Null is the only signal for an unknown code. Nothing here throws on unlisted input,
            // so callers must check for null before using the result.
            return null;
        }
    }
}
