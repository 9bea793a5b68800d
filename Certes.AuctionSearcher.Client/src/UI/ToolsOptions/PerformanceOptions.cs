/*
 * Options tab for the number of concurrent network requests, kept as a string under the client
 * options registry key. The user picks 1 to 15 in a drop-down list. SaveOptions writes the list's
 * text and LoadOptions reads it back into the list. The static MaxConcurrentRequests lets other
 * code read the stored number, with a default of 8. The _isLoading flag keeps changes made in code
 * from marking the page dirty, so the form saves this page only after a user change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

using Certes.Diagnostics;
using Certes.Util;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI.ToolsOptions
{
	public class PerformanceOptions : ThemedTabPage, IToolsOptions
	{
		/// <summary>
		/// Used both as the initial list selection and as the fallback when the registry has no
		/// value.
		/// </summary>
		public static string DEFAULT_CONCURRENT_REQUESTS		= "8";
		
		private GroupBox _grpNetworkOptions = new GroupBox();
		private ThemedLabel _lblRequests = new ThemedLabel();
		private ComboBox _cmbRequests = new ComboBox();

		private bool _isLoading = false;
		private bool _isDirty = false;

		private readonly ResourceManager _rmResources = null;
		private readonly ResourceManager _rmIntlResources = null;

		public PerformanceOptions(bool useTheme, ResourceManager resources, ResourceManager intlResources) : base(useTheme)
		{
			this._rmResources = resources;
			this._rmIntlResources = intlResources;

			this.InitializeUI();

			this.LoadOptionDefaults(true);
			this.LoadOptions();
		}

		public static int MaxConcurrentRequests
		{
			get
			{
				// default initialization
				int concurrentRequests = ConvertEx.SafeToInt32(PerformanceOptions.DEFAULT_CONCURRENT_REQUESTS);

				// A missing key, as on first run, leaves the default of 8. A missing value inside
				// an existing key gives the same default through GetValue.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					if (key != null)
						concurrentRequests = ConvertEx.SafeToInt32(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_CONCURRENT_REQUESTS, PerformanceOptions.DEFAULT_CONCURRENT_REQUESTS));
				}

				return concurrentRequests;
			}
		}

		public bool IsDirty
		{
			get
			{
				return this._isDirty;
			}
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it. Any registry failure returns false and leaves
		/// the page dirty, so its changes are not treated as saved.
		/// </summary>
		public bool SaveOptions()
		{
			bool retVal = false;

			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_CONCURRENT_REQUESTS, this._cmbRequests.Text);
				}

				retVal = true;
			}
			catch (Exception)
			{
				retVal = false;
			}

			if (retVal)
				this._isDirty = false;

			return retVal;
		}

		public bool LoadOptions()
		{
			this._isLoading = true;

			// Assigning Text can raise SelectedIndexChanged, so _isLoading must be set first or
			// loading would mark the page dirty.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
			{
				if (key != null)
				{
					// The cast expects the string value that SaveOptions writes.
					this._cmbRequests.Text = (string) key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_CONCURRENT_REQUESTS, PerformanceOptions.DEFAULT_CONCURRENT_REQUESTS);
				}
			}

			this._isLoading = false;

			return false;
		}

		public bool LoadOptionDefaults(bool isFirstLoad)
		{
			// On the first load the default is applied silently. When this is called later with
			// false, the change marks the page dirty, so restored defaults are saved on OK.
			this._isLoading = isFirstLoad;

			this._cmbRequests.Text						= PerformanceOptions.DEFAULT_CONCURRENT_REQUESTS;

			this._isLoading = false;

			return false;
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
			this.Text								= this._rmIntlResources.GetString("ToolsOptions.Performance.Text");

			// panel
			this.DockPadding.All =					5;

			this._lblRequests.Text =				this._rmIntlResources.GetString("ToolsOptions.Performance.NetworkOptions.ConcurrentRequests");
			this._lblRequests.TextAlign =			ContentAlignment.MiddleLeft;
			// The label spans x 8 to 173, so the combo at 175 sits 2 px to its right.
			this._lblRequests.Size =				new Size(165, 23);
			this._lblRequests.Location =			new Point(8, 16);

			this._cmbRequests.Items.AddRange(new object[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15" });
			this._cmbRequests.TabIndex =			15;
			this._cmbRequests.Size =				new Size(50, 20);
			this._cmbRequests.Location =			new Point(175, 16);
			this._cmbRequests.DropDownStyle =		ComboBoxStyle.DropDownList;
			this._cmbRequests.SelectedIndexChanged +=new System.EventHandler(this.Parameter_ParamChanged);

			this._grpNetworkOptions.Text =			this._rmIntlResources.GetString("ToolsOptions.Performance.NetworkOptions.Heading");
			this._grpNetworkOptions.Dock =			DockStyle.Top;
			this._grpNetworkOptions.BackColor =		Color.Transparent;
			this._grpNetworkOptions.TabStop = true;
			this._grpNetworkOptions.TabIndex =		10;
			this._grpNetworkOptions.Controls.AddRange(new Control[] { this._lblRequests,
																			this._cmbRequests });

			// main form controls
			this.Controls.AddRange(new Control[] {
														this._grpNetworkOptions
												 });
		}
		#region Event Handlers

		private void Parameter_ParamChanged(object sender, System.EventArgs e)
		{
			if (!this._isLoading)
				this._isDirty = true;
		}
		#endregion
	}
}
