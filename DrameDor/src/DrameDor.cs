/*
 * Declares two numbered enumerations, one for license key layouts and one for stored key files per
 * product, plus the fields of a form with key entry boxes, upload and download buttons and an
 * output area.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Win32;
using System.ComponentModel;
using System.Management;
using System.Windows.Forms;

namespace DrameDor
{
    /// <summary>
    /// Values start at 101 rather than 0, so default(WhichLicenseKeyScheme) is 0 and matches no
    /// named member.
    /// </summary>
    public enum WhichLicenseKeyScheme
    {
        EmailPlusKeyPlusCount = 101, KeyPlusCount = 102, Unknown = 103, GenericAlert2_KeyGen3_WithNew = 104
    };

    /// <summary>
    /// Members run consecutively from 101 to 119; like the scheme enum, the
    /// default value 0 names no member.
    /// </summary>
    public enum WhichS3File
    {
        LicenseKeyBaseCodes = 101, 
        ClearWavesLicenseKeys = 102, 
        TouchstoneProLicenseKeys = 103,
        IntermodAssistLicenseKeys = 104, 
        WifiSurveyorLicenseKeys = 105, 
        TouchstoneMobileLicenseKeys = 106,
        BlueSleuthLicenseKeys = 107, 
        TouchstoneMacLicenseKeys = 108, 
        ClearwavesMacLicenseKeys = 109,
        TouchstoneLicenseKeys = 110,
        MT4TrackerLicenseKeys = 111,
        PortfolioMakerLicenseKeys = 112,
        PortfolioLauncherLicenseKeys = 113,
        MT4SidekickLicenseKeys = 114,
        DeactivatedLicenseKeys = 115,
        DorsaRenLicenseKeys = 116,
        DorsaRenSeeedLicenseKeys = 117,
        Unknown = 118,
        eLicenseInfo_XML = 119
    };

    public class frmDrameDor : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so one value is shared by every instance of the form.
        /// </summary>
        private static string s_strKey;
        /// <summary>
        /// Public and static, so any code can read or replace it.
        /// </summary>
        public static LicenseResult s_oLicenseResult;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblAccessKey;
        private System.Windows.Forms.Label lblSecretKey;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.TextBox txtAccessKey;
        private System.Windows.Forms.TextBox txtSecretKey;
        private System.Windows.Forms.RichTextBox rtbOutput;
        private System.Windows.Forms.Label lblOutput;
        private System.Windows.Forms.Label lblStatus;
    }
}
