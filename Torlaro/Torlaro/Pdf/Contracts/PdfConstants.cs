/*
 * Shared delimiters, file extensions, local service addresses, the API path, log and error
 * messages and notification names for the PDF service.
 */
namespace Torlaro.Pdf.Contracts
{
    public static class PdfConstants
    {
        public const char DelimiterPipe = '|';
        public const char DelimiterComma = ',';

        public const string PdfExtension = "pdf";
        public const string M17Extension = "m17";

        /// <summary>
        /// Year, month and day, a hyphen, then hours, minutes and seconds in 24-hour form, a dot
        /// and milliseconds.
        /// </summary>
        public const string DocumentFileDateFormat = "yyyyMMdd-HHmmss.fff";

        /// <summary>
        /// Local PDF service on port 8080; the notification service below uses 8081.
        /// </summary>
        public const string PdfServiceLocalHost = "http://localhost:8080";
        public const string NotificationLocalHost = "http://localhost:8081";

        public const string RequestReceivedMessage = "request received";
        public const string RequestSentMessage = "Sending first request for PDF";
        public const string RequestFailedMessage = "request failed";
        public const string ApiPath = "/api/json";

        public const string PostSnapShotFileNamePrefix = "Post_Snapshot";

        public const string Https = "https";

        public const string BlobUploadFailed = "Pdf Blob Upload Failed.";
        public const string FileCreateFailed = "Pdf File Creation Failed.";

        /// <summary>
        /// These end with a colon and a space, ready for the response or error text to be appended.
        /// </summary>
        public const string SuccessNotification = "Sent success notification with response: ";
        public const string FailureNotification = "Sent failure notification with response: ";
        public const string NotificationSendError = "An error occurred while sending PDF ready notification: ";
        public const string NotifyMethod = "notifypdfdownloadready";
        public const string JsonMediaType = "application/json";
        public const string ConsolidatedFile = "Consolidated File";
        public const string IndividualFiles = "Individual Files";
    }
}
