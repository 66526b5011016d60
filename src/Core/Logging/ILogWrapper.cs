using System;

namespace caltevia.Common.Core.Logging
{
    /// <summary>
    /// A wrapper class for logging backends.
    /// </summary>
    public interface ILogWrapper
    {
        /// <summary>
        /// The placeholders in braces are filled with the values in their order.
        /// </summary>
        void Debug(string messageTemplate, params object[] values);

        void Error(Exception exception);

        void Error(Exception exception, string message);
    }
}
