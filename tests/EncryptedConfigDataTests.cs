/*
 * Tests reading, writing and bulk encryption of app settings through EncryptedConfigData, plus a
 * run of the built executable. Stored values are checked by reopening the configuration file and
 * decrypting them with the Decrypt extension.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using ZenroMex.Utilities;

namespace ZenroMex.Tests
{
    // Under Mono, reads after a set in the same process return the cached value, so what was
    // stored is checked in the file itself.
    public class EncryptedConfigDataTests
    {
        /// <summary>
        /// Opens the configuration afresh on each call, so assertions see what reached the file.
        /// </summary>
        static KeyValueConfigurationCollection Stored() =>
            ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;

        [Fact]
        public void ReadGivesTheValueAndNullForAnAbsentKey()
        {
            var cfg = new EncryptedConfigData();
            Assert.Equal("TestApp", cfg["TWApplicationName"]);
            Assert.Null(cfg["Missing"]);
        }

        [Fact]
        public void StoreWritesTheValueEncrypted()
        {
            new EncryptedConfigData()["Password"] = "secret";
            string stored = Stored()["Password"].Value;
            Assert.NotEqual("secret", stored);
            Assert.Equal("secret", stored.Decrypt());
        }

        [Fact]
        public void EncryptAllStoresEveryValueEncrypted()
        {
            var cfg = new EncryptedConfigData();
            string[] keys = Stored().AllKeys;
            // Values are captured before encryption; afterwards each stored value must decrypt to
            // the same value, key by key in the same order.
            var held = keys.Select(k => cfg[k]).ToArray();
            cfg.EncryptAllAppSettings();
            var stored = Stored();
            Assert.Equal(held, keys.Select(k => stored[k].Value.Decrypt()));
        }

        [Fact]
        public void StartRunsBootstrapperWithTheApplicationName()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenroMex.exe");
            // The application name is written already encrypted, so seeing "StartApp" in the
            // output shows the executable decrypted it.
            File.WriteAllText(exe + ".config", "<configuration><appSettings><add key=\"TWApplicationName\" value=\"" + "StartApp".Encrypt()
                + "\" /><add key=\"UserName\" value=\"" + Environment.UserName + "\" /></appSettings></configuration>");
            // Output redirection requires UseShellExecute to be false, and ReadToEnd waits until
            // the process closes its output.
            using (var process = Process.Start(new ProcessStartInfo(exe) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                Assert.Contains("Bootstrapper StartApp as ", process.StandardOutput.ReadToEnd());
            }
        }
    }
}
