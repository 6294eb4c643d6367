/*
 * Lists license outcomes as numbered codes that run without gaps from Success at 100 to Unknown at
 * 142.
 */
namespace DrameDor
{
    public enum LicenseErrorCode
    {
        /// <summary>
        /// Success is 100, not zero, so a default LicenseErrorCode value of 0 matches no member.
        /// </summary>
        Success = 100,
        NoInternetConnection = 101,
        RemoteNameCouldNotBeResolved = 102,
        ExceededMaxActivations = 103,
        InvalidLicenseKey = 104,
        InvalidRequest = 105,
        InternalError = 106,
        CanceledByUser = 107,
        TestOnlyLicenseKey = 108,
        PoorlyFormattedLicenseKey = 109,
        InvalidProductId = 110,
        LicenseKeyTooShort = 111,
        InvalidLicenseServer = 112,
        InvalidApplication = 113,
        DownloadFailedRegistrationFile = 114,
        UploadFailedRegistrationFile = 115,
        InternalException = 116,
        InvalidActivationEmail = 117,
        FailedToDownloadLicenseKeyFile = 118,
        FailedToUploadRebuiltList = 119,
        FailedToDownloadActivationFile = 120,
        FailedToUploadActivationFile = 121,
        ExceptionValidateLicenseKeyV2 = 122,
        ExceptionValidateLicenseKeyV3 = 123,
        /// <summary>
        /// The ErrorCodeNNN names do not match their values, for example ErrorCode101 is 124, so go
        /// by the member and not the number in its name.
        /// </summary>
        ErrorCode101 = 124,
        ErrorCode102 = 125,
        ErrorCode103 = 126,
        ErrorCode104 = 127,
        InvalidMachineId = 128,
        ErrorCode109 = 129,
        ErrorCode114 = 130,
        ErrorCode115 = 131,
        ErrorCode116 = 132,
        ErrorCode117 = 133,
        ErrorCode118 = 134,
        ErrorCode119 = 135,
        ErrorCode120 = 136,
        RequestTimeTooSkewed = 137,
        /// <summary>
        /// These names echo LicenseResult, but the numbers differ: here ERROR_403_ACCESS_FORBIDDEN
        /// is 139, while LicenseResult puts access forbidden at 404.
        /// </summary>
        ERROR_AMAZON_S3_NOT_AVAILABLE = 138,
        ERROR_403_ACCESS_FORBIDDEN = 139,
        ERROR_405_METHOD_NOT_ALLOWED = 140,
        ERROR_DELETE_LICENSEKEYFILE_FAILED = 141,
        Unknown = 142
    }
}
