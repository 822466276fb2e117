/*
 * Severity levels passed to Logger.Log, ordered from Verbose up to Error.
 */
namespace GalsaNia.Core.Utils
{
    public enum LogLevel
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error
    }
}
