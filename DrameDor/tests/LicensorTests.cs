/*
 * Tests for Licensor's per-app rules, key derivation, on-disk LIC/INFO storage and registry launch
 * preferences. The teardown clears persisted licence data after each test, so every test starts
 * without a licence folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using DrameDor;
using Microsoft.Win32;
using NUnit.Framework;

namespace DrameDor.Tests
{
    [TestFixture]
    public class LicensorTests
    {
        /// <summary>
        /// Init places each app's licence folder directly under this machine-wide data folder.
        /// </summary>
        static readonly string s_strCommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// This runs after every test, so a LIC file written by one test cannot feed the
        /// stored-value reads of the next.
        /// </summary>
        [TearDown]
        public void RemoveLicenceFiles()
        {
            Licensor.RemovePersistedLicenseInformation();
        }

        [Test]
        public void InitSetsFilesAndRulesPerApp()
        {
            // Init builds the folder and both file names from the app name and creates the folder.
            // It also sets the product id as the upper-cased name, the beta key and whether a
            // licence key is required.
            Licensor.Init("DorsaRen");
            Assert.AreEqual(s_strCommonData + @"\DorsaRen", Licensor.LicenseFolder);
            Assert.AreEqual(s_strCommonData + @"\DorsaRen\DorsaRen.LIC", Licensor.LicenseFilename);
            Assert.AreEqual(s_strCommonData + @"\DorsaRen\DorsaRen.INFO", Licensor.InfoFilename);
            Assert.IsTrue(Directory.Exists(Licensor.LicenseFolder));
            Assert.AreEqual("DORSAREN", Licensor.ProductID);
            Assert.AreEqual("RWAVES-BETA-20200228", Licensor.CurrentBetaLicenseKey);
            Assert.IsTrue(Licensor.DoesAppRequireLicenseKey);

            Licensor.Init("Touchstone");
            Assert.IsFalse(Licensor.DoesAppRequireLicenseKey);
            Licensor.RemovePersistedLicenseInformation();

            // An unknown name keeps the previous licence need.
            Licensor.Init("NoSuchApp");
            // An unknown name yields the product id "UNKNOWN".
            Assert.AreEqual("UNKNOWN", Licensor.ProductID);
            Assert.IsFalse(Licensor.DoesAppRequireLicenseKey);
        }

        [Test]
        public void ComputeLicenseKeyDependsOnSerialAndProduct()
        {
            string strKey = Licensor.ComputeLicenseKey("DorsaRen", "ABC-123");
            // Hyphens in the serial are ignored, so "ABC-123" and "ABC123" give the same key.
            // Changing the product or one digit changes the key.
            Assert.AreEqual(strKey, Licensor.ComputeLicenseKey("DorsaRen", "ABC123"));
            Assert.AreNotEqual(strKey, Licensor.ComputeLicenseKey("ClearWaves", "ABC-123"));
            Assert.AreNotEqual(strKey, Licensor.ComputeLicenseKey("DorsaRen", "ABC124"));
            // The name "DR" yields the fixed all-X key for any serial.
            Assert.AreEqual("XXXX-XXXX-XXXX-XXXX-XXXX", Licensor.ComputeLicenseKey("DR", "ABC-123"));

            string strValue = "";
            // Converting a machine id gives the same value as ComputeLicenseKey for the same
            // inputs.
            Assert.IsTrue(Licensor.ConvertMachineGuildToLicenseKeyValue("DorsaRen", "ABC123", ref strValue));
            Assert.AreEqual(strKey, strValue);
        }

        [Test]
        public void PrefixMatchesTheWhichAppProperty()
        {
            // Matching reads the WhichApp property and ignores the second argument. For
            // TouchstonePro, "TCH-" and "TCHPRO-" match, while another app's prefix and "TCH"
            // without its hyphen do not.
            Licensor.WhichApp = "TouchstonePro";
            Assert.IsTrue(Licensor.DoesLicensePrefixMatchWhichApp("TCH-", "ignored"));
            Assert.IsTrue(Licensor.DoesLicensePrefixMatchWhichApp("TCHPRO-", "ignored"));
            Assert.IsFalse(Licensor.DoesLicensePrefixMatchWhichApp("CWAVES-", "TouchstonePro"));
            Assert.IsFalse(Licensor.DoesLicensePrefixMatchWhichApp("TCH", "TouchstonePro"));
        }

        [Test]
        public void DriverAndDemoModeRules()
        {
            Assert.IsFalse(Licensor.DoesAppRequireSiliconLabsDriver("IntermodAssist"));
            Assert.IsTrue(Licensor.DoesAppRequireSiliconLabsDriver("ClearWaves"));
            Assert.IsFalse(Licensor.DoesAppSupportDemoMode("PortfolioLauncher"));
            Assert.IsTrue(Licensor.DoesAppSupportDemoMode("DorsaRen"));
        }

        [Test]
        public void IsAppAlreadyRunningFindsListedProcess()
        {
            string strCopy = Path.Combine(Path.GetTempPath(), "_touchstonepro");
            // A copy of sleep named "_touchstonepro" stands in for a running app. Looking up
            // "Touchstone-Pro" must map to that process name.
            File.Copy("/bin/sleep", strCopy, true);
            Process process = Process.Start(strCopy, "30");
            try
            {
                Assert.IsTrue(Licensor.IsAppAlreadyRunning("Touchstone-Pro"));
                Assert.IsFalse(Licensor.IsAppAlreadyRunning("DorsaRen"));
            }
            finally
            {
                // The process is killed and the copy deleted even when an assertion fails, so no
                // sleeper survives the test.
                process.Kill();
                File.Delete(strCopy);
            }
        }

        [Test]
        public void LaunchPreferencesWriteLaunchRequest()
        {
            // The preference lives under the app name, the product version and GlobalPreference in
            // the current user's hive.
            string strKey = @"Software\DrameDorTest\" + Application.ProductVersion + @"\GlobalPreference";
            // Passing false means the call does not throw when the test key is absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\DrameDorTest", false);
            Licensor.WhichApp = "DrameDorTest";

            Licensor.SetDemoModeLaunchPreference();
            // Both the demo and the real launch preference leave launchRequest as an empty string.
            Assert.AreEqual("", Registry.CurrentUser.OpenSubKey(strKey).GetValue("launchRequest"));

            Registry.CurrentUser.DeleteSubKeyTree(@"Software\DrameDorTest", false);
            Licensor.SetRealModeLaunchPreference();
            Assert.AreEqual("", Registry.CurrentUser.OpenSubKey(strKey).GetValue("launchRequest"));
        }

        [Test]
        public void RemovePersistedLicenseInformationDeletesFolder()
        {
            Licensor.Init("DorsaRen");
            Licensor.StoredInfo = "info";
            // The return value is false when only INFO data existed, and true once a machine-id
            // value was stored. In both cases the whole folder is deleted.
            Assert.IsFalse(Licensor.RemovePersistedLicenseInformation());
            Assert.IsFalse(Directory.Exists(Licensor.LicenseFolder));

            Licensor.StoredEncryptedMachineGuid = "value";
            Assert.IsTrue(Licensor.RemovePersistedLicenseInformation());
            Assert.IsFalse(File.Exists(Licensor.LicenseFilename));
            Assert.IsFalse(Directory.Exists(Licensor.LicenseFolder));
        }

        [Test]
        public void StoredEncryptedMachineGuidReadsCurrentThenOlderSection()
        {
            Licensor.Init("DorsaRen");
            Assert.AreEqual("", Licensor.StoredEncryptedMachineGuid);

            string strValue = "";
            Licensor.ConvertMachineGuildToLicenseKeyValue("DorsaRen", "4C4C4544-0042-3510", ref strValue);
            // Writing "stale" first shows that a second set replaces the value instead of adding a
            // second entry.
            Licensor.StoredEncryptedMachineGuid = "stale";
            Licensor.StoredEncryptedMachineGuid = strValue;
            Assert.AreEqual(strValue, Licensor.StoredEncryptedMachineGuid);
            // Values are written under the "[LicenseManager.1.0.0.0]" section.
            StringAssert.Contains("[LicenseManager.1.0.0.0]", File.ReadAllText(Licensor.LicenseFilename));
            StringAssert.DoesNotContain("stale", File.ReadAllText(Licensor.LicenseFilename));

            // When that section is missing, the getter falls back to the older "[LicenseKey.1000]"
            // section and skips unrelated sections.
            File.WriteAllText(Licensor.LicenseFilename, "[Other]\nValue=no\n[LicenseKey.1000]\nValue=older\n");
            Assert.AreEqual("older", Licensor.StoredEncryptedMachineGuid);
        }

        [Test]
        public void StoredInfoRoundTripsUpToTheBuffer()
        {
            Licensor.Init("DorsaRen");
            Assert.AreEqual("", Licensor.StoredInfo);
            Licensor.StoredInfo = "info";
            Assert.AreEqual("info", Licensor.StoredInfo);

            // A 300-character value reads back as 254 characters, the most the read buffer
            // returns.
            Licensor.StoredInfo = new string('a', 300);
            Assert.AreEqual(new string('a', 254), Licensor.StoredInfo);
        }

        [Test]
        public void MachineBoundLicenceAnswersNoLicenceWithoutMachineId()
        {
            Licensor.Init("DorsaRen");
            // This test host reports no machine UUID. With none, no licence is valid, creating a
            // local key fails and no LIC file is written.
            Assert.AreEqual("", Licensor.GetUniqueMachineUUID());
            Assert.IsFalse(Licensor.DoesExistValidLicenseKey());
            Assert.IsFalse(Licensor.CreateLocalLicenseKeyFromMachineGUID("DorsaRen"));
            Assert.IsFalse(File.Exists(Licensor.LicenseFilename));

            string strValue = "";
            Licensor.ConvertMachineGuildToLicenseKeyValue("DorsaRen", "", ref strValue);
            Licensor.StoredEncryptedMachineGuid = strValue;
            // Even a value derived from an empty id does not compare as matching.
            Assert.IsFalse(Licensor.CompareMachineGuidWithStoredLicenseValue("DorsaRen"));
        }
    }
}
