/*
 * Label made transparent with standard flat style so it paints over themed parents.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Provides themable label.
	/// </summary>
	public class ThemedLabel : Label
	{
		public ThemedLabel()
		{
			BackColor = Color.Transparent;
			FlatStyle = FlatStyle.Standard;
		}
	}
}
