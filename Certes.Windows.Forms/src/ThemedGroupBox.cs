/*
 * Group box that, when themed, draws its frame, the gap behind its caption and the caption text
 * through UXThemeWrapper, and otherwise uses the system-style GroupBox. UpdateThemeMode switches
 * FlatStyle and BackColor between the two modes, both at construction and again on message 0x31a.
 * Partial repaints use the same child-containment search as the themed check box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Provides themable group box.
	/// </summary>
	public class ThemedGroupBox : GroupBox
	{
		#region Private Fields

		private readonly bool _useTheme = true;

		private int string_width = -1;

		#endregion Private Fields


		#region Constructors

		public ThemedGroupBox(bool useTheme)
		{
			_useTheme = useTheme;

			UpdateThemeMode();
		}

		#endregion Constructors


		#region Private Properties

		/// <summary>
		/// Re-evaluated on every call, so a change in application theming is seen without
		/// rebuilding the control.
		/// </summary>
		public bool UseTheme { get { return UXThemeWrapper.IsAppThemed() && _useTheme; } }

		public Color TextColor
		{
			get
			{
				int r, g, b;
				// Queried regardless of UseTheme, since only the themed painting path reads it;
				// black when the lookup fails.
				if (UXThemeWrapper.GetTextColor("BUTTON", "GROUPBOX", "NORMAL", out r, out g, out b))
				{
					return Color.FromArgb(r, g, b);
				}
				else
				{
					return Color.Black;
				}
			}
		}

		#endregion Private Properties


		#region Protected Methods

		protected override void OnPaint(PaintEventArgs e)
		{
			if (UseTheme)
			{
				int x = (int)e.Graphics.VisibleClipBounds.Left;
				int y = (int)e.Graphics.VisibleClipBounds.Top;
				int w = (int)e.Graphics.VisibleClipBounds.Width;
				int h = (int)e.Graphics.VisibleClipBounds.Height;

				if (x != 0 || y != 0 || w != this.Width || h != this.Height)
				{
					if (PaintChildrenBackground(e.Graphics, this, new Rectangle(x, y, w, h)))
						return;
				}

				ThemedPaintBackground(e.Graphics, 0, 0, this.Width, this.Height);
			}
			else
				base.OnPaint(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (UseTheme)
				string_width = -1;
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (UseTheme)
				string_width = -1;
		}

		protected override void WndProc(ref Message message)
		{
			// Tests the constructor flag rather than UseTheme, so a control built for theming can
			// switch back once application theming returns.
			if (_useTheme && message.Msg == 0x31a)
				UpdateThemeMode();
			base.WndProc(ref message);
		}

		private void UpdateThemeMode()
		{
			// FlatStyle.System leaves drawing to the operating system, so Standard is set for the
			// themed OnPaint path.
			if (UseTheme)
			{
				FlatStyle = FlatStyle.Standard;
				BackColor = Color.Transparent;
			}
			else
			{
				BackColor = SystemColors.Control;
				FlatStyle = FlatStyle.System;
			}
		}

		#endregion Protected Methods


		#region Private Methods

		private bool PaintChildrenBackground(Graphics graphics, Control control, Rectangle rect)
		{
			foreach (Control child in control.Controls)
			{
				Rectangle child_rect = new Rectangle(child.Location, child.Size);
				if (child_rect.Contains(rect))
				{
					Rectangle new_rect = rect;
					new_rect.Offset(-child.Left, -child.Top);

					if (PaintChildrenBackground(graphics, child, new_rect))
						return true;

					ThemedPaintBackground(graphics, child.Left, child.Top, child.Width, child.Height);
					return true;
				}
			}

			return false;
		}

		private void ThemedPaintBackground(Graphics graphics, int ox, int oy, int dx, int dy)
		{
			int text_height = this.Font.Height;
			// Two extra pixels widen the cleared gap around the caption.
			int text_width = this.GetCaptionWidth(graphics) + 2;

			IntPtr hdc = graphics.GetHdc();
			try {
				// The frame starts half a caption height down so its top edge runs through the
				// caption; a 14-pixel font puts it at y 7 with a height of Height minus 7.
				UXThemeWrapper.DrawBackground("BUTTON", "GROUPBOX", "NORMAL", hdc, 0, text_height / 2, this.Width, this.Height - text_height / 2, ox, oy, dx, dy);
				// The parent background is then painted over the caption area at x 7 to cut the
				// gap the text sits in; doing this before the frame would let the frame cover it
				// again.
				UXThemeWrapper.DrawThemeParentBackground(this.Handle, hdc, ox + 7, oy, text_width, text_height);
			} catch {
			} finally {
				graphics.ReleaseHdc(hdc);
			}
			// Drawn after the HDC is released, at (7,0), so the text lands inside the cleared gap.
			using (SolidBrush brush = new SolidBrush(this.TextColor))
				graphics.DrawString(this.Text, this.Font, brush, 7, 0);
		}

		private int GetCaptionWidth(Graphics graphics)
		{
			if (string_width == -1)
				string_width = HelperTools.MeasureDisplayStringWidth(graphics, Text, Font);
			return string_width;
		}

		#endregion Private Methods


	}
}
