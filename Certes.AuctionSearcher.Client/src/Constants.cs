/*
 * Holds the client's shared settings: registry paths and value names for registration, layout and
 * options, help file and topic paths, command-line switch names and log file locations, plus a few
 * static helpers. AuthenticationInformation builds credentials from the registration values under
 * the current user's registry hive. The GetRedirectUrl overloads turn an optional site into a
 * locale string before handing off to the common redirect builder. Paths that depend on the
 * runtime, such as HELP_CHM and LOG_FILE_DIR, are computed once, when the class is first used.
 */
using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.ResX;
using Microsoft.Win32;
using Certes.AuctionSearcher.Common;
using Certes.AuctionSearcher.Common.Security;

namespace Certes.AuctionSearcher.Client
{
	public class Constants
	{
		public static string			CURRENTVERSION__ROOT = @"Software\Microsoft\Windows\CurrentVersion";
		public static string			CURRENTVERSION_PROGRAM_FILES = @"ProgramFilesPath";

		public static string			CLIENT_REGISTRY__ROOT = @"Software\Certes Consulting\AuctionSearcher";
		/// <summary>
		/// Sub-keys are built by appending to CLIENT_REGISTRY__ROOT, so they all sit beneath the
		/// one client key.
		/// </summary>
		public static string			CLIENT_REGISTRY_DATA__ROOT = CLIENT_REGISTRY__ROOT + @"\Data";
		public static string			CLIENT_REGISTRY_DATA_SEARCHFILENAME = @"SearchFilename";
		public static string			CLIENT_REGISTRY_REGISTRATION__ROOT = CLIENT_REGISTRY__ROOT + @"\Registration";
		public static string			CLIENT_REGISTRY_REGISTRATION_USER = @"User";
		public static string			CLIENT_REGISTRY_REGISTRATION_REG = @"Registration";
		public static string			CLIENT_REGISTRY_REGISTRATION_PROD = @"Product";
		public static string			CLIENT_REGISTRY_REGISTRATION_DATE = @"Date";
		public static string			CLIENT_REGISTRY_SKU__ROOT = CLIENT_REGISTRY__ROOT + @"\Skus";
		public static string			CLIENT_REGISTRY_LAYOUT_MAINFORM__ROOT = CLIENT_REGISTRY__ROOT + @"\Layout\MainForm";
		public static string			CLIENT_REGISTRY_OPTIONS__ROOT = CLIENT_REGISTRY__ROOT + @"\Options";
		public static string			CLIENT_REGISTRY_OPTIONS_NEWS_AT_STARTUP_DO_NOT_SHOW = @"HideNewsAtStartup";
		public static string			CLIENT_REGISTRY_OPTIONS_CONCURRENT_REQUESTS = @"SimultaneousRequests";
		public static string			CLIENT_REGISTRY_OPTIONS_GETTING_STARTED_WIZARD_DO_NOT_SHOW = @"HideGettingStartedWizard";
        public static string            CLIENT_REGISTRY_OPTIONS_DEFAULT_EBAY_SITE_ID = @"DefaultEbaySite";
        public static string CLIENT_REGISTRY_OPTIONS_LOGGING_LEVEL = @"LoggingLevel";
        public static string CLIENT_REGISTRY_OPTIONS_ENABLE_THEMEING = @"EnableThemeing";

		/// <summary>
		/// Application.StartupPath is read when the class initializes, so the help file is expected
		/// beside the executable.
		/// </summary>
		public static string			HELP_CHM = Application.StartupPath + CommonConstants.FILE_DIR_SEPARATOR + "AuctionS.chm";
		public static string			HELP_TOPIC_WELCOME = @"General/welcome.xml";
		public static string			HELP_TOPIC_TITLE_OPTIONS = @"Searches" + CommonConstants.FILE_DIR_SEPARATOR + @"Search Options" + CommonConstants.FILE_DIR_SEPARATOR + @"Auction Title Options.xml";
		public static string			HELP_TOPIC_SUBSCRIPTION = @"Registration" + CommonConstants.FILE_DIR_SEPARATOR + @"Purchase.xml";
		public static string			HELP_TOPIC_TOOLSOPTIONS = @"General/welcome.xml";
		public static string			HELP_TOPIC_NEW_FILE = @"Data/create new datafile.xml";

		public const int				BUTTON_NORMAL_WIDTH = 100;
		public const int				BUTTON_SMALL_WIDTH = 75;

		/// <summary>
		/// These are the switch names looked up in CommandLineArguments; Startup treats "?" and
		/// "runall" as flags and "run" as taking a search id.
		/// </summary>
		public const string				CMDLINE_ARG_HELP = "?";
		public const string				CMDLINE_ARG_RUN = "run";
		public const string				CMDLINE_ARG_RUNALL = "runall";

		
		public static string			LOG_FILE_DIR = System.IO.Path.GetTempPath();
		public static string			LOG_FILE_NAME = "AuctionS.log";
		public static string			LOG_NAME_DEFAULT_LOGGER = "DefaultLogger";


		/// <summary>
		/// Each read opens the registration key afresh; when the key is absent, user, registration
		/// and product stay empty strings rather than null. The casts require the values to be
		/// stored as strings. The remaining arguments are the running product version, fixed
		/// defaults and the current time.
		/// </summary>
		public static AuthenticationInfo AuthenticationInformation
		{
			get
			{
				string		 user = string.Empty;
				string		 reg = string.Empty;
				string		 prod = string.Empty;

				RegistryKey	key = Registry.CurrentUser.OpenSubKey( CLIENT_REGISTRY_REGISTRATION__ROOT );

				if (key != null)
				{
					user = (string)key.GetValue(CLIENT_REGISTRY_REGISTRATION_USER, string.Empty);
					reg = (string)key.GetValue(CLIENT_REGISTRY_REGISTRATION_REG, string.Empty);
					prod = (string)key.GetValue(CLIENT_REGISTRY_REGISTRATION_PROD, string.Empty);
				}

				return new AuthenticationInfo( user, 
						reg, prod, 
						Application.ProductVersion.ToString(),
						false,
						string.Empty,
						DateTime.MinValue,
						DateTime.Now);
			}
		}

		/// <summary>
		/// Uses the current culture name, e.g. "en-US", as the locale and passes no extra values.
		/// </summary>
		public static string GetRedirectUrl(string rId)
		{
            return Common.CommonConstants.GetRedirectUrl(rId, Application.CurrentCulture.Name, null, null, null, null);
		}
        public static string GetRedirectUrl(string rId, EbaySite site)
        {
            string locale = ConvertEbaySiteToLocaleString(site);
            return Common.CommonConstants.GetRedirectUrl(rId, locale, null, null, null, null);
        }
		public static string GetRedirectUrl(string rId, EbaySite site, string rV0, string rV1, string rV2, string cV0)
		{
			string		locale = ConvertEbaySiteToLocaleString( site );

			return Common.CommonConstants.GetRedirectUrl( rId, locale, rV0, rV1, rV2, cV0 );
		}

		/// <summary>
		/// Starts from the current culture name, so a site without a case below keeps it; listed
		/// sites take their locale from the resource strings instead.
		/// </summary>
		public static string ConvertEbaySiteToLocaleString(EbaySite site)
		{
			string		locale = Application.CurrentCulture.Name;

			switch (site)
			{
				case EbaySite.UnitedStatesOfAmerica:
					locale = ResourceLoader.Resources.GetString("CultureName.en-us");
					break;
				case EbaySite.UnitedStatesMotorsSite:
					locale = ResourceLoader.Resources.GetString("CultureName.en-us-motors");
					break;
				case EbaySite.UnitedKingdom:
					locale = ResourceLoader.Resources.GetString("CultureName.en-gb");
					break;
				case EbaySite.Germany:
					locale = ResourceLoader.Resources.GetString("CultureName.de-de");
					break;
                case EbaySite.Australia:
                    locale = ResourceLoader.Resources.GetString("CultureName.en-au");
                    break;
			}

			return locale;
		}

		/// <summary>
		/// Returns true when creating a 9-point bold Verdana font throws; any exception counts, and
		/// the test font is disposed at once.
		/// </summary>
		public static bool WorkaroundGdiFontBug()
		{
			bool		bug = false;

			try
			{
				System.Drawing.Font	f = new System.Drawing.Font("Verdana", 9, FontStyle.Bold, GraphicsUnit.Point, 0);
				f.Dispose();
			} 
			catch 
			{
				bug = true;
			}

			return bug;
		}
	}
}
