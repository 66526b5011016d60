using System;
using System.Collections.Generic;
using caltevia.Common.Core.Logging;

namespace caltevia.Common.AddInExpress.Tests
{
    /// <summary>
    /// Keeps what the library logs, so that a test can read it.
    /// </summary>
    internal sealed class RecordingLog : ILogWrapper
    {
        public List<string> Debugs { get; } = new List<string>();

        public List<Exception> Errors { get; } = new List<Exception>();

        public void Debug(string messageTemplate, params object[] values) => Debugs.Add(messageTemplate);

        public void Error(Exception exception) => Errors.Add(exception);

        public void Error(Exception exception, string message) => Errors.Add(exception);
    }
}
