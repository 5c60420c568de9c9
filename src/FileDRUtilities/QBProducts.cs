/*
 * Collects descriptions of installed copies of the product (name, executable path, edition and
 * version) in one of two ways, chosen by the constructor. Given an install path, it asks the
 * instance-finder COM interop for that installation; if that query throws, it falls back to
 * probing database services and server registry values for a server-only install. Either way the
 * results go to the installed list. With no argument, it walks the product's registry tree under
 * HKLM and records every leaf key whose executable exists into the all-products list. The public
 * properties, count and lookup methods only read these lists, which nothing refills after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Microsoft.Win32;
using System.IO;
using Interop.QBInstanceFinder2;
namespace Utilities
{
    public class QBProducts
    {
        #region v16(2017) changes
        /// <summary>
        /// Lowest major version probed by the server-only search; the countdown loop stops after
        /// this value.
        /// </summary>
        private const int DENALI_QB_MAJOR_VERSION = 16;
        /// <summary>
        /// Offset subtracted from a major version to get the two-digit year used in product names
        /// built from an install path.
        /// </summary>
        private const int REV_VERSION_QB = 10;
        #endregion

        //Products key
        private string subkey = "Software\\Intuit\\QuickBooks";

        /// <summary>
        /// Structure to individual Product values
        /// </summary>
        public struct InstalledProductElement
        {
            /// <summary>
            /// Name of the Product Installed
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Exe path
            /// </summary>
            public string Path { get; set; }
            /// <summary>
            /// Edition in which the QuickBooks product is installed
            /// </summary>
            public string SKU { get; set; }
            /// <summary>
            /// Version installed
            /// </summary>
            public string Version { get; set; }
        }

        /// <summary>
        ///  Structure to individual Product values
        /// </summary>
        private List<InstalledProductElement> __InstalledQBProducts = new List<InstalledProductElement>();
        /// <summary>
        /// Filled only by the registry walk of the parameterless constructor, while the list above
        /// is filled only by the path-based constructor and its server-only fallback.
        /// </summary>
        private List<InstalledProductElement> __AllInstalledQBProducts = new List<InstalledProductElement>();

        public QBProducts(string currInstalledQBPath)
        {

            GetCurrentInstalledQB(currInstalledQBPath);


        }
        /// <summary>
        /// Intialize the object which would have all the QuickBooks products key values
        /// </summary>
        /// 
        public QBProducts()
        {
            // Starts the recursive walk at the product's root key under HKLM.
            GetQuickBooksProducts(subkey);
        }

        private void GetCurrentInstalledQB(string QBInstallPath)
        {
            try
            {
                InstalledProductElement QBProd = new InstalledProductElement();
                // Reads flavor and major version from the executable at the given path; these
                // narrow the finder's search before the path lookup below.
                QBExeVersionInfo QBExeVersionInfo = new InstanceFinderUtil().GetQBExeVersionInfo(QBInstallPath);
                InstalledInstanceFinder QBInstallInstForVersion = new InstalledInstanceFinder();

                QBInstallInstForVersion.GetInstallation(QBExeVersionInfo.flavor, FLAVORMATCHTYPE.ANY_FLAVOR,
                                            QBExeVersionInfo.majorVersion, VERSIONMATCHTYPE.EXACT_VERSION,
                                            VERSIONTYPE.MATCH_MAJOR_VERSION);
                // A failed interface cast or COM error here lands in the catch below, which
                // triggers the server-only probe.
                IInstalledInstanceInfo2 qbInsInfo = (IInstalledInstanceInfo2)((IInstalledInstanceFinder2)QBInstallInstForVersion).GetInstallationFromPath(QBInstallPath);

                // A null result adds nothing and does not trigger the server-only fallback, which
                // runs only when something above throws.
                if (qbInsInfo != null)
                {
                    QBProd.Path = qbInsInfo.exePath;
                    QBProd.Version = Convert.ToString(qbInsInfo.majorVersion);
                    QBProd.SKU = qbInsInfo.flavor;
                    // Example: major version 25 gives 2000 + (25 - 10) = 2015, so with release
                    // number 3 the name ends in "2015 -R3".
                    int qbYear = 2000 + (qbInsInfo.majorVersion - REV_VERSION_QB);
                    QBProd.Name = "QuickBooks " + Convert.ToString(qbYear) + " -R" + Convert.ToString(qbInsInfo.releaseNumber);

                    Logger.WriteToFileInfo("QuickBooks installed Exe path =" + QBProd.Path + " ProductVersion =" + QBProd.Version);
                    __InstalledQBProducts.Add(QBProd);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Exception in QBFlavour. QB maybe Server Only Install. Exception is : " + ex);
                LookForServerOnlyInstall();

            }
        }

        /// <summary>
        /// Products installed in the machine
        /// </summary>
        public InstalledProductElement[] InstalledQBProducts
        {
            get
            {
                // ToArray builds a new array on each call, so callers cannot change the list
                // through it, and every read costs a copy.
                return __InstalledQBProducts.ToArray();
            }
        }
        /// <summary>
        /// All QuickBooks products installed
        /// </summary>
        public InstalledProductElement[] AllInstalledQBProducts
        {
            get
            {
                return __AllInstalledQBProducts.ToArray();
            }
        }

        /// <summary>
        /// Number of the available installed QuickBooks
        /// </summary>
        public int NumberOfQBVersions
        {
            get
            {
                // Counts only the registry-walk list, so it is zero for objects built from an
                // install path.
                return AllInstalledQBProducts.Length;
            }
        }

        /// <summary>
        /// Returns the latest QuickBooks version installed in the machine
        /// </summary>
        /// <returns></returns>
        public string LatestQBVersionInstalled()
        {
            if (InstalledQBProducts.Length > 0)
            {
                // Returns the Name of the element added last; in the server-only fallback, entries
                // are appended from the highest version downward.
                return InstalledQBProducts[InstalledQBProducts.Length - 1].Name;
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Get the registry keys of the installed QuickBooks
        /// </summary>
        /// <param name="IntuitKey"></param>
        private void GetQuickBooksProducts(string IntuitKey)
        {
            // OpenSubKey returns null when the key is absent, and then this call adds nothing.
            RegistryKey Key = Registry.LocalMachine.OpenSubKey(IntuitKey);

            if (Key != null)
            {
                // Only leaf keys (keys with no subkeys) are read as product entries; inner keys
                // are descended into depth-first.
                if (Key.SubKeyCount > 0)
                {
                    foreach (string name in Key.GetSubKeyNames())
                    {
                        string subname = IntuitKey + "\\" + name;
                        GetQuickBooksProducts(subname);
                    }
                }
                else
                {
                    try
                    {
                        InstalledProductElement QBProd = new InstalledProductElement();

                        object product = Key.GetValue("Product");

                        if (product != null)
                        {
                            QBProd.Name = product.ToString();
                        }

                        object path = Key.GetValue("Path");
                        if (path != null)
                        {
                            QBProd.Path = path.ToString();
                        }

                        // Example: a leaf path ending in ...\16.0\pro yields Version "16.0" and
                        // SKU "pro" from its last two segments.
                        string[] values = IntuitKey.Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);

                        if (values.Length > 1)
                        {
                            if (values[values.Length - 1].Length > 0)
                            {
                                QBProd.SKU = values[values.Length - 1];  //Assigning SKU
                            }

                            if (values[values.Length - 2].Length > 0)
                            {
                                QBProd.Version = values[values.Length - 2];
                            }

                        }

                        //Changing the exepath of Simplestart
                        if ((QBProd.Name != null) && (QBProd.Name.Contains("QuickBooks Simple Start")))
                        {

                            // Replaces the file name after the last backslash with the dedicated
                            // executable; a null Path or one without a backslash throws here, and
                            // the catch below then skips this key.
                            int index = QBProd.Path.LastIndexOf('\\');

                            string temp = QBProd.Path.Substring(0, index);

                            QBProd.Path = temp + @"\QBW32SimpleStart.exe";
                        }

                        // File.Exists returns false for a null or missing path, so entries without
                        // an existing executable, and entries without a Product value, are
                        // dropped.
                        if (File.Exists(QBProd.Path) && (QBProd.Name != null))
                        {
                            __AllInstalledQBProducts.Add(QBProd);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteToLog(ex.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Checks if QuickBooks with specific version and edition is installed
        /// </summary>
        /// <param name="version">Version of the QuickBooks</param>
        /// <param name="sku">Edition of the QuickBooks</param>
        /// <returns></returns>
        public bool IsInstalled(string version, string sku)
        {
            foreach (InstalledProductElement InsProd in InstalledQBProducts)
            {
                {
                    // When the list is non-empty, version must contain a dot: for "16.0" the part
                    // before the last dot, "16", is compared with the stored Version, and a
                    // version with no dot makes Substring throw.
                    int lastdot = version.LastIndexOf('.');
                    string majorVersion = version.Substring(0, lastdot);

                    // String.Equals here is ordinal and case-sensitive.
                    if (InsProd.SKU.Equals(sku) && InsProd.Version.Equals(majorVersion))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool LookForServerOnlyInstall()
        {
            try
            {
                // Reading Status of a service that does not exist throws, and the outer catch
                // turns that into a false return without probing any versions.
                ServiceController sc = new ServiceController("QBCFMonitorService");
                if (sc != null)
                {
                    if (sc.Status == ServiceControllerStatus.Running ||
                                        sc.Status == ServiceControllerStatus.Stopped)
                    {
                        // Probes database service names from version 30 down to
                        // DENALI_QB_MAJOR_VERSION, so results are appended highest version first;
                        // each iteration has its own try, so a missing service for one version
                        // does not stop the loop.
                        for (int i = 30; i >= DENALI_QB_MAJOR_VERSION; i--)
                        {
                            try
                            {
                                Console.WriteLine("checking Service QuickBooksDB" + i.ToString());
                                Logger.WriteToLog("checking Service QuickBooksDB" + i.ToString() + "....");
                                ServiceController sc2 = new ServiceController("QuickBooksDB" + i.ToString());
                                // QBProd is a struct, so each Add stores a copy; when both server
                                // paths exist, the same version yields two separate entries.
                                InstalledProductElement QBProd = new InstalledProductElement();
                                if (sc2 != null)
                                {
                                    if (sc2.Status == ServiceControllerStatus.Running ||
                                                                           sc2.Status == ServiceControllerStatus.Stopped)
                                    {
                                        string exePath = "";

                                        // The Enterprise and Standard checks are independent, so
                                        // neither, one or both may add an entry.
                                        if (CheckServerOnly(i, "EnterpriseServerPath", out exePath) == true)
                                        {
                                            Logger.WriteToLog("found bel");
                                            QBProd.SKU = "Bel";
                                            QBProd.Path = exePath;
                                            QBProd.Version = i.ToString();
                                            QBProd.Name = "QuickBooks Server Only Install";
                                            __InstalledQBProducts.Add(QBProd);
                                        }
                                        if (CheckServerOnly(i, "StandardServerPath", out exePath) == true)
                                        {
                                            Logger.WriteToLog("found standard");
                                            QBProd.SKU = "Standard";
                                            QBProd.Path = exePath;
                                            QBProd.Version = i.ToString();
                                            QBProd.Name = "QuickBooks Server Only Install";
                                            __InstalledQBProducts.Add(QBProd);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteToLog("Exception in service control manager: " + ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Exception in service control manager: " + ex);
                return false;
            }
            // A true result means the probe ran, not that any install was found.
            return true;
        }

        private bool CheckServerOnly(int version, string flavor, out string exePath)
        {
            exePath = "";
            try
            {
                // Example: version 17 opens the 17.0\server key under the product's root.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\Intuit\\QuickBooks\\" + version.ToString() + ".0\\server");
                if (key != null)
                {
                    // The cast throws if the value is not a string, and the catch turns that into
                    // a false return.
                    string binPath = (string)key.GetValue(flavor);
                    if (binPath != null)
                        binPath = binPath.Trim();
                    if ((binPath != null) && (binPath.Length > 0))
                    {
                        // Appends the executable name with exactly one separator: both "C:\Srv\"
                        // and "C:\Srv" become "C:\Srv\qbw32.exe".
                        if (binPath[binPath.Length - 1] == '\\')
                            binPath += "qbw32.exe";
                        else
                            binPath += "\\qbw32.exe";
                        exePath = binPath;
                        Logger.WriteToLog("Server Only Exe Path is : " + exePath);
                        Logger.WriteToLog("Server Only Installation in the machine!");
                        return true;
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Exception while reading registry keys: " + ex);
            }

            // A missing key, a missing or blank value and a read error all leave exePath empty and
            // return false.
            return false;
        }
    }
}
