/*
 * Static UI helpers: choose a language-only culture from settings or the system, log an exception
 * and optionally show an error dialog on a node, normalize line breaks for panel text, and format
 * dates using the current culture.
 */
using System;
using Cocos2D;
using System.Globalization;
using Zenvodor.XQuestRogueBase.Scenes.Common;
using Zenvodor.XQuestRogueBase.Res.Strings;
using Zenvodor.Common.Services.Logging;

namespace Zenvodor.XQuestRogueBase.Common
{
    public class XQHelper
    {
        public static CultureInfo GetCurrentNonSpecificCulture()
        {
            if (XQContext.Settings != null && !String.IsNullOrEmpty(XQContext.Settings.AppLanguage))
            {
                String cultId = XQContext.Settings.AppLanguage;
                // Keeps only the first two characters, so a setting such as "fr-FR" becomes the
                // neutral culture "fr".
                if (cultId.Length > 2)
                {
                    cultId = cultId.Substring(0, 2);
                }
                return new CultureInfo(cultId);
            }
            else
            {
                CultureInfo ret = CultureInfo.CurrentCulture;
                // Without a language setting, the parent of the current culture is preferred
                // (en-US gives en); a neutral culture's parent is the invariant culture, whose
                // empty name makes the current culture itself be returned.
                if (ret.Parent != null && !String.IsNullOrEmpty(ret.Parent.Name))
                {
                    return ret.Parent;
                }
                return ret;
            }
        }

        public static void HandleCommonError(Exception ex, CCNode container)
        {
            HandleCommonError(ex, container, true);
        }

        public static void HandleCommonError(Exception ex, CCNode container, bool showMessage)
        {
            LogHelper.LogException(ex);

            if (showMessage)
            {
                ConfirmDialog crDialog = new ConfirmDialog(XRes.stdErrorMessage, 34, true);
                crDialog.InitDialog(80, 70);
                // The z-order of 10000 draws the dialog above children added with lower values.
                container.AddChild(crDialog, 10000);
            }
        }

        public static string FormatForPanel(string value)
        {
            string ret = value;
            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    // When NewLine is "\r\n", "a\r\nb" becomes "a\nb"; any lone carriage return
                    // left afterwards is turned into a space.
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
            return dt.ToShortDateString();
        }

        public static string DateToShortTimeString(DateTime dt)
        {
            return dt.ToShortTimeString();
        }
    }
}
