namespace Certes.Diagnostics.Loggers {
    /// <summary>
    /// Acts as a logger consisting of other loggers.
    /// </summary>
    public sealed class CompositeLogger : Logger {
        /// <remarks>
        /// Instance of EmptyEventFormatter class is used for "compositeLoggerEventFormatter".
        /// </remarks>
        private sealed class EmptyEventFormatter : EventFormatter {
            /// <summary>
            /// Every event formats to this one shared string, because the composite logger writes
            /// no text of its own.
            /// </summary>
            private const string BLANK_STRING = "";
            /// <summary>
            /// Formats the specified event logger into an event.
            /// </summary>
            /// <param name="_event">The event to be formatted.</param>
            /// <returns>
            /// Returns an empty string.
            /// </returns>
            public override string Format(Event _event) {
                // The child loggers do their own formatting, so the composite always returns an
                // empty string whatever the event holds.
                return BLANK_STRING;
            }
            /// <summary>
            /// Gets the string that should be used as the header of an event list.
            /// </summary>
            /// <returns>
            /// A return values of null indicates that no header is used.
            /// </returns>
            public override string GetEventListHeader() {
                // Null means no header is written around an event list, rather than an empty
                // header line.
                return null;
            }
            /// <summary>
            /// Gets the string that should be used as the footer of an event list.
            /// </summary>
            /// <returns>
            /// A return values of null indicates that no footer is used.
            /// </returns>
            public override string GetEventListFooter() {
                // Null means no footer is written around an event list, rather than an empty
                // footer line.
                return null;
            }
        }

        /// <summary>
        /// One static instance is shared by every composite logger. This works because the
        /// formatter keeps no state.
        /// </summary>
        private static EventFormatter compositeLoggerEventFormatter = new EmptyEventFormatter();


        /// <overloads>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class with empty initial loggers.
        /// </summary>
        public CompositeLogger() {
            // These defaults must match the ones set by the array constructor, so both ways of
            // building a composite behave the same.
            Level = Level.All;
            IsBufferingEnabled = true;
            // The interval is in milliseconds, so buffered events are flushed every 15 seconds.
            AutoFlushInterval = 15000;
            // Assigning the field directly uses the shared empty formatter for this instance.
            eventFormatter = compositeLoggerEventFormatter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        public CompositeLogger(Logger logger1) : this(new Logger[] { logger1 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2) : this(new Logger[] { logger1, logger2 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3) : this(new Logger[] { logger1, logger2, logger3 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4) : this(new Logger[] { logger1, logger2, logger3, logger4 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        /// <param name="logger6">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5, Logger logger6) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5, logger6 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        /// <param name="logger6">Specified logger.</param>
        /// <param name="logger7">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5, Logger logger6, Logger logger7) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5, logger6, logger7 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        /// <param name="logger6">Specified logger.</param>
        /// <param name="logger7">Specified logger.</param>
        /// <param name="logger8">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5, Logger logger6, Logger logger7, Logger logger8) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5, logger6, logger7, logger8 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        /// <param name="logger6">Specified logger.</param>
        /// <param name="logger7">Specified logger.</param>
        /// <param name="logger8">Specified logger.</param>
        /// <param name="logger9">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5, Logger logger6, Logger logger7, Logger logger8, Logger logger9) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5, logger6, logger7, logger8, logger9 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="logger1">Specified logger.</param>
        /// <param name="logger2">Specified logger.</param>
        /// <param name="logger3">Specified logger.</param>
        /// <param name="logger4">Specified logger.</param>
        /// <param name="logger5">Specified logger.</param>
        /// <param name="logger6">Specified logger.</param>
        /// <param name="logger7">Specified logger.</param>
        /// <param name="logger8">Specified logger.</param>
        /// <param name="logger9">Specified logger.</param>
        /// <param name="logger10">Specified logger.</param>
        public CompositeLogger(Logger logger1, Logger logger2, Logger logger3, Logger logger4, Logger logger5, Logger logger6, Logger logger7, Logger logger8, Logger logger9, Logger logger10) : this(new Logger[] { logger1, logger2, logger3, logger4, logger5, logger6, logger7, logger8, logger9, logger10 }) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeLogger"/> class.
        /// </summary>
        /// <param name="children">Specified loggers.</param>
        public CompositeLogger(Logger[] children) {
            // A null array is treated as having no children, so the composite is still built and
            // just starts empty.
            if (children == null) {
                children = new Logger[0];
            }

            // Children are added in array order, which is the order the fixed-count overloads pass
            // them in.
            foreach (Logger child in children) {
                // Null entries are skipped without error, so any of the fixed-count overloads may
                // be passed nulls.
                if (child != null) {
                    AddChild(child);
                }
            }
            // The defaults are applied after the children are added, and they are the same as in
            // the parameterless constructor.
            Level = Level.All;
            IsBufferingEnabled = true;
            // The interval is in milliseconds, so buffered events are flushed every 15 seconds.
            AutoFlushInterval = 15000;
            eventFormatter = compositeLoggerEventFormatter;
        }
        /// <summary>
        /// Logs the specified event.
        /// </summary>
        /// <param name="_event">The event to be logged.</param>
        protected override void Write(Event _event) { }
        /// <summary>
        /// Logs the specified events.
        /// </summary>
        /// <remarks>
        /// <para>This provides the subclass with a chance to optimize logging of event arrays.</para>
        /// </remarks>
        /// <param name="_length">The number of valid elements in <paramref name="_events"/>.</param>
        /// <param name="_events">The events to be logged.</param>
        protected override void Write(Event[] _events, int _length) { }
    }
}
