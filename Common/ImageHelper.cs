/*
 * Supplies the WPF images the UI uses. Instance fields load a fixed set of panel and toolbar icons
 * from relative paths through GetImageFile. GetBitmapImageSource and GetBitmapImage together turn
 * base64 text into a frozen bitmap. GetColorCode formats one colour channel as two hex digits.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace Common
{
    public class ImageHelper
    {
        /// <summary>
        /// The result is meant for GetBitmapImage. Convert.FromBase64String throws a
        /// FormatException on text that is not valid base64.
        /// </summary>
        public static byte[] GetBitmapImageSource(String propValue)
        {
            return Convert.FromBase64String(propValue);
        }

        /// <summary>
        /// These are instance field initializers, so every new ImageHelper creates its own
        /// BitmapImage for each icon below.
        /// </summary>
        public BitmapImage OPEN_TYPE_FONT = GetImageFile("Images/Font_Open_Type.png");
        public BitmapImage TRUE_TYPE_FONT = GetImageFile("Images/Font_true_type.png");
        public BitmapImage SUCESS_ICON = GetImageFile("Images/Check_icon.png");
        public BitmapImage ERROR_ICON = GetImageFile("Images/Error_Icon.png");
        //for Link Panel
        public BitmapImage LINKS_ICON = GetImageFile("Images/btn_Links.png");
        public BitmapImage LINKS_ICON_SELECTED = GetImageFile("Images/btn_Links_over.png");
        //for Font Panel
        public BitmapImage FONTS_ICON = GetImageFile("Images/btn_Fonts.png");
        public BitmapImage FONTS_ICON_SELECTED = GetImageFile("Images/btn_Fonts_over.png");
        //for Colors Panel
        public BitmapImage COLORS_ICON = GetImageFile("Images/btn_Colors.png");
        public BitmapImage COLORS_ICON_SELECTED = GetImageFile("Images/btn_Colors_over.png");
        //for Book View
        public BitmapImage THUMBS_VIEW_ICON = GetImageFile("Images/btn_Gallery.png");
        public BitmapImage THUMBS_VIEW_ICON_SELECTED = GetImageFile("Images/btn_Gallery_over.png");
        //for Fit to Width Icon
        public BitmapImage FITTO_WIDTH_ICON = GetImageFile("Images/icon_fitoWidth.png");
        public BitmapImage FITTO_WIDTH_ICON_SELECTED = GetImageFile("Images/icon_fitoWidth_selected.png");
        //for Fit to Height Icon
        public BitmapImage FITTO_HEIGHT_ICON = GetImageFile("Images/icon_fitoHeight.png");
        public BitmapImage FITTO_HEIGHT_ICON_SELECTED = GetImageFile("Images/icon_fitoHeight_Selected.png");
        //for Book View Icon
        public BitmapImage BOOKVIEW_ICON = GetImageFile("Images/icon-BookView.png");
        public BitmapImage BOOKVIEW_ICON_SELECTED = GetImageFile("Images/icon-BookView-selected.png");
        //for Hand Icon
        public BitmapImage HAND_ICON = GetImageFile("Images/icon_hand.png");
        public BitmapImage HAND_ICON_SELECTED = GetImageFile("Images/icon_handSelected.png");
               
        //for License Expired icon
        public BitmapImage LICENSE_EXPIRED = GetImageFile("Images/expired.png");
        
        /// <summary>
        /// The path is wrapped as a relative Uri without any check, so a mistyped name surfaces
        /// only when the image is resolved.
        /// </summary>
        public static BitmapImage GetImageFile(String Url)
        {
            Uri fromImg = new Uri(Url, UriKind.Relative);
            return new BitmapImage(fromImg);
        }

        /// <summary>
        /// Decodes an in-memory image byte array into a BitmapImage.
        /// </summary>
        public static BitmapImage GetBitmapImage(byte[] buffer)
        {
            BitmapImage image = new BitmapImage();
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.BeginInit();
            // The MemoryStream is not disposed here. With CacheOption None the image is not copied
            // into a memory store and is served from this stream.
            image.StreamSource = new MemoryStream(buffer);
            
            image.CacheOption = BitmapCacheOption.None;
            image.EndInit();
            // Freezing makes the bitmap immutable, so it can be handed to other threads, such as
            // the UI thread.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Out-of-range input is first clamped to 0–255, so the result is always two uppercase hex
        /// digits. For example, 300 gives "FF" and -5 gives "00".
        /// </summary>
        public static string GetColorCode(int R)
        {
            int clampedR = Math.Max(0, Math.Min(R, 255));
            string Hex = "0123456789ABCDEF";
            
            // The left digit is the quotient by 16 and the right digit is the remainder. For R =
            // 200, the remainder is 8 and (200 − 8) / 16 = 12, giving "C8".
            return Hex.Substring((clampedR - (clampedR % 16)) / 16, 1) + Hex.Substring(clampedR % 16, 1);
        }
    }
}
