/*
 * Exercises the loggers themselves: the client's default set-up, file archiving and path patterns,
 * console, trace and debug output, composite flushing, closing during a slow flush, context
 * filtering, exception handlers and formatters, the logger registry and email. Each test gets its
 * own temporary folder, which Dispose deletes. Capture attaches a TextWriterTraceListener to
 * Trace.Listeners for the length of one action and returns what reached it. FlushThread fetches a
 * logger's flushing thread by reflection so a test can check that it ends. Parallel test runs are
 * turned off for the assembly, and tests here swap Console.Out and Trace.Listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Certes.Diagnostics.Exceptions;
using Certes.Diagnostics.Loggers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Certes.Diagnostics.Tests
{
	public class LoggerTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets a folder of its own.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "certes-diag-" + Guid.NewGuid().ToString("N"));

		public LoggerTests() { Directory.CreateDirectory(dir); }

		public void Dispose() { Directory.Delete(dir, true); }

		string PathOf(string name) { return Path.Combine(dir, name); }

		/// <summary>
		/// A missing file reads as empty, so polling loops and assertions need no existence check.
		/// </summary>
		static string Read(string path) { return File.Exists(path) ? File.ReadAllText(path) : ""; }

		/// <summary>The thread that flushes a buffering logger.</summary>
		static Thread FlushThread(Logger logger)
		{
			const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;
			// Reads Logger's non-public flushingThread and then its thread field; if either name
			// does not match, GetField returns null and the next call throws.
			object flusher = typeof(Logger).GetField("flushingThread", any).GetValue(logger);
			return (Thread)flusher.GetType().GetField("thread", any).GetValue(flusher);
		}

		static string Capture(Action<StringWriter> run)
		{
			var text = new StringWriter();
			var listener = new TextWriterTraceListener(text);
			// The listener is removed in finally, so a failing action cannot leave it attached for
			// later tests.
			Trace.Listeners.Add(listener);
			try { run(text); }
			finally { Trace.Listeners.Remove(listener); }
			return text.ToString();
		}

		[Fact]
		public void ClientLoggerSetUpWritesBothInfoEventsAndLeavesNoThread()
		{
			string path = PathOf("AuctionS.log");
			CompositeLogger log = null;
			Thread[] threads = null;
			string traced = Capture(_ =>
			{
				// As 003 DEBUG/Log.cs CreateDefaultLogger, with the default level Info.
				FileLogger flog = Logger.CreateFileLogger(path);
				TraceLogger tlog = Logger.CreateTraceLogger();
				flog.IsArchivingEnabled = true;
				flog.ArchiveDirectoryPath = dir;
				flog.IsBufferingEnabled = false;
				// 100000 bytes is far above the two short lines written, so nothing is archived
				// here.
				flog.MaximumFileSize = 100000;
				log = Logger.CreateCompositeLogger(flog, tlog);
				// Looking the level up by its ToString text must give Info back.
				log.Level = Level.GetLevel(Level.Info.ToString());
				log.Open();
				log.RegisterAs("DefaultLogger");
				// The threads are captured while the loggers are open, so the test can check after
				// Close that both finish.
				threads = new[] { FlushThread(log), FlushThread(tlog) };

				// The first event goes through the registry lookup and the second straight to the
				// composite; both must reach both children.
				Logger.GetLogger("DefaultLogger").Log(Level.Info, "first");
				log.Log(Level.Info, "second");
				log.Close();
			});

			string[] lines = File.ReadAllLines(path);
			Assert.Equal(2, lines.Length);
			// Default file format: date, time with milliseconds and offset, two spaces, [I] for
			// Info, two spaces, then the message.
			Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}[+-]\d\d:\d\d  \[I\]  first$", lines[0]);
			Assert.EndsWith("  [I]  second", lines[1]);
			// The trace output holds just the messages.
			Assert.Equal("first\nsecond\n", traced.Replace("\r", ""));
			Assert.All(threads, t => Assert.True(t.Join(5000)));
			// After Close the name lookup throws, so closing also deregistered the logger.
			Assert.Throws<ApplicationException>(() => Logger.GetLogger("DefaultLogger"));
		}

		[Fact]
		public void FileLoggerArchivesIntoTheArchiveFolderPastMaximumSize()
		{
			string path = PathOf("a.log"), archive = PathOf("old");
			FileLogger f = new FileLogger(path, "{msg}") { IsBufferingEnabled = false, IsArchivingEnabled = true, MaximumFileSize = 1 };
			Assert.Throws<ApplicationException>(() => f.Open()); // archiving without a folder
			f.ArchiveDirectoryPath = archive;
			// The extension is given in upper case but is expected in lower case in the archive
			// name below.
			f.ArchiveFileExtension = ".LOG";
			f.Open();
			string line = new string('x', 1000);
			for (int i = 0; i < 5; i++)
				f.Log(line); // 5010 bytes: under the 5 KB floor of MaximumFileSize
			Assert.Empty(Directory.GetFiles(archive));
			// The sixth 1000-character line takes the file to 6012 bytes and past the floor, so
			// all six lines are archived and "next" starts a fresh file.
			f.Log(line);
			f.Log("next");
			f.Close();

			string archived = Assert.Single(Directory.GetFiles(archive));
			// Archive name: the original file name, a 20-digit stamp, then the extension; the
			// pattern expects / as the path separator.
			Assert.Matches(@"/a\.log\.\d{20}\.log$", archived);
			Assert.Equal(6, File.ReadAllLines(archived).Length);
			Assert.Equal(new[] { "next" }, File.ReadAllLines(path));
		}

		[Fact]
		public void FileLoggerPathIsAPattern()
		{
			// Category and year: one file per category, written through the buffered batch path.
			// A category whose folder cannot be made (a file holds its name) fails alone.
			File.WriteAllText(PathOf("busy"), "");
			// {cat} and {yyyy} in the path are filled in for each event, giving one file per
			// category and year.
			FileLogger f = new FileLogger(Path.Combine(dir, "{cat}", "{yyyy}.log"), "{msg}");
			f.Open();
			f.Log("one", "net");
			// busy already exists as a file, so its folder cannot be made and "lost" is not
			// written; the other categories are still written.
			f.Log("lost", "busy");
			// The characters / : > cannot appear in a folder name and become _, giving a_b_c_.
			f.Log("two", "a/b:c>");
			f.Log("three", "net");
			f.Close();
			string year = DateTime.Now.Year + ".log";
			Assert.Equal(new[] { "one", "three" }, File.ReadAllLines(Path.Combine(dir, "net", year)));
			Assert.Equal(new[] { "two" }, File.ReadAllLines(Path.Combine(dir, "a_b_c_", year)));

			// The event id changes with every event: each one is written on its own.
			FileLogger g = new FileLogger(PathOf("{id}.txt"), "{msg}");
			g.Open();
			g.Log("m1", null, null, "i1");
			g.Log("m2", null, null, "i2");
			g.Close();
			// Each file holds only its own message, ended by \r\n.
			Assert.Equal("m1\r\n", Read(PathOf("i1.txt")));
			Assert.Equal("m2\r\n", Read(PathOf("i2.txt")));
		}

		[Fact]
		public void ConsoleTraceAndDebugLoggersWrite()
		{
			TextWriter console = Console.Out;
			var output = new StringWriter();
			// Console output is redirected and restored in finally, so a failing assertion cannot
			// leave it redirected.
			Console.SetOut(output);
			try
			{
				ConsoleLogger c = Logger.CreateConsoleLogger("{ln}:{msg}");
				c.Log(Level.Warning, "hot");
				// This logger is expected to write without an Open call.
				c.Close();
			}
			finally { Console.SetOut(console); }
			Assert.Equal("Warning:hot" + Environment.NewLine, output.ToString());

			string traced = Capture(_ =>
			{
				TraceLogger t = Logger.CreateTraceLogger();
				t.Open();
				t.Log("a", "net");
				t.Log("b");
				t.Close();
				// The default category is trimmed and then used as the prefix for events that have
				// no category of their own.
				t.DefaultCategory = " def ";
				t.Open();
				t.Log("c");
				t.Close();
				DebugLogger d = Logger.CreateDebugLogger();
				d.Open();
				d.Log("x");
				d.Close();
				d.DefaultCategory = "dbg";
				d.Open();
				d.Log("y");
				d.Log("z", "cat");
				d.Close();
			});
			// Trace lines get "category: " when there is a category, and an event's own category
			// wins over the default.
			Assert.Equal("net: a\nb\ndef: c\nx\ndbg: y\ncat: z\n", traced.Replace("\r", ""));
		}

		[Fact]
		public void CompositeLoggerFlushesToEveryChildOnTheTimerAndOnClose()
		{
			string p1 = PathOf("1.log"), p2 = PathOf("2.log");
			var c = new CompositeLogger(new FileLogger(p1, "{msg}") { IsBufferingEnabled = false },
				new FileLogger(p2, "{msg}") { IsBufferingEnabled = false });
			// One-second flush timer; the composite buffers while its children write straight
			// through.
			c.AutoFlushInterval = 1000;
			c.Open();
			Thread flusher = FlushThread(c);
			// As a background thread, it cannot keep the process alive.
			Assert.True(flusher.IsBackground);
			c.Log("timed");
			Assert.Equal("", Read(p1)); // still buffered
			// Polls up to 100 times at 50 ms, five seconds in all, for the timer flush to reach
			// the second file.
			for (int i = 0; i < 100 && Read(p2) == ""; i++)
				Thread.Sleep(50);
			// By the time the second child has the event, the first child must have it too.
			Assert.Equal("timed\r\n", Read(p1));
			Assert.Equal("timed\r\n", Read(p2));

			c.Log("closing");
			// Close writes what is still buffered, closes every child and ends the flush thread.
			c.Close();
			Assert.Equal("timed\r\nclosing\r\n", Read(p1));
			Assert.Equal("timed\r\nclosing\r\n", Read(p2));
			Assert.All(c.Children, child => Assert.False(child.IsOpen));
			Assert.True(flusher.Join(5000));

			// Without buffering, the children get each event at once, also an exception flushed on its own.
			string p3 = PathOf("3.log");
			var now = new CompositeLogger(new FileLogger(p3, "{msg}") { IsBufferingEnabled = false })
				{ IsBufferingEnabled = false, IsExceptionAutoFlushEnabled = true };
			now.Open();
			now.Log(new InvalidOperationException("now"));
			now.Close();
			// The exception is written starting with its type name and message.
			Assert.StartsWith("System.InvalidOperationException: now", Read(p3));
		}

		/// <summary>A buffering logger whose writes take long, so a flush holds the logger across a tick.</summary>
		sealed class SlowLogger : Logger
		{
			/// <summary>
			/// Each write takes 600 ms, so a flush started shortly before the 1000 ms tick is still
			/// running when the tick fires.
			/// </summary>
			protected override void Write(Event _event) { Thread.Sleep(600); }
		}

		[Fact]
		public void CloseQueuedBeforeAFlushTickAlwaysReturns()
		{
			var closers = new Thread[5];
			for (int i = 0; i < closers.Length; i++)
			{
				var slow = new SlowLogger { IsBufferingEnabled = true, AutoFlushInterval = 1000, EventFormatter = new EventFormatters.XMLEventFormatter() };
				slow.Open();
				slow.Log("x");
				// Timeline for each logger: event at 0, flush started at about 600 ms and still
				// writing past the 1000 ms tick, Close at about 700 ms while both the flush and
				// the timer need the logger.
				closers[i] = new Thread(() =>
				{
					Thread.Sleep(600);
					new Thread(slow.Flush).Start();   // holds the logger until after the tick
					Thread.Sleep(100);
					slow.Close();
				}) { IsBackground = true };
				closers[i].Start();
			}
			// Counts closers still running after up to 10 s each; zero means every Close returned.
			Assert.Equal(0, Array.FindAll(closers, t => !t.Join(10000)).Length);
		}

		[Fact]
		public void ApplicationNameFilterReadsTheContextTheLoggerAttaches()
		{
			// The filter is built from the current context's application name, which the logger
			// attaches to each event.
			string own = Context.CurrentContext.ApplicationName, path = PathOf("app.log");
			FileLogger f = new FileLogger(path, "{msg}") { IsBufferingEnabled = false, IsContextEnabled = true };
			f.Filter = new Filters.ApplicationNameFilter(own);
			f.Open();
			f.Log("own");
			// Replacing the filter on an open logger applies to the next event, so "other" is
			// dropped.
			f.Filter = new Filters.ApplicationNameFilter(own + "-other");
			f.Log("other");
			f.Close();
			Assert.Equal("own\r\n", Read(path));
		}

		[Fact]
		public void StreamExceptionHandlerWritesTheFailureAsXml()
		{
			var stream = new MemoryStream();
			// The file path is a folder, so every write fails.
			FileLogger f = new FileLogger(dir, "{msg}") { IsBufferingEnabled = false };
			// The failed write reaches this handler, and Log itself does not throw.
			f.ExceptionHandler = new StreamExceptionHandler(stream);
			f.Open();
			f.Log("boom");
			f.Close();

			// Parsed from a new stream over the bytes, because the handler's stream has been
			// written to its end.
			XElement root = XDocument.Load(new MemoryStream(stream.ToArray())).Root;
			Assert.Equal("exceptions", root.Name.LocalName);
			XElement failure = Assert.Single(root.Elements("exception"));
			Assert.EndsWith("Exception", (string)failure.Attribute("type"));
			Assert.Equal("boom", failure.Element("event").Element("message").Value);
			Assert.Equal(typeof(FileLogger).FullName, (string)failure.Element("logger").Attribute("type"));
			// The exception text names the folder path that could not be opened as a file.
			Assert.Contains(dir, failure.Element("text").Value);
			Assert.NotEqual("", failure.Element("trace").Value);
		}

		[Fact]
		public void ExceptionFormatterWritesAnUnthrownExceptionWithAndWithoutIndentation()
		{
			// The exception is never thrown, so it has no stack trace and trace is expected empty.
			var failure = new LoggerException(new ConsoleLogger(), null, new InvalidOperationException("a < b"));
			foreach (bool indented in new[] { false, true })
			{
				// HeadsDownCamel with no separator gives lower-case names such as logger and text,
				// which the Element lookups rely on.
				var formatter = new XMLExceptionFormatter(new XML.XMLFormatOptions(XML.Case.HeadsDownCamel, XML.Separator.None, indented));
				XElement root = XElement.Parse(formatter.Format(failure));
				Assert.Equal(typeof(ConsoleLogger).FullName, (string)root.Element("logger").Attribute("type"));
				// The parser unescapes the element value, so a < b comes back as written.
				Assert.Equal("a < b", root.Element("text").Value);
				Assert.Equal("", root.Element("trace").Value);
			}
		}

		[Fact]
		public void RegistryRegistersLooksUpDeregistersAndCloses()
		{
			ConsoleLogger a = Logger.CreateConsoleLogger(), b = Logger.CreateConsoleLogger();
			// RegisterAs also opens the logger.
			a.RegisterAs("RegTest");
			Assert.True(a.IsOpen);
			// Names match trimmed and case-insensitively, and a second logger under an existing
			// name is refused.
			Assert.Same(a, Logger.GetLogger(" regtest "));
			Assert.Throws<ApplicationException>(() => Logger.AddLogger("REGTEST", b));
			a.Deregister();
			Assert.Throws<ApplicationException>(() => Logger.GetLogger("RegTest"));

			// A separate registry, which leaves the default one untouched.
			var registry = new LoggerRegistry();
			a.RegisterAs("x", registry);
			b.RegisterAs("w", registry);
			// LoggerNames comes back sorted, w before x.
			Assert.Equal(new[] { "w", "x" }, registry.LoggerNames);
			// Closing the registry closes its loggers and empties it.
			registry.Close();
			Assert.False(a.IsOpen || b.IsOpen);
			Assert.Empty(registry.Loggers);
		}

		[Fact]
		public void EmailLoggerSendsThroughSmtp()
		{
			// Serves two connections, one for each mail sent below.
			var smtp = new SmtpListener(2);
			try
			{
				// A pattern set before any template is taken by the template set later.
				var bare = new EmailLogger { EventFormatter = new EventFormatters.PatternEventFormatter("{msg}") };
				bare.DefaultEmailTemplate = new EmailTemplate("a@example.com", "b@example.com", null, null, null, "x");
				Assert.Equal("{msg}", bare.DefaultEmailTemplate.Body);

				// The Warning event goes to this default recipient; the Exception event goes
				// through the template selected by the level filter.
				var mail = new EmailLogger("127.0.0.1", "log@example.com", "ops@example.com");
				// The recipient is a pattern, so category dev in the event decides the address.
				mail.AddEmailTemplate(new EmailTemplate("log@example.com", "{cat}@example.com", null, null, "down", "{msg}"),
					new Filters.LevelFilter(Level.Exception));
				mail.Open();
				mail.Log(Level.Warning, "Disk full", new[] { "sda", "sdb" });
				mail.Log(Level.Exception, "Host down", "dev");
				mail.Close();
			}
			finally { smtp.Dispose(); }

			Assert.Equal(2, smtp.Messages.Count);
			Assert.Contains("To: <ops@example.com>", smtp.Messages[0]);
			// Default subject: the level in upper case in brackets, then the message; a Warning is
			// sent with high importance.
			Assert.Contains("Subject: [WARNING] Disk full ", smtp.Messages[0]);
			Assert.Contains("Importance: high", smtp.Messages[0]);
			// Body: the message, then each data item on its own line after "- ".
			Assert.EndsWith("\nDisk full\n- sda\n- sdb\n", smtp.Messages[0]);
			Assert.Contains("To: <dev@example.com>", smtp.Messages[1]);
			Assert.Contains("Subject: down", smtp.Messages[1]);
		}
	}
}
