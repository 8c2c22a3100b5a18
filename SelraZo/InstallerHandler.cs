/*
 * Custom install action for the setup run. On install, it writes a registry value under the
 * product licence's CLSID if none exists, then blocks on an external licence configuration
 * program. After uninstall, it releases a registered licence. The product type is set on the
 * license manager at construction, before any of these hooks run. Errors in each hook are shown in
 * a message box rather than rethrown, so they do not abort the setup.
 */
using AlroViaLicenses;
using LicenseManager = AlroViaLicenses.LicenseManager;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace SelraZo
{
    [RunInstaller(true)]
    public class InstallerHandler : Installer
    {
        /// <summary>
        /// Container created by InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;

        public InstallerHandler()
        {
            InitializeComponent();
            LicenseManager.SetProductType(Common.ProductType.INDESIGN);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        public static void ShowRegisterWindow()
        {
            try
            {
                // The current directory is process-wide; pointing it at this assembly's folder
                // lets the relative file name below resolve to the program shipped beside it.
                Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                Process process = new Process();
                process.StartInfo.FileName = "ConfigureLicense.exe";
                process.StartInfo.Arguments = "-n";
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.Start();
                // Waiting keeps the install step open until the user closes the licence window.
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack trace included, unlike the message-only
                // reports in the install and uninstall hooks.
                MessageBox.Show(ex.ToString(), Common.Constant.PRODUCTNAME);
            }
        }

        #region overriden methods

        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // Base install runs first; the registry stamp and licence window follow only if it
                // returns without throwing.
                base.Install(stateSaver);

                SetRegistryKey();
                ShowRegisterWindow();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Common.Constant.PRODUCTNAME);
            }
        }

        private void SetRegistryKey()
        {
            string strKey = @"SOFTWARE\Microsoft\Preview";

            object regObject = SystemManager.GetRegistrySubKeyValue(strKey, LicenseManager.ProductLicense.CLSID);
            // Only a missing or empty value is written, so a stamp left by an earlier install is
            // kept on reinstall.
            if (regObject == null || (regObject is string && string.IsNullOrEmpty((string)regObject)))
            {
                var strValue = DateTime.Now.ToString("ddMMyyyyHHMMdd");
                SystemManager.ADDRegistrySubKeyValue(strKey, LicenseManager.ProductLicense.CLSID, strValue);
            }
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            try
            {
                if (false == UnRegisterProduct())
                {
                    // This exception is caught by the handler just below and shown to the user, so
                    // uninstall carries on.
                    throw new InstallException("Failed to uninstall ADOVIEW");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Common.Constant.PRODUCTNAME);
            }
        }

        private bool UnRegisterProduct()
        {
            // Defaults to true, so only a registered licence is released and other modes count as
            // success.
            bool bSuccess = true;

            if (LicenseManager.ProductLicense.mode == LicenseMode.Registered)
            {
                bSuccess = LicenseManager.UnRegisterProduct();
            }

            return bSuccess;
        }

        #endregion
    }
}
