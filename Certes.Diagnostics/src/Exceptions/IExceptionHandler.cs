namespace Certes.Diagnostics.Exceptions 
{

	/// <summary>
	/// Exception handler that can be used by clients to support exception handling when the exception is 
	/// instantiated but not actually thrown.
	/// </summary>
	public interface IExceptionHandler 
	{

		#region Methods

        /// <summary>
		/// Method to which an exception is sent once it is instantiated.
		/// </summary>
		/// <param name="exception">Exception (<see cref="LoggerException" />) 
		/// that is instantiated (but not yet thrown)</param>
		void Handle(LoggerException exception) ;
	
		/// <summary>
		/// Open method. This is useful to do additional setup such as synchronized blocks, changing the 
		/// default alert level, and so on.
		/// 
		/// This method must not call any methods on any classes but it is expected to da all the processing 
		/// itself. Also it must not raise exceptions any class, and must not instantiate any exceptions either
		/// 
		/// Note that the exception handler need not be open when passed to the logger at configuration 
		/// since the logger will automaically use the <c>Open</c> and <c>Close</c> methods as appropriate 
		/// (only once per instance).	
		/// </summary>
		void Open () ;
	
		/// <summary>
		/// Close method.
		/// This method must not call any methods on any classes but it is expected to do all the processing
		/// by itself. Also it must not raise any exceptions either.
		/// </summary>
		void Close () ;

		#endregion

	}
}
