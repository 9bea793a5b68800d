using System;

namespace Certes.Diagnostics.Loggers{
    /// <summary>
    /// Provides an implementation of a logger that logs to the stdout.
    /// </summary>
    public class ConsoleLogger : Logger {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleLogger"/> class that
        /// uses the pattern <code>{timestamp}  {message}</code>
        /// </summary>
        public ConsoleLogger() {
            // Each event is printed as its timestamp, two spaces, then its message.
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter("{ts}  {msg}");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleLogger"/> class.
        /// </summary>
        /// <param name="_pattern">The <see cref="Diagnostics.EventFormatters.PatternEventFormatter.Pattern"/> associated with the underlying event formatter</param>
        public ConsoleLogger(string _pattern) {
            // A null pattern is rejected before any formatter is built.
            if (_pattern == null) throw new ArgumentNullException();
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(_pattern);
            // This constructor opens the logger at once, while the parameterless constructor does
            // not call Open.
            Open();
        }

        protected override void Write(Event _event) {
            // Each event is printed on a line of its own.
            Console.WriteLine(eventFormatter.Format(_event));
        }
    }
}
