/*
 * Tests QBProducts against QuickBooks records written under HKLM\Software\Intuit\QuickBooks in a
 * Mono registry kept in a per-run temporary folder. The static constructor creates the exe files
 * and writes five records that cover distinct cases: an existing exe, a missing exe, a Simple
 * Start install and an entry with no Path. The tests then check the full listing, lookup of the
 * install at a given path, a path with no install, and IsInstalled.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Utilities;
using Xunit;

namespace FileDRUtilities.Tests
{
    /// <summary>
    /// Runs on Mono's registry, kept in a temporary folder for this test run
    /// </summary>
    public class QBProductsTests
    {
        /// <summary>
        /// The Guid gives each run its own folder, so registry records and files from earlier runs
        /// are never seen.
        /// </summary>
        private static readonly string root = Path.Combine(Path.GetTempPath(), "FileDRUtilities.Tests." + Guid.NewGuid());
        private static readonly string proExe = Path.Combine(root, "pro", "QBW32.exe");
        private static readonly string superProExe = Path.Combine(root, "superpro", "QBW32.exe");

        static QBProductsTests()
        {
            // Set before the first Registry call below so that every record lands in the temporary
            // folder rather than the default registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            Directory.CreateDirectory(Path.Combine(root, "pro"));
            Directory.CreateDirectory(Path.Combine(root, "superpro"));
            File.WriteAllText(proExe, "");
            File.WriteAllText(superProExe, "");

            // Release 5 here is what appears as "-R5" in the name found through the path lookup.
            Record("28.0\\pro", "QuickBooks Pro 2018", proExe, 5);
            Record("27.0\\superpro", "QuickBooks Premier 2017", superProExe, 0);
            // This exe is never created, so the record is left out of the listing.
            Record("26.0\\pro", "QuickBooks Pro 2016", Path.Combine(root, "missing", "QBW32.exe"), 0);
            // Simple Start: its exe is QBW32SimpleStart.exe in the folder of Path, split on Windows' \
            File.WriteAllText(Path.Combine(root, "ss\\QBW32SimpleStart.exe"), "");
            Record("25.0\\simplestart", "QuickBooks Simple Start 2015", Path.Combine(root, "ss\\QBW32.exe"), 0);
            // an entry with no Path fails on its own and is logged
            Record("24.0\\simplestart", "QuickBooks Simple Start 2014", null, 0);
        }

        private static void Record(string key, string product, string exePath, int releaseNumber)
        {
            using (RegistryKey record = Registry.LocalMachine.CreateSubKey("Software\\Intuit\\QuickBooks\\" + key))
            {
                record.SetValue("Product", product);
                if (exePath != null)
                {
                    record.SetValue("Path", exePath);
                }
                // Stored as an int, so it is read back as the DWORD that the release lookup
                // expects.
                record.SetValue("ReleaseNumber", releaseNumber);
            }
        }

        [Fact]
        public void AllRecordedProductsWithAnExeAreListed()
        {
            QBProducts products = new QBProducts();

            // Only 28, 27 and 25 count: 26 has no exe on disk and 24 has no Path.
            Assert.Equal(3, products.NumberOfQBVersions);
            var byVersion = products.AllInstalledQBProducts.ToDictionary(product => product.Version);
            // The keys are sorted because the order of the listing is not part of what is checked.
            Assert.Equal(new[] { "25.0", "27.0", "28.0" }, byVersion.Keys.OrderBy(version => version));
            Assert.Equal("QuickBooks Pro 2018", byVersion["28.0"].Name);
            Assert.Equal(proExe, byVersion["28.0"].Path);
            Assert.Equal("pro", byVersion["28.0"].SKU);
            Assert.Equal("superpro", byVersion["27.0"].SKU);
            Assert.Equal(superProExe, byVersion["27.0"].Path);
            Assert.Equal(Path.Combine(root, "ss\\QBW32SimpleStart.exe"), byVersion["25.0"].Path);
        }

        [Fact]
        public void InstallAtPathIsIdentifiedThroughInstanceFinder()
        {
            QBProducts products = new QBProducts(proExe);

            QBProducts.InstalledProductElement install = Assert.Single(products.InstalledQBProducts);
            // The name comes from the year and release, not from the Product value, and Version is
            // "28" here but "28.0" in the full listing.
            Assert.Equal("QuickBooks 2018 -R5", install.Name);
            Assert.Equal(proExe, install.Path);
            Assert.Equal("pro", install.SKU);
            Assert.Equal("28", install.Version);
            Assert.Equal("QuickBooks 2018 -R5", products.LatestQBVersionInstalled());
        }

        [Fact]
        public void PathWithNoInstallFindsNothing()
        {
            // No file exists and no record points into this folder.
            QBProducts products = new QBProducts(Path.Combine(root, "none", "QBW32.exe"));

            Assert.Empty(products.InstalledQBProducts);
            Assert.Equal("", products.LatestQBVersionInstalled());
        }

        [Fact]
        public void IsInstalledMatchesMajorVersionAndSku()
        {
            QBProducts products = new QBProducts(proExe);

            Assert.True(products.IsInstalled("28.0", "pro"));
            // The only recorded 27.0 install is superpro, so a pro match fails.
            Assert.False(products.IsInstalled("27.0", "pro"));
        }
    }
}
