/*
 * Tests the command-line parser, the conversion helpers and the text comparers against fixed
 * inputs. The assembly attribute below switches off parallel runs for every test in this assembly,
 * the form tests included.
 */
using System;
using Certes.Util;
using Xunit;

// WinForms under Mono wants one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Certes.Libraries.Tests
{
	public class UtilTests
	{
		[Fact]
		public void CommandLineArgumentsReadsTheSwitchesStartupReads()
		{
			// A bare switch reads as the text True, and a switch with a colon gives the text after
			// it; the key is the name without its prefix.
			CommandLineArguments args = new CommandLineArguments(new[] { "/?", "/runall", "/run:5" });
			Assert.Equal(bool.TrueString, args["?"]);
			Assert.Equal(bool.TrueString, args["runall"]);
			Assert.Equal("5", args["run"]);
			// A switch that was not passed reads as an empty string, not null.
			Assert.Equal(string.Empty, new CommandLineArguments(new[] { "/runall" })["run"]);
		}

		[Fact]
		public void CommandLineArgumentsTakesDashesEqualsAndAnyCaseButNoPlainWords()
		{
			// Dashes, single or double, and an equals sign work like a slash and a colon, keys
			// match in any case, and a word with no prefix is not taken as a switch.
			CommandLineArguments args = new CommandLineArguments(new[] { "-RUN=7", "--runall", "help" });
			Assert.Equal("7", args["run"]);
			Assert.Equal(bool.TrueString, args["RunAll"]);
			Assert.Equal(string.Empty, args["help"]);
		}

		[Fact]
		public void ConvertExConvertsGoodInputAndGivesDefaultsForBad()
		{
			Assert.Equal(12, ConvertEx.SafeToInt32("12"));
			// 3.2 gives 3, so a fraction is dropped rather than refused.
			Assert.Equal(3, ConvertEx.SafeToInt32(3.2));
			// The double is written in the current culture, so the parse must read that same
			// culture back.
			Assert.Equal(2.5, ConvertEx.SafeToDouble(2.5.ToString()));
			Assert.True(ConvertEx.SafeToBoolean("True"));
			Assert.True(ConvertEx.SafeToBoolean(1));
			// Null, DBNull, letters and an empty string each give the type's default instead of
			// throwing.
			foreach (object bad in new object[] { null, DBNull.Value, "abc", "" })
			{
				Assert.Equal(0, ConvertEx.SafeToInt32(bad));
				Assert.Equal(0.0, ConvertEx.SafeToDouble(bad));
				Assert.False(ConvertEx.SafeToBoolean(bad));
			}
			// N1 adds group separators, as in 1,234.5 under an English culture, so IsNumeric must
			// accept them.
			Assert.True(ConvertEx.IsNumeric(1234.5.ToString("N1")));
			Assert.False(ConvertEx.IsNumeric("12a"));
			Assert.False(ConvertEx.IsNumeric(""));
		}

		[Fact]
		public void ComparersReadTextAsNumbersAndDates()
		{
			// As numbers 9 sorts before 10, where as text it would sort after.
			Assert.True(new DoubleComparer().Compare("9", "10") < 0);
			// Text that is not a number sorts before any number.
			Assert.True(new DoubleComparer().Compare("x", "1") < 0);
			string earlier = new DateTime(2005, 12, 31).ToString(), later = new DateTime(2006, 1, 2).ToString();
			Assert.True(new DateTimeComparer().Compare(later, earlier) > 0);
			// Likewise text that is not a date sorts before a real date.
			Assert.True(new DateTimeComparer().Compare("not a date", earlier) < 0);
		}
	}
}
