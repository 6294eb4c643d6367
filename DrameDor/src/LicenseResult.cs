/*
 * Lists license results whose values match the number in each error name, with SUCCESS at zero, so
 * a default value means success.
 */
namespace DrameDor
{
    public enum LicenseResult
    {
        SUCCESS = 0,
        ERROR_401_NO_INTERNET = 401,
        ERROR_402_AMAZON_S3_NOT_AVAILABLE = 402,
        ERROR_403_LICENSE_KEY_NOT_FOUND = 403,
        ERROR_404_ACCESS_FORBIDDEN = 404,
        ERROR_405_METHOD_NOT_ALLOWED = 405,
        ERROR_406_MAX_ACTIVATIONS_EXCEEDED = 406,
        ERROR_407_INALID_BETA_KEY = 407,
        ERROR_408_DEACTIVATED_LICENSE_KEY = 408,
        ERROR_409_FAILED_PERSISTENT_KEY = 409,
        ERROR_999_UNKNOWN = 999,
    }
}
