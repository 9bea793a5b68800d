using System;
using System.Text;
using Certes.Diagnostics ;

namespace Certes.Diagnostics 
{

	/// <summary>
	/// <p>Provides a method for logging type-specific information with data formatters.</p>
	/// 
	/// <p>To do that you must write a class which extends <c>TypeFormatter</c>. Return the type
	/// to know about from <c>SupportedType</c> and override all the other abstract members.</p>
	/// </summary>
	public abstract class TypeFormatter {

		#region Properties

		/// <summary>
		/// Data formatter. This has to be set before formatting a object.
		/// </summary>
		private DataFormatter dataFormatter = null;

		/// <summary>
		/// Encoding. Though UTF-8 is the default encoding it is settable
		/// by subclasses.
		/// </summary>
		protected Encoding encoding = Encoding.UTF8;

		#endregion
	
        #region Olverridden methods and Constructors

        /// <summary>
		/// Constructor has to be called from the subclasses.
		/// </summary>
		protected TypeFormatter( ) {
		}
	
		/// <summary>
		/// Gets the type that this object supports. This is used by Datafomatters 
		/// to know which object this formatter is capable of formatting.
		/// </summary>
		public abstract Type SupportedType {
			get ;
		}
	
		/// <summary>
		/// Gets a description like name or identifier for the type supported by this TypeFormatter.
		/// As a convention this should not contain any special characters like '&lt;', '&gt;' etc.
		/// and just contain alpha-numerics.
		/// </summary>
		/// <returns>String Some name that identifies the supported class of this object.</returns>
		public abstract string SupportedTypeDescriptor {
			get ;
		}
	
        #endregion

        #region Formatting methods

        /// <summary>
		/// sets the data formatter that will be used for formatting. This formatter is
		/// made available in the formatting method so that subformatting can be done
		/// using further method calls into the data formatter.
		/// </summary>
		public DataFormatter DataFormatter {
			set {
				// Locking on this instance makes the check and assignment atomic, so only one data
				// formatter can ever be attached.
				lock (this) {
				
					// Setting null is ignored and does not detach the current formatter.
					if (value == null)
					{
						return ;
					}
					if (dataFormatter != null) 
					{
						// A formatter is bound to one data formatter; use Copy to get another
						// instance for a second one.
						throw new InvalidOperationException ("A TypeFormatter instance can only be used with one data formatter") ;
					}
					dataFormatter = value ;
				}
			}
		}
	
		/// <summary>
		/// Appends a string representation of the object given to the string builder. 
		/// <note> The data formatter is made available at this point.</note>
		/// </summary>
		/// <param name="o">to be formatted.</param>
		/// <param name="sb">string builder to append to.</param>
		public virtual void Format (object o, StringBuilder sb) 
		{
			// Default appends the result of Format(object); subclasses can override to write
			// straight into the builder.
			sb.Append (Format (o)) ;
		}
	
		/// <summary>
		/// Creates a string representation of the object given. 
		/// <note> The data formatter is made available at this point.</note>
		/// </summary>
		/// <param name="o">to be formatted.</param>
		/// <returns>String the formatted blob</returns>
		public abstract string Format (object o) ;
	
		/// <summary>
		/// Tells what encoding has been used for the string.
		/// </summary>
		/// <returns>Encoding the encoding.</returns>
		public Encoding Encoding {
			set {
				// Null is rejected, so the encoding is never null unless a subclass assigns the
				// field directly.
				if (value == null) {
					throw new ArgumentNullException () ;
				}
				encoding = value ;
			}
			get {
				return encoding ;
			}
		}


		#endregion

		#region Configuration methods

		/// <summary>
		/// Should return true if it is ok to pass through the object to the formatter
		/// chain as is and not format it at all. This is used by OuputWriter to see
		/// if it can pass through the object and skip formatting if there is no option.
		/// 
		/// Note that this is checked only if there is no user chosen format modifier.
		/// Ex:
		/// <p>
		/// <c>f(%s)</c> will need formatting
		/// </p>
		/// 
		/// if any object in the blob has this flag set to false.
		/// </summary>
		/// <returns>bool Whether to pass thru</returns>
		public abstract bool IsPassThroughRequested {
			get ;
		}
	
		/// <summary>
		/// Get a copy of the type formatter as some clone of it.. using new()
		/// or other such methods. This is for multithreading purposes when
		/// a category needs to have a Type Formatter be assigned to it and
		/// then make it thread safe for that category. So 
		/// it follows that we need to have one exemplar of the type formatter
		/// per category and a clone per thread.
		/// </summary>
		/// <returns>TypeFormatter a fresh copy of the type formatter</returns>
		public abstract TypeFormatter Copy ();

		#endregion

	}

}
