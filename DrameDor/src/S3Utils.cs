/*
 * Static state for license checks against S3: AWS credentials, which S3 file and key scheme are in
 * use, the key and activation email, activation and consumption flags, the overall result, and the
 * decrypted license fields.
 */
using System;
using System.Windows.Forms;
using Amazon;
using Amazon.S3;

namespace DrameDor
{
    public class S3Utils     // The S3Utils methods are all static. Therefore, this is a Helper -like class
    {
        /// <summary>
        /// These are public constants, so their values are compiled into any caller that uses them.
        /// </summary>
        public const string MY_AWS_ACCESS_KEY_ID = "YOUR_AWS_ACCESS_KEY_ID";
        public const string MY_AWS_SECRET_KEY = "YOUR_AWS_SECRET_KEY";

        private static WhichS3File eWhichFile = WhichS3File.eLicenseInfo_XML;
        private static WhichLicenseKeyScheme e_WhichLicenseKeyScheme = WhichLicenseKeyScheme.GenericAlert2_KeyGen3_WithNew;

        private static string k_strAwsAccessKeyId = null;
        private static string k_strAwsSecretAccessKey = null;

        private static string _strLicenseKey = null;
        private static string _strActivationEmail = null;           // Email you give when Activating a License Key

        private static string _strAppOrderId;

        private static string _strDateTimeSunsetted;			// reserved for future use

        private static bool _bLicenseActivated = false; // false by default which indicates there is no persistent, valid license key on the PC. default.

        private static bool _bIsLicenseKeyConsumed = false; // The unit becomes deactivated when the unit's s3 file becomes unavailable.
        /// <summary>
        /// With no initializer this starts as LicenseResult.SUCCESS, the zero value, until it is
        /// set.
        /// </summary>
        private static LicenseResult _result; // Overall result if there is no persistent license key

        private static string strExceptionMessage;	      //An client-side error that is returned via various functions.
        private static string m_strServerShortName = "";

        /// <summary>
        /// _strValue1 to _strValue4 have no initializer and stay null until assigned.
        /// </summary>
        private static string _strValue1;
        private static string _strValue2;
        private static string _strValue3;
        private static string _strValue4;

        /// <summary>
        /// The decrypted fields start as empty strings, not null, so they can be read before any
        /// decryption without a null check.
        /// </summary>
        private static string _DecryptedExpires = "";

        private static string _DecryptedDateTime = "";
        private static string _DecryptedName = "";
        private static string _DecryptedEmail = "";
        private static string _DecryptedQty = "";
        private static string _DecryptedOrder = "";
        private static string _DecryptedTime = "";
        private static string _DecryptedStyle = "";
        private static string _DecryptedApp = "";
        private static string _DecryptedVersion = "";

        private static string _DecryptedUnitID = "";
        private static string _DecryptedGeneration = "";
        private static string _DecryptedSerialNumber = "";

        /// <summary>
        /// This is public and neither const nor readonly, so any code can change the activation
        /// limit at run time; it starts at one.
        /// </summary>
        public static int MAX_ACTIVATIONS = 1; // maximum number of activations that a license key allows.

        //==============================================
        public static bool IsAmazonS3Available()
        {
            // True only when the request succeeds. The setting DRAMEDOR_S3_SERVICE_URL points
            // the client at another S3 endpoint; unset, Amazon's is used.
            try
            {
                AmazonS3Config config = new AmazonS3Config();
                string strServiceURL = Environment.GetEnvironmentVariable("DRAMEDOR_S3_SERVICE_URL");

                if (String.IsNullOrEmpty(strServiceURL))
                    config.RegionEndpoint = RegionEndpoint.USEast1;
                else
                {
                    config.ServiceURL = strServiceURL;
                    config.ForcePathStyle = true;
                }

                using (AmazonS3Client client = new AmazonS3Client(MY_AWS_ACCESS_KEY_ID, MY_AWS_SECRET_KEY, config))
                    client.ListBuckets();

                return true;
            }
            catch (Exception exceptNormal)
            {
                strExceptionMessage = exceptNormal.Message;
                return false;
            }
        }
    }
}
