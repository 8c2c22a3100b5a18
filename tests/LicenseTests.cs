/*
 * Checks LicenseManager's static licence against the registry: the trial count, saving and
 * reloading mode and key, and calls to the licence service. Parallel runs are off for the assembly
 * because every test shares the same registry values and the static ProductLicense.
 */
using System;
using System.Diagnostics;
using AlroViaLicenses;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LicenseTests : RegistryValues
    {
        private static int DaysLeftAfterInstallOn(DateTime? installed)
        {
            // Writes the date, or deletes it for null, then reloads the product whose CLSID
            // TrialDaysLeft reads.
            Set(FirstInstallPath, CLSID, installed.HasValue ? installed.Value.ToString(Constant.Format) : null);
            LicenseManager.SetProductType(ProductType.INDESIGN);
            return LicenseManager.TrialDaysLeft;
        }

        [Fact]
        public void TrialRunsSevenDaysFromTheFirstInstallDate()
        {
            // Today: 0 days used, 7 - 0 = 7 left.
            Assert.Equal(7, DaysLeftAfterInstallOn(DateTime.Now));
            // Eight days ago: 7 - 8 = -1, clamped to 0.
            Assert.Equal(0, DaysLeftAfterInstallOn(DateTime.Now.AddDays(-8)));
            Assert.Equal(0, DaysLeftAfterInstallOn(null));
            // Three days ahead: -3 days used counts as 0 left, not 10.
            Assert.Equal(0, DaysLeftAfterInstallOn(DateTime.Now.AddDays(3)));
        }

        [Fact]
        public void SavedModeAndKeyComeBackAfterSetProductType()
        {
            // No saved mode falls back to Evaluation.
            Set(LicensePath, "Mode", null);
            LicenseManager.SetProductType(ProductType.INDESIGN);
            Assert.Equal(LicenseMode.Evaluation, LicenseManager.ProductLicense.mode);

            LicenseManager.SetLicenseMode(LicenseMode.EvaluationExpired);
            LicenseManager.SetLicenseKEY("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
            LicenseManager.SaveLicense();
            // Reloading makes a new ProductLicense, so the asserted values can only come from the
            // registry.
            LicenseManager.SetProductType(ProductType.INDESIGN);

            Assert.Equal(LicenseMode.EvaluationExpired, LicenseManager.ProductLicense.mode);
            Assert.Equal("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", LicenseManager.ProductLicense.Key);
        }

        [Fact]
        public void TheServiceRefusesAndTheSavedLicenceStays()
        {
            LicenseManager.SetProductType(ProductType.INDESIGN);
            LicenseManager.SetLicenseMode(LicenseMode.Registered);
            LicenseManager.SetLicenseKEY("12345-ABCDE-12345-ABCDE-12345");
            LicenseManager.SaveLicense();

            LicenceServiceStandIn service = new LicenceServiceStandIn();
            using (service)
            {
                Assert.False(LicenseManager.RegisterProduct());
                // A refused release skips the switch to Transferred and its save, as the reload
                // below shows.
                Assert.False(LicenseManager.UnRegisterProduct());
            }
            Assert.Contains("\nRegisterProduct: product IPH WIN, key 12345-ABCDE-12345-ABCDE-12345: refused", service.Output);
            Assert.Contains("\nUnRegisterProduct: product IPH WIN, key 12345-ABCDE-12345-ABCDE-12345: refused", service.Output);
            LicenseManager.SetProductType(ProductType.INDESIGN);
            Assert.Equal(LicenseMode.Registered, LicenseManager.ProductLicense.mode);

            // The service is stopped now; the call must fail and return false quickly instead of
            // throwing.
            Stopwatch unreachable = Stopwatch.StartNew();
            Assert.False(LicenseManager.RegisterProduct());
            Assert.True(unreachable.Elapsed < TimeSpan.FromSeconds(10));
        }
    }
}
