using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using Common;

namespace AlroViaLicenses
{
    /// <summary>
    /// The licence logic of LicenseManager, kept free of WPF types so that it loads where WPF
    /// doesn't. Calls written LicenseManager.X reach these members.
    /// </summary>
    public class LicenseManagerBase
    {
        private const int TrialDays = 7;
        private const string FirstInstallPath = @"SOFTWARE\Microsoft\Preview";
        private const string LicensePath = @"SOFTWARE\AlroVia\Licenses\";

        public static ProductLicense ProductLicense { get; private set; }

        private static string SavedLicensePath
        {
            get { return LicensePath + ProductLicense.CLSID; }
        }

        /// <summary>
        /// Loads the product's saved mode and key; with nothing saved the licence is an evaluation
        /// with no key.
        /// </summary>
        public static void SetProductType(ProductType productType)
        {
            ProductLicense = new ProductLicense(productType);
            object savedMode = SystemManager.GetRegistrySubKeyValue(SavedLicensePath, "Mode");
            LicenseMode mode;
            ProductLicense.mode = savedMode != null && Enum.TryParse(savedMode.ToString(), out mode) ? mode : LicenseMode.Evaluation;
            ProductLicense.Key = (string)SystemManager.GetRegistrySubKeyValue(SavedLicensePath, "Key");
        }

        /// <summary>
        /// Days left of the trial, counted from the first-install date; 0 when that date is
        /// missing, unreadable or later than today.
        /// </summary>
        public static int TrialDaysLeft
        {
            get
            {
                object firstInstall = SystemManager.GetRegistrySubKeyValue(FirstInstallPath, ProductLicense.CLSID);
                DateTime installDate;
                if (firstInstall == null || !DateTime.TryParseExact(firstInstall.ToString(), Constant.Format,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate))
                {
                    return 0;
                }

                int daysUsed = (DateTime.Today - installDate.Date).Days;
                return daysUsed < 0 ? 0 : Math.Max(0, TrialDays - daysUsed);
            }
        }

        public static void SetLicenseMode(LicenseMode mode)
        {
            ProductLicense.mode = mode;
        }

        public static void SetLicenseKEY(string key)
        {
            ProductLicense.Key = key;
        }

        public static void SaveLicense()
        {
            SystemManager.ADDRegistrySubKeyValue(SavedLicensePath, "Mode", ProductLicense.mode.ToString());
            SystemManager.ADDRegistrySubKeyValue(SavedLicensePath, "Key", ProductLicense.Key ?? string.Empty);
        }

        public static bool RegisterProduct()
        {
            return AskLicenseService("RegisterProduct");
        }

        /// <summary>
        /// Releases the key on the licence service; only on its yes does the licence become
        /// Transferred and get saved.
        /// </summary>
        public static bool UnRegisterProduct()
        {
            bool released = AskLicenseService("UnRegisterProduct");
            if (released)
            {
                ProductLicense.mode = LicenseMode.Transferred;
                SaveLicense();
            }
            return released;
        }

        /// <summary>
        /// Posts the product's code, id and key to a method of the licence web service and reads
        /// its boolean answer; a service that can't be reached counts as a no. The config file's
        /// appSettings key "ServiceURL" takes the place of Constant.ServiceURL.
        /// </summary>
        private static bool AskLicenseService(string method)
        {
            string serviceUrl = ConfigurationManager.AppSettings["ServiceURL"] ?? Constant.ServiceURL;
            NameValueCollection values = new NameValueCollection();
            values["productCode"] = ProductLicense.PRODUCTCODE;
            values["productId"] = ProductLicense.PRODUCTID.ToString(CultureInfo.InvariantCulture);
            values["key"] = ProductLicense.Key;
            try
            {
                using (WebClient client = new WebClient())
                {
                    XmlDocument answer = new XmlDocument();
                    answer.Load(new MemoryStream(client.UploadValues(serviceUrl + "/" + method, values)));
                    return XmlConvert.ToBoolean(answer.DocumentElement.InnerText);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
