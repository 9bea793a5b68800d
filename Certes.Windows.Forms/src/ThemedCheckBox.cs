/*
 * Draws a check box through the UXThemeWrapper calls when theming is on, and falls back to the
 * stock CheckBox painting otherwise. Mouse handlers set hover and press flags and invalidate.
 * ModeName turns those flags, together with Enabled and CheckState, into the state name passed to
 * the theme calls. OnPaint either paints the whole control or, for a partial clip, hands the area
 * to the innermost child that covers it. The caption width is cached in string_width and reset
 * when the text or font changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Certes.Windows.Forms
{
	/// <summary>
	/// Provides themable checkbox.
	/// </summary>
	public class ThemedCheckBox : CheckBox
	{
		#region Private Fields

		/// <summary>
		/// Fixed at construction, but UseTheme also requires application theming, so the effective
		/// mode can still change while the control lives.
		/// </summary>
		private readonly bool _useTheme = true;

		/// <summary>
		/// -1 means not yet measured; GetCaptionWidth fills it lazily, and the text and font
		/// handlers set it back to -1 so the next paint re-measures.
		/// </summary>
		private int string_width = -1;

		private bool is_hot = false;
		private bool is_pressed = false;

		#endregion Private Fields


		#region Constructors

		public ThemedCheckBox(bool useTheme)
		{
			_useTheme = useTheme;

			// Transparency is set only if theming holds at construction; it is not undone later.
			if (UseTheme)
				BackColor = Color.Transparent;
		}

		#endregion Constructors


		#region Public Properties

		public bool UseTheme { get { return UXThemeWrapper.IsAppThemed() && _useTheme; } }

		protected string ModeName
		{
			get
			{
				// Disabled wins over hover and press, and Indeterminate falls to the MIXED names.
				// The PRESSED names appear only while the pointer is also over the box, so
				// dragging out with the button held yields the HOT names.
				if (Enabled)
				{
					if (is_pressed && is_hot)
					{
						switch (CheckState)
						{
							case CheckState.Checked:
								return "CHECKEDPRESSED";
							case CheckState.Unchecked:
								return "UNCHECKEDPRESSED";
							default:
								return "MIXEDPRESSED";
						}
					}
					else if (is_hot || is_pressed)
					{
						switch (CheckState)
						{
							case CheckState.Checked:
								return "CHECKEDHOT";
							case CheckState.Unchecked:
								return "UNCHECKEDHOT";
							default:
								return "MIXEDHOT";
						}
					}
					else
					{
						switch (CheckState)
						{
							case CheckState.Checked:
								return "CHECKEDNORMAL";
							case CheckState.Unchecked:
								return "UNCHECKEDNORMAL";
							default:
								return "MIXEDNORMAL";
						}
					}
				}
				else
				{
					switch (CheckState)
					{
						case CheckState.Checked:
							return "CHECKEDDISABLED";
						case CheckState.Unchecked:
							return "UNCHECKEDDISABLED";
						default:
							return "MIXEDDISABLED";
					}
				}
			}
		}

		public Color TextColor
		{
			get
			{
				int r, g, b;
				// Black is used both when theming is off and when the theme lookup reports
				// failure.
				if (UseTheme && UXThemeWrapper.GetTextColor("BUTTON", "CHECKBOX", ModeName, out r, out g, out b))
				{
					return Color.FromArgb(r, g, b);
				}
				else
				{
					return Color.Black;
				}
			}
		}

		#endregion Public Properties


		#region Protected Methods

		protected override void OnPaint(PaintEventArgs e)
		{
			if (UseTheme)
			{
				int x = (int)e.Graphics.VisibleClipBounds.Left;
				int y = (int)e.Graphics.VisibleClipBounds.Top;
				int w = (int)e.Graphics.VisibleClipBounds.Width;
				int h = (int)e.Graphics.VisibleClipBounds.Height;

				// A clip smaller than the control, e.g. (4,2,8,8) on a 100x17 box, is first
				// offered to a child that wholly contains it; the full background is redrawn only
				// if no child does.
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

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (UseTheme)
			{
				is_pressed = true;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (UseTheme)
			{
				is_pressed = false;
				Invalidate();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (UseTheme)
			{
				int offx = e.X;
				int offy = e.Y;
				bool hot;

				// The box is hot only while the pointer is inside the client bounds, so X=-1 or
				// X=Width counts as outside; Invalidate runs only when the flag actually changes,
				// not on every move.
				if (offx >= 0 && offx < this.Width && offy >= 0 && offy < this.Height)
					hot = true;
				else
					hot = false;

				if (is_hot != hot)
				{
					is_hot = hot;
					Invalidate();
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (UseTheme)
			{
				is_hot = true;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (UseTheme)
			{
				is_hot = false;
				Invalidate();
			}
		}

		#endregion Protected Methods


		#region Private Methods

		private bool PaintChildrenBackground(Graphics graphics, Control control, Rectangle rect)
		{
			// Takes the first child whose bounds fully contain the rectangle and recurses with the
			// rectangle shifted into that child's coordinates, so the deepest such child is
			// painted; returns false when no child contains it.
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
			int text_width = this.GetCaptionWidth(graphics);

			// The Graphics object cannot be used while its HDC is held, so the release sits in
			// finally and the text is drawn only afterwards; exceptions from the theme calls are
			// swallowed.
			IntPtr hdc = graphics.GetHdc();
			try {
				UXThemeWrapper.DrawThemeParentBackground(this.Handle, hdc, ox, oy, dx, dy);
				// The glyph is drawn in a 14-pixel-wide strip at the left edge; the caption starts
				// at x 14 and the focus rectangle at x 15.
				UXThemeWrapper.DrawBackground("BUTTON", "CHECKBOX", ModeName, hdc, 0, 0, 14, this.Height, ox, oy, dx, dy);
			} catch {
			} finally {
				graphics.ReleaseHdc(hdc);
			}

			// The caption is centred vertically: a 17-pixel-high control with a 13-pixel font puts
			// the text at y 2.
			using (SolidBrush brush = new SolidBrush(TextColor))
				graphics.DrawString(this.Text, this.Font, brush, 14, (this.Height - text_height) / 2);
			if (this.Focused)
			{
				Rectangle rect = new Rectangle(15, (this.Height - text_height) / 2 - 1, this.Width - 15, text_height + 2);
				ControlPaint.DrawFocusRectangle(graphics, rect);
			}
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
