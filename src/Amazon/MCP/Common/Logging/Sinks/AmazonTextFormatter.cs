/*
 * Formats log events as text through an output template.
 */
using System;
using System.IO;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace Amazon.MCP.Common.Logging.Sinks
{
    /// <summary>
    /// Passes each event straight to Serilog's MessageTemplateTextFormatter, built from the given
    /// template and format provider.
    /// </summary>
    public class AmazonTextFormatter : ITextFormatter
    {
        private readonly MessageTemplateTextFormatter _formatter;

        public AmazonTextFormatter(string outputTemplate, IFormatProvider formatProvider)
        {
            // Built once and reused for every event.
            _formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
        }

        public void Format(LogEvent logEvent, TextWriter output)
        {
            _formatter.Format(logEvent, output);
        }
    }
}
