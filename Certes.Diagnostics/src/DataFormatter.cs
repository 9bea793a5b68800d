using System;
using System.Collections;
using System.Text;

namespace Certes.Diagnostics
{
	/// <summary>
	/// Base class of the formatters that turn the data logged with an <see cref="Event"/> into text.
	/// Types that no built-in rule covers are handed to a registered <see cref="TypeFormatter"/>.
	/// </summary>
	public abstract class DataFormatter
	{
		#region Type Constants

		protected static readonly Type STRING = typeof( string );
		protected static readonly Type BOOLEAN = typeof( bool );
		protected static readonly Type CHAR = typeof( char );
		protected static readonly Type BYTE = typeof( byte );
		protected static readonly Type SBYTE = typeof( sbyte );
		protected static readonly Type INT16 = typeof( short );
		protected static readonly Type UINT16 = typeof( ushort );
		protected static readonly Type INT32 = typeof( int );
		protected static readonly Type UINT32 = typeof( uint );
		protected static readonly Type INT64 = typeof( long );
		protected static readonly Type UINT64 = typeof( ulong );
		protected static readonly Type SINGLE = typeof( float );
		protected static readonly Type DOUBLE = typeof( double );
		protected static readonly Type DECIMAL = typeof( decimal );
		protected static readonly Type DATE_TIME = typeof( DateTime );
		protected static readonly Type TIMESPAN = typeof( TimeSpan );

		#endregion

		#region Instance Fields

		/// <summary>Format strings per value kind; null means the type's own ToString.</summary>
		protected string dateTimeFormat = null;
		protected string decimalFormat = null;
		protected string doubleFormat = null;
		protected string floatFormat = null;
		protected string integerFormat = null;
		protected string longFormat = null;
		protected string trueValue = "true";
		protected string falseValue = "false";
		protected bool isKeySortingEnabled = false;
		protected bool isListSortingEnabled = false;
		protected int maximumDepth = 10;
		protected Encoding encoding = Encoding.UTF8;
		protected readonly object monitor = new object();

		private Hashtable typeFormatters = new Hashtable();

		#endregion

		protected DataFormatter()
		{
		}

		/// <summary>Formats the data into a new string.</summary>
		public abstract string Format( object o );

		/// <summary>Formats the data and appends it to the string builder.</summary>
		public abstract void Format( object o, StringBuilder sb );

		/// <summary>Returns a deep copy, so that one instance is never shared between formatters.</summary>
		public abstract DataFormatter Copy();

		/// <summary>The encoding of the text this formatter produces.</summary>
		public Encoding Encoding
		{
			get { return encoding; }
			set
			{
				if( value == null )
					throw new ArgumentNullException();
				encoding = value;
			}
		}

		/// <summary>The nesting depth below which lists and maps are still written out.</summary>
		public int MaximumDepth
		{
			get { return maximumDepth; }
		}

		/// <summary>Registers a type formatter for its supported type, replacing any earlier one.</summary>
		public void AddTypeFormatter( TypeFormatter typeFormatter )
		{
			if( typeFormatter == null )
				throw new ArgumentNullException();
			typeFormatter.DataFormatter = this;
			lock( typeFormatters )
				typeFormatters[ typeFormatter.SupportedType ] = typeFormatter;
		}

		/// <summary>The type formatter registered for the type; null if none.</summary>
		public TypeFormatter GetTypeFormatter( Type type )
		{
			lock( typeFormatters )
				return (TypeFormatter) typeFormatters[ type ];
		}

		/// <summary>Text of a value that is not a list or map: the format strings, the boolean
		/// texts and the registered type formatters apply; null gives "null".</summary>
		protected string FormatValue( object o )
		{
			if( o == null )
				return "null";
			Type type = o.GetType();
			if( type == STRING )
				return (string) o;
			if( type == BOOLEAN )
				return (bool) o ? trueValue : falseValue;
			string format = null;
			if( type == INT32 || type == INT16 || type == UINT16 || type == UINT32 || type == BYTE || type == SBYTE )
				format = integerFormat;
			else if( type == INT64 || type == UINT64 )
				format = longFormat;
			else if( type == SINGLE )
				format = floatFormat;
			else if( type == DOUBLE )
				format = doubleFormat;
			else if( type == DECIMAL )
				format = decimalFormat;
			else if( type == DATE_TIME )
				format = dateTimeFormat;
			if( format != null )
				return ( (IFormattable) o ).ToString( format, null );
			TypeFormatter typeFormatter = GetTypeFormatter( type );
			return typeFormatter != null ? typeFormatter.Format( o ) : o.ToString();
		}

		/// <summary>Copies the formats, texts and type formatters into a new formatter (used by Copy).</summary>
		protected void CopySettings( DataFormatter copy )
		{
			TypeFormatter[] formatters = TypeFormatters;
			for( int i = 0; i < formatters.Length; i++ )
				copy.AddTypeFormatter( formatters[i].Copy() );
			copy.dateTimeFormat = dateTimeFormat;
			copy.decimalFormat = decimalFormat;
			copy.doubleFormat = doubleFormat;
			copy.floatFormat = floatFormat;
			copy.integerFormat = integerFormat;
			copy.longFormat = longFormat;
			copy.trueValue = trueValue;
			copy.falseValue = falseValue;
			copy.isKeySortingEnabled = isKeySortingEnabled;
			copy.isListSortingEnabled = isListSortingEnabled;
			copy.maximumDepth = maximumDepth;
			copy.encoding = encoding;
		}

		/// <summary>All registered type formatters.</summary>
		public TypeFormatter[] TypeFormatters
		{
			get
			{
				lock( typeFormatters )
				{
					TypeFormatter[] result = new TypeFormatter[ typeFormatters.Count ];
					typeFormatters.Values.CopyTo( result, 0 );
					return result;
				}
			}
		}
	}
}
