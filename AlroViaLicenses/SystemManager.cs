using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace AlroViaLicenses
{
    public class SystemManager
    {
        public static bool ISNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The value under HKEY_LOCAL_MACHINE\path, or null when the key or the value is absent.
        /// </summary>
        public static object GetRegistrySubKeyValue(string path, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// Writes the value under HKEY_LOCAL_MACHINE\path, creating the key when needed.
        /// </summary>
        public static void ADDRegistrySubKeyValue(string path, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }
    }
}
