/*
 * Test base that snapshots three registry values when a test instance is built and writes them
 * back on Dispose; xUnit makes a new instance for each test and disposes it after. The paths
 * repeat LicenseManagerBase's private constants.
 */
using System;
using AlroViaLicenses;
using Common;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// Puts back, after each test, the registry values of the product that the tests change.
    /// </summary>
    public abstract class RegistryValues : IDisposable
    {
        public static readonly string CLSID = new Product(ProductType.INDESIGN).CLSID;
        public const string FirstInstallPath = @"SOFTWARE\Microsoft\Preview";
        public static readonly string LicensePath = @"SOFTWARE\AlroVia\Licenses\" + CLSID;

        /// <summary>
        /// Field initialisers run before any test body changes the values.
        /// </summary>
        private readonly object firstInstall = Get(FirstInstallPath, CLSID);
        private readonly object mode = Get(LicensePath, "Mode");
        private readonly object key = Get(LicensePath, "Key");

        public static object Get(string path, string name)
        {
            return SystemManager.GetRegistrySubKeyValue(path, name);
        }

        public static void Set(string path, string name, object value)
        {
            using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(path))
            {
                // Null deletes the value, without error if absent, so a value that didn't exist
                // before a test is removed again.
                if (value == null)
                {
                    registryKey.DeleteValue(name, false);
                }
                else
                {
                    registryKey.SetValue(name, value);
                }
            }
        }

        public void Dispose()
        {
            Set(FirstInstallPath, CLSID, firstInstall);
            Set(LicensePath, "Mode", mode);
            Set(LicensePath, "Key", key);
        }
    }
}
