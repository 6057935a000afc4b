/*
 * Logging abstraction with debug, info, warn and error levels; warnings and errors take either a
 * text message or an exception.
 */
namespace Desk.Licenses.Contracts
{
    using System;

    public interface ILogWrapper
    {
        #region Methods

        void Debug(String message);

        void Error(String message);

        void Error(Exception error);

        void Info(String message);

        void Warn(String message);

        void Warn(Exception error);

        #endregion Methods
    }
}
