using System;
using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Gives a form's buttons and group boxes the system's visual style when the application is
	/// themed; the Themed* controls paint themselves and are left alone.
	/// </summary>
	public class ThemeForXP
	{
		private Form _form;

		/// <summary>
		/// The form's controls are themed when it loads, once its layout code has added them.
		/// </summary>
		public ThemeForXP(Form form)
		{
			_form = form;
			_form.Load += new EventHandler(OnLoad);
		}

		private void OnLoad(object sender, EventArgs e)
		{
			ThemeControlForXP(_form);
		}

		/// <summary>
		/// Sets the system flat style on the control and its children; does nothing when the
		/// application is not themed.
		/// </summary>
		public static void ThemeControlForXP(Control control)
		{
			if (!UXThemeWrapper.IsAppThemed())
				return;

			if (control is ButtonBase && !(control is ThemedCheckBox))
				((ButtonBase)control).FlatStyle = FlatStyle.System;
			else if (control is GroupBox && !(control is ThemedGroupBox))
				((GroupBox)control).FlatStyle = FlatStyle.System;

			foreach (Control child in control.Controls)
				ThemeControlForXP(child);
		}
	}
}
