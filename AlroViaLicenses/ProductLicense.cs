using Common;

namespace AlroViaLicenses
{
    /// <summary>
    /// A product's details with its licence mode and key.
    /// </summary>
    public class ProductLicense : Product
    {
        public ProductLicense(ProductType productType) : base(productType) { }

        public LicenseMode mode { get; set; }
        public string Key { get; set; }
    }
}
