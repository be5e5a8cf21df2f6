/*
 * Maps ad slot numbers to the store package IDs of related apps. GetSupportedAds lists the indexes
 * 1 to 3, and GetAppId turns each index into a package ID. Index 1 gives ARCANE_QUEST_LITE_APP_ID,
 * 2 gives SUMMONER_CALL_LITE_APP_ID, and 3 gives CASTLE_SIEGE_PRO_APP_ID. Any other index returns
 * null.
 */
namespace Zenvodor.Common.Services.Game
{
    public class ZenvodorHelper
    {
        public const string ARCANE_QUEST_LITE_APP_ID = "com.zenvodor.xquestlite";
        public const string SUMMONER_CALL_LITE_APP_ID = "com.zenvodor.mcard";
        public const string CASTLE_SIEGE_PRO_APP_ID = "com.zenvodor.castlesiegepro";

        public const string ARCANE_QUEST_PRO_APP_ID = "com.zenvodor.xquestultimate";
        public const string SUMMONER_CALL_PRO_APP_ID = "com.zenvodor.mcardue";
        public const string ARCANE_QUEST_2_WP8_ID = "com.zenvodor.xquest2";

        public static int[] GetSupportedAds()
        {
            // These are the only indexes for which GetAppId returns a non-null ID.
            return new[] {1, 2, 3};
        }

        public static string GetAppId(int idx)
        {
            string appId = null;
            if (idx == 1)
            {
                appId = ARCANE_QUEST_LITE_APP_ID;
            }
            else if (idx == 2)
            {
                appId = SUMMONER_CALL_LITE_APP_ID;
            }
            else if (idx == 3)
            {
                appId = CASTLE_SIEGE_PRO_APP_ID;
            }
            return appId;
        }
    }
}
