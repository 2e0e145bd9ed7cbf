/*
 * Launches an installed app package by family name, falling back to a store URI, and starts one
 * analytics session per process. LaunchHpPrivacySettings relies on CommonHelper to find and launch
 * the package. InitAnalyticsSession builds a shared session on its first call and stores the
 * result of that session's consent lookup in a static field. Both methods log every exception and
 * swallow it, so callers never see a failure.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using UwpLauncher;
using Utility;
using HP.Analytics.Session;
using HP.Analytics.Consent;
using Guid = System.Guid;
using Newtonsoft.Json.Linq;

namespace SysInfoEx
{
    public static class HPAnalyticHelper
    {
        #region Variables
        /// <summary>
        /// Shared by all callers for the life of the process and never replaced once set.
        /// </summary>
        private static AnalyticsSession _userAnalyticsSession;

        /// <summary>
        /// Holds the outcome of the consent lookup; the consent object itself is discarded.
        /// </summary>
        private static HP.Analytics.Emitters.AnalyticsResult result;
        #endregion

        #region Methods

        public static void LaunchHpPrivacySettings()
        {
            try
            {
                LogHelper.WriteLog(LogHelper.LogType.Debug, "Start");
                if (CommonHelper.IsInstalled("AD2F1837.HPPrivacySettings"))
                {
                    LogHelper.WriteLog(LogHelper.LogType.Debug, "Launch AD2F1837.HPPrivacySettings");
                    CommonHelper.Launch("AD2F1837.HPPrivacySettings");
                }
                else
                {
                    LogHelper.WriteLog(LogHelper.LogType.Debug, "Start ms-windows-store://pdp/?productid=9PBDPVGF6TV3");
                    Process.Start(@"ms-windows-store://pdp/?productid=9PBDPVGF6TV3");
                }
                LogHelper.WriteLog(LogHelper.LogType.Debug, "End");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogHelper.LogType.Error, "Exception: " + ex.Message);
            }
        }
        public static void InitAnalyticsSession()
        {
            try
            {
                // Later calls return at once. If the constructor threw, the field stays null and a
                // later call retries.
                if (_userAnalyticsSession == null)
                {
                    // A fresh GUID becomes the session id, and the version comes from the
                    // executing assembly's metadata.
                    _userAnalyticsSession = new AnalyticsSession(apid: "HPPenControlPlus",
                    appVersion: Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    source: HP.Analytics.Emitters.DataEmitterType.SoftwareSolutions,
                    sessionId: Guid.NewGuid().ToString(), loggingType: "User");
                }
                else
                {
                    return;
                }
                if (_userAnalyticsSession == null)
                {
                    LogHelper.WriteLog(LogHelper.LogType.Debug, "_userAnalyticsSession is null");
                    return;
                }

                result = _userAnalyticsSession.GetConsent(out HP.Analytics.Consent.ConsentObject xHPSessionConsentOut);
                LogHelper.WriteLog(LogHelper.LogType.Debug, $"GetConsent result : {result}");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogHelper.LogType.Debug, $"InitAnalyticsSession exception : {ex}");
            }
        }
        #endregion
    }
}
