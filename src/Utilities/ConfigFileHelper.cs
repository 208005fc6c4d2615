/*
 * Stores app settings encrypted with machine-scoped DPAPI and Base64, and reads them back through
 * an indexer that decrypts on read. A value that fails to decode or decrypt is returned as stored,
 * so plain and encrypted settings can coexist in one file; EncryptAllAppSettings relies on this to
 * convert every setting in place.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace ZenroMex.Utilities
{
    public static class StringExtensions
    {
        public static SecureString ToSecureString(this string s)
        {
            if (s == null) return null;
            SecureString securePassword = new SecureString();
            foreach (char c in s)
            {
                securePassword.AppendChar(c);
            }
            return securePassword;
        }

        public static string Encrypt(this string s)
        {
            // LocalMachine scope lets any account on this machine decrypt the value, but not
            // another machine; the text is UTF-16 encoded before protecting.
            byte[] byteString = ProtectedData.Protect(Encoding.Unicode.GetBytes(s), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(byteString);
        }
        public static string Decrypt(this string s)
        {
            byte[] byteString  =  ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.LocalMachine);
            return Encoding.Unicode.GetString(byteString);
        }
    }
    public class EncryptedConfigData
    {
        /// <summary>get or sets a key from the applications App.Config file</summary>
        /// <param name="name">the app setting name</param>
        public string this[string name]
        {
            get
            {
                string item = ConfigurationManager.AppSettings[name];
                if (item == null) return null;
                try
                {
                    return item.Decrypt();
                }
                catch (Exception)
                {
                    // Plain text that is not Base64 or not DPAPI data ends up here and is returned
                    // unchanged.
                    return item;
                }
            }
            set
            {
                var newValue = value.Encrypt();
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                
                    config.AppSettings.Settings[name].Value = newValue;
                    config.Save(ConfigurationSaveMode.Modified);
                
                // Drops the cached section so the next read sees the saved value.
                ConfigurationManager.RefreshSection("appSettings");
               
            }
        }
        public void EncryptAllAppSettings()
        {
            
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (KeyValueConfigurationElement setting in config.AppSettings.Settings)
            {
                var name = setting.Key;
                // Reading yields plaintext whether the setting was stored encrypted or not, so
                // writing it back leaves each setting encrypted exactly once.
                this[name] = this[name];
            }
        }
    }
}
