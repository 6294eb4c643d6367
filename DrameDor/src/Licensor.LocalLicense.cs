/*
 * Keeps one app's licensing state in static fields and stores a machine-bound license value in INI
 * files under the common application data folder. Init must run first, because it builds the
 * folder and file paths from the app name and chooses the product ID, the beta key string and
 * whether a key is required. CreateLocalLicenseKeyFromMachineGUID reads the machine id through
 * Helpers, encrypts it with ComputeLicenseKey and writes the result to the .LIC file through
 * StoredEncryptedMachineGuid. CompareMachineGuidWithStoredLicenseValue recomputes that value and
 * compares it with the stored one. The launch-preference methods write the machine id to a
 * GlobalPreference entry, and RemovePersistedLicenseInformation deletes the stored files.
 */
using System;
using System.IO;

using System.Net.NetworkInformation;
using System.Net.Mail;


using Microsoft.Win32;
using System.Security.Principal;
using System.Management;  //  Requires reference to System.Management.dll

using System.Diagnostics;

//================================
namespace DrameDor {
    public partial class Licensor {
        /// <summary>
        /// Backing fields for the static properties below. Every piece of state here is static, so
        /// one value is shared by all callers in the process, whichever Licensor instance they
        /// hold.
        /// </summary>
        public static bool s_bIsNoLaunchMode = false;
        public static bool s_bIsResetMode = false;

        /// <summary>
        /// Init receives the app name as a parameter but does not assign this field. The prefix
        /// check and both launch-preference methods read it, so it has to be set through WhichApp
        /// on its own.
        /// </summary>
        public static string s_strWhichApp = "";
        public static string s_strProductID = "";

        /// <summary>
        /// Starts as true, and only Init's named cases change it. The default branch leaves the
        /// earlier value in place.
        /// </summary>
        public static bool s_bDoesAppRequireLicenseKey = true;

        public static string s_strCurrentBetaLicenseKey = "";

        public static bool s_bIsBetaProgramStillActive = false;

        public static bool s_bIsBetaLicenseKey = false;

        //==============================
        //==============================
        //==============================

        public static string s_strLICFolder = "";
        /// <summary>
        /// Full paths that Init builds. Until Init runs they are empty strings, and the INI getters
        /// and setters below use them exactly as they are.
        /// </summary>
        public static string s_strLICFilename = "";
        public static string s_strINFOFilename = "";
        //=================================
        //=================================
        //=================================
        //=================================
        public static bool IsNoLaunchMode {
            get {
                return s_bIsNoLaunchMode;
            }
            set {
                s_bIsNoLaunchMode = value;
            }
        }
        //=================================
        public static bool IsResetMode {
            get {
                return s_bIsResetMode;
            }
            set {
                s_bIsResetMode = value;
            }
        }
        //=================================
        public static string WhichApp {
            get {
                return s_strWhichApp;
            }
            set {
                s_strWhichApp = value;
            }
        }
        //=================================
        public static string ProductID {
            get {
                return s_strProductID;
            }
            set {
                s_strProductID = value;
            }
        }
        //=================================
        public static bool DoesAppRequireLicenseKey {
            get {
                return s_bDoesAppRequireLicenseKey;
            }
            set {
                s_bDoesAppRequireLicenseKey = value;
            }
        }
        //=================================
        public static string CurrentBetaLicenseKey {
            get {
                return s_strCurrentBetaLicenseKey;
            }
            set {
                s_strCurrentBetaLicenseKey = value;
            }
        }
        //=================================
        //=================================
        public static bool IsBetaProgramStillActive {
            get {
                return s_bIsBetaProgramStillActive;
            }
            set {
                s_bIsBetaProgramStillActive = value;
            }
        }
        //=================================
        public static bool IsBetaLicenseKey {
            get {
                return s_bIsBetaLicenseKey;
            }
            set {
                s_bIsBetaLicenseKey = value;
            }
        }
        //=================================
        //=================================
        //=================================
        public static string LicenseFolder {
            get {
                return s_strLICFolder;
            }
            set {
                s_strLICFolder = value;
            }
        }
        //=================================
        public static string LicenseFilename {
            get {
                return s_strLICFilename;
            }
            set {
                s_strLICFilename = value;
            }
        }
        //=================================
        public static string InfoFilename {
            get {
                return s_strINFOFilename;
            }
            set {
                s_strINFOFilename = value;
            }
        }
        //=================================
        public static string StoredEncryptedMachineGuid {
            get {
                string strEncryptedMachineGuid = null;

                if (strEncryptedMachineGuid == null) {
                    if (System.IO.File.Exists(LicenseFilename) == true) {
                        IniFile objIniFile = new IniFile(LicenseFilename);
                        objIniFile.SetFullPathname(LicenseFilename);

                        // The section name has to match the one the setter writes, or a freshly
                        // written file would read back empty.
                        strEncryptedMachineGuid = objIniFile.IniReadValue("LicenseManager.1.0.0.0", "Value");

                        if (strEncryptedMachineGuid.Length < 1) {
                            // gotta check the LIC for older strings as I used to make...
                            strEncryptedMachineGuid = objIniFile.IniReadValue("LicenseKey.1000", "Value");
                        }

                        // When the file exists, the result is whatever the INI reads return, and
                        // that may be empty. When the file is absent, the result is an empty
                        // string, which the comparison method treats as a mismatch.
                        return strEncryptedMachineGuid;
                    } else
                        return "";
                } else
                    return strEncryptedMachineGuid;
            }

            // Rewrites the .LIC file from scratch. It recreates the folder if it was removed, then
            // deletes any old file so the older fallback section does not survive, then writes
            // only the current section. A null value would throw at ToString before anything is
            // written.
            set {
                if (!Directory.Exists(LicenseFolder))
                    Directory.CreateDirectory(LicenseFolder);

                if (File.Exists(LicenseFilename))
                    File.Delete(LicenseFilename);

                IniFile objIniFile = new IniFile(LicenseFilename);
                objIniFile.SetFullPathname(LicenseFilename);

                objIniFile.IniWriteValue("LicenseManager.1.0.0.0", "Value", value.ToString());

            }
        }
        //=================================
        public static string StoredInfo {
            // Follows the same pattern as the license getter but for the .INFO file, and it has no
            // fallback section. A missing file gives an empty string.
            get {
                string strInfo = null;
                
                if (strInfo == null)
                {
                    if (System.IO.File.Exists(InfoFilename) == true)
                    {
                        IniFile objIniFile = new IniFile(InfoFilename);
                        objIniFile.SetFullPathname(InfoFilename);
                        strInfo = objIniFile.IniReadValue("LicenseManager.1.0.0.0", "Value");
                        return strInfo;
                    }
                    else
                        return "";
                }
                else
                    return strInfo;
            }

            // Deletes and rewrites the .INFO file with one entry. It uses the same section name as
            // the license file, but because the file is separate the two stored values never
            // overwrite each other.
            set
            {
                if (!Directory.Exists(LicenseFolder))
                    Directory.CreateDirectory(LicenseFolder);

                if (File.Exists(InfoFilename))
                    File.Delete(InfoFilename);

                IniFile objIniFile = new IniFile(InfoFilename);
                objIniFile.SetFullPathname(InfoFilename);

                objIniFile.IniWriteValue("LicenseManager.1.0.0.0", "Value", value.ToString());
            }
        }

        //=================================
        //=================================
        //=================================
        public Licensor() {

        }

        //===================================================
        public static bool RemovePersistedLicenseInformation() {
            // Returns true only when the .LIC file existed and its delete succeeded. Whether the
            // .INFO file was present has no effect on the result. Any exception is swallowed and
            // leaves bResult as it stood, so a failure while removing the folder after .LIC was
            // deleted still reports true.
            bool bResult = false;

            try {
                if (File.Exists(InfoFilename))
                    File.Delete(InfoFilename);

                if (File.Exists(LicenseFilename)) {
                    File.Delete(LicenseFilename);
                    bResult = true;
                }

                // The recursive delete removes the folder and anything else left inside it. The
                // setters above recreate it when they next write.
                if (Directory.Exists(LicenseFolder))
                    Directory.Delete(LicenseFolder, true);
            }
            catch (Exception exceptNormal) {
            }

            return bResult;
        }
        //==============================================
        public static void Init(string strWhichApp) {
            // The paths are joined with backslashes. For an app name Foo, the results are
            // CommonApplicationData\Foo, then \Foo\Foo.LIC and \Foo\Foo.INFO.
            LicenseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + strWhichApp;
            LicenseFilename = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + strWhichApp + @"\" + strWhichApp + @".LIC";
            InfoFilename = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + strWhichApp + @"\" + strWhichApp + @".INFO";

            //==============================
            if (!Directory.Exists(LicenseFolder))
                Directory.CreateDirectory(LicenseFolder);

            //==============================
            // Update expire date when beta program ends
            switch (strWhichApp) {
                // Matching is exact and case-sensitive. Each named case sets the beta key string,
                // the product ID and the key requirement together.
                case "DorsaRen":
                    CurrentBetaLicenseKey = "RWAVES-BETA-20200228";
                    ProductID = "DORSAREN";

                    DoesAppRequireLicenseKey = true;
                    break;
                case "Touchstone":
                    CurrentBetaLicenseKey = "TCH-BETA-20160916";
                    ProductID = "TOUCHSTONE";

                    DoesAppRequireLicenseKey = false;
                    break;
                case "TouchstonePro":
                    CurrentBetaLicenseKey = "TCHPRO-BETA-20160916";
                    ProductID = "TOUCHSTONE-PRO";

                    DoesAppRequireLicenseKey = true;
                    break;
                case "ClearWaves":
                    CurrentBetaLicenseKey = "CWAVES-BETA-20160916";
                    ProductID = "CLEARWAVES";

                    DoesAppRequireLicenseKey = true;
                    break;
                case "IntermodAssist":
                    CurrentBetaLicenseKey = "IMD-BETA-20160916";
                    ProductID = "INTERMODASSIST";

                    DoesAppRequireLicenseKey = true;
                    break;

                case "MT4Tracker":
                    CurrentBetaLicenseKey = "MT4TRACKER-BETA-20171101";
                    ProductID = "MT4TRACKER";

                    DoesAppRequireLicenseKey = true;
                    break;

                case "MT4Sidekick":
                    CurrentBetaLicenseKey = "MT4SIDEKICK-BETA-20171101";
                    ProductID = "MT4SIDEKICK";

                    DoesAppRequireLicenseKey = true;
                    break;

                case "PortfolioMaker":
                    CurrentBetaLicenseKey = "PORTFOLIOMAKER-BETA-20171101";
                    ProductID = "PORTFOLIOMAKER";

                    DoesAppRequireLicenseKey = true;
                    break;
                case "PortfolioLauncher":
                    CurrentBetaLicenseKey = "PORTFOLIOLAUNCHER-BETA-20171101";
                    ProductID = "PORTFOLIOLAUNCHER";

                    DoesAppRequireLicenseKey = true;
                    break;

                case "WifiSurveyor":
                    CurrentBetaLicenseKey = "WIFISRV-BETA-20160916";
                    ProductID = "WIFISURVEYOR";

                    DoesAppRequireLicenseKey = true;
                    break;
                case "BlueSleuth":
                    CurrentBetaLicenseKey = "BLUE-BETA-20160916";
                    ProductID = "BLUESLEUTH";

                    DoesAppRequireLicenseKey = true;
                    break;
                // Unrecognised names get placeholder strings and keep the previous
                // DoesAppRequireLicenseKey value.
                default:
                    CurrentBetaLicenseKey = "UNKNOWN";
                    ProductID = "UNKNOWN";
                    break;
            }
        }
        //==============================================
        public static bool DoesLicensePrefixMatchWhichApp(string strLicenseKeyPrefix, string strWhichApp) {
            // Tests the static WhichApp with String.Contains, which is an ordinal, case-sensitive
            // substring test. Any prefix that has no case below, including null, returns false.
            bool bLicensePrefixMatchWhichApp = false;

            // For example, the strLicenseKeyPrefix "TCH-" should 'match' the string "TouchstonePro"

            switch (strLicenseKeyPrefix) {
                // This case and the next one test the same app-name text, so either prefix is
                // accepted for that app. Because Contains is a substring test, any longer name
                // that includes that text also matches.
                case "TCH-":            //  Touchstone for Windows
                    if (WhichApp.Contains("TouchstonePro"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "TCHPRO-":         //  Touchstone Pro for Windows
                    if (WhichApp.Contains("TouchstonePro"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                // The hyphenated app names tested here and in the next case are not among the
                // names Init's switch recognises.
                case "TCHMAC-":         //  Touchstone Pro for Macintosh
                    if (WhichApp.Contains("Touchstone-Pro"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "TCHMBL-":         //  Touchstone, Touchstone Pro for Windows and Macintosh, and Android
                    if (WhichApp.Contains("Touchstone-Mobile"))
                        bLicensePrefixMatchWhichApp = true;
                    break;

                case "CWAVES-":         // ClearWaves
                    if (WhichApp.Contains("ClearWaves"))
                        bLicensePrefixMatchWhichApp = true;
                    break;

                case "IMD-":            //  IntermodAssist
                    if (WhichApp.Contains("IntermodAssist"))
                        bLicensePrefixMatchWhichApp = true;
                    break;

                case "MT4TRACKER-":     //  MT4Tracker
                    if (WhichApp.Contains("MT4Tracker"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "MT4SIDEKICK-":    //  MT4Tracker Sidekick
                    if (WhichApp.Contains("MT4Sidekick"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "PORTFOLIOMAKER-":      // PortfolioMaker
                    if (WhichApp.Contains("PortfolioMaker"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "PORTFOLIOLAUNCHER-":      // PortfolioLauncher
                    if (WhichApp.Contains("PortfolioLauncher"))
                        bLicensePrefixMatchWhichApp = true;
                    break;

                case "WIFISRV-":        //  WifiSurveyor
                    if (WhichApp.Contains("WifiSurveyor"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
                case "BLUE-":           //  BlueSleuth
                    if (WhichApp.Contains("BlueSleuth"))
                        bLicensePrefixMatchWhichApp = true;
                    break;
            }

            return bLicensePrefixMatchWhichApp;
        }
        //==============================================
        public static string GetUniqueMachineUUID() {
            // Helpers.RetrieveMachineGuid fills the string by reference. If it leaves the string
            // untouched the result is empty, and callers reject that through their length-under-5
            // checks.
            string strUUID = "";

            Helpers.RetrieveMachineGuid(ref strUUID);

            return strUUID;
        }

        //==============================================
        public static bool IsAppAlreadyRunning(string strWhichApp) {
            // Dashes are removed before the lookup, so a hyphenated name such as A-B is looked up
            // as AB.
            string strLocateProcessName = strWhichApp.Replace("-", "");
            string strSearchForProcessName = "";

            switch (strLocateProcessName) {
                case "ClearWaves":
                    strSearchForProcessName = "_clearwaves";
                    break;
                case "TouchstonePro":
                    strSearchForProcessName = "_touchstonepro";
                    break;
                case "WifiSurveyor":
                    strSearchForProcessName = "_wifisurveyor";
                    break;
                case "Touchstone":
                    strSearchForProcessName = "_touchstone";
                    break;
                // For names without a case, the method reports the app as not running without
                // enumerating any processes.
                default:
                    return false;
            }

            // Checks every visible process for a case-insensitive substring match. The base-app
            // pattern is a prefix of the pro-app pattern, so a running pro process also counts as
            // the base app running.
            foreach (Process process in Process.GetProcesses()) {
                if (process.ProcessName.ToLower().Contains(strSearchForProcessName.ToLower()))
                    return true;
            }

            return false;
        }
        //===================================================
        public static string Reverse(string text) {
            // A null input is returned as null. Otherwise the string is reversed by UTF-16 code
            // unit, so "abc" gives "cba".
            if (text == null) return null;

            char[] array = text.ToCharArray();
            Array.Reverse(array);
            return new String(array);
        }

        //==============================
        public static void SetRealModeLaunchPreference() {
            // Real mode stores the machine id reversed under launchRequest, while demo mode stores
            // it unreversed, so the two modes leave different values for the same machine. Any
            // exception, such as one from an unset WhichApp or from the preference write, is
            // swallowed.
            try {
                string strUUID = Reverse(GetUniqueMachineUUID());

                GlobalPreference pref = new GlobalPreference(WhichApp);

                pref.Write("launchRequest", strUUID);
            }
            catch (Exception exceptSystem) {
            }
        }

        //==============================
        public static void SetDemoModeLaunchPreference() {
            // Writes the machine id unchanged. This is the counterpart of the reversed value
            // written by SetRealModeLaunchPreference.
            try {
                string strUUID = GetUniqueMachineUUID();

                GlobalPreference pref = new GlobalPreference(WhichApp);

                pref.Write("launchRequest", strUUID);
            }
            catch (Exception exceptSystem) {
            }
        }

        //==============================================
        public static bool CreateLocalLicenseKeyFromMachineGUID(string strWhichApp) {
            // Returns false when the machine id is shorter than 5 characters or when the
            // conversion gives an empty string. The app name is passed as the product code, so a
            // name shorter than 3 characters yields ComputeLicenseKey's fixed non-empty
            // placeholder, and that placeholder is stored like any other value.
            bool bResult = true;
            string strUUID = "";
            string strLocalLicenseValue = "";

            try {
                strUUID = GetUniqueMachineUUID();
                if (strUUID.Length < 5)
                    return false;

                // Confirm that we can compute the LicenseKeyValue 
                // and we get the same value for different computations

                bResult = ConvertMachineGuildToLicenseKeyValue(strWhichApp, strUUID, ref strLocalLicenseValue);
                if (!bResult)
                    return false;

                // The property setter deletes and rewrites the .LIC file, so each successful call
                // replaces any earlier stored value.
                StoredEncryptedMachineGuid = strLocalLicenseValue;
            }
            catch (Exception exceptSystem) {
                // Exceptions from id retrieval, encryption or file writing all become a false
                // result.
                bResult = false;
            }

            return bResult;
        }
        //==============================================
        public static bool CompareMachineGuidWithStoredLicenseValue(string strWhichApp) {
            // Starts as false and becomes true only when the conversion succeeds. A mismatch with
            // the stored value returns false directly, so true means the recomputed string matched
            // exactly.
            bool bResult = false;
            string strUUID = "";
            string strReComputedLicenseValue = "";

            try {
                strUUID = GetUniqueMachineUUID();
                if (strUUID.Length < 5)
                    return false;

                // Confirm that we can compute the LicenseKeyValue 
                // and we get the same value for different computations

                bResult = ConvertMachineGuildToLicenseKeyValue(strWhichApp, strUUID, ref strReComputedLicenseValue);
                if (!bResult)
                    return false;

                // String.Equals here is ordinal and case-sensitive. A missing .LIC file reads back
                // as an empty string, which cannot match because empty conversion results were
                // already rejected above.
                if (!StoredEncryptedMachineGuid.Equals(strReComputedLicenseValue.ToString()))
                    return false;
            }
            catch (Exception exceptSystem) {
                bResult = false;
            }

            return bResult;
        }
        //==============================================
        public static string ComputeLicenseKey(string strProductCode, string strSerialNumber) {
            // Assigns the shared Encryptor.ProductCode and then tests the length read back from
            // it. Under 3 characters, the method returns a fixed placeholder of dash-separated X
            // groups instead of encrypting. Otherwise it encrypts the cleaned serial with the
            // Encryptor pass phrase and salt.
            string strLicenseKey = "";

            Encryptor.ProductCode = strProductCode;

            if (Encryptor.ProductCode.Length < 3)
                return "XXXX-XXXX-XXXX-XXXX-XXXX";

            CRijndael objCRijndael =
                new CRijndael(Encryptor.PassPhrase, Encryptor.SaltValue);

            // Any dashes or other non alpha-chars will cause a cryptographic exception
            strSerialNumber = objCRijndael.RemoveExtraneousCharacters(strSerialNumber);

            strLicenseKey = objCRijndael.EncryptString(strSerialNumber);

            return strLicenseKey;
        }
        //==============================================
        public static bool ConvertMachineGuildToLicenseKeyValue(string strProductCode, string strMachineGuid, ref string strLicenseKeyValue) {
            // Success only means a non-empty string came back, so ComputeLicenseKey's placeholder
            // also counts as success.
            string strUUID = strMachineGuid;

            //=====================================================================
            strLicenseKeyValue = ComputeLicenseKey(strProductCode, strUUID);

            if (strLicenseKeyValue.Length > 0)
                return true;

            return false;
        }
        //==============================================
        public static bool DoesAppRequireSiliconLabsDriver(string strWhichApp)
        {
            // Compares against an exact, case-sensitive list of names. Any other name, including
            // an empty or unknown one, returns true.
            if (strWhichApp == "IntermodAssist" ||
                strWhichApp == "MT4Tracker" ||
                strWhichApp == "MT4Sidekick" ||
                strWhichApp == "PortfolioMaker" || 
                strWhichApp == "PortfolioLauncher" )
                                                    
                return false;
            else
                return true;
        }

        //==============================================
        public static bool DoesAppSupportDemoMode(string strWhichApp)
        {
            // Uses the same five names as the driver check. Any other name, including one that
            // Init treats as unknown, is reported as supporting demo mode.
            if (strWhichApp == "IntermodAssist" ||
                strWhichApp == "MT4Tracker" ||
                strWhichApp == "MT4Sidekick" ||
                strWhichApp == "PortfolioMaker" ||
                strWhichApp == "PortfolioLauncher" )
                
                return false;
            else
                return true;
        }

        //==============================================
        public static bool DoesExistValidLicenseKey() {
            // Only checks that a machine id of at least 5 characters can be read. It never
            // consults the .LIC file, so it returns true on any machine whose id can be retrieved.
            bool bResult = true;

            try {
                string strUUID = GetUniqueMachineUUID();
                if (strUUID.Length < 5)
                    return false;
            }
            catch (Exception exceptSystem) {
                bResult = false;
            }

            return bResult;
        }
    }
}
