using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace caltevia.Common.Core.Logging
{
    /// <summary>
    /// The log the library's classes use where none is handed in. A host can set its own; by
    /// default it writes through System.Diagnostics.Trace.
    /// </summary>
    public static class CommonLibraryLogProvider
    {
        public static ILogWrapper Current { get; set; } = new TraceLogWrapper();

        private sealed class TraceLogWrapper : ILogWrapper
        {
            private static readonly Regex Placeholder = new Regex(@"\{[^{}]+\}");

            public void Debug(string messageTemplate, params object[] values)
            {
                var index = 0;
                var message = Placeholder.Replace(messageTemplate, match => index < values.Length ? Convert.ToString(values[index++]) : match.Value);

                Trace.WriteLine(message, "Debug");
            }

            public void Error(Exception exception)
            {
                Trace.TraceError(exception.ToString());
            }

            public void Error(Exception exception, string message)
            {
                Trace.TraceError($"{message} {exception}");
            }
        }
    }
}
