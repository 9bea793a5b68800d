using System;
using Certes.Diagnostics ;
using Certes.Diagnostics.EventFormatters ;

namespace Certes.Diagnostics 
{
	/// <summary>
	/// Defines an event with its attributes and methods.
	/// </summary>
	public sealed class Event 
	{ 
		#region Internal properties

		/// <summary>
		/// Default event formatter is XML. 
		/// </summary>
		private static EventFormatter eventFormatter = new XMLEventFormatter();

		#endregion

		#region Private fields

        /// <summary>
		/// Context of the event
		/// </summary>
		private Context context;
	
		/// <summary>
		/// ID of the event
		/// </summary>
		private string id;

		/// <summary>
		/// Level of the event
		/// </summary>
		private Level level;

		/// <summary>
		/// Timestamp of the event
		/// </summary>
		private DateTime timestamp;

		/// <summary>
		/// Message of the event
		/// </summary>
		private string message;

		/// <summary>
		/// Data of the event
		/// </summary>
		private object data;

		/// <summary>
		/// Category of the event
		/// </summary>
		private string category;

		/// <summary>
		/// Code of the event
		/// </summary>
		private string code;

		#endregion

		#region Public properties

        /// <summary>
		/// Gets and sets the context of this event
		/// </summary>
		public Context Context {
			get {
				return context ;
			}
			set {
				// Each setter only writes while the field is still null, so a value given once, in
				// a constructor or a setter, cannot be replaced; setting null leaves the field
				// open.
				if (context == null) 
				{
					context = value ;
				}
			}
		}
	
		/// <summary>
		/// Gets and sets the id of this event
		/// </summary>
		public string ID {
			get {
				return id;
			}
			set {
				if (id == null)
				{
					id = value;
				}
			}
		}
	
		/// <summary>
		/// Gets and sets the level of this event
		/// </summary>
		public Level Level {
			get {
				return level;
			}
			set {
				if (level == null)
				{
					level = value ;
				}
			}
		}
	
		/// <summary>
		/// Gets the timestamp of this event
		/// </summary>
		public DateTime Timestamp {
			get {
				return timestamp;
			}
		}
	
		/// <summary>
		/// Gets and sets the message of this event
		/// </summary>
		public string Message {
			get {
				return message;
			}
			set {
				if (message == null)
				{
					message = value;
				}
			}
		}
	
		/// <summary>
		/// Gets or sets the data to be logged with this event.
		/// </summary>
		public object Data {
			get {
				return data;
			}
			set {
				if (data == null)
				{
					data = value;
				}
			}
		}
	
		/// <summary>
		/// Gets or sets the category of this event.
		/// </summary>
		public string Category {
			get {
				return category ;
			}
			set {
				if (category == null)
				{
					category = value ;
				}
			}
		}
	
		/// <summary>
		/// Gets or sets the code of this event.
		/// </summary>
		public string Code {
			get {
				return code ;
			}
			set {
				if (code == null)
				{
					code = value ;
				}
			}
		}

		#endregion

		#region Constructors

        /// <summary>
		/// Creates a new instance of the <c>Event</c> class. Timestamp will be the current time.
		/// </summary>
		public Event () 
		{
			// DateTime.Now is local time; constructors taking a timestamp use the value given as
			// is.
			timestamp = DateTime.Now ;
		}
	
		/// <summary>
		/// Creates a new instance of the <c>Event</c> class with a given timestamp.
		/// </summary>
		/// <param name="_timestamp">timestamp</param>
		public Event (DateTime _timestamp) 
		{
			timestamp = _timestamp;
		}
	
		/// <summary>
		/// Creates a new instance of the <c>Event</c> class. Timestamp will be the current time.
		/// </summary>
		/// <param name="_level">level</param>
		/// <param name="_message">message</param>
		/// <param name="_data">data</param>
		/// <param name="_category">category</param>
		/// <param name="_code">code</param>
		public Event (Level _level, string _message, object _data, string _category, string _code) 
		{
			timestamp = DateTime.Now;
			level = _level;
			message = _message;
			data = _data;
			category = _category;
			code = _code;
			// The context stays null so a logger can later attach one through the write-once
			// Context setter.
			context = null;
			id = null;
		}
	
		/// <summary>
		/// Creates a new instance of the <c>Event</c> class.
		/// </summary>
		/// <param name="_timestamp">timestamp</param>
		/// <param name="_level">level</param>
		/// <param name="_message">message</param>
		/// <param name="_data">data</param>
		/// <param name="_category">category</param>
		/// <param name="_code">code</param>
		public Event (DateTime _timestamp, Level _level, string _message, object _data, string _category, string _code) 
		{
			timestamp = _timestamp;
			level = _level;
			message = _message;
			data = _data;
			category = _category;
			code = _code;
			context = null;
			id = null;
		}
	
		/// <summary>
		/// Creates a new instance of the <c>Event</c> class. Timestamp will be the current time.
		/// </summary>
		/// <param name="_level">level</param>
		/// <param name="_message">message</param>
		/// <param name="_data">data</param>
		/// <param name="_category">category</param>
		/// <param name="_code">code</param>
		/// <param name="_id">id</param>
		public Event (Level _level, string _message, object _data, string _category, string _code, string _id) 
		{
			timestamp = DateTime.Now ;
			level = _level ;
			message = _message ;
			data = _data ;
			category = _category ;
			code = _code ;
			id = _id ;
			context = null ;
		}

		/// <summary>
		/// Creates a new instance of the <c>Event</c> class.
		/// </summary>
		/// <param name="_timestamp">timestamp</param>
		/// <param name="_level">level</param>
		/// <param name="_message">message</param>
		/// <param name="_data">data</param>
		/// <param name="_category">category</param>
		/// <param name="_code">code</param>
		/// <param name="_id">id</param>
		public Event (DateTime _timestamp, Level _level, string _message, object _data, string _category, string _code, string _id) 
		{
			timestamp = _timestamp ;
			level = _level ;
			message = _message ;
			data = _data ;
			category = _category ;
			code = _code ;
			id = _id ;
			context = null ;
		}

        #endregion

        #region Overridden methods

        /// <summary>
		/// Gets a string representation of this event.
		/// </summary>
		/// <returns>String</returns>
		public override String ToString() 
		{
			// Formatting goes through one static XML formatter shared by all events.
			return eventFormatter.Format (this) ;
		}

		#endregion

	}
}
