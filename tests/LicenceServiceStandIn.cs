using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// Runs stubs/LicenceService at the port of the ServiceURL setting and keeps what it prints.
    /// </summary>
    public sealed class LicenceServiceStandIn : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();
        private readonly Thread reader;

        public LicenceServiceStandIn()
        {
            string port = new Uri(ConfigurationManager.AppSettings["ServiceURL"]).Port.ToString();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenceService.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            process = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, (mono ? exe + " " : "") + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Its first line says that it listens.
            output.AppendLine(process.StandardOutput.ReadLine());
            reader = new Thread(() => output.Append(process.StandardOutput.ReadToEnd()));
            reader.Start();
        }

        /// <summary>What it printed; whole once it is disposed.</summary>
        public string Output
        {
            get { return output.ToString(); }
        }

        public void Dispose()
        {
            process.Kill();
            reader.Join();
        }
    }
}
