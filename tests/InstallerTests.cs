/*
 * Calls two private steps of InstallerHandler by reflection against the real registry values,
 * which the RegistryValues base restores after each test: recording the first-install date, and
 * releasing the licence on uninstall.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using AlroViaLicenses;
using Common;
using SelraZo;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Install and Uninstall show their errors in a WPF MessageBox, which can't load here, so the
    /// steps that they take are called by name.
    /// </summary>
    public class InstallerTests : RegistryValues
    {
        private static object Step(InstallerHandler installer, string name)
        {
            // Finds a parameterless non-public instance method by name and returns its result
            // boxed.
            return typeof(InstallerHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(installer, null);
        }

        [Fact]
        public void InstallRecordsTheFirstInstallDateOnce()
        {
            // Deletes the date, so the step has to record today's.
            Set(FirstInstallPath, CLSID, null);
            Step(new InstallerHandler(), "SetRegistryKey");
            DateTime recorded = DateTime.ParseExact((string)Get(FirstInstallPath, CLSID), Constant.Format, CultureInfo.InvariantCulture);
            Assert.Equal(DateTime.Today, recorded.Date);

            // With a date already present, the step must leave it untouched.
            Set(FirstInstallPath, CLSID, "01012020100101");
            Step(new InstallerHandler(), "SetRegistryKey");
            Assert.Equal("01012020100101", Get(FirstInstallPath, CLSID));
        }

        [Fact]
        public void UninstallReleasesOnlyARegisteredLicence()
        {
            // Output's first line is the listening notice, which Skip(1) drops below.
            LicenceServiceStandIn service = new LicenceServiceStandIn();
            using (service)
            {
                Set(LicensePath, "Mode", LicenseMode.Evaluation.ToString());
                // An evaluation licence is not sent, and the step reports true.
                Assert.True((bool)Step(new InstallerHandler(), "UnRegisterProduct"));

                Set(LicensePath, "Mode", LicenseMode.Registered.ToString());
                Set(LicensePath, "Key", "12345-ABCDE-12345-ABCDE-12345");
                // The service's refusal comes back as false.
                Assert.False((bool)Step(new InstallerHandler(), "UnRegisterProduct"));
            }
            // Only the registered licence was sent to the service.
            Assert.Equal(new[] { "UnRegisterProduct: product IPH WIN, key 12345-ABCDE-12345-ABCDE-12345: refused" },
                service.Output.Trim().Split('\n').Skip(1));
        }
    }
}
