/*
 * Decides once, by reading the registry, whether a specific installation is present. The
 * configurations key names the active configuration, and that configuration's subkey holds an
 * expanded proto string; the string is split on underscores and checked for a fixed token. A
 * missing or empty value at either step is logged and yields false. The answer is cached in a
 * static property on first use, so later registry changes are not seen.
 */
using System.Linq;
using ChemiSemSal.Services;
using ChemiSemSal.Utilities;

namespace ChemiSemSal.EdsAcquisition
{
    internal static class ChemiSemInstallation
    {
        private const string ConfigurationsKey = @"SOFTWARE\RENDARIO\SystemControl\configurations";
        private const string ActiveConfigurationValueName = "ActiveConfiguration";
        private const string ProtoStringValueName = "ProtoString Expanded";
        private const string ChemiSemProtoString = "colorsem2";

        private static bool GetIsChemiSemInstalled()
        {
            // Check the active registry configuration.
            string activeConfiguration = TryGetActiveConfiguration();

            // A null or empty name stops the check before any subkey path is built from it.
            if (string.IsNullOrEmpty(activeConfiguration))
            {
                LoggingService.Debug("Active configuration was not found in registry.");
                return false;
            }

            string protoString = TryGetProtoString(activeConfiguration);
            
            if (string.IsNullOrEmpty(protoString))
            {
                LoggingService.Debug("Protostring was not found in registry.");
                return false;
            }
            
            // Each underscore-separated part is lowercased and must equal the constant exactly; a
            // part that merely contains the token does not match.
            return protoString
                .Split('_')
                .Select(item => item.ToLower())
                .ToList()
                .Contains(ChemiSemProtoString);
        }

        private static string TryGetActiveConfiguration()
        {
            return RegistryHelper.TryGetRegistryValue(
                ConfigurationsKey,
                ActiveConfigurationValueName) as string;
        }

        private static string TryGetProtoString(string activeConfiguration)
        {
            return RegistryHelper.TryGetRegistryValue(
                $@"{ConfigurationsKey}\{activeConfiguration}",
                ProtoStringValueName) as string;
        }
        
        public static bool IsChemiSemInstalled { get; } = GetIsChemiSemInstalled();
    }
}
