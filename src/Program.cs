/*
 * Starts Bootstrapper.exe from the running executable's folder under the account stored in the
 * config file, passing the stored application name as its arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using ZenroMex.Utilities;

namespace ZenroMex
{
    class Program
    {
        static void Main(string[] args)
        {
            string ExePath = Path.Combine(Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]), "Bootstrapper.exe");
            var cfg = new EncryptedConfigData();
            // UseShellExecute must be false when UserName and Password are set, and CreateNoWindow
            // keeps the child from opening a console.
            Process.Start(new ProcessStartInfo() { FileName = ExePath, Arguments = cfg["TWApplicationName"], UserName = cfg["UserName"], Password = cfg["Password"].ToSecureString(), CreateNoWindow = true, UseShellExecute = false });
        }
    }
}
