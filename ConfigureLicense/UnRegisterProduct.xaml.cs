/*
 * Unregisters the product license from a WPF control. OK shows a busy indicator and queues
 * UnRegister on a thread pool thread, which checks the network, may record a registry value and
 * calls LicenseManager; the error text goes back through the captured synchronization context to
 * UnRegisterProductCompleted, which updates the UI. Closing raises the bubbling
 * UnRegisterCompleted event for the host.
 */
using System;
using System.Windows.Controls;
using System.Threading;
using System.Windows;
using Common;
using AlroViaLicenses;

namespace ConfigureLicense
{
    public partial class UnRegisterProduct : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Bubbling routed event raised only when the user closes the control, not when
        /// unregistration finishes.
        /// </summary>
        public static readonly RoutedEvent UnRegisterCompletedEvent = EventManager.RegisterRoutedEvent("UnRegisterCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UnRegisterProduct));
        private SynchronizationContext _synchronizationContext;
        public bool IsUnregistered;

        protected SynchronizationContext SynchronizationContext
        {
            get { return this._synchronizationContext; }
        }

        public UnRegisterProduct()
        {
            InitializeComponent();
            LicenseManager.SetProductType(ProductType.INDESIGN);
            // Captured here so the worker thread can marshal its result back; the control must
            // therefore be created on the UI thread, or Current may be null.
            this._synchronizationContext = SynchronizationContext.Current; 
        }

        public string ProductName
        {
            get { return (string)this.lblProductName.Content; }
            set { this.lblProductName.Content = value; }
        }        

        /// <summary>
        /// Runs on a thread pool thread; error stays empty on success and is set to one of two
        /// messages on failure.
        /// </summary>
        private void UnRegister(object state)
        {
            IsUnregistered = false;            

            string error = string.Empty;
            if (SystemManager.ISNetworkAvailable() == true)
            {
                // Set the registry value...
                this.SetRegistryKey();

                if (LicenseManager.UnRegisterProduct() == true)
                {
                    IsUnregistered = true;
                }
                else
                {
                    IsUnregistered = false;
                    error = Constant.MSG_FAILEDTOUNREG;
                }
            }
            else
            {
                error = Constant.MSG_NETWORKCONNFAILED;                
            }

            // Send blocks until the UI thread has applied the result, so IsUnregistered is already
            // set when the callback reads it.
            this.SynchronizationContext.Send(new SendOrPostCallback(UnRegisterProductCompleted), error);
            this.SynchronizationContext.OperationCompleted(); // Unregister asynchronous behaviour...
        }

        private void UnRegisterProductCompleted(object args)
        {
            this.busySymbol.Visibility = System.Windows.Visibility.Collapsed;
            this.ControlsPnl.Visibility = System.Windows.Visibility.Visible;

            if (args != null && args is string && !string.IsNullOrEmpty((string)args))
            {
                MessageBox.Show((string)args, Constant.PRODUCTNAME);
            }

            // On success the OK button is disabled and the product name label is reused to show
            // the success message; on failure OK is enabled again for a retry.
            if (this.IsUnregistered == true)
            {
                btnOK.IsEnabled = false;
                this.lblProductName.Content = Constant.MSG_UNREGISTERSUCESSFUL;
            }
            else
            {
                btnOK.IsEnabled = true;
            }

            this.UpdateLayout();
        }

        /// <summary>
        /// Writes the current time under the product's CLSID only when no non-empty value exists
        /// yet, so repeated unregister attempts keep the first value.
        /// </summary>
        private void SetRegistryKey()
        {
            // Registry Key Path...
            string registryPath = "SOFTWARE\\Microsoft\\Preview";
            object value = SystemManager.GetRegistrySubKeyValue(registryPath, LicenseManager.ProductLicense.CLSID);
            if (value == null || (value is string && string.IsNullOrEmpty((string)value)))
            {
                string currentDateTime = DateTime.Now.ToString("ddMMyyyyHHMMdd");                
                SystemManager.ADDRegistrySubKeyValue(registryPath, LicenseManager.ProductLicense.CLSID, currentDateTime);
            }
        }

        public event RoutedEventHandler UnRegisterCompleted
        {
            add { this.AddHandler(UnRegisterCompletedEvent, value); }
            remove { this.RemoveHandler(UnRegisterCompletedEvent, value); }
        }

        private void RaiseUnRegisterCompletedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(UnRegisterCompletedEvent);
            this.RaiseEvent(args);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.busySymbol.Visibility = System.Windows.Visibility.Visible;
            this.ControlsPnl.Visibility = System.Windows.Visibility.Collapsed;
            
            ThreadPool.QueueUserWorkItem(new WaitCallback(UnRegister));
        }

        private void btnclose_Click(object sender, RoutedEventArgs e)
        {
            RaiseUnRegisterCompletedEvent();
        }

        /// <summary>
        /// Restores the confirmation text and OK button, undoing what a successful unregistration
        /// changed.
        /// </summary>
        public void ResetRegisterPopUp()
        {
            this.btnOK.IsEnabled = true;
            this.ProductName = Constant.MSG_UNREGCONF;
        }
    }
}
