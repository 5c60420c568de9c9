// Stand-in for QuickBooks' InstanceFinder COM component (Interop.QBInstanceFinder2), which QuickBooks
// installs on Windows and no package registry serves. It holds only what FileDRUtilities calls, and finds
// the installs that the registry records at HKLM\Software\Intuit\QuickBooks\<major>.0\<flavor>: the exe
// in the Path value and the release in a ReleaseNumber DWORD value (0 when absent).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Interop.QBInstanceFinder2
{
    public enum FLAVORMATCHTYPE { ANY_FLAVOR }

    public enum VERSIONMATCHTYPE { EXACT_VERSION }

    public enum VERSIONTYPE { MATCH_MAJOR_VERSION }

    public interface IInstalledInstanceInfo2
    {
        string exePath { get; }
        int majorVersion { get; }
        string flavor { get; }
        int releaseNumber { get; }
    }

    public interface IInstalledInstanceFinder2
    {
        IInstalledInstanceInfo2 GetInstallationFromPath(string path);
    }

    public class QBExeVersionInfo
    {
        public string flavor { get; set; }
        public int majorVersion { get; set; }
    }

    /// <summary>
    /// One install recorded in the registry
    /// </summary>
    internal class InstalledInstanceInfo : QBExeVersionInfo, IInstalledInstanceInfo2
    {
        public string exePath { get; set; }
        public int releaseNumber { get; set; }

        /// <summary>
        /// True when the path is the exe or the folder that holds it
        /// </summary>
        public bool IsAt(string path)
        {
            string folder = exePath.Substring(0, Math.Max(0, exePath.LastIndexOfAny(new char[] { '\\', '/' })));
            return string.Equals(exePath, path, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(folder, path.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        public static List<InstalledInstanceInfo> Recorded()
        {
            List<InstalledInstanceInfo> recorded = new List<InstalledInstanceInfo>();
            RegistryKey products = Registry.LocalMachine.OpenSubKey("Software\\Intuit\\QuickBooks");
            if (products == null)
            {
                return recorded;
            }
            foreach (string version in products.GetSubKeyNames())
            {
                int major;
                if (!int.TryParse(version.Split('.')[0], out major))
                {
                    continue;
                }
                RegistryKey versionKey = products.OpenSubKey(version);
                foreach (string flavor in versionKey.GetSubKeyNames())
                {
                    RegistryKey record = versionKey.OpenSubKey(flavor);
                    string exePath = record.GetValue("Path") as string;
                    if (exePath != null)
                    {
                        recorded.Add(new InstalledInstanceInfo
                        {
                            exePath = exePath,
                            majorVersion = major,
                            flavor = flavor,
                            releaseNumber = Convert.ToInt32(record.GetValue("ReleaseNumber", 0))
                        });
                    }
                }
            }
            return recorded;
        }
    }

    public class InstanceFinderUtil
    {
        /// <summary>
        /// Flavor and major version of the install at the path; throws, as the COM call fails, when there is none
        /// </summary>
        public QBExeVersionInfo GetQBExeVersionInfo(string path)
        {
            InstalledInstanceInfo found = InstalledInstanceInfo.Recorded().Find(info => info.IsAt(path));
            if (found == null)
            {
                throw new COMException("No QuickBooks installation found at " + path);
            }
            return found;
        }
    }

    public class InstalledInstanceFinder : IInstalledInstanceFinder2
    {
        private List<InstalledInstanceInfo> kept = new List<InstalledInstanceInfo>();

        /// <summary>
        /// Keeps the installs of that major version, of any flavor
        /// </summary>
        public void GetInstallation(string flavor, FLAVORMATCHTYPE flavorMatch, int majorVersion,
                                    VERSIONMATCHTYPE versionMatch, VERSIONTYPE versionType)
        {
            kept = InstalledInstanceInfo.Recorded().FindAll(info => info.majorVersion == majorVersion);
        }

        public IInstalledInstanceInfo2 GetInstallationFromPath(string path)
        {
            return kept.Find(info => info.IsAt(path));
        }
    }
}
