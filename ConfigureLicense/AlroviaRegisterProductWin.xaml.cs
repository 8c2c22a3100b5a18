/*
 * Drives a license window where the user either enters a five-part product key or continues a
 * trial. The constructor sets the product type, limits each key box to five characters and
 * captures the UI synchronization context. UpdatePage then reads the stored license mode to pick
 * the radio button, the days-left image and whether Continue is usable, and it closes the window
 * at once when the product is already registered. Continue writes the chosen mode and key into
 * LicenseManager. Registration runs on a thread-pool thread, and its result is sent back through
 * the captured context to RegisterProductCompleted, which saves the license and closes on success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AlroViaLicenses;
using System.Windows.Interop;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using System.Resources;
using System.IO;
using Common;

namespace ConfigureLicense
{
    public partial class AlroviaRegisterProductWin : Window
    {
        /// <summary>
        /// Context of the thread that built the window; the worker in Register uses it to run its
        /// completion code back on the UI thread.
        /// </summary>
        protected SynchronizationContext SynchronizationContext
        {
            get { return _synchronizationContext; }
        }

        /// <summary>
        /// Set by Register on the worker thread and read by RegisterProductCompleted; the write
        /// happens before the synchronous Send, so the callback sees the result.
        /// </summary>
        private bool isRegistered;
        private SynchronizationContext _synchronizationContext;

        

        public AlroviaRegisterProductWin()
        {
            InitializeComponent();
            
            // Set before UpdatePage reads any license state.
            AlroViaLicenses.LicenseManager.SetProductType(ProductType.INDESIGN);

            // Each key segment is five characters; the TextChanged handlers compare against
            // MaxLength to decide when to move focus on.
            textBox1.MaxLength = 5;
            textBox2.MaxLength = 5;
            textBox3.MaxLength = 5;
            textBox4.MaxLength = 5;
            textBox5.MaxLength = 5;

            // Default choice; UpdatePage or GetTrialDaysLeftImage may switch it to Trial or keep
            // it on Register.
            rdRegister.IsChecked = true;

            lblBanner.Content = Constant.MSG_BANNER;
            lblTrialExpired.Content = Constant.MSG_TRIALEXPIRED;

            // Captured here because the constructor runs on the UI thread; reading Current later
            // from a thread-pool thread would not give this window's dispatcher context.
            _synchronizationContext = SynchronizationContext.Current;

            UpdatePage();
        }

        /// <summary>
        /// Sets the initial page from the stored license mode. A live trial checks Trial and shows
        /// the days-left image, disabling Continue at zero days. An expired or transferred license
        /// shows the zero-day image and disables Continue. A registered license shows a notice and
        /// closes the window.
        /// </summary>
        private void UpdatePage()
        {
            if (LicenseManager.ProductLicense.mode == LicenseMode.Evaluation)
            {
                if (LicenseManager.ProductLicense.mode == LicenseMode.Registered && !string.IsNullOrEmpty(LicenseManager.ProductLicense.Key) && LicenseManager.ProductLicense.Key.Length == 29)
                {
                    string[] keyCodeParts = LicenseManager.ProductLicense.Key.Split('-');
                    textBox1.Text = keyCodeParts[0];
                    textBox1.Text = keyCodeParts[1];
                    textBox1.Text = keyCodeParts[2];
                    textBox1.Text = keyCodeParts[3];
                    textBox1.Text = keyCodeParts[4];
                    rdRegister.IsChecked = true;
                }
                else
                {
                    rdTrial.IsChecked = true;
                    IMGDayLeft.Source = GetTrialDaysLeftImage(LicenseManager.TrialDaysLeft);

                    if (LicenseManager.TrialDaysLeft == 0)
                    {
                        btnContinue.IsEnabled = false;
                    }
                }
            }

            if (LicenseManager.ProductLicense.mode == LicenseMode.EvaluationExpired || LicenseManager.ProductLicense.mode == LicenseMode.Transferred)
            {
                // Passing 0 goes through the default branch of GetTrialDaysLeftImage, which also
                // hides the Trial option and shows the expired label.
                IMGDayLeft.Source = GetTrialDaysLeftImage(0);
                btnContinue.IsEnabled = false;
            }

            if (LicenseManager.ProductLicense.mode == LicenseMode.Registered)
            {
                MessageBox.Show(this, "ADOVIEW for InDesign & InCopy document is already registered.", Constant.PRODUCTNAME);
                this.Close();
            }
        }

        /// <summary>
        /// Maps days left to an image held by a new LicenseManager instance: 1 to 7 each have their
        /// own image, while any other value, such as 0, -1 or 8, gets the zero-day image. That
        /// default also hides the Trial option, shows the expired label and selects Register, so
        /// calling this changes the page as well as returning a value.
        /// </summary>
        private ImageSource GetTrialDaysLeftImage(int dayLeft)
        {
            LicenseManager objImage = new LicenseManager();
            ImageSource source = null;
            switch (dayLeft)
            {
                case 1:
                    source = objImage.ONE_DAY_LEFT;
                    break;
                case 2:
                    source = objImage.TWO_DAY_LEFT;
                    break;
                case 3:
                    source = objImage.THREE_DAY_LEFT;
                    break;
                case 4:
                    source = objImage.FOUR_DAY_LEFT;
                    break;
                case 5:
                    source = objImage.FIVE_DAY_LEFT;
                    break;
                case 6:
                    source = objImage.SIX_DAY_LEFT;
                    break;
                case 7:
                    source = objImage.SEVEN_DAY_LEFT;
                    break;

                default:
                    source = objImage.ZERO_DAY_LEFT;
                    rdTrial.Visibility = Visibility.Collapsed;
                    lblTrialExpired.Visibility = Visibility.Visible;
                    rdRegister.IsChecked = true;
                    break;
            }

            return source;
        }

        /// <summary>
        /// Moves focus to the next box once this one holds five characters, so a key can be typed
        /// straight through, then rechecks whether Continue should be enabled; the next three
        /// handlers do the same for their boxes.
        /// </summary>
        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox1.Text.Length >= textBox1.MaxLength)
            {
                Keyboard.Focus(textBox2);
            }

            EnableRegisterButton();

        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox2.Text.Length >= textBox2.MaxLength)
            {
                Keyboard.Focus(textBox3);
            }
            EnableRegisterButton();
        }

        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox3.Text.Length >= textBox3.MaxLength)
            {
                Keyboard.Focus(textBox4);
            }
            EnableRegisterButton();

        }

        private void textBox4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox4.Text.Length >= textBox4.MaxLength)
            {
                Keyboard.Focus(textBox5);
            }
            EnableRegisterButton();


        }

        /// <summary>
        /// The last box sends focus to Continue instead; the button state is updated first because
        /// a disabled button cannot take keyboard focus.
        /// </summary>
        private void textBox5_TextChanged(object sender, TextChangedEventArgs e)
        {

            EnableRegisterButton();
            if (textBox5.Text.Length >= textBox5.MaxLength)
            {
                Keyboard.Focus(btnContinue);
            }

        }
       

        /// <summary>
        /// Shows the busy indicator, hides Continue and stores the selected mode and key. For
        /// Register it queues Register on the thread pool so the UI stays responsive. For a trial
        /// it saves and closes when days remain, and otherwise reports that the trial has expired.
        /// </summary>
        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            busySymbol.Visibility = Visibility.Visible;
            btnContinue.Visibility = Visibility.Collapsed;

            SetLicenseDetails();

            if (rdRegister.IsChecked == true)
            {
                ThreadPool.QueueUserWorkItem(Register);
            }
            else
            {
                if (LicenseManager.TrialDaysLeft <= 0)
                {
                    MessageBox.Show(this, Constant.MSG_TRIALEXPIRED, Constant.PRODUCTNAME);
                }
                else
                {
                    LicenseManager.SaveLicense();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and registers only when the network is reported available.
        /// It picks a success, failure or no-network message, then blocks on Send until
        /// RegisterProductCompleted has run on the UI thread, since the controls cannot be touched
        /// from this thread.
        /// </summary>
        private void Register(object state)
        {
            isRegistered = false;
            string message = string.Empty;

            if (SystemManager.ISNetworkAvailable())
            {
                isRegistered = LicenseManager.RegisterProduct();

                if (isRegistered == false)
                {
                    message = Constant.MSG_FAILEDTOREGISTER;
                }
                else
                {
                    message = Constant.MSG_REGISTERSUCESSFUL;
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
        /// Runs on the UI thread via Send. It restores Continue and shows any non-empty message. It
        /// leaves the window open when registration failed and Trial is not checked; otherwise it
        /// saves the license and closes.
        /// </summary>
        private void RegisterProductCompleted(object args)
        {
            busySymbol.Visibility = Visibility.Collapsed;
            btnContinue.Visibility = Visibility.Visible;

            if (args != null && args is string && !string.IsNullOrEmpty((string)args))
            {
                MessageBox.Show(this, (string)args, Constant.PRODUCTNAME);
            }

            if (!isRegistered && !(rdTrial.IsChecked.HasValue && rdTrial.IsChecked.Value))
            {
                return;
            }

            LicenseManager.SaveLicense();

            this.Close();

        }

        /// <summary>
        /// Writes the radio choice into LicenseManager. For Register the five boxes are joined with
        /// dashes, so ABCDE, FGHIJ, KLMNO, PQRST and UVWXY become ABCDE-FGHIJ-KLMNO-PQRST-UVWXY,
        /// which is 29 characters, the length UpdatePage checks for a stored key. For Trial, zero
        /// days left records EvaluationExpired instead of Evaluation.
        /// </summary>
        private void SetLicenseDetails()
        {

            if (rdRegister.IsChecked.HasValue && rdRegister.IsChecked == true)
            {
                LicenseManager.SetLicenseMode(LicenseMode.Registered);

                string keyCode = "";
                keyCode = keyCode + textBox1.Text + '-';
                keyCode = keyCode + textBox2.Text + '-';
                keyCode = keyCode + textBox3.Text + '-';
                keyCode = keyCode + textBox4.Text + '-';
                keyCode = keyCode + textBox5.Text;
                LicenseManager.SetLicenseKEY(keyCode);
            }

            if (rdTrial.IsChecked.HasValue && rdTrial.IsChecked == true)
            {
                if (LicenseManager.TrialDaysLeft == 0)
                {
                    LicenseManager.SetLicenseMode(LicenseMode.EvaluationExpired);
                    return;
                }

                LicenseManager.SetLicenseMode(LicenseMode.Evaluation);
            }

        }

        /// <summary>
        /// Opens the product page with the shell's default handler; any failure to launch is
        /// swallowed, so the window stays as it is.
        /// </summary>
        private void btnBuyNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.previewvendor.example/products/");
            }
            catch { }
        }

        /// <summary>
        /// Re-enables key entry and recomputes Continue from the current box contents, since
        /// choosing Trial may have enabled it regardless of the key.
        /// </summary>
        private void rdRegister_Checked(object sender, RoutedEventArgs e)
        {
            EnableDisableText(true);
            EnableRegisterButton();
        }

        /// <summary>
        /// Enables Continue only when every box holds exactly five characters, which already
        /// implies they are not all empty. For example, five full boxes enable it, while ABCD in
        /// any one box disables it.
        /// </summary>
        private void EnableRegisterButton()
        {
            if (!(string.IsNullOrEmpty(textBox1.Text) && string.IsNullOrEmpty(textBox2.Text) && string.IsNullOrEmpty(textBox3.Text)
                    && string.IsNullOrEmpty(textBox4.Text) && string.IsNullOrEmpty(textBox5.Text)) & textBox1.Text.Length == 5 & textBox2.Text.Length == 5 & textBox3.Text.Length == 5 & textBox4.Text.Length == 5 & textBox5.Text.Length == 5)
            {
                btnContinue.IsEnabled = true;
            }
            else
            {
                btnContinue.IsEnabled = false;
            }
        }

        /// <summary>
        /// Disables key entry; Continue is turned on only while the stored mode is Evaluation or
        /// Registered, so an expired or transferred trial does not turn it on here.
        /// </summary>
        private void rdTrial_Checked(object sender, RoutedEventArgs e)
        {
            EnableDisableText(false);

            if (LicenseManager.ProductLicense.mode == LicenseMode.Evaluation || LicenseManager.ProductLicense.mode == LicenseMode.Registered)
            {
                btnContinue.IsEnabled = true;
            }
        }

        private void EnableDisableText(bool isEnabled)
        {
            textBox1.IsEnabled = isEnabled;
            textBox2.IsEnabled = isEnabled;
            textBox3.IsEnabled = isEnabled;
            textBox4.IsEnabled = isEnabled;
            textBox5.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Opens the local help file when it exists, otherwise the product help page through the
        /// default handler.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(Constant.HELPFILE))
            {
                Process.Start(Constant.HELPFILE);
            }
            else
            {
                Process.Start("http://www.previewvendor.example/products/win-preview-handler-ind.php");
            }
        }
    }
}
