using System.Collections.Generic;

namespace ChemiSemSal.EdsAcquisition
{
    internal static class SupportedPlatformVersions
    {
        /// <summary>
        /// The key is the platform's major version. A major version not listed here is not
        /// supported at all.
        /// </summary>
        private static readonly Dictionary<int, System.Version> MinimalSupportedVersions = new()
        {
            {23, new System.Version("23.5.0.26445")}, // 23.5
            {27, new System.Version("27.4.3.27628")}, // 27.4 SP3
            {35, new System.Version("35.0.0.25510")}, // 35.0
            {37, new System.Version("37.0.0.28248")}  // Approximation.
        };

        /// <summary>
        /// Try to get the minimal supported version.
        /// </summary>
        /// <param name="microscopeMajorVersion">Microscope major version.</param>
        /// <returns>Version instance, or NULL otherwise.</returns>
        public static System.Version? TryGetMinimalSupportedVersion(int microscopeMajorVersion)
        {
            // Returns null for any major version that is not listed, which tells the caller the
            // platform is unsupported.
            if (MinimalSupportedVersions.TryGetValue(microscopeMajorVersion, out System.Version version))
            {
                return version;
            }
            
            return null;
        }
    }
}
