using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Provides themable panel.
	/// </summary>
	public class ThemedPanel : Panel
	{
		#region Constructors

		/**
		 * Create a new themed panel.
		 */
		public ThemedPanel() : base()
		{
		}

		#endregion Constructors


		protected override void OnControlAdded(ControlEventArgs e)
		{
			// Every control added to the panel is passed to ThemeForXP before the base handling.
			ThemeForXP.ThemeControlForXP(e.Control);
			base.OnControlAdded(e);
		}
	}
}
