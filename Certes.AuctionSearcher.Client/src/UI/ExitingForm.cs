using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using Certes.Windows.Forms;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// Form shown while running searches are being stopped on exit.
	/// </summary>
	public class ExitingForm : ThemedForm
	{
		#region Properties
		/// <summary>
		/// The amount of seconds the timer control should count before completing
		/// </summary>
		public int SecondsToExit
		{
			get { return _remainingSeconds; }
			set
			{
				// The label is refreshed on each set, so the countdown shown always matches the
				// value stored.
				_lbl.Text = string.Format(_rmIntlResources.GetString("MainForm.StoppingSearchesPleaseWait"), Convert.ToString(value));
				_remainingSeconds = value;
			}
		}
		#endregion //Properties

		#region UI Declarations
		private Label        _lbl  = new Label();
		private ThemedPanel  _pnl  = new ThemedPanel();
		#endregion //UI Declarations

		#region Variable Declarations
		/// <summary>
		/// Starts at int.MaxValue so no countdown is considered finished before SecondsToExit is
		/// set.
		/// </summary>
		private int _remainingSeconds = int.MaxValue;
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;
		#endregion //Variable Declarations

		#region Constructor
		public ExitingForm()
		{
			this.InitializeUI();
		}
		#endregion //Constructor

		#region Private Methods

		private void InitializeUI()
		{
		


			// An empty argument fills the seconds placeholder until SecondsToExit is assigned.
			_lbl.Text = string.Format(_rmIntlResources.GetString("MainForm.StoppingSearchesPleaseWait"), string.Empty);
			_lbl.Dock = DockStyle.Fill;
			_lbl.TextAlign = ContentAlignment.MiddleCenter;


			_pnl.Dock = DockStyle.Fill;
			_pnl.Controls.Add(_lbl);


			
			// A normal window, so it opens at the 250 by 50 size set below.
			this.WindowState = FormWindowState.Normal;
			this.Text = _rmIntlResources.GetString("MainForm.StoppingSearches");
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Size = new Size(250, 50);
			this.ShowInTaskbar = false;
			this.ControlBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.Add(_pnl);
		}

		#endregion //Private Methods
	}
}
