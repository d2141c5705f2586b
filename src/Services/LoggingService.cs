namespace ChemiSemSal.Services
{
    /// <summary>
    /// Hands the library's messages to the logger that the library's caller sets; with none set,
    /// messages are dropped.
    /// </summary>
    public static class LoggingService
    {
        private static volatile ILogger? _logger;

        public static ILogger? Logger
        {
            get => _logger;
            set => _logger = value;
        }

        public static void Debug(string message) => _logger?.Debug(message);
        public static void Info(string message) => _logger?.Info(message);
        public static void Warning(string message) => _logger?.Warning(message);
        public static void Error(string message) => _logger?.Error(message);
    }
}
