using System;

namespace Certes.Util
{
	/// <summary>
	/// Describes the operating system the process runs on.
	/// </summary>
	public class OperatingSystemEx
	{
		/// <summary>
		/// Platform, version and service pack, e.g. "Microsoft Windows NT 5.1.2600 Service Pack 2".
		/// </summary>
		public string OS
		{
			get { return Environment.OSVersion.VersionString; }
		}
	}
}
