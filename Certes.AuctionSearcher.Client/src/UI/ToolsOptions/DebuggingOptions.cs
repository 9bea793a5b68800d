/*
 * Options tab for logging. Its only persisted setting is read through the static LoggingLevel
 * property, which falls back to the Info level when the registry key or value is absent. Like the
 * other pages, the constructor builds the UI, applies defaults and then loads values, and a dirty
 * flag tracks user edits.
 */
using System;
using System.Resources;
using Microsoft.Win32;

using Certes.Diagnostics;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI.ToolsOptions
{
	public class DebuggingOptions : ThemedTabPage, IToolsOptions
	{
		public static string DEFAULT_LOGGING_LEVEL				= Level.Info.ToString();

		private bool _isLoading = false;
		private bool _isDirty = false;

		private readonly ResourceManager _rmResources = null;
		private readonly ResourceManager _rmIntlResources = null;

		public DebuggingOptions(bool useTheme, ResourceManager resources, ResourceManager intlResources) : base(useTheme)
		{
			this._rmResources = resources;
			this._rmIntlResources = intlResources;

			this.InitializeUI();

			this.LoadOptionDefaults(true);
			this.LoadOptions();
		}

		public static Level LoggingLevel
		{
			get
			{
				// default initialization
				Level level = Level.GetLevel(DebuggingOptions.DEFAULT_LOGGING_LEVEL);

				// OpenSubKey returns null when the options key was never created, for example
				// before any options were saved, so the default level stands.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					if (key != null)
						level = Level.GetLevel(Convert.ToString(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_LOGGING_LEVEL, DebuggingOptions.DEFAULT_LOGGING_LEVEL)));
				}

				return level;
			}
		}

		public bool IsDirty
		{
			get
			{
				return this._isDirty;
			}
		}

		public bool SaveOptions()
		{
			this._isDirty = false;

			return true;
		}

		public bool LoadOptions()
		{
			return true;
		}

		public bool LoadOptionDefaults(bool isFirstLoad)
		{
			return true;
		}

		public string HelpTopicToDisplay
		{
			get
			{
				return Constants.HELP_TOPIC_TOOLSOPTIONS;
			}
		}

		public void InitializeUI()
		{
		}
		#region Event Handlers

		/// <summary>
		/// Changes raised while _isLoading is set are not counted as user edits.
		/// </summary>
		private void Parameter_ParamChanged(object sender, System.EventArgs e)
		{
			if (!this._isLoading)
				this._isDirty = true;
		}

		#endregion
	}
}
