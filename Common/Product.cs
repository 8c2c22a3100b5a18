/*
 * Maps a product type to its identifying values. A Product is built with a ProductType, and each
 * property switches on that type to read a constant from the internal IndesignPreview class. Only
 * INDESIGN has values. Any other type, including INVALID, gets the empty string, or 0 for the
 * numeric ID.
 */
namespace Common
{
    public enum ProductType
    {
        INDESIGN = 0, INVALID
    }

    public class Product
    {
        /// <summary>
        /// Set only by the public constructor. With the parameterless constructor private, callers
        /// must choose a type.
        /// </summary>
        private ProductType productType;

        //Avoid the Default Constructor
        private Product() { }

        public Product(ProductType productType)
        {
            this.productType = productType;
        }
        /// <summary>
        /// For INVALID this returns "", so callers cannot tell an unknown type from one with an
        /// empty identifier except by checking for the empty string.
        /// </summary>
        public string CLSID
        {
            get
            {
                string clsId = "";
                switch (productType)
                {
                    case ProductType.INDESIGN:
                        clsId = IndesignPreview.IndesignPreviewCLSID;
                        break;
                }

                return clsId;
            }
        }
        public string PRODUCTCODE
        {
            get
            {
                string prodCode = "";
                switch (productType)
                {
                    case ProductType.INDESIGN:
                        prodCode = IndesignPreview.IndesignPreviewProductCode;
                        break;

                }

                return prodCode;
            }
        }
        /// <summary>
        /// 0 is returned when the type has no entry, so it works as the "no product" value.
        /// </summary>
        public int PRODUCTID
        {
            get
            {
                int prodId = 0;
                switch (productType)
                {
                    case ProductType.INDESIGN:
                        prodId = IndesignPreview.IndesignPreviewProductID;
                        break;

                }

                return prodId;
            }
        }
        public string PRODUCTDESC
        {
            get
            {
                string prodDesc = "";
                switch (productType)
                {
                    case ProductType.INDESIGN:
                        prodDesc = IndesignPreview.IndesignPreviewProductDesc;
                        break;

                }

                return prodDesc;
            }
        }
    }

    /// <summary>
    /// Being internal, these values are reachable only within this assembly, here through Product's
    /// properties.
    /// </summary>
    internal class IndesignPreview
    {
        /// <summary>
        /// A GUID in the 8-4-4-4-12 form without braces, returned as is by CLSID.
        /// </summary>
        internal const string IndesignPreviewCLSID = "5526581e-06f9-44b5-97b8-02d978331b14";
        internal const string IndesignPreviewProductCode = "IPH WIN";
        internal const int IndesignPreviewProductID = 53;
        internal const string IndesignPreviewProductDesc = "InDesign Preview Handler for Windows.";
    }
}
