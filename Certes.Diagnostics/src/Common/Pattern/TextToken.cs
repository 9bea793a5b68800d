/*
 * Token holding a run of literal pattern text, tagged as Text.
 */
namespace Certes.Diagnostics.Common.Pattern
{
	internal sealed class TextToken : Token
	{
		private TextToken()
		{
		}

		public TextToken(string _text)
		{
			type = TokenType.Text;
			text = _text;
		}
	}
}
