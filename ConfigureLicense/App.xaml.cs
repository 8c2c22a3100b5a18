/*
 * Application class for the license configuration program, with no added behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ConfigureLicense
{
    public partial class App : System.Windows.Application
    {
        public App()
        {
        }
    }
}
