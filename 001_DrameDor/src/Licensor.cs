/*
 * Holds shared static license settings: the app name and product id, whether a license key is
 * required, beta-key state, reset and no-launch flags, and the LIC folder and file names.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;

namespace DrameDor
{
    public class Licensor
    {
        public static bool s_bIsNoLaunchMode = false;// = true signals we are in an nolaunch mode and main form should not be launched. Used in Restore scenario.

        public static bool s_bIsResetMode = false;

        public static string s_strWhichApp = "NAN Amazon S3";

        /// <summary>
        /// Copied from AlertConsts when this class is first used.
        /// </summary>
        public static string s_strProductID = AlertConsts.k_strProductId;

        public static bool s_bDoesAppRequireLicenseKey = false;

        public static string s_strCurrentBetaLicenseKey = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA"; // used by the user to enter in the beta key on startup of the app.

        public static bool s_bIsBetaProgramStillActive = false;

        public static bool s_bIsBetaLicenseKey = false; // false by default because user types in the beta key on Activation window.

        /// <summary>
        /// These three have no initializer and are null until assigned.
        /// </summary>
        public static string s_strLICFolder;
        public static string s_strLICFilename;
        public static string s_strINFOFilename;
    }
}
