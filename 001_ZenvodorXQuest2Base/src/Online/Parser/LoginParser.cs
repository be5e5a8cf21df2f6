/*
 * Interprets the server's reply to a login request as a LoginResult. Once CommonParser's HTTP and
 * common checks pass, the bodies "7", "8" and "6" each become an error with a localized message.
 * Any other body is split on "|": the first segment carries the player's login data, and later
 * segments tagged "IMSG" carry an information message.
 */
namespace Zenvodor.XQuest2Base.Online.Parser {
    using Zenvodor.XQuest2Base.Online.Entity;
    using System;
    using System.Net;
    using Res = Zenvodor.XQuest2Base.Res.Strings;

    public class LoginParser {
        public static LoginResult ParseResult(DownloadStringCompletedEventArgs e) {
            LoginResult res = new LoginResult();
            string resStr = CommonParser.ParseHttpResult(e, res, 4000);
            if (!res.IsCancelled && !res.HasError) {
                CommonParser.ParseResult(resStr, res);
                if (!res.HasError) {
                    if (resStr != "7") {
                        if (resStr != "8") {
                            if (resStr != "6") {
                                string[] parts = resStr.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                                // If the body splits into nothing, neither IsOk nor HasError is
                                // set here.
                                if (parts.Length > 0) {
                                    for (int i = 0; i < parts.Length; i++) {
                                        // Stops at the first failure, so a malformed login segment
                                        // keeps any following IMSG segment from being read.
                                        if (res.HasError) {
                                            break;
                                        }
                                        if (i == 0) {
                                            ParseLoginInfo(parts[i], res);
                                        } else if (parts[i].StartsWith("IMSG")) {
                                            // Each IMSG segment overwrites result.InfoMessage, so
                                            // only the last one survives; segments with other
                                            // prefixes are skipped.
                                            ParseInfoMessage(parts[i], res);
                                        }
                                    }
                                }
                            } else { // if (resStr == "6")
                                res.HasError = true;
                                res.ErrorMessage = Res.XRes.onlineErrorGeneric +
                                                   Environment.NewLine +
                                                   Res.XRes.onlineErrorRetry;
                            }
                        } else { // if (resStr == "8") 
                            res.HasError = true;
                            res.ErrorMessage = Res.XRes.onlineVersionError;
                        }
                    } else { // if (resStr == "7") 
                        res.HasError = true;
                        res.ErrorMessage = Res.XRes.onlineMaintenanceError;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Expects at least three "#"-separated fields: "42#k9#Ann" gives PlayerId "42", PassCode
        /// "k9" and PlayerName "Ann", and any extra fields are ignored. Fewer fields mark the whole
        /// result as a data error without setting IsOk.
        /// </summary>
        private static void ParseLoginInfo(string content, LoginResult result) {
            string[] messageparts = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (messageparts.Length >= 3) {
                result.PlayerId = messageparts[0];
                result.PassCode = messageparts[1];
                result.PlayerName = messageparts[2];
                result.IsOk = true;
            } else {
                result.HasError = true;
                result.ErrorMessage = Res.XRes.onlineDataError +
                                      Environment.NewLine +
                                      Res.XRes.onlineErrorRetry;
            }
        }

        /// <summary>
        /// Field 0 is the IMSG tag itself and is not stored. Segments with fewer than three fields
        /// are ignored silently and leave InfoMessage unset.
        /// </summary>
        private static void ParseInfoMessage(string content, LoginResult result) {
            string[] messageparts = content.Split(new string[] { "#" }, StringSplitOptions.None);
            if (messageparts.Length >= 3) {
                InfoMessage message = new InfoMessage();
                message.MessageNum = MPHelper.ConvertServerToInt(messageparts[1]);
                message.MessageText = messageparts[2];
                result.InfoMessage = message;
            }
        }
    }
}
