/*
 * Provides an ILogWrapper that produces no log output. Each method ignores its argument, reads
 * Debugger.IsAttached and discards the result, so callers can log through it without checking for
 * null.
 */
namespace NullLogging
{
    internal class NullLogger : Desk.Licenses.Contracts.ILogWrapper
    {
        public void Debug(string message)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }

        public void Info(string message)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }

        public void Warn(string message)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }

        public void Warn(System.Exception error)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }

        public void Error(string message)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }

        public void Error(System.Exception error)
        {
            _ = System.Diagnostics.Debugger.IsAttached;
        }
    }
}
