/*
 * Holds the shared string constants for the product: a date-time format pattern, a web service
 * endpoint, product and help identifiers, user-facing message texts, and tag names for the UI. The
 * message texts are grouped by their registration, unregistration, trial and network-failure
 * outcomes.
 */
namespace Common
{
    public class Constant
    {
        public const string Format = "ddMMyyyyHHMMdd";
        /// <summary>
        /// The .asmx suffix marks an ASP.NET web service endpoint.
        /// </summary>
        public const string ServiceURL = "http://203.0.113.10/previewsvc/MDSWebServices.asmx";

        //Product Details
        public const string PRODUCTNAME = "ADOVIEW";
        public const string HELPFILE = "ADOVIEWHELP.pdf";

        public const string ONLINEHELPFILE = "http://www.vendor.example/products/win-preview-handler-ind.php";
        public const string BUYFROMURL = "http://www.vendor.example/products/";

        //Keywords for UI Files
        public const string MSG_UNREGISTERSUCESSFUL = "ADOVIEW has been successfully unregistered.";
        public const string MSG_FAILEDTOREGISTER = "Invalid Licence Key.";
        public const string MSG_REGISTERSUCESSFUL = "ADOVIEW has been successfully registered.";
        public const string MSG_TRIALEXPIRED = "ADOVIEW Trial Expired. Please buy a Licence to continue the use.";
        /// <summary>
        /// The \n splits the banner into the product name on one line and its description on the
        /// next.
        /// </summary>
        public const string MSG_BANNER = "ADOVIEW \n(Preview Handler for InDesign & InCopy document.)";
        public const string MSG_NETWORKCONNFAILED = "ADOVIEW has failed to connect with its License server. Please make sure you are connected with Internet.";
        public const string MSG_FAILEDTOUNREG = "Failed to unregister.";
        public const string MSG_UNREGCONF = "Are you sure you want to unregister ADOVIEW? ";
        public const string MSG_REGCONF = "Register ADOVIEW \n(A Preview Handler for InDesign & InCopy document.)";
        /// <summary>
        /// The leading space lets this text be appended directly after another message.
        /// </summary>
        public const string MSG_CONTINUEFAILEDUNREG = " Would you like to Continue anyway.";

        //Tag Name/Text Constant
        public static string ThumbsView = "Pages";
        /// <summary>
        /// Unlike the const entries above, these tag names are static fields. They can be
        /// reassigned at run time, and their values are not copied into callers at compile time.
        /// </summary>
        public static string Colors= "Colors";
        public static string Fonts= "Fonts";
        public static string Links= "Links";
    }
}
