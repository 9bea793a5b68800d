namespace Certes.Diagnostics.Exceptions
{
	using System;
	using System.Text;
	using System.IO;

	///<summary>
	///This class implements an exception handler for the logging engine that
	///serializes Exceptions to a Stream.
	///<para>A ExceptionFormatter is used to determine how the Exception and the context
	///information is serialized.</para>
	///</summary>
	public class StreamExceptionHandler : IExceptionHandler
	{
		// <summary>Constant describing the open state of this handler</summary>
		private const int OPEN = 1;

		// <summary>Constant describing the closed state of this handler</summary>
		private const int CLOSED = 0;

		// <summary>String containing platform specific new line sequence</summary>
		protected static readonly string NEW_LINE = new string(new char[]{'\r', '\n'});

		///<summary>Constructs an instance of the StreamExceptionHandler</summary>
		public StreamExceptionHandler()
		{
		} // StreamExceptionHandler constructor

		///<summary>Constructs an instance of the StreamExceptionHandler</summary>
		///<param name="_stream">Stream to write to</param>
		public StreamExceptionHandler(Stream _stream)
		{
			// A null stream is rejected here, but the parameterless constructor and the Stream
			// setter both leave the stream null, and Open refuses to start in that case.
			if (_stream == null)
			{
				throw new ArgumentNullException();
			}
			stream = _stream;
		} // StreamExceptionHandler constructor

		///<summary>Constructs an instance of the StreamExceptionHandler</summary>
		///<param name="_stream">Stream to write to</param>
		///<param name="_exceptionFormatter">ExceptionFormatter to use for Exception formatting</param>
		public StreamExceptionHandler(Stream _stream, ExceptionFormatter _exceptionFormatter)
		{
			// Both arguments are checked together, so the exception does not say which one was
			// null.
			if (_stream == null || _exceptionFormatter == null)
			{
				throw new ArgumentNullException();
			}
			stream = _stream;
			exceptionFormatter = _exceptionFormatter;
		} // StreamExceptionHandler constructor

		///<summary>Sets Stream</summary>
		public Stream Stream
		{
			get
			{
				return stream;
			}
			set
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// The stream may only be swapped while closed, because the writer is built
					// over it in Open and would keep writing to the old stream.
					if (state == OPEN)
					{
						// This throws ArgumentNullException even though the value is not the
						// problem; callers catching by type should expect this exception, not an
						// InvalidOperationException.
						throw new ArgumentNullException("This property cannot be set while the instance is open");
					}
					stream = value;
				}
			}
		}

		///<summary>Sets Encoding</summary>
		///<remarks>Setting it after the instance
		///has been opened will cause an ApplicationException to be thrown</remarks>
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				// A null encoding is refused before taking the lock, so Open never gets a null
				// encoding for its writer.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// Encoding is fixed once open, because the StreamWriter has already been
					// created with the previous value.
					if (state == OPEN)
					{
						throw new ApplicationException("Cannot set this property while the instance is open");
					}
					encoding = value;
					// The formatter is kept in step with the handler, so whatever it derives from
					// Encoding matches the bytes actually written.
					exceptionFormatter.Encoding = encoding;
				}
			}
		}

		///<summary>Gets/sets ExceptionFormatter to use for Exception serialization</summary>
		public ExceptionFormatter ExceptionFormatter
		{
			get
			{
				return(exceptionFormatter);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				// This setter takes no lock and does not check state, so the formatter can be
				// replaced while Handle is running on another thread.
				exceptionFormatter = value;
			}
		}

		///<summary>Gets/sets IsLinebreakingEnabled</summary>
		public bool IsLineBreakingEnabled
		{
			get
			{
				return(isLineBreakingEnabled);
			}
			set
			{
				isLineBreakingEnabled = value;
			}
		}

		///<summary>Gets/sets IsStreamClosingEnabled</summary>
		public bool IsStreamClosingEnabled
		{
			get
			{
				return(isStreamClosingEnabled);
			}
			set
			{
				isStreamClosingEnabled = value;
			}
		}


		// IExceptionHandler method implementation
		///<summary>
		///Handle a logging failure
		///<para>This method is called on the application or logging thread that attempted
		///to log the event.  It is serialized, only one thread can be in here at a time.</para>
		///<para>The Exception is serialized to the stream. An exception while
		///writing is caught and its stack trace is written to the console.</para>
		///</summary>
		///<param name="exception">LoggerException instance containing
		///the logging failure and event that could not be logged.</param>  
		public void Handle(LoggerException exception)
		{
			// A null failure is ignored silently rather than raising an error from inside the
			// error path.
			if (exception == null)
			{
				return;
			}

			// Make sure single instance lock is not being held
			lock (monitor)
			{
				// A batch carries several inner failures; each one is formatted and written on its
				// own, all after a single header.
				if (exception.IsBatchException) // batch of exception treat very differently
				{
					// Since we catch all exceptions here we'll write to the console
					try
					{
						// Write header if we haven't already
						if (!headerWritten)
						{
							// The list header is written at most once per Open, because Open
							// resets headerWritten and Close writes the matching footer only if it
							// is set.
							string lineBuffer = exceptionFormatter.GetExceptionListHeader();

							// A formatter may return null for the header; the flag is still set,
							// so Close will then ask for a footer.
							if (lineBuffer != null)
							{
								if (isLineBreakingEnabled)
								{
									streamWriter.Write(NEW_LINE);
								}

								streamWriter.Write(lineBuffer);
								                          
								if (isLineBreakingEnabled)
								{
									streamWriter.Write(NEW_LINE);
								}
									
							}
							// The flag is set even if no header text was written, so a failing
							// formatter is not asked again on every call.
							headerWritten = true;
						}

						// Write each Exception...
						for (int i = 0; i < exception.Exceptions.Length; i++)
						{
							// write out each exception.
							streamWriter.Write(exceptionFormatter.Format(exception.Exceptions[i]));

							if (isLineBreakingEnabled)
							{
								streamWriter.Write(NEW_LINE);
							}
						}
						// Flushing after each call keeps the output intact if the process ends
						// without Close; the writer buffers up to 64 KB.
						streamWriter.Flush();
					}
					catch (Exception e)
					{
						// Every write failure is swallowed and only printed to the console, so a
						// logging fault can never throw back into the caller.
						Console.WriteLine("Exception occurred while handling logging exception (stack trace follows):");
						Console.WriteLine(e.StackTrace);
					}
				}
				else
				{
					// Since we catch all exceptions here we'll write to the console
					try 
					{
						// Write header if we haven't already
						if (!headerWritten)
						{
							// This is the same header logic as the batch branch; the two must stay
							// in step or headers will differ between single and batch failures.
							string lineBuffer = exceptionFormatter.GetExceptionListHeader();

							if (lineBuffer != null)
							{
								if (isLineBreakingEnabled)
								{
									streamWriter.Write(NEW_LINE);
								}

								streamWriter.Write(lineBuffer);
								
								if (isLineBreakingEnabled)
								{
									streamWriter.Write(NEW_LINE);
								}
									
							}
							headerWritten = true;
						}						

						// write out each exception
						streamWriter.Write(exceptionFormatter.Format(exception));
					
						// With line breaking on, each formatted failure ends with CR LF, so one
						// record occupies its own block of lines.
						if (isLineBreakingEnabled)
						{
							streamWriter.Write(NEW_LINE);
						}

						// actually write the log entries out
						streamWriter.Flush();
					}
					catch (Exception e)
					{
						Console.WriteLine("Exception occurred while handling logging exception (stack trace follows):");
						Console.WriteLine(e.StackTrace);
					}
				}
			}

		} // Handle method


		// IExceptionHandler method implementation
		///<summary>Returns true if this instance has been opened</summary>
		public bool IsOpen
		{
			get
			{
				// Make sure single instance lock is not being held
				lock (monitor)
				{
					// State is read under the lock, so the caller sees a value that no Open or
					// Close is still changing.
					return(state == OPEN);
				}
			}
		} // IsOpen property


		// IExceptionHandler method implementation
		///<summary>
		///Open the handler for operation
		///<para>This method is called under the internal lock of the exception manager that
		///owns this handler.  As such, further client synchronization is not required
		///unless the instance is exposed externally.</para>
		///<para>This method creates a writer over the Stream provided and prepares the handler
		///to write log messages.</para>
		///<para>This method can throw any exception.</para>
		///</summary>  
		public void Open()
		{
			// Make sure single instance lock is not being held
			lock (monitor)
			{
				//  Do nothing if we're already open
				if (state == OPEN)
				{
					// Opening again has no effect, so the existing writer, and whether the header
					// was written, stay as they are.
					return;
				}

				if (stream == null)
				{
					// A handler built with the parameterless constructor must have its Stream set
					// before it can be opened.
					throw new ApplicationException("No stream set-- cannot open");
				}

				// The buffer is 65536 chars; Handle flushes after every call, so the buffer only
				// collects one call's output at a time.
				streamWriter = new StreamWriter(stream, encoding, 65536);
				// Each Open starts a new list, so the header is written again before the first
				// failure that follows.
				headerWritten = false;
				state = OPEN;
			}
		} // Open method



		// IExceptionHandler method implementation
		///<summary>
		///Safely shut down all output functions
		///<para>This method is called under the internal lock of the exception manager that
		///owns this handler.  As such, further client synchronization is not required
		///unless the instance is exposed externally.</para>
		///<para>This method is also still called if the instance is not open.</para>
		///<para>This method can throw any exception.</para>
		///</summary>  
		public void Close()
		{
			string lineBuffer;

			// Make sure single instance lock is not being held
			lock (monitor)
			{
				// Do nothing if we're already closed
				if (state == CLOSED)
				{
					// Close may be called while not open; in that case it does nothing, and writes
					// no footer without a header.
					return; 
				}
			
				// A failing flush is ignored and the stream is closed anyway.
				if (headerWritten)
				{
					// The footer is written only when a header was, so the list elements stay
					// balanced.
					lineBuffer = exceptionFormatter.GetExceptionListFooter();

					if (lineBuffer != null)
					{
						// This Write is outside the try, so an error here escapes Close and leaves
						// the state open.
						streamWriter.Write(lineBuffer);
		
						if (isLineBreakingEnabled)
						{
							streamWriter.Write(NEW_LINE);
						}
						try
						{
							streamWriter.Flush();
						}
						catch
						{
						}
					}
				}

				// Closing the underlying stream is off by default, because the caller normally
				// owns the stream.
				if (isStreamClosingEnabled)
				{
					// ignore any failure to release this stream
					try
					{
						stream.Close();
					}
					catch
					{
					}
					// After the stream is closed it is dropped, so a new stream must be set before
					// opening again.
					stream = null;
				}

				// The writer is dropped without Dispose; disposing it would also close the stream,
				// even when closing is disabled.
				streamWriter = null;
				state = CLOSED;
			}
		} // Close method

		// The Stream messages are serialized to.
		private Stream stream = null;
		// The StreamWriter messages are serialized to.
		private StreamWriter streamWriter = null;
		// Encoding to be used to transmit messages, the default is UTF8
		private Encoding encoding = Encoding.UTF8;
		// True if stream header has been written to the stream
		private bool headerWritten = false;
		// The state of this instance, enumerated type
		private int state = CLOSED;
		// Describes if line breaking is enabled or not
		private	bool isLineBreakingEnabled = true;
		// Describes if stream closing is enabled or not
		private	bool isStreamClosingEnabled = false;
		// ExceptionFormatter to use for serializing the exception
		private ExceptionFormatter exceptionFormatter = new XMLExceptionFormatter();
		// Lock object for single instance level locking.
		private object monitor = new object();
	} // StreamExceptionHandler class
} // Diagnostics.Exceptions namespace
