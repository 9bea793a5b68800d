/*
 * Lays out one step row of the getting-started wizard in a fixed 470 by 135 area: number image,
 * bold heading, done/to-do marker, help icon, description and action link. Its properties are
 * write-only and just push values into the child controls, so the panel holds no step state of its
 * own. Clicks on the help icon and the action link are re-raised as HelpLinkClick and
 * ActionLinkClick with the panel as sender, which lets one handler tell the steps apart.
 */
using System;
using System.Windows.Forms;

using Certes.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace Certes.AuctionSearcher.Client.UI
{
	/// <summary>
	/// This panel is used on the getting started wizard for each step
	/// </summary>
	public partial class WizardStepPanel : ThemedPanel
	{
		/// <summary>
		/// The image that will be displayed in the top left of the control
		/// </summary>
		public Image NumberImage
		{ 
			set{_picStepNumber.Image = value;}
		} 

		public string Heading
		{
			set{_lblStepHeader.Text = value;}
		}
		public string Description
		{
			set{_lblStepDescription.Text = value;}
		}
		public string ActionLink
		{
			set{_cmdStepAction.Text = value;}
		}

		/// <summary>
		/// Marks the step as done or still to do
		/// </summary>
		public bool StepCompleted
		{
			set
			{
				_picToDoCheckBox.Image = (Image)(value ? _rmResources.GetObject("WizardStepPanel.Done.Image") : _rmResources.GetObject("WizardStepPanel.ToDo.Image"));
				_lblToDo.Text = value ? _rmIntlResources.GetString("WizardStepPanel.Done") : _rmIntlResources.GetString("WizardStepPanel.ToDo");
			}
		}

		public bool ShowHelp
		{
			set
			{
				// Invalidate(false) repaints the panel but not its child controls after the icon's
				// visibility changes.
				this._picHelp.Visible = value;
				this.Invalidate(false);
			}
		}

		#region Event Declarations

		/// <summary>
		/// Raised when the step's action link is clicked.
		/// </summary>
		public event EventHandler ActionLinkClick;

		/// <summary>
		/// Raises the event with this panel, not the link label, as sender; the null check skips
		/// the call when nothing is subscribed.
		/// </summary>
		protected virtual void OnActionLinkClick(EventArgs e)
		{
			if(null != ActionLinkClick)
				ActionLinkClick(this, e);
		}

		public event EventHandler HelpLinkClick;

		protected virtual void OnHelpLinkClick(EventArgs e)
		{
			if(null != HelpLinkClick)
				HelpLinkClick(this, e);
		}

		/// <summary>
		/// Vertical layout: the heading sits at y 5, the description at 35 and the action link at
		/// 100, ending at 125 inside the 135-pixel step height.
		/// </summary>
		private int DOCK_PADDING              = 5;
		private int TOTAL_STEP_HEIGHT         = 135;
		private int HEADING_HEIGHT            = 30;
		private int DESCRIPTION_HEIGHT        = 65;
		private int ACTIONLINK_HEIGHT         = 25;

		#endregion // Event Declarations
		
		#region UI Declarations

		private PictureBox _picStepNumber        = new PictureBox();
		private PictureBox _picHelp              = new PictureBox();
		private PictureBox _picToDoCheckBox      = new PictureBox();

		private ThemedLabel _lblStepHeader     = new ThemedLabel();
		private ThemedLabel _lblStepDescription= new ThemedLabel();
		private ThemedLabel _lblToDo           = new ThemedLabel();

		private LinkLabel   _cmdStepAction       = new LinkLabel();

		// resource manager
		private ResourceManager _rmResources     = ResX.ResourceLoader.Resources;
		private ResourceManager _rmIntlResources = ResX.ResourceLoader.IntlResources;

		#endregion // UI Declarations

		#region Constructors

		public WizardStepPanel()
		{
			InitializeUI();
		}

		#endregion // Constructors

		#region Private Methods

		private void InitializeUI()
		{
			// left = 45 puts the text column clear of the 32-pixel number image at x 5; width
			// matches the 470 client width the wizard uses.
			int left = DOCK_PADDING + 40;
			int width = 470;

			_picStepNumber.Location = new Point(DOCK_PADDING, DOCK_PADDING);
			_picStepNumber.Size = new Size(32, 32);
			_picStepNumber.SizeMode = PictureBoxSizeMode.CenterImage;

			_lblStepHeader.Location = new Point(left, DOCK_PADDING);
			// Header width 470 - 45 - 110 = 315 ends at x 360, just before the marker icon at 365,
			// its label at 385 to 440 and the help icon at 445 to 461.
			_lblStepHeader.Size = new Size(width - left - 110, HEADING_HEIGHT);
			_lblStepHeader.Font = new Font(this.Font, FontStyle.Bold);
			_lblStepHeader.TextAlign = ContentAlignment.MiddleLeft;

			_picToDoCheckBox.Location = new Point(width - 105, DOCK_PADDING + 7);
			_picToDoCheckBox.Size = new Size(16, 16);
			_lblToDo.Location = new Point(width - 85, DOCK_PADDING);
			_lblToDo.Size = new Size(55, HEADING_HEIGHT);
			_lblToDo.TextAlign = ContentAlignment.MiddleLeft;

			_picHelp.Image = (Image)_rmResources.GetObject("Help.Image");
			_picHelp.Location = new Point(width - 25, DOCK_PADDING + 7);
			_picHelp.Size = new Size(16, 16);
			_picHelp.Cursor = Cursors.Hand;
			_picHelp.Click += new EventHandler(Help_Click);

			_lblStepDescription.Location = new Point(left, DOCK_PADDING + HEADING_HEIGHT);
			_lblStepDescription.Size = new Size(width - left - DOCK_PADDING, DESCRIPTION_HEIGHT);

			_cmdStepAction.Location = new Point(left, DOCK_PADDING + HEADING_HEIGHT + DESCRIPTION_HEIGHT);
			_cmdStepAction.Size = new Size(width - left - DOCK_PADDING, ACTIONLINK_HEIGHT);
			_cmdStepAction.Click += new EventHandler(StepAction_Click);

			// A new step starts in the to-do state until the owner sets StepCompleted.
			StepCompleted = false;

			this.Size = new Size(width, TOTAL_STEP_HEIGHT);
			this.Controls.AddRange(new Control[] { _picStepNumber, _lblStepHeader, _picToDoCheckBox, _lblToDo, _picHelp, _lblStepDescription, _cmdStepAction });
		}

		#endregion // Private Methods
		
		#region Event Handlers

		/// <summary>
		/// Event handler for Click Event of Help PictureBox user interface on WizardStepPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Help_Click(object sender, EventArgs e)
		{
			// Both click handlers forward through the protected On methods, so a subclass can
			// override how the event is raised.
			OnHelpLinkClick(e);
		}

		/// <summary>
		/// Event handler for Click event of step action link label user-interface on WizardStepPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void StepAction_Click(object sender, System.EventArgs e)
		{
			OnActionLinkClick(e);
		}


		#endregion // Event Handlers
		
	}
}
