using System;
using Microsoft.Win32;

namespace ChemiSemSal.Utilities
{
    internal static class RegistryHelper
    {
        /// <summary>
        /// Reads a value under HKEY_LOCAL_MACHINE; null when the key or the value is missing or
        /// cannot be read.
        /// </summary>
        public static object? TryGetRegistryValue(string key, string valueName)
        {
            try
            {
                using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(key);
                return registryKey?.GetValue(valueName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
