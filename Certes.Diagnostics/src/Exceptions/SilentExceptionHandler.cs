namespace Certes.Diagnostics.Exceptions
{
	/// <summary>
	/// The default exception handler of loggers: it drops every logging failure.
	/// </summary>
	public sealed class SilentExceptionHandler : IExceptionHandler
	{
		public void Handle(LoggerException exception)
		{
		}

		public void Open()
		{
		}

		public void Close()
		{
		}
	}
}
