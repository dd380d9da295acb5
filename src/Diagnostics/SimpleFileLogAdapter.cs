/*
 * Plugs a file logger into Common.Logging. The adapter opens one UTF-8 StreamWriter on the
 * configured file in append mode and hands that same writer to every SimpleFileLog it creates.
 * Each logger formats a line through the base class, then writes and flushes it while holding a
 * lock on the shared writer. As a result, lines from different loggers and threads never
 * interleave, and each line reaches the file as soon as it is logged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Common.Logging;
using Common.Logging.Configuration;
using Common.Logging.Simple;

namespace Dalnerix.SSO.Client.Diagnostics
{
    [Obfuscation(Exclude = true)]
    public class SimpleFileLogAdapter : AbstractSimpleLoggerFactoryAdapter
    {
        private readonly StreamWriter _streamWriter;

        public SimpleFileLogAdapter(NameValueCollection properties)
            : base(properties)
        {
            // Only the first "fileName" value is used; a missing, null or empty first value throws
            // ArgumentNullException before any file is opened.
            string[] values = properties.GetValues("fileName");

            if (values == null || values.Length == 0 || string.IsNullOrEmpty(values[0]))
                throw new ArgumentNullException("fileName");

            _streamWriter = new StreamWriter(values[0], true, Encoding.UTF8);
        }

        public SimpleFileLogAdapter(LogLevel level, bool showDateTime, bool showLogName, bool showLevel, string dateTimeFormat, string fileName)
            : base(level, showDateTime, showLogName, showLevel, dateTimeFormat)
        {
            _streamWriter = new StreamWriter(fileName, true, Encoding.UTF8);
        }

        protected override ILog CreateLogger(string name, LogLevel level, bool showLevel, bool showDateTime, bool showLogName, string dateTimeFormat)
        {
            return new SimpleFileLog(name, level, showLevel, showDateTime, showLogName, dateTimeFormat, _streamWriter);
        }
    }

    [Obfuscation(Exclude = true)]
    internal class SimpleFileLog : AbstractSimpleLogger
    {
        private readonly StreamWriter _streamWriter;

        public SimpleFileLog(string logName, LogLevel logLevel, bool showlevel, bool showDateTime, bool showLogName, string dateTimeFormat, StreamWriter streamWriter)
            : base(logName, logLevel, showlevel, showDateTime, showLogName, dateTimeFormat)
        {
            _streamWriter = streamWriter;
        }

        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            // The lock is taken on the writer shared by all loggers of the adapter, not on this
            // logger.
            lock (_streamWriter)
            {
                StringBuilder sb = new StringBuilder();
                FormatOutput(sb, level, message, exception);
                _streamWriter.WriteLine(sb.ToString());
                _streamWriter.Flush();
            }
        }
    }
}
