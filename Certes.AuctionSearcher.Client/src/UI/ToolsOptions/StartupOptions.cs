/*
 * Builds the Startup tab of the Tools Options dialog: three checkboxes for hiding the
 * getting-started wizard, hiding the latest news and enabling theming, plus a combo for the
 * default eBay site. Static properties read each setting from the current user's options registry
 * key on every access, falling back to the defaults below, so other code such as the search
 * parameter collection sees saved values without an instance. An instance builds its controls,
 * applies the defaults, then overlays the stored values. Any user change marks it dirty, and the
 * dialog's OK handler calls SaveOptions only when IsDirty is true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;

using Certes.AuctionSearcher.Common;
using Certes.Diagnostics;
using Certes.Util;
using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI.ToolsOptions
{
	public class StartupOptions : ThemedTabPage, IToolsOptions
	{
		/// <summary>
		/// Boolean defaults are kept as "True"/"False" text because they are also passed as the
		/// fallback to RegistryKey.GetValue and parsed back with Convert.ToBoolean or
		/// SafeToBoolean.
		/// </summary>
		public static string	DEFAULT_HIDE_GETTING_STARTED_WIZARD	= bool.FalseString;
		public static string	DEFAULT_HIDE_LATEST_NEWS			= bool.FalseString;
		public static string	DEFAULT_ENABLE_THEMEING				= bool.TrueString;
		/// <summary>
		/// Saved to the registry as the enum's integer value rather than its name.
		/// </summary>
		public static EbaySite	DEFAULT_EBAY_SITE_ID				= EbaySite.US;

		/// <summary>
		/// All controls stay null until InitializeUI creates them, so InitializeUI must run before
		/// LoadOptionDefaults or LoadOptions touches them.
		/// </summary>
		private GroupBox _grpStartupOptions = null;
		private ThemedCheckBox _cbxGettingStartedWizard = null;
		private ThemedCheckBox _cbxLatestNews = null;
		private ThemedCheckBox _cbxEnableTheme = null;

		private GroupBox _grpSiteOptions = null;
		private ThemedLabel _lblDefaultSite = null;
		private ComboBox _cmbDefaultSite = null;

		private bool _isLoading = false;
		private bool _isDirty = false;

		private readonly ResourceManager _rmResources = null;
		private readonly ResourceManager _rmIntlResources = null;

		/// <summary>
		/// The order matters: InitializeUI creates the controls, LoadOptionDefaults(true) fills
		/// them without marking the page dirty, and LoadOptions then overwrites them with stored
		/// values. If the options key does not exist, the defaults remain.
		/// </summary>
		public StartupOptions(bool useTheme, ResourceManager resources, ResourceManager intlResources) : base(useTheme)
		{
			this._rmResources = resources;
			this._rmIntlResources = intlResources;

			this.InitializeUI();

			this.LoadOptionDefaults(true);
			this.LoadOptions();
		}

		/// <summary>
		/// This is the only startup setting with a setter, and that setter bypasses the page's
		/// dirty flag and SaveOptions.
		/// </summary>
		public static bool HideGettingStartedWizard
		{
			get
			{
				// default initialization
				bool hideAtStartup = System.Convert.ToBoolean(StartupOptions.DEFAULT_HIDE_GETTING_STARTED_WIZARD);

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					// When the key exists but the value is missing, GetValue returns the default
					// string, so the result still comes out false.
					if (key != null)
						hideAtStartup = ConvertEx.SafeToBoolean(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW,
																			 StartupOptions.DEFAULT_HIDE_GETTING_STARTED_WIZARD));
				}

				return hideAtStartup;
			}
			// Writes straight to the registry, creating the options key if needed, as "True" or
			// "False".
			set
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW, value.ToString());
				}
			}
		}

		/// <summary>
		/// Read-only here; only SaveOptions writes this value, from the Latest News checkbox.
		/// </summary>
		public static bool HideLatestNews
		{
			get
			{
				// default initialization
				bool hideAtStartup = System.Convert.ToBoolean(StartupOptions.DEFAULT_HIDE_LATEST_NEWS);

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					if (key != null)
						hideAtStartup = ConvertEx.SafeToBoolean(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW,
																			 StartupOptions.DEFAULT_HIDE_LATEST_NEWS));
				}

				return hideAtStartup;
			}
		}

		/// <summary>
		/// The dialog form and InitializeUI both read this when they create controls, so a saved
		/// change only affects themed controls created afterwards.
		/// </summary>
		public static bool EnableThemeing
		{
			get
			{
				// default initialization
				bool enableTheme = System.Convert.ToBoolean(StartupOptions.DEFAULT_ENABLE_THEMEING);

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					if (key != null)
						enableTheme = ConvertEx.SafeToBoolean(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_ENABLE_THEMEING,
																			StartupOptions.DEFAULT_ENABLE_THEMEING));
				}

				return enableTheme;
			}
		}

		/// <summary>
		/// The stored value is an int; the direct cast relies on it being stored that way, unlike
		/// LoadOptions, which converts through SafeToInt32.
		/// </summary>
		public static EbaySite DefaultEbaySite
		{
			get
			{
				// default initialization
				EbaySite ebaySiteID = StartupOptions.DEFAULT_EBAY_SITE_ID;

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					// When the value is missing, GetValue returns the boxed EbaySite default,
					// which the cast accepts as it is.
					if (key != null)
						ebaySiteID = (EbaySite) key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_DEFAULT_EBAY_SITE_ID,
																StartupOptions.DEFAULT_EBAY_SITE_ID);
				}
				
				return ebaySiteID;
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
		/// All four values go into the single options key, in order. If a write throws part way,
		/// the earlier values stay written, the method returns false and the page stays dirty.
		/// </summary>
		public bool SaveOptions()
		{
			bool retVal = false;

			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
				{
					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW,
										this._cbxGettingStartedWizard.Checked.ToString());

					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW,
										this._cbxLatestNews.Checked.ToString());

					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_ENABLE_THEMEING,
										this._cbxEnableTheme.Checked.ToString());

					// The combo text is mapped back to the enum through ConvertToEbaySiteEnum,
					// then stored as an integer. With the default selection, the US site name
					// becomes EbaySite.US and its integer value is written.
					key.SetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_DEFAULT_EBAY_SITE_ID,
										(int) CommonConstants.ConvertToEbaySiteEnum(this._cmbDefaultSite.Text));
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

		/// <summary>
		/// Sets the controls from the registry under _isLoading so the checkboxes and combo don't
		/// mark the page dirty. Always returns false.
		/// </summary>
		public bool LoadOptions()
		{
			// Every control change event fires while this flag is set, so Parameter_ParamChanged
			// ignores them.
			this._isLoading = true;

			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Client.Constants.CLIENT_REGISTRY_OPTIONS__ROOT))
			{
				if (key != null)
				{
					this._cbxGettingStartedWizard.Checked = ConvertEx.SafeToBoolean(key.GetValue(Constants.CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW,
																									StartupOptions.DEFAULT_HIDE_GETTING_STARTED_WIZARD));

					this._cbxLatestNews.Checked = ConvertEx.SafeToBoolean(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW,
																							StartupOptions.DEFAULT_HIDE_LATEST_NEWS));

					this._cbxEnableTheme.Checked = ConvertEx.SafeToBoolean(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_ENABLE_THEMEING,
																							StartupOptions.DEFAULT_ENABLE_THEMEING));

					// The stored integer is turned back into the display string, which must match an
					// entry from GetEbaySiteList for the selection to show.
					this._cmbDefaultSite.Text = CommonConstants.ConvertToEbaySiteString((EbaySite) ConvertEx.SafeToInt32(key.GetValue(Client.Constants.CLIENT_REGISTRY_OPTIONS_DEFAULT_EBAY_SITE_ID,
																																	StartupOptions.DEFAULT_EBAY_SITE_ID)));
				}
			}

			// Cleared afterwards so later user edits mark the page dirty.
			this._isLoading = false;

			return false;
		}

		/// <summary>
		/// With isFirstLoad true the defaults don't mark the page dirty; with false they do, so
		/// they get saved.
		/// </summary>
		public bool LoadOptionDefaults(bool isFirstLoad)
		{
			// Setting Checked or the DropDownList selection to its current value raises no change
			// event. So when called with false, only the controls whose value actually differs
			// from the default mark the page dirty.
			this._isLoading = isFirstLoad;

			this._cbxGettingStartedWizard.Checked	= ConvertEx.SafeToBoolean(StartupOptions.DEFAULT_HIDE_GETTING_STARTED_WIZARD);
			this._cbxLatestNews.Checked				= ConvertEx.SafeToBoolean(StartupOptions.DEFAULT_HIDE_LATEST_NEWS);
			this._cbxEnableTheme.Checked			= ConvertEx.SafeToBoolean(StartupOptions.DEFAULT_ENABLE_THEMEING);
			// The default site's display string must be one of the GetEbaySiteList items, or the
			// DropDownList combo keeps its previous selection.
			this._cmbDefaultSite.Text				= CommonConstants.ConvertToEbaySiteString(StartupOptions.DEFAULT_EBAY_SITE_ID);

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
			// Reads the saved theming setting, not the useTheme value passed to the constructor.
			bool useTheme							= StartupOptions.EnableThemeing;

			this._grpStartupOptions					= new GroupBox();
			// Each checkbox takes the theming flag, while the label's constructor takes none.
			this._cbxGettingStartedWizard			= new Windows.Forms.ThemedCheckBox(useTheme);
			this._cbxLatestNews						= new Windows.Forms.ThemedCheckBox(useTheme);
			this._cbxEnableTheme					= new Windows.Forms.ThemedCheckBox(useTheme);

			this._grpSiteOptions					= new GroupBox();
			this._lblDefaultSite					= new Windows.Forms.ThemedLabel();
			this._cmbDefaultSite					= new ComboBox();


			// panel
			this.Text								= this._rmIntlResources.GetString("ToolsOptions.Startup.Text");
			this.DockPadding.All =					5;

			// startup options
			this._cbxGettingStartedWizard.Text =	this._rmIntlResources.GetString("ToolsOptions.Startup.StartupOptions.GettingStartedWizard");
			this._cbxGettingStartedWizard.TextAlign = ContentAlignment.MiddleLeft;
			this._cbxGettingStartedWizard.Size =	new Size(300, 23);
			// The three checkboxes are stacked 20 pixels apart, at y 16, 36 and 56, inside the
			// startup group box.
			this._cbxGettingStartedWizard.Location =new Point(8, 16);
			// All four controls share Parameter_ParamChanged, so the page tracks only whether
			// anything changed, not which control changed.
			this._cbxGettingStartedWizard.CheckedChanged += new System.EventHandler(this.Parameter_ParamChanged);

			this._cbxLatestNews.Text =				this._rmIntlResources.GetString("ToolsOptions.Startup.StartupOptions.LatestNews");
			this._cbxLatestNews.TextAlign =			ContentAlignment.MiddleLeft;
			this._cbxLatestNews.Size =				new Size(300, 23);
			this._cbxLatestNews.Location =			new Point(8, 36);
			this._cbxLatestNews.CheckedChanged +=new System.EventHandler(this.Parameter_ParamChanged);

			this._cbxEnableTheme.Text =				this._rmIntlResources.GetString("ToolsOptions.Startup.StartupOptions.EnableThemeing");
			this._cbxEnableTheme.TextAlign =		ContentAlignment.MiddleLeft;
			this._cbxEnableTheme.Size =				new Size(300, 23);
			this._cbxEnableTheme.Location =			new Point(8, 56);
			this._cbxEnableTheme.CheckedChanged +=	new System.EventHandler(this.Parameter_ParamChanged);

			this._grpStartupOptions.Text =			this._rmIntlResources.GetString("ToolsOptions.Startup.StartupOptions.Heading");
			this._grpStartupOptions.Dock =			DockStyle.Top;
			this._grpStartupOptions.BackColor =		Color.Transparent;
			this._grpStartupOptions.TabStop =		true;
			this._grpStartupOptions.TabIndex =		10;
			this._grpStartupOptions.Controls.AddRange(new Control[] { this._cbxGettingStartedWizard,
																		this._cbxLatestNews,
																		this._cbxEnableTheme});

			// site options
			this._lblDefaultSite.Text =				this._rmIntlResources.GetString("ToolsOptions.Startup.SiteOptions.DefaultSite.Text");
			this._lblDefaultSite.TextAlign =		ContentAlignment.MiddleLeft;
			this._lblDefaultSite.Size =				new Size(165, 23);
			this._lblDefaultSite.Location =			new Point(8, 16);

			// The list items are the only values the DropDownList style allows. This keeps the
			// text that SaveOptions passes to ConvertToEbaySiteEnum to a listed site name.
			this._cmbDefaultSite.Items.AddRange(CommonConstants.GetEbaySiteList());
			this._cmbDefaultSite.TabIndex =			15;
			this._cmbDefaultSite.Size =				new Size(200, 20);
			this._cmbDefaultSite.Location =			new Point(175, 16);
			this._cmbDefaultSite.DropDownStyle =	ComboBoxStyle.DropDownList;
			this._cmbDefaultSite.SelectedIndexChanged +=new System.EventHandler(this.Parameter_ParamChanged);

			this._grpSiteOptions.Text =				this._rmIntlResources.GetString("ToolsOptions.Startup.SiteOptions.Heading");
			this._grpSiteOptions.Dock =				DockStyle.Top;
			this._grpSiteOptions.BackColor =		Color.Transparent;
			// A height of 50 fits the single label and combo row placed at y 16.
			this._grpSiteOptions.Height =			50;
			this._grpSiteOptions.TabStop = true;
			this._grpSiteOptions.TabIndex =			10;
			this._grpSiteOptions.Controls.AddRange(new Control[] { this._lblDefaultSite,
																		this._cmbDefaultSite});

			// add the various option groups in reverse order: bottom to top

			// main form controls
			this.Controls.AddRange(new Control[] {
														this._grpSiteOptions,
														this._grpStartupOptions
												 });
		}
		#region Event Handlers

		/// <summary>
		/// This handler raises the dirty flag and never clears it; only a successful SaveOptions
		/// resets it.
		/// </summary>
		private void Parameter_ParamChanged(object sender, System.EventArgs e)
		{
			if (!this._isLoading)
				this._isDirty = true;
		}
		#endregion
	}
}
