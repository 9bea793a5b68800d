namespace Certes.Diagnostics.Configuration
{
	/// <summary>
	/// The configuration a <see cref="ConfigurationSource"/> gets, loads and saves. Holds no settings.
	/// </summary>
	public class Configuration
	{
	}
}
