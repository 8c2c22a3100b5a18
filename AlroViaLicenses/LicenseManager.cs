/*
 * Adds to the inherited licence logic eight images for the trial's registration window, one for
 * each count of days left from seven down to one and one for an expired trial, each loaded through
 * ImageHelper.GetImageFile.
 */
using System.Windows.Media.Imaging;
using Common;

namespace AlroViaLicenses
{
    /// <summary>
    /// The licence logic of LicenseManagerBase, with the trial's days-left images of the
    /// registration window.
    /// </summary>
    public class LicenseManager : LicenseManagerBase
    {
        /// <summary>
        /// Instance fields, so each new LicenseManager loads all eight files again.
        /// </summary>
        public BitmapImage ONE_DAY_LEFT = ImageHelper.GetImageFile("Images/1_day_left.png");
        public BitmapImage TWO_DAY_LEFT = ImageHelper.GetImageFile("Images/2_days_left.png");
        public BitmapImage THREE_DAY_LEFT = ImageHelper.GetImageFile("Images/3_days_left.png");
        public BitmapImage FOUR_DAY_LEFT = ImageHelper.GetImageFile("Images/4_days_left.png");
        public BitmapImage FIVE_DAY_LEFT = ImageHelper.GetImageFile("Images/5_days_left.png");
        public BitmapImage SIX_DAY_LEFT = ImageHelper.GetImageFile("Images/6_days_left.png");
        public BitmapImage SEVEN_DAY_LEFT = ImageHelper.GetImageFile("Images/7_days_left.png");
        public BitmapImage ZERO_DAY_LEFT = ImageHelper.GetImageFile("Images/expired.png");
    }
}
