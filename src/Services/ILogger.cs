/*
 * Logger with one method per severity level, debug, info, warning and error, each taking a message
 * string.
 */
namespace ChemiSemSal.Services;

public interface ILogger
{
    void Debug  (string message);
    void Info   (string message);
    void Warning(string message);
    void Error  (string message);
}
