/*
 * Provides an embeddable control for entering a five-part product key and registering it. Typing
 * advances focus box by box and enables Register only when every part is full. Clicking Register
 * stores the key and Registered mode in LicenseManager and runs Register on a thread-pool thread.
 * The result comes back through the UI context captured in the constructor to
 * RegisterProductCompleted, which shows a confirmation label and saves the license on success; on
 * failure the mode reverts to Evaluation. The close button raises the bubbling RegisterCompleted
 * routed event so a containing element can respond.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlroViaLicenses;
using Common;


namespace ConfigureLicense
{
	/// <summary>
	/// RegisterProduct.xaml 的交互逻辑
	/// </summary>
	public partial class RegisterProduct : UserControl
	{
        /// <summary>
        /// Context of the creating UI thread, used by Register to run its completion code where
        /// controls can be touched.
        /// </summary>
        protected SynchronizationContext SynchronizationContext
        {
            get { return _synchronizationContext; }
        }

        /// <summary>
        /// Written by Register on the worker thread before the synchronous Send, then read through
        /// IsRegistered in the UI callback.
        /// </summary>
        private bool isRegistered;
        private SynchronizationContext _synchronizationContext;
       

        /// <summary>
        /// Bubbles, so handlers on any ancestor element, not only on this control, receive it when
        /// the close button is clicked.
        /// </summary>
        public static readonly RoutedEvent RegisterCompletedEvent = EventManager.RegisterRoutedEvent("RegisterCompleted",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegisterProduct));

        public RegisterProduct()
        {
            InitializeComponent();
            LicenseManager.SetProductType(ProductType.INDESIGN);
            
            kPart1.MaxLength = 5;
            kPart2.MaxLength = 5;
            kPart3.MaxLength = 5;
            kPart4.MaxLength = 5;
            kPart5.MaxLength = 5;

            // Captured on the UI thread, because thread-pool threads have no dispatcher context of
            // their own.
            _synchronizationContext = SynchronizationContext.Current;

            registerPanel.Visibility = Visibility.Visible;
            registeredLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads and writes the label's content directly; there is no separate field.
        /// </summary>
        public string ProductName
        {
            get { return (string)lblProductName.Content; }
            set { lblProductName.Content = value; }
        }

        public bool IsRegistered
        {
            get { return isRegistered; }
        }

        /// <summary>
        /// Moves focus on once five characters are in, then rechecks the Register button; the other
        /// part handlers do the same for the next box or the button.
        /// </summary>
        private void kPart1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (kPart1.Text.Length >= kPart1.MaxLength)
            {
                Keyboard.Focus(kPart2);
            }
            EnableRegisterButton();
        }

        private void kPart2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (kPart2.Text.Length >= kPart2.MaxLength)
            {
                Keyboard.Focus(kPart3);
            }
            EnableRegisterButton();
        }

        private void kPart3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (kPart3.Text.Length >= kPart3.MaxLength)
            {
                Keyboard.Focus(kPart4);
            }
            EnableRegisterButton();
        }

        private void kPart4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (kPart4.Text.Length >= kPart4.MaxLength)
            {
                Keyboard.Focus(kPart5);
            }
            EnableRegisterButton();
        }

        private void kPart5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (kPart5.Text.Length >= kPart5.MaxLength)
            {
                Keyboard.Focus(btnRegister);
            }
            EnableRegisterButton();
        }

        /// <summary>
        /// Disables key entry and hides the controls while work is in progress, so the key cannot
        /// change between SetLicenseDetails and the background Register.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            busySymbol.Visibility = Visibility.Visible;
            ControlsPnl.Visibility = Visibility.Collapsed;
            KeyPanel.IsEnabled = false;

            SetLicenseDetails();
            ThreadPool.QueueUserWorkItem(Register);
        }

        /// <summary>
        /// Worker-thread body. On failure it resets the mode to Evaluation so the Registered mode
        /// set by SetLicenseDetails is not left behind. On success the message stays empty, so no
        /// message box appears and the label reports the result instead. Without a network the mode
        /// is left as it was set.
        /// </summary>
        public void Register(object state)
        {
            isRegistered = false;
            string message = string.Empty;

            if (SystemManager.ISNetworkAvailable())
            {
                isRegistered = LicenseManager.RegisterProduct();

                if (isRegistered  == false)
                {
                    LicenseManager.SetLicenseMode(LicenseMode.Evaluation);
                    message = Constant.MSG_FAILEDTOREGISTER;
                }               
            }
            else
            {
                message = Constant.MSG_NETWORKCONNFAILED;
            }

            SynchronizationContext.Send(new SendOrPostCallback(RegisterProductCompleted), message);
            SynchronizationContext.OperationCompleted();
        }

        /// <summary>
        /// On the UI thread: restores the controls and shows any message. On success it swaps the
        /// key panel for the confirmation label, disables Register and saves the license.
        /// </summary>
        private void RegisterProductCompleted(object args)
        {
            busySymbol.Visibility = Visibility.Collapsed;
            ControlsPnl.Visibility = Visibility.Visible;
            KeyPanel.IsEnabled = true;

            if (args != null && args is string && !string.IsNullOrEmpty((string)args))
            {
                MessageBox.Show((string)args, Constant.PRODUCTNAME);
            }

            if (IsRegistered)
            {
                registeredLabel.Content = Constant.MSG_REGISTERSUCESSFUL;
                registerPanel.Visibility = Visibility.Collapsed;
                btnRegister.IsEnabled = false;
                registeredLabel.Visibility = Visibility.Visible;

                LicenseManager.SaveLicense();
            }

            this.UpdateLayout();
        }

        /// <summary>
        /// Returns the control to its entry state; clearing each part fires TextChanged, which
        /// leaves Register disabled.
        /// </summary>
        public void ResetRegisterPopUp()
        {
            registerPanel.Visibility = Visibility.Visible;
            registeredLabel.Visibility = Visibility.Collapsed;
            kPart1.Text = string.Empty;
            kPart2.Text = string.Empty;
            kPart3.Text = string.Empty;
            kPart4.Text = string.Empty;
            kPart5.Text = string.Empty;
        }

        /// <summary>
        /// Joins the parts with dashes, for example ABCDE-FGHIJ-KLMNO-PQRST-UVWXY, and marks the
        /// license Registered before the attempt.
        /// </summary>
        private void SetLicenseDetails()
        {
            LicenseManager.SetLicenseMode(LicenseMode.Registered);

            string keyCode = "";
            keyCode = keyCode + kPart1.Text + '-';
            keyCode = keyCode + kPart2.Text + '-';
            keyCode = keyCode + kPart3.Text + '-';
            keyCode = keyCode + kPart4.Text + '-';
            keyCode = keyCode + kPart5.Text;
            LicenseManager.SetLicenseKEY(keyCode);
        }
             

        /// <summary>
        /// Enabled only when all five parts hold exactly five characters; four full parts and one
        /// of four characters keep it disabled.
        /// </summary>
        private void EnableRegisterButton()
        {
            if (!(string.IsNullOrEmpty(kPart1.Text) && string.IsNullOrEmpty(kPart2.Text) && string.IsNullOrEmpty(kPart3.Text)
                && string.IsNullOrEmpty(kPart4.Text) && string.IsNullOrEmpty(kPart5.Text)) & kPart1.Text.Length == 5 & kPart2.Text.Length == 5 & kPart3.Text.Length == 5 & kPart4.Text.Length == 5 & kPart5.Text.Length == 5)
            {
                btnRegister.IsEnabled = true;
            }
            else
            {
                btnRegister.IsEnabled = false;
            }
        }
        public event RoutedEventHandler RegisterCompleted
        {
            add { AddHandler(RegisterCompletedEvent, value); }
            remove { RemoveHandler(RegisterCompletedEvent, value); }
        }

        void RaiseRegisterCompletedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(RegisterCompletedEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Closing does nothing itself; it only raises RegisterCompleted for the container to
        /// handle.
        /// </summary>
        private void btnclose_Click(object sender, RoutedEventArgs e)
        {
            RaiseRegisterCompletedEvent();
        }
    }
}
