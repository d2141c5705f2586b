// Stand-in for the vendor's Microanalysis COM library (ThermoScientific.Microanalysis.gen), which is
// not available here: its logger service, its runtime and its licence check. The licence check
// always refuses: there is no licence server here.
using System;
using System.Collections.Generic;

namespace ThermoScientific.Microanalysis.gen
{
    public enum MaLogLevel
    {
        MaLogLevel_Debug,
        MaLogLevel_Info,
        MaLogLevel_Warning,
        MaLogLevel_Error
    }

    /// <summary>A sink for the runtime's log messages, registered with the logger service.</summary>
    public interface MaLogger
    {
        void Log(MaLogLevel level, string message);
    }

    public interface LoggerService
    {
        void RegisterLogger(MaLogger logger);
        void UnregisterLogger(MaLogger logger);
    }

    /// <summary>The registered loggers are shared by the whole process, as the runtime's are.</summary>
    public class LoggerServiceClass : LoggerService
    {
        private static readonly List<MaLogger> Loggers = new();

        public void RegisterLogger(MaLogger logger)
        {
            lock (Loggers) Loggers.Add(logger);
        }

        public void UnregisterLogger(MaLogger logger)
        {
            lock (Loggers) Loggers.Remove(logger);
        }

        internal static void Report(MaLogLevel level, string message)
        {
            MaLogger[] loggers;
            lock (Loggers) loggers = Loggers.ToArray();

            foreach (MaLogger logger in loggers)
            {
                logger.Log(level, message);
            }
        }
    }

    public interface IRuntime
    {
    }

    /// <summary>Plain stand-in: the engines here need no runtime state.</summary>
    public class RuntimeClass : IRuntime
    {
    }

    public static class AdvancedChemiSemLicense
    {
        /// <summary>Always refuses: no licence can be had here.</summary>
        public static void Enable()
        {
            throw new InvalidOperationException("The Advanced ChemiSem licence is not available.");
        }
    }
}
