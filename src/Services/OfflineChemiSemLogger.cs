using System;
using ThermoScientific.Microanalysis.gen;

namespace ChemiSemSal.Services
{
    /// <summary>
    /// The sink registered with the vendor's logger service: each vendor message goes on to
    /// LoggingService at its level.
    /// </summary>
    internal class OfflineChemiSemLogger : MaLogger
    {
        public void Log(MaLogLevel level, string message)
        {
            Action<string> log = level switch
            {
                MaLogLevel.MaLogLevel_Debug => LoggingService.Debug,
                MaLogLevel.MaLogLevel_Info => LoggingService.Info,
                MaLogLevel.MaLogLevel_Warning => LoggingService.Warning,
                _ => LoggingService.Error
            };

            log(message);
        }
    }
}
