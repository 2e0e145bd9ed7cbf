/*
 * Finds and launches packaged apps installed for the current user. CommonHelper queries the
 * package manager again on every call and matches packages by a substring of their family name.
 * JalmeviaHelper passes a fixed family name to it. It also keeps a flag file whose presence is
 * what IsLaunchBackgroundOnly reports. Launch(true) writes that flag before starting the package,
 * and nothing in Launch removes it.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.Management.Deployment;
using Windows.UI.Notifications;

namespace UwpLauncher
{
    internal static class JalmeviaHelper
    {
        #region Constants
        internal const string JalmeviaPackageFamilyName = "AD2F1837.HPSystemEventUtility";
        const string flagFolder = @"c:\system.sav\flags";
        const string launchBackgroundOnlyPath = @"c:\system.sav\flags\JALMEVIA_launchBackgroundOnly.flg";
        #endregion

        #region Methods
        internal static bool IsInstalled()
        {
            return CommonHelper.IsInstalled(JalmeviaPackageFamilyName);
        }

        /// <summary>
        /// Passing false leaves any existing flag file in place. The flag is written before the
        /// launch call, so it already exists when the package starts.
        /// </summary>
        internal static bool Launch(bool launchBackgroundOnly = false)
        {
            if (launchBackgroundOnly)
            {
                IsLaunchBackgroundOnly = true;
            }
            return CommonHelper.Launch(JalmeviaPackageFamilyName);
        }
        #endregion

        #region Properties
        internal static bool IsLaunchBackgroundOnly
        {
            get
            {
                try
                {
                    // Any error while probing the path reads as false.
                    return File.Exists(launchBackgroundOnlyPath);
                }
                catch
                {
                    return false;
                }
            }
            set
            {
                // Every IO or permission error is swallowed, so setting the flag can silently do
                // nothing.
                try
                {
                    if (value)
                    {
                        // The parent folder is hidden only when the flag folder is created here.
                        // CreateDirectory also creates c:\system.sav if it is missing.
                        if (!Directory.Exists(flagFolder))
                        {
                            Directory.CreateDirectory(flagFolder);
                            DirectoryInfo info = new DirectoryInfo(@"c:\system.sav");
                            info.Attributes |= FileAttributes.Hidden;
                        }
                        if (Directory.Exists(flagFolder))
                        {
                            // Creates an empty file, truncating one that exists, and disposes the
                            // stream at once so no handle stays open.
                            File.Create(launchBackgroundOnlyPath).Dispose();
                        }
                    }
                    else
                    {
                        if (File.Exists(launchBackgroundOnlyPath))
                        {
                            File.Delete(launchBackgroundOnlyPath);
                        }
                    }
                }
                catch
                {

                }
            }
        }
        #endregion
    }

    internal static class CommonHelper
    {
        #region Methods
        internal static IEnumerable<Package> GetUserPackages()
        {
            // ToArray enumerates the result once, so each IsInstalled or Launch call works on a
            // fresh snapshot.
            return new PackageManager().FindPackagesForUser(string.Empty).ToArray();
        }

        internal static bool IsInstalled(string packageFamilyName)
        {
            bool isInstalled = false;
            // Matching is an ordinal substring test, so "Abc.Tool" matches "Abc.Tool_1a2b3c". The
            // loop scans every package without stopping early.
            foreach (Package uwp in GetUserPackages())
            {
                if (uwp.Id.FamilyName.Contains(packageFamilyName))
                {
                    isInstalled = true;
                }
            }
            return isInstalled;
        }
        internal static bool Launch(string packageFamilyName)
        {
            foreach (Package uwp in GetUserPackages())
            {
                if (uwp.Id.FamilyName.Contains(packageFamilyName))
                {
                    // Blocks the calling thread until the entry list arrives. A failure surfaces
                    // wrapped in an AggregateException.
                    AppListEntry[] appListEntries = Task.Run(async () => await uwp.GetAppListEntriesAsync()).Result.ToArray();
                    if (appListEntries.Length == 0)
                    {
                        // Only the first matching package is tried. If it has no entries, false is
                        // returned even when a later package also matches.
                        break;
                    }
                    Task.Run(async () => await appListEntries.First().LaunchAsync()).Wait();
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
