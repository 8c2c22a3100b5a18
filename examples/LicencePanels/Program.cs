using System;
using System.Windows;
using System.Windows.Controls;
using ConfigureLicense;

namespace LicencePanels
{
    /// <summary>
    /// Example: a window that hosts the RegisterProduct and UnRegisterProduct panels and closes
    /// when either raises its Completed event.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            Application app = new Application();
            // The panels are made once the dispatcher runs, so that they capture its context.
            app.Startup += delegate
            {
                RegisterProduct register = new RegisterProduct();
                UnRegisterProduct unregister = new UnRegisterProduct();
                StackPanel panels = new StackPanel();
                panels.Children.Add(register);
                panels.Children.Add(unregister);
                Window window = new Window { Title = "Licence panels", Content = panels, SizeToContent = SizeToContent.WidthAndHeight };
                register.RegisterCompleted += delegate { window.Close(); };
                unregister.UnRegisterCompleted += delegate { window.Close(); };
                window.Show();
            };
            app.Run();
        }
    }
}
