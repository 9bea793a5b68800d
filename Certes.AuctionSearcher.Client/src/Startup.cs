/*
 * Entry point of the client: enforces a single running copy, reads the command-line switches and
 * starts the Windows Forms message loop with a splash screen. After asking the user, Main may kill
 * other copies of the executable, then chooses between showing help, a normal start, or a start
 * that later runs one or all saved searches. StartApp registers exception and lifecycle handlers
 * and runs an ApplicationContext. The first idle event builds the data manager and main form, and
 * when a search was requested, the form's AfterLoad event triggers it. _searchIdToRun and
 * _mainForm are the static state shared across these handlers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using Certes.AuctionSearcher.Client.Data.Xml;
using Certes.AuctionSearcher.Client.DEBUG;
using Certes.AuctionSearcher.Client.ResX;
using Certes.AuctionSearcher.Client.UI;
using Certes.AuctionSearcher.Common;
using Certes.Diagnostics;
using Certes.Util;


namespace Certes.AuctionSearcher.Client
{
    public class Startup
    {
        private static ApplicationContext _context = null;
        /// <summary>
        /// Created when the class initializes, before Main runs, and shown by StartApp only once
        /// the single-copy checks have passed.
        /// </summary>
        private static SplashScreen _splash = new SplashScreen();
        private static MainForm _mainForm = null;
        /// <summary>
        /// 0 means no automated run, -1 is set by the runall switch, and any other value is the id
        /// taken from the run switch.
        /// </summary>
        private static int _searchIdToRun = 0;
        private static ResourceManager _rmIntlResources = ResourceLoader.IntlResources;

        public static MainForm MainApplicationForm { get { return _mainForm; } }

        [STAThread]
        private static void Main(string[] args)
        {
            CommandLineArguments commandLineArgs = new CommandLineArguments(args);

            if (ApplicationAlreadyRunning())
            {
                if (MessageBox.Show(_rmIntlResources.GetString("Startup.ApplicationAlreadyRunning"), _rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    FileInfo fi = new FileInfo(Application.ExecutablePath);

                    // The list includes this process too, so its own id is skipped when killing.
                    Process[] processes = GetApplicationProcesses(fi);

                    for (int i = 0; i < processes.Length; i++)
                    {
                        if (processes[i].Id != Process.GetCurrentProcess().Id)
                        {
                            processes[i].Kill();
                        }
                    }

                    // Kill only starts termination, so a fixed pause gives the other copies time
                    // to exit before the second check.
                    System.Threading.Thread.Sleep(3000);

                }
                else
                {
                    // User said no; quit
                    return;
                }
            }

            // Reached when no copy was running or the others were just killed; if one survived the
            // pause, the app warns and exits without starting.
            if (ApplicationAlreadyRunning())
            {
                MessageBox.Show(
                    _rmIntlResources.GetString("Startup.ApplicationStillRunning"),
                    _rmIntlResources.GetString("ApplicationName"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            else
            {
                // No command line arguments
                if (args.Length == 0)
                {
                    StartApp();
                }
                else if (commandLineArgs[Constants.CMDLINE_ARG_HELP] == bool.TrueString)
                {
                    ShowCommandLineHelp();
                    return;
                }
                else if (commandLineArgs[Constants.CMDLINE_ARG_RUNALL] == bool.TrueString)
                {
                    // Run all the searches
                    _searchIdToRun = -1;
                    StartApp();
                }
                else if (commandLineArgs[Constants.CMDLINE_ARG_RUN].Length > 0)
                {
                    // The run switch's value is converted to the search id that MainForm_AfterLoad
                    // later passes on.
                    _searchIdToRun = ConvertEx.SafeToInt32(commandLineArgs[Constants.CMDLINE_ARG_RUN]);
                    StartApp();
                }
                else
                {
                    ShowCommandLineHelp();
                    return;
                }
            }
        }
        
        private static void ShowCommandLineHelp()
        {
            string helpText = _rmIntlResources.GetString("Startup.HelpText");
            string caption = _rmIntlResources.GetString("ApplicationName");

            MessageBox.Show(helpText, caption, MessageBoxButtons.OK, MessageBoxIcon.Question);
        }
        
        /// <summary>
        /// The threshold is two because the list is expected to include the current process.
        /// </summary>
        private static bool ApplicationAlreadyRunning()
        {
            bool running = false;
            
            FileInfo fi = new FileInfo(Application.ExecutablePath);

            Process[] processes = GetApplicationProcesses(fi);

            if (processes.Length > 1)
            {
                running = true;
            }

            return running;
        }

        /// <summary>
        /// The processes with this executable's name. Under Mono another copy is named after the
        /// runtime, so a runtime process whose command line names this executable counts too
        /// (a wrapper such as xvfb-run that names it does not).
        /// </summary>
        private static Process[] GetApplicationProcesses(FileInfo fi)
        {
            // Strips the extension to get the process name, e.g. "App.exe" becomes "App", since
            // GetProcessesByName expects a name without ".exe".
            string name = fi.Name.Replace(fi.Extension, string.Empty);
            ArrayList processes = new ArrayList(Process.GetProcessesByName(name));

            if (Type.GetType("Mono.Runtime") != null)
            {
                string runtime = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
                foreach (Process p in Process.GetProcesses())
                {
                    string cmdline = "/proc/" + p.Id + "/cmdline";
                    try
                    {
                        // Reads the NUL-separated argument list from /proc and compares each
                        // argument's file name to this executable's, ignoring case.
                        if (p.ProcessName == runtime && File.Exists(cmdline)
                            && Array.Exists(File.ReadAllText(cmdline).Split('\0'), arg => string.Compare(Path.GetFileName(arg), fi.Name, true) == 0))
                        {
                            processes.Add(p);
                        }
                    }
                    catch (Exception)
                    {
                        // The process ended while it was read: it is not counted.
                    }
                }
            }

            return (Process[])processes.ToArray(typeof(Process));
        }

        private static void StartApp()
        {
            //setup exception handling
            ApplicationExceptionHandler handler = new ApplicationExceptionHandler();
            // Add the event handler for handling UI thread exceptions to the event.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(handler.OnThreadException);
            // Add the event handler for handling non-UI thread exceptions to the event.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(handler.OnThreadException);

            // The context starts without a main form, so the loop begins with only the splash
            // visible; OnAppIdle assigns MainForm later.
            _context = new ApplicationContext();

            Application.Idle += new EventHandler(OnAppIdle);
            Application.ApplicationExit += new EventHandler(OnAppExit);

            _splash.Show();

            // Blocks until the application exits; OnAppExit runs as it does.
            Application.Run(_context);
        }

        private static void OnAppIdle(object sender, EventArgs e)
        {
            //start the app after everything is initialized
            if (_context.MainForm == null)
            {
                // Unsubscribes so the setup below runs once, even though Idle fires whenever the
                // message queue empties.
                Application.Idle -= new EventHandler(OnAppIdle);

                Logger logger = Log.CreateDefaultLogger();
                logger.Log(Level.Info, 
                    string.Format(
                        ResourceLoader.Resources.GetString("Logging.ApplicationStart"), 
                        Application.ProductVersion, 
                        logger.Level));


                // The user's data folder is created before the data manager; CreateDirectory does
                // nothing if it exists.
                Directory.CreateDirectory(Application.UserAppDataPath);

                XmlDataManager dataManager = new XmlDataManager();
                _mainForm = new MainForm(dataManager);
                _splash.Close();
                // Assigning the main form to the context makes closing that form end the message
                // loop.
                _context.MainForm = _mainForm;
                _context.MainForm.Show();


                if (_searchIdToRun != 0)
                {
                    // Only hooked when a run or runall switch set a search id.
                    _mainForm.AfterLoad += new EventHandler(MainForm_AfterLoad);
                }
            }
        }

        private static void MainForm_AfterLoad(object sender, EventArgs e)
        {
            _mainForm.AfterLoad -= new EventHandler(MainForm_AfterLoad);

            // The pause runs on the UI thread, so the form does not respond for five seconds
            // before the search starts.
            System.Threading.Thread.Sleep(5000);

            _mainForm.AutomateRunSearch(_searchIdToRun);
        }

        private static void OnAppExit(object sender, EventArgs e)
        {
            Logger logger = null;

            try
            {
                // Looks the logger up by the default name rather than keeping the one OnAppIdle
                // created.
                logger = Logger.GetLogger(Constants.LOG_NAME_DEFAULT_LOGGER);

                logger.Log(Level.Info, 
                    string.Format(
                        ResourceLoader.Resources.GetString("Logging.ApplicationExit"), 
                        Application.ProductVersion));

                logger.Close();
                logger.Deregister();
            }
            catch
            {
                // Nothing useful to do; logger may have already been disposed of
            }
            finally
            {
                logger = null;
            }
        }
    }
}
