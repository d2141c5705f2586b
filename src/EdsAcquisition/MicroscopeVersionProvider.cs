using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ChemiSemSal.EdsAcquisition
{
    /// <summary>
    /// Basic microscope version provider which checks if microscope is installed (is attainable).
    /// </summary>
    internal static class MicroscopeVersionProvider
    {
        private const string PlatformRepresentativeBinaryName = "libxTInstrument.dll"; // Optimally, this file should be loaded by ChemiSem already.

        /// <summary>
        /// Checked in this order. The environment-variable entries are null when the variables are
        /// not set, and those entries are skipped.
        /// </summary>
        private static readonly List<string> PlatformDirectories = new()
        {
            @"c:\Program Files\RENDARIO\Exe",                                    // Microscope platform installation.
            @"c:\Program Files\Thermo Scientific Microscope\Exe",           // Duplicate for passing testing in the case of renaming the install dir.
            System.Environment.GetEnvironmentVariable("FBT_BINCURRENT"),    // Build environment.
            System.Environment.GetEnvironmentVariable("FBT2_XTBINCURRENT")  // Alternative location in the build environment.
        };
        
        /// <summary>
        /// Tries to get microscope version.
        /// </summary>
        /// <returns>Version instance or null when unavailable.</returns>
        public static System.Version TryGetVersion()
        {
            System.Version? version = null;
            bool versionFound = false;

            // Stops at the first folder that has the binary with a version; later folders are
            // checked only when earlier ones do not.
            foreach (string platformDirectoryPath in PlatformDirectories)
            {
                if (!string.IsNullOrEmpty(platformDirectoryPath))
                {
                    string representativeBinaryPath = Path.Combine(platformDirectoryPath, PlatformRepresentativeBinaryName);
                    System.Version? candidateVersion = TryGetFileVersion(representativeBinaryPath);

                    if (candidateVersion is not null)
                    {
                        // Expected case in the release environment.
                        version = candidateVersion;
                        versionFound = true;
                    }

                    if (versionFound)
                    {
                        break;
                    }
                }
            }

            return version;
        }

        /// <summary>
        /// Try to get file version.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>Version instance, or NULL otherwise.</returns>
        private static System.Version? TryGetFileVersion(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                string? fileVersion = fileVersionInfo.FileVersion;

                if (fileVersion != null)
                {
                    // The numeric version is read, since the version string may be comma separated
                    // or carry a suffix.
                    return new System.Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart,
                        fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
                }
            }

            return null;
        }
    }
}
