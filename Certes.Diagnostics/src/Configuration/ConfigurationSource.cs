namespace Certes.Diagnostics.Configuration 
{

	/// <summary>
	/// Methods for managing the configuration object used to configure the Logging system.
	/// </summary>
	public interface ConfigurationSource 
	{

		#region Methods

        /// <summary>
		/// Gets the current configuration.
		/// </summary>
		/// <returns>Current configuration (<see cref="Certes.Diagnostics.Configuration.Configuration" />)</returns>
		Configuration GetConfiguration ();
	
		/// <summary>
		/// Loads the configuration from the configuration source.
		/// </summary>
		/// <returns>Loaded configuration (<see cref="Certes.Diagnostics.Configuration.Configuration" />)</returns>
		Configuration LoadConfiguration ();
	
		/// <summary>
		/// Saves the specified configuration object.
		/// </summary>
		/// <param name="configuration">Configuration (<see cref="Certes.Diagnostics.Configuration.Configuration" />) to save</param>
		void SaveConfiguration(Configuration configuration) ;

		#endregion

	}

}
