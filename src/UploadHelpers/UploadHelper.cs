/*
 * Turns an UploadResult code into a message for the user. General failures such as login, size,
 * network and cancellation map to shared CommonData strings. Validation, quota, authentication and
 * service-state codes map to strings from the program's own resource class. Codes without a case
 * yield null, so a caller must handle a missing message. The class holds no state: its one method
 * is static and its constructor is empty.
 */
using DVDVideoSoft.Utils.UploadTypes;
using DVDVideoSoft.Resources;

namespace UploadHelpers
{
    public class UploadHelper
    {
        /// <summary>
        /// Each case returns straight away, so the first matching label decides the text; stacked
        /// labels share one message.
        /// </summary>
        public static string UploadResultToString(UploadResult value)
        {
            switch (value)
            {
                case UploadResult.InvalidLogin:
                    return (CommonData.InvalidLoginPassword);
                // OutOfMemory is reported with the file-too-large text, not as a memory message.
                case UploadResult.OutOfMemory:
                    return (CommonData.FileTooLarge);
                case UploadResult.ExceedsLimits:
                    return (CommonData.VideoFileSizeExceedsLimits);

                // Both network and web failures fall through to the same connection-error text, so
                // the user cannot tell them apart.
                case UploadResult.NetworkError:
                case UploadResult.WebError:
                    return (CommonData.ConnectionError);
                case UploadResult.Cancelled:
                    return (CommonData.Cancelled);

                case UploadResult.UnknownMediaType:
                    return (CommonData.UnsupportedFileFormat);

                // Running out of retries is shown with the timeout string.
                case UploadResult.RetryNumberExceeded:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_6892_REQUEST_TIMEOUT);

                case UploadResult.BadRequest:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_6938_BAD_REQUEST);

                // This code has no message of its own; it gets the generic try-again-later text.
                case UploadResult.MustCreateChannel:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_6998_GENERIC_ERROR_PLEASE_TRY_AGAIN_LATER);

                // Each validation code maps to its own resource string, one for each kind of
                // parameter failure.
                case UploadResult.ValidationRequired:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7210_VALIDATION_ERROR);
                case UploadResult.ValidationDeprecated:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7308_THE_PARAMETER_B_X_B_IS_DEPRECATED_THIS_FORMAT_SHOULD_NO_LONGER_BE_USED_WHEN_SUBMITTING_REQUESTS);
                case UploadResult.ValidationInvalidFormat:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7408_THE_PARAMETER_B_X_B_HAS_AN_INVALID_FORMAT);
                case UploadResult.ValidationInvalidCharacter:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7490_THE_PARAMETER_B_X_B_CONTAINS_INVALID);
                case UploadResult.ValidationTooLong:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7564_THE_PARAMETER_B_X_B_WAS_TOO_LONG_THIS_SHOULD_CONTAIN);

                case UploadResult.QuotaTooManyRecentCalls:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7652_RATE_LIMIT_REACHED_PLEASE_TRY_A_LITTLE);
                case UploadResult.QuotaTooManyEntries:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_7822_YOU_HAVE_LIKELY_REACHED_THE_DAILY_ALLOTTED);

                case UploadResult.AuthenticationInvalidToken:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_8068_USER_NOT_SIGNED_IN_INVALID_TOKEN_OR);
                case UploadResult.AuthenticationTokenExpired:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_8130_USER_NOT_SIGNED_IN_TOKEN_HAS_EXPIRED);

                case UploadResult.ServiceDisabledInMaintenanceMode:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_8194_BECAUSE_THE_SERVICE_IS_WORKING_ON_PLANNED);
                case UploadResult.ServiceSignupRequired:
                    return (FreeUploaderForFacebook.Resource.Strings.IDS_8468_YOU_ARE_SIGNED_INTO_A_SERVICE_IN_A_DIFFERENT);

                // Any value without a case returns null instead of a fallback text, for example
                // (UploadResult)999 cast from an integer.
                default:
                    return(null);
            }
        }

        /// <summary>
        /// Creating an instance serves no purpose, because UploadResultToString is static and the
        /// class has no fields.
        /// </summary>
        public UploadHelper()
        {
        }
    }
}
