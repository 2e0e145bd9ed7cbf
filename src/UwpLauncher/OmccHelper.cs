/*
 * Wraps CommonHelper with one fixed family name, so IsInstalled and Launch check for, or start,
 * the first package whose family name contains it.
 */
namespace UwpLauncher
{
    internal static class OmccHelper
    {
        #region Constants
        internal const string OmccPackageFamilyName = "AD2F1837.OMENCommandCenter";
        #endregion

        #region Methods
        internal static bool IsInstalled()
        {
            return CommonHelper.IsInstalled(OmccPackageFamilyName);
        }

        internal static bool Launch()
        {
            return CommonHelper.Launch(OmccPackageFamilyName);
        }
        #endregion
    }
}
