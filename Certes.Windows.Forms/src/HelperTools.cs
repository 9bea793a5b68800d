using System.Drawing;

namespace Certes.Windows.Forms
{
	public class HelperTools
	{
		/// <summary>
		/// Width in pixels of the text as drawn, trailing spaces included.
		/// </summary>
		public static int MeasureDisplayStringWidth(Graphics graphics, string text, Font font)
		{
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
			Region[] regions = graphics.MeasureCharacterRanges(text, font, new RectangleF(0, 0, 1000, 1000), format);
			return (int)(regions[0].GetBounds(graphics).Right + 1.0f);
		}
	}
}
