/*
 * Tab page that, when themed, paints its background with the TAB BODY theme part instead of the
 * default background; unthemed pages keep base painting on a light background colour. For a
 * partial clip, the innermost child that wholly contains it is found, and the offsets gathered on
 * the way keep the theme image aligned with the page origin.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Provides themable TabPage.
	/// </summary>
	public class ThemedTabPage : System.Windows.Forms.TabPage
	{
		#region Private Fields

		private readonly bool _useTheme = true;

		#endregion Private Fields


		#region Construtors

		public ThemedTabPage(bool useTheme) : base()
		{
			_useTheme = useTheme;
			// The unthemed colour is set only at construction.
			if (!UseTheme)
			{
				BackColor = SystemColors.ControlLightLight;
			}
		}

		#endregion Constructors


		#region Public Properties

		public bool UseTheme { get { return UXThemeWrapper.IsAppThemed() && _useTheme; } }

		#endregion Public Properties


		#region Protected Methods

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (UseTheme)
			{
				int x = (int)e.Graphics.VisibleClipBounds.Left;
				int y = (int)e.Graphics.VisibleClipBounds.Top;
				int w = (int)e.Graphics.VisibleClipBounds.Width;
				int h = (int)e.Graphics.VisibleClipBounds.Height;

				if (x != 0 || y != 0 || w != this.Width || h != this.Height)
					PaintChildrenBackground(e.Graphics, this, new Rectangle(x, y, w, h), 0, 0);
				else
					ThemedPaintBackground(e.Graphics, 0, 0, this.Width, this.Height, 0, 0);
			}
			else
				base.OnPaintBackground(e);
		}

		#endregion Protected Methods


		#region Private Methods

		private bool PaintChildrenBackground(Graphics graphics, Control control, Rectangle rect, int ofx, int ofy)
		{
			foreach (Control child in control.Controls)
			{
				Rectangle child_rect = new Rectangle(child.Location, child.Size);
				if (child_rect.Contains(rect))
				{
					Rectangle new_rect = rect;
					new_rect.Offset(-child.Left, -child.Top);

					// ofx and ofy accumulate each child's position, e.g. a child at (10,20) inside
					// one at (5,5) gives (15,25).
					if (PaintChildrenBackground(graphics, child, new_rect, ofx + child.Left, ofy + child.Top))
						return true;

					ThemedPaintBackground(graphics, child.Left, child.Top, child.Width, child.Height, ofx, ofy);
					return true;
				}
			}

			return false;
		}

		private void ThemedPaintBackground(Graphics graphics, int ox, int oy, int dx, int dy, int ofx, int ofy)
		{
			IntPtr hdc = graphics.GetHdc();
			// Drawing at -ofx,-ofy with the page's full size places the image where it lies under
			// the page, so a child's patch matches what the page shows at that spot.
			UXThemeWrapper.DrawBackground("TAB", "BODY", null, hdc, -ofx, -ofy, this.Width, this.Height, ox, oy, dx, dy);
			graphics.ReleaseHdc(hdc);
		}


		#endregion Private Methods


	}
}
