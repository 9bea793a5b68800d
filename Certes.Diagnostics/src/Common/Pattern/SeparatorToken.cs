/*
 * Token holding separator text, tagged with the Separator type.
 */
namespace Certes.Diagnostics.Common.Pattern
{
	internal sealed class SeparatorToken : Token
	{
		private SeparatorToken()
		{
		}

		public SeparatorToken(string _text)
		{
			type = TokenType.Separator;
			text = _text;
		}
	}
}
