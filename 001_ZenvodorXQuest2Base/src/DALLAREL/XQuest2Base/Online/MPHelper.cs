using System;
using System.Globalization;

using System.Text.RegularExpressions;

namespace Zenvodor.XQuest2Base.Online
{
    /// <summary>
    /// Provides some useful methods, that can be used by clients
    /// </summary>
    public class MPHelper
    {
        #region convert server values

        public static int ConvertServerToInt( string serverStr )
        {
            if( !string.IsNullOrEmpty( serverStr ) ) {
                int a;
                if( int.TryParse( serverStr, out a ) ) {
                    return a;
                }
            }
            return 0;
        }

        #endregion

        #region misc

        public static string GetSafeValue(string value)
        {
            string res = value;
            
            if (string.IsNullOrEmpty(res)){
                return "";
            }

            // remove unwanted characters
            res = res.Replace(MPConsts.STD_SEPARATOR, MPConsts.SAFE_CHARACTER);
            res = res.Replace(MPConsts.LINE_SEPARATOR, MPConsts.SAFE_CHARACTER);

            // remove all other non printable characters
            try {
                string pattern = @"[^a-zA-Z0-9 _]";
                Regex rgx = new Regex(pattern);
                res = rgx.Replace(res, MPConsts.SAFE_CHARACTER);
            }
            catch { }
            return res;
        }

        #endregion
    }
}
