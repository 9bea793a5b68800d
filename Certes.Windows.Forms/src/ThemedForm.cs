/*
 * Form that hands itself to a new ThemeForXP at construction and keeps that object in a field.
 */
using System.Windows.Forms;

namespace Certes.Windows.Forms
{
	public class ThemedForm : Form
	{
		#region Private Fields

		private ThemeForXP _themeForXP;

		#endregion Private Fields


		/**
		 * Create a new themed form.
		 */
		public ThemedForm() : base()
		{
			_themeForXP = new ThemeForXP(this);
		}
	}
}
