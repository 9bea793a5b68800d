using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Certes.Util
{
	/// <summary>
	/// Reads switches of the forms /name, -name and --name, each optionally followed by :value or
	/// =value. Switch names are case-insensitive.
	/// </summary>
	public class CommandLineArguments
	{
		private static readonly Regex _switch = new Regex(@"^(?:--|-|/)(?<name>[^:=]+)(?:[:=](?<value>.*))?$");

		private StringDictionary _parameters = new StringDictionary();

		public CommandLineArguments(string[] args)
		{
			foreach (string arg in args)
			{
				Match match = _switch.Match(arg);
				if (match.Success)
					_parameters[match.Groups["name"].Value] = match.Groups["value"].Success ? match.Groups["value"].Value : bool.TrueString;
			}
		}

		/// <summary>
		/// The switch's value, bool.TrueString for a bare switch, string.Empty when absent.
		/// </summary>
		public string this[string name]
		{
			get { return _parameters.ContainsKey(name) ? _parameters[name] : string.Empty; }
		}
	}
}
