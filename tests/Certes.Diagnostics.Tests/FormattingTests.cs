/*
 * Checks the formatting side of the diagnostics library: level ordering and lookup, filters,
 * pattern and zone tokens, context properties, and the flat, tree and XML formatters for data and
 * events. Each test builds its objects directly and compares their output with exact strings, so
 * the expected text also documents each format. A fixed timestamp gives repeatable date and time
 * output. Custom levels get distinct priorities and names, because repeating either one is
 * refused.
 */
using System;
using System.Collections;
using System.IO;
using Certes.Diagnostics.DataFormatters;
using Certes.Diagnostics.EventFormatters;
using Certes.Diagnostics.Filters;
using Certes.Diagnostics.Loggers;
using Certes.Diagnostics.XML;
using Xunit;

namespace Certes.Diagnostics.Tests
{
	public class FormattingTests
	{
		/// <summary>
		/// The 89 milliseconds show up as the .089 fraction in the pattern test's time token.
		/// </summary>
		static readonly DateTime When = new DateTime(2020, 3, 4, 5, 6, 7, 89);

		[Fact]
		public void LevelsOrderLookUpAndGateALogger()
		{
			// Levels compare by priority; these chains pin the relative order of the predefined
			// levels.
			Assert.True(Level.All < Level.Debug && Level.Debug < Level.Verbose && Level.Config < Level.Info);
			Assert.True(Level.Info < Level.Warning && Level.Warning < Level.Exception && Level.Exception < Level.None);
			// Lookup by name ignores case and returns the same instance, and so does lookup by
			// priority.
			Assert.Same(Level.Warning, Level.GetLevel("WARNING"));
			Assert.Same(Level.Info, Level.GetLevel(Level.Info.Priority));

			// Surrounding spaces and the exclamation mark are removed from the name, so " No-tice!
			// " becomes No-tice, which lookup then finds as no-tice.
			Level notice = Level.CreateLevel(5000, " No-tice! ");
			Assert.Equal("No-tice", notice.Name);
			Assert.Same(notice, Level.GetLevel("no-tice"));
			// A custom level's ID is at least 9, and it reports itself as not predefined.
			Assert.True(notice.ID >= 9 && !notice.IsPredefined);
			// A repeated priority is refused even with a new name, and a repeated name even with
			// another priority and different case.
			Assert.Throws<ApplicationException>(() => Level.CreateLevel(5000, "Other"));
			Assert.Throws<ApplicationException>(() => Level.CreateLevel(5001, "NO-TICE"));
			// Assigning an ID to an existing level throws, even on a predefined one.
			Assert.Throws<ApplicationException>(() => Level.Info.ID = 99);

			// Events below the logger's level, and those its filter refuses, are dropped.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
			// With the {ln} pattern, each accepted event writes only its level name as one line.
			FileLogger f = new FileLogger(path, "{ln}") { IsBufferingEnabled = false, Level = Level.Warning };
			f.Filter = new CategoryFilter("skip", false);
			f.Open();
			// Trace: Info is below Warning and dropped; the custom level at 5000 is kept; the
			// first Exception is refused by the filter, which rejects category skip; the second is
			// written.
			f.Log(Level.Info, "i");
			f.Log(notice, "n");
			f.Log(Level.Exception, "e", "skip");
			f.Log(Level.Exception, "e");
			f.Close();
			Assert.Equal(new[] { "No-tice", "Exception" }, File.ReadAllLines(path));
			File.Delete(path);
			// Level None turns logging off altogether.
			f.Level = Level.None;
			Assert.False(f.IsLoggingEnabled);
		}

		[Fact]
		public void FiltersMatchInclusivelyOrExclusively()
		{
			Level custom = Level.CreateLevel(6000, "Custom");
			// e has message disk full, category io and code E1; bare has only the custom level.
			Event e = new Event(Level.Info, "disk full", null, "io", "E1");
			Event bare = new Event(custom, null, null, null, null);

			// A trailing false makes a filter reject what it matches, as with Info here and with
			// category io and the codes E2, E3 below.
			Assert.True(new LevelFilter(Level.Info, Level.Warning).Accepts(e));
			Assert.False(new LevelFilter(Level.Info, false).Accepts(e));
			Assert.True(new LevelFilter(custom).Accepts(bare));
			Assert.False(new LevelFilter(Level.Info).Accepts(bare));
			Assert.True(new CategoryFilter(new[] { "net", "io" }).Accepts(e));
			// A null entry in the category list matches an event that has no category.
			Assert.True(new CategoryFilter(new[] { "net", null }).Accepts(bare));
			Assert.False(new CategoryFilter("io", false).Accepts(e));
			Assert.True(new CodeFilter("E1").Accepts(e));
			Assert.True(new CodeFilter(new[] { "E2", "E3" }, false).Accepts(e));
			Assert.True(new RegularExpressionFilter("^disk").Accepts(e));
			// With no message, the regex filter rejects the event even for a pattern that matches
			// anything.
			Assert.False(new RegularExpressionFilter(".*").Accepts(bare)); // no message

			Context context = Context.CurrentContext.Copy();
			context.ApplicationName = "app";
			context.SystemName = "sys";
			e.Context = context;
			Assert.True(new ApplicationNameFilter("app").Accepts(e));
			Assert.False(new ApplicationNameFilter(new[] { "x", "y" }).Accepts(e));
			Assert.True(new SystemNameFilter(new[] { "x", "sys" }).Accepts(e));
			// An event with no context fails a plain name filter and passes one built with false.
			Assert.False(new SystemNameFilter("sys").Accepts(bare)); // no context
			Assert.True(new SystemNameFilter("sys", false).Accepts(bare));

			// Inclusive: every child accepts; exclusive: any child does.
			var both = new CompositeFilter(new CategoryFilter("io"), new CodeFilter("E2"));
			// e has category io but code E1, so one child accepts and one refuses: inclusive fails
			// and exclusive passes.
			Assert.False(both.Accepts(e));
			both.IsInclusive = false;
			Assert.True(both.Accepts(e));
		}

		[Fact]
		public void PatternFormatsTokensWidthsAlignmentCaseAndData()
		{
			// Trace: uc uppercases the level; Warning's priority 4096 is padded to six characters
			// on the left; the 11-character message is right-aligned in 14; 8l cuts it to five
			// letters plus an ellipsis; 3l cuts it to 3 with no ellipsis; net is centred in 7; the
			// unknown {x} is copied as written.
			var formatter = new PatternEventFormatter(
				"{ln:uc}|{lp:minwidth=6;align=right}|{msg:14w;ra}|{msg:8l}|{msg:3l}|{cat:7w;ca}|{cat:uc}|{dt} {tm}|{x}|{data}\n");
			Event e = new Event(When, Level.Warning, "hello world", new object[] { 1, "a" }, "net", null);
			// The pattern's trailing \n comes out as \r\n.
			Assert.Equal("WARNING|  4096|   hello world|hello...|hel|  net  |NET|2020-03-04 05:06:07.089|{x}|[1, a]\r\n",
				formatter.Format(e));
			// Line ends already written as "\r\n" stay as they are.
			Assert.Equal("hello world\r\n-\r\n", new PatternEventFormatter("{msg}\r\n-\n").Format(e));
		}

		[Fact]
		public void ZoneTokenWritesTheOffsetInForceAtThatTimeOfYear()
		{
			// The offsets differ only where the local zone keeps daylight-saving time.
			string january = new DateTime(2000, 1, 1).ToString("zzz");
			// Both reference offsets come from the machine's local zone, so the expected values
			// follow whatever zone the test runs in.
			string july = new DateTime(2000, 7, 1).ToString("zzz");
			var formatter = new PatternEventFormatter("{z}");
			// The subject pattern uses {zone}, which is expected to give the same text as {z}.
			var template = new EmailTemplate("a@example.com", "b@example.com", null, null, "{zone}", "x");
			// Month and day pairs on either side of the usual spring and autumn switch points;
			// expected gives the reference offset each one must produce.
			int[,] days = { { 1, 15 }, { 4, 2 }, { 4, 3 }, { 7, 1 }, { 10, 29 }, { 10, 30 }, { 12, 31 } };
			string[] expected = { january, january, july, july, july, january, january };
			for (int i = 0; i < expected.Length; i++)
			{
				Event e = new Event(new DateTime(2020, days[i, 0], days[i, 1], 12, 0, 0), Level.Info, "m", null, null, null);
				Assert.Equal(expected[i], formatter.Format(e));
				// The subject goes through the token's StringBuilder overload.
				Assert.Equal(expected[i], template.CreateMessage(e, formatter).Subject);
			}
		}

		[Fact]
		public void ContextClearsMoreThanFiftyProperties()
		{
			Context context = Context.CurrentContext;
			// Sixty properties, more than the fifty named in the test, all of which a single clear
			// must remove.
			for (int i = 0; i < 60; i++)
				context.SetProperty("p" + i, "v");
			context.ClearProperties();
			// Afterwards both the count and the name list must be empty.
			Assert.Equal(0, context.PropertyCount);
			Assert.Empty(context.PropertyNames);
		}

		[Fact]
		public void FlatAndTreeFormatNestedData()
		{
			// SortedList keeps its keys in order, so a comes before b in every format.
			var map = new SortedList { { "a", 1 }, { "b", new object[] { true, null, new[] { 2, 3 } } } };
			var flat = new FlatDataFormatter { Prefix = "> " };
			// null gives an empty string, without the prefix.
			Assert.Equal("", flat.Format(null));
			Assert.Equal("> {a=1, b=[true, null, [2, 3]]}", flat.Format(map));
			// The copy keeps the prefix.
			Assert.Equal("> x", flat.Copy().Format("x"));
			object deep = 0;
			// Twelve single-element arrays are nested around 0.
			for (int i = 0; i < 12; i++)
				deep = new[] { deep };
			// Nesting deeper than nine levels is cut off: nine opening brackets, an ellipsis, nine
			// closing ones, so the three inner arrays and the 0 are dropped.
			Assert.Equal(new string('[', 9) + "..." + new string(']', 9), new FlatDataFormatter().Format(deep));

			// Tree layout: one key: value line per entry; a list goes under its key with each item
			// after "- ", indented three spaces; a nested list is a bare "-" with its items
			// indented three spaces more.
			Assert.Equal("a: 1\r\nb:\r\n   - true\r\n   - null\r\n   -\r\n      - 2\r\n      - 3", new TreeDataFormatter().Format(map));
			// A scalar has no structure, so only its text is written.
			Assert.Equal("7", new TreeDataFormatter().Format(7));
		}

		[Fact]
		public void XmlDataFormatterWritesTypedElements()
		{
			var xml = new XMLDataFormatter();
			Assert.Equal("<data type=\"null\">null</data>", xml.Format(null));
			Assert.Equal("<data type=\"string\">a &lt;&amp;&gt; b</data>", xml.Format("a <&> b"));
			// A byte is typed integer.
			Assert.Equal("<data type=\"integer\">7</data>", xml.Format((byte)7));
			Assert.Equal("<data type=\"boolean\">true</data>", xml.Format(true));
			// A TimeSpan becomes an ISO 8601 duration: 1 day, 2 hours, 3 minutes and 4.005
			// seconds.
			Assert.Equal("<data type=\"duration\">P1DT2H3M4.005S</data>", xml.Format(new TimeSpan(1, 2, 3, 4, 5)));
			// Lists hold typed value elements; maps hold entry elements with a key and a value,
			// and a nested list reuses value with type list.
			Assert.Equal("<data type=\"list\"><value type=\"integer\">1</value><value type=\"string\">b</value></data>",
				xml.Format(new object[] { 1, "b" }));
			Assert.Equal("<data type=\"map\"><entry><key type=\"string\">k</key><value type=\"list\"><value type=\"integer\">2</value></value></entry></data>",
				xml.Format(new SortedList { { "k", new[] { 2 } } }));

			// Upper case, underscore separator and indentation: each element starts on a new line,
			// indented three spaces per level.
			var indented = new XMLDataFormatter(new XMLFormatOptions(Case.Upper, Separator.Underscore, true));
			Assert.Equal("\r\n   <DATA TYPE=\"list\">\r\n      <VALUE TYPE=\"integer\">1</VALUE>\r\n   </DATA>", indented.Format(new[] { 1 }));
		}

		[Fact]
		public void EventFormatsAsXml()
		{
			Event e = new Event(When, Level.Info, "a < b", 5, "cat", "c1", "id1");
			// Time is written with milliseconds and the local offset, in the same format as built
			// here.
			string time = When.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz");
			// ToString gives the XML form: id, time, level, category and code attributes in that
			// order, the escaped message, then the data.
			Assert.Equal("<event id=\"id1\" time=\"" + time + "\" level=\"Info\" category=\"cat\" code=\"c1\"><message>a &lt; b</message>"
				+ "<data type=\"integer\">5</data></event>", e.ToString());

			var formatter = new XMLEventFormatter(new XMLFormatOptions(Case.Upper, Separator.Hyphen));
			// An event with no message, data, category or code writes only time and level, and
			// then the context attached below.
			Event bare = new Event(When, Level.Warning, null, null, null, null);
			Context context = Context.CurrentContext.Copy();
			context.ApplicationName = "app";
			bare.Context = context;
			string text = formatter.Format(bare);
			// With Upper and Hyphen, the context names come out as APPLICATION-NAME and
			// SYSTEM-NAME.
			Assert.StartsWith("<EVENT TIME=\"" + time + "\" LEVEL=\"Warning\"><CONTEXT APPLICATION-NAME=\"app\" SYSTEM-NAME=", text);
			Assert.EndsWith("/></EVENT>", text);
			// The list header follows the same case option.
			Assert.Equal("<EVENTS>", formatter.GetEventListHeader());
		}
	}
}
