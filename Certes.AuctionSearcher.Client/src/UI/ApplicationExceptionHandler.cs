using System;
using System.Windows.Forms;
using System.Threading;
using Certes.Diagnostics;
using Certes.AuctionSearcher.Client.Net.eBay;
using System.Resources;
using System.IO;
using System.Diagnostics;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Exception handler for global application process 
	/// </summary>
	public class ApplicationExceptionHandler
	{
		#region Variable Declarations
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;
		private ResourceManager _rmResources     = ResX.ResourceLoader.Resources;
		#endregion //Variable Declarations

		#region Constructor
		public ApplicationExceptionHandler()
		{ }
		#endregion //Constructor

		#region Private Methods

		/// <summary>
		/// Handles exceptions instanciated from event handlers 
		/// </summary>
		/// <param name="ex"></param>
		private void HandleException(Exception ex)
		{
			try
			{
				// log the error
				try
				{
					// Logging failures are swallowed so that a broken logger cannot stop the error
					// report form from appearing.
					Logger logger = Logger.GetLogger(Constants.LOG_NAME_DEFAULT_LOGGER);
					logger.Log(Level.Exception, 
						string.Format(_rmResources.GetString("Logging.FatalExceptionMessage"), 
						ex.Message));
					logger.Log(ex);
				}
				catch
				{
					// if the user does not like logging, they will have to deal without it
					// dont throw an exception for this error
				}

				// get access to the running search command, this could throw an error
				// so catch any potential error here
				SearchCommand runningSearch = null;
				try
				{
					runningSearch = Startup.MainApplicationForm.RunningSearchCommand;
				}
				catch
				{
					// we just wont include any info about a search command here
				}

				// show the error report form
				ErrorSubmitionForm frm = new ErrorSubmitionForm();
				// The format string takes ten arguments in this order: type, message, stack trace,
				// source, target site, inner exception, base exception, product version, running
				// search, operating system. Each falls back to an empty string when null.
				frm.ErrorMessage = string.Format(_rmIntlResources.GetString
					(
					"ApplicationExceptionHandler.ErrorMessageText"),
					ex.GetType()				!= null ? ex.GetType().ToString()				: string.Empty,
					ex.Message					!= null ? ex.Message							: string.Empty,
					ex.StackTrace				!= null ? ex.StackTrace							: string.Empty,
					ex.Source					!= null ? ex.Source								: string.Empty,
					ex.TargetSite				!= null ? ex.TargetSite.ToString()				: string.Empty,
					ex.InnerException			!= null ? ex.InnerException.ToString()			: string.Empty,
					ex.GetBaseException()		!= null ? ex.GetBaseException().ToString()		: string.Empty,
					Application.ProductVersion	!= null ? Application.ProductVersion.ToString() : string.Empty,
					runningSearch				!= null ? runningSearch.ToString()				: string.Empty ,
					new Certes.Util.OperatingSystemEx().OS != null ? new Certes.Util.OperatingSystemEx().OS : string.Empty
					); 

				frm.ShowDialog();
			}
			catch
			{
				// the ultimate goal here is to probably get the user to submit error data.. 
				// if everything is broken here, the user will just have to close the app
				try
				{
					// Only reached when building or showing the report form fails; this last
					// message is also guarded so nothing is thrown out of the handler.
					System.Windows.Forms.MessageBox.Show(
						string.Format(_rmIntlResources.GetString("ApplicationExceptionHandler.FatalErrorDescription"), 
						"http://www.vendor.example/AuctionSearcher/"), 
						_rmIntlResources.GetString("ApplicationName"), MessageBoxButtons.OK,
						MessageBoxIcon.Stop);
				}
					// try really hard not to throw an error here
				catch{}
			}
			finally 
			{
				// close this application
				Application.Exit();

				try
				{
					// Every process with this executable's name is killed, including the current
					// one, so anything after the loop may never run.
					FileInfo info = new FileInfo(Application.ExecutablePath);
					Process[] procs = Process.GetProcessesByName(info.Name.Replace(info.Extension, string.Empty));
					for(int i = 0; i < procs.Length; i++)
					{
						try
						{
							procs[i].Kill();
						}
						catch
						{
							// if we cant kill it like this there is nothing more to do,
							// keep quiet so the end user sees no further error
						}
					}
				}
				catch
				{
					// if we cant kill it like this there is nothing more to do
				}
			}
		}

		#endregion //Private Methods
		
		#region Event Handlers

		public void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs t)
		{
			HandleException(t.Exception);
		}

		/// <summary>
		/// Same name as the overload above so both the thread exception and the unhandled domain
		/// exception events can be wired to one handler; the ExceptionObject cast assumes a CLR
		/// exception.
		/// </summary>
		public void OnThreadException(object sender, System.UnhandledExceptionEventArgs t)
		{
			HandleException((Exception)t.ExceptionObject);
		}

		#endregion //Event Handlers

	}
}
