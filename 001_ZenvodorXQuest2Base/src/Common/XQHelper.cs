/*
 * Static helpers for the game's UI. They pick a neutral culture from the app language setting or
 * the device culture, format numbers and times for display, round values up to a step, and report
 * errors by logging them and optionally adding a confirm dialog to a Cocos2D node. The two string
 * helpers catch their own exceptions and return the input unchanged when formatting fails.
 * GetCurrentNonSpecificCulture reads XQContext.Settings on every call, so its result follows later
 * changes to that setting.
 */
using System;
using Cocos2D;
using System.Globalization;
using Zenvodor.XQuest2Base.Scenes.Common;
using Zenvodor.XQuest2Base.Res.Strings;
using Zenvodor.Common.Services.Logging;

namespace Zenvodor.XQuest2Base.Common
{
    public class XQHelper
    {
        public static CultureInfo GetCurrentNonSpecificCulture()
        {
            if (XQContext.Settings != null && !String.IsNullOrEmpty(XQContext.Settings.AppLanguage))
            {
                String cultId = XQContext.Settings.AppLanguage;
                // The setting is cut to its first two characters, so "it-IT" becomes "it", a
                // neutral culture; a value of two characters or fewer is used as is.
                if (cultId.Length > 2)
                {
                    cultId = cultId.Substring(0, 2);
                }
                return new CultureInfo(cultId);
            }
            else
            {
                CultureInfo ret = CultureInfo.CurrentCulture;
                // With no language set, the parent of the device culture is preferred, e.g.
                // "en-US" gives "en". The invariant culture's Name is empty, so a culture whose
                // parent is invariant is returned itself.
                if (ret.Parent != null && !String.IsNullOrEmpty(ret.Parent.Name))
                {
                    return ret.Parent;
                }
                return ret;
            }
        }

        public static string FormatValue(int value)
        {
            return value.ToString("#,##0");
        }

        public static string FormatCost(int value)
        {
            return FormatCost(value, true);
        }

        public static string FormatCost(int value, bool addSymbol)
        {
            // "#,##0" groups thousands with the current culture's separator, e.g. 1234567 gives
            // "1,234,567" under en-US.
            return value.ToString("#,##0");
        }

        public static float RoundValueUp(float value, float round)
        {
            // Rounds up to the next multiple of round: 7.2 with round 0.5 gives ceil(14.4) = 15,
            // then 7.5.
            return (float)(Math.Ceiling(value / round) * round);
        }

        public static int RoundValueUp(int value, int round)
        {
            // Integer ceiling to a multiple. For value 13 and round 5: 13+4 = 17, 17%5 = 2, so
            // 17-2 = 15. An exact multiple such as 15 gives 19-4 = 15. A round of 0 throws
            // DivideByZeroException.
            return value + (round-1) - (value + (round-1)) % round;
        }

        public static string FormatTimespan(TimeSpan ts, int msDigits)
        {
            if (msDigits > 0)
            {
                // The colon and dot are escaped for the custom TimeSpan format, and "f" is
                // repeated msDigits times: 2 gives "mm\:ss\.ff", e.g. "01:05.34". Only the minutes
                // component is shown, so any hours are left out.
                string ret = ts.ToString(@"mm\:ss\." + new string('f', msDigits));
                int indexOfDot = ret.IndexOf(".");
                // Cuts anything after msDigits fraction digits. For "01:05.34", the dot is at 5
                // and the check index is 8; the length is 8, not greater, so the string is left
                // unchanged.
                int indexToCheck = indexOfDot + 1 + msDigits;
                if (indexOfDot >= 0 && ret.Length > indexToCheck)
                {
                    ret = ret.Substring(0, indexOfDot + 1 + msDigits);
                }
                return ret;
            }
            else
            {
                return ts.ToString(@"mm\:ss");
            }
        }

        public static void HandleCommonError(Exception ex, CCNode container)
        {
            HandleCommonError(ex, container, true);
        }

        public static void HandleCommonError(Exception ex, CCNode container, bool showMessage)
        {
            // Logging happens on every call; only the dialog depends on showMessage.
            LogHelper.LogException(ex);

            if (showMessage)
            {
                ConfirmDialog crDialog = new ConfirmDialog(XRes.stdErrorMessage, 34, true);
                crDialog.InitDialog(80, 70);
                // Z-order 10000 puts the dialog above the container's usual children, since
                // Cocos2D draws higher z-orders later.
                container.AddChild(crDialog, 10000);
            }
        }

        public static string FormatString(string value, params object[] objs)
        {
            string ret = value;
            try
            {
                // String.Format throws FormatException on malformed braces or a missing argument;
                // the empty catch then returns the raw value.
                ret = String.Format(value, objs);
            }
            catch
            {
            }

            return ret;
        }

        public static string FormatForPanel(string value)
        {
            string ret = value;
            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    // The platform newline becomes "\n" first, and any lone '\r' left over becomes
                    // a space, e.g. "a\r\nb" on Windows gives "a\nb".
                    ret = value.Replace(Environment.NewLine, "\n");
                    ret = ret.Replace('\r', ' ');
                }
            }
            catch
            {
            }

            return ret;
        }

        public static string DateToShortDateString(DateTime dt)
        {
            // Uses the current thread culture's short date pattern.
            return dt.ToShortDateString();
        }

        public static string DateToShortTimeString(DateTime dt)
        {
            return dt.ToShortTimeString();
        }
    }
}
