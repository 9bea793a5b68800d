using System;
using System.Diagnostics;

namespace Certes.Diagnostics.Loggers
{
	/// <summary>
	/// This logger logs to the <a href="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfSystemDiagnosticsDebugClassTopic.asp?frame=true">Debug</a> class.
	/// </summary>
	public sealed class DebugLogger : Logger {
		private string defaultCategory = null;
		/// <summary>
		/// Initializes a new instance of the <see cref="DebugLogger"/> class
		/// with the pattern of "{message}" and buffering in autoFlush mode (Flushes every 10000ms).
		/// </summary>
		public DebugLogger() {
			// Only the message of each event is formatted.
			eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter("{message}");
			// Debug.AutoFlush is a process-wide setting, so turning it off here affects every
			// Debug listener in the process.
			System.Diagnostics.Debug.AutoFlush = false;
			IsBufferingEnabled = true;
			// The interval is in milliseconds, so buffered events are flushed every 10 seconds.
			AutoFlushInterval = 10000;
		}
		/// <summary>
		/// Gets or sets the default category to use for all logged <see cref="Event"/>
		/// instances that have a null <see cref="Event.Category"/> property.
		/// </summary>
		public string DefaultCategory { 
			get { return defaultCategory; } 
			set { 
				if(value != null) { 
					// The value is trimmed, so "  net " is stored as "net", and a value of only
					// whitespace is stored as null.
					value = value.Trim(); 
					if(value.Equals("")) value = null; 
					defaultCategory = value; 
				} 
				else defaultCategory = null;
			} 
		}
		protected override void Write(Event _event) {
			// An event's own category wins over the default; with neither, no category is written.
			if (_event.Category != null) System.Diagnostics.Debug.WriteLine(eventFormatter.Format(_event), _event.Category);
			else if (defaultCategory != null) System.Diagnostics.Debug.WriteLine(eventFormatter.Format(_event), defaultCategory);
			else System.Diagnostics.Debug.WriteLine(eventFormatter.Format(_event));
			System.Diagnostics.Debug.Flush();
		}

		protected override void Write(Event[] events, int length) {
			if (defaultCategory == null) {
				for (int i = 0; i < length; i++) {
					Event e = events[i];
					string category = e.Category;
					if (category != null) System.Diagnostics.Debug.WriteLine(eventFormatter.Format(e), category);
					else System.Diagnostics.Debug.WriteLine(eventFormatter.Format(e));
				}
			}
			else {
				for (int i = 0; i < length; i++) {
					Event e = events[i];
					string category = e.Category;
					System.Diagnostics.Debug.WriteLine(eventFormatter.Format(e), category != null ? category : defaultCategory);
				}

			}
			System.Diagnostics.Debug.Flush();
		}
    }
}
