/*
 * Token marking an event placeholder, holding its type and text.
 */
namespace Certes.Diagnostics.Common.Pattern
{
	internal sealed class EventToken : Token
	{
		private EventToken()
		{
		}

		public EventToken(string _text)
		{
			type = TokenType.Event;
			text = _text;
		}
	}
}
