/*
 * Holds the naming and layout choices for XML output. Element names and attribute names each get a
 * case style and a word separator, and there are settings for indentation, its width and a version
 * line. The two GetFormatted methods split a name on single spaces, recase the words and join them
 * with the chosen separator. The combined Case and Separator properties set the element and
 * attribute choice together, and Copy gives an independent instance holding all seven settings.
 */
#region Using Directives

using System;
using System.Text;

#endregion

namespace Certes.Diagnostics.XML
{
	/// <summary>
	/// This class encapsulates formatting options for XML generation.
	/// </summary>
	public sealed class XMLFormatOptions
	{
		#region Constants
		
		private const string BLANK_STRING = "";
		private const string HYPHEN = "-";
		private const string SPACE = " ";
		private const string UNDERSCORE = "_";
		
		#endregion
        
        #region Static Variables
        
        /// <summary>
        /// Splitting on this gives one part per single space, so "a  b" yields "a", an empty part
        /// and "b".
        /// </summary>
        private static char[] SPACE_ARRAY = new char[] { ' ' };
        
        #endregion
		
		#region Instance Variables
		
		private Case elementCase;
		private Separator elementSeparator;
		private Case attributeCase;
		private Separator attributeSeparator;
		private bool isIndentationEnabled;
		/// <summary>
		/// The default width is 3 and the setter keeps it at 1 or more; no constructor changes it
		/// or the version-line flag.
		/// </summary>
		private int indentationWidth = 3;
		
		private bool isVersionLineEnabled = false;
		
		#endregion
        
        #region Object Constructors
		
		/// <summary>
		/// This method initializes the options.
		/// </summary>
		public XMLFormatOptions()
		{
			// Defaults are heads-down camel case with no separator for both elements and
			// attributes, with indentation off.
			this.elementCase = Certes.Diagnostics.XML.Case.HeadsDownCamel;
			this.elementSeparator = Certes.Diagnostics.XML.Separator.None;
			this.attributeCase = Certes.Diagnostics.XML.Case.HeadsDownCamel;
			this.attributeSeparator = Certes.Diagnostics.XML.Separator.None;
			this.isIndentationEnabled = false;
		}
		
		/// <summary>
		/// This method initializes the options.
		/// @param _case One of the Case.* constants.
		/// @param _separator One of the Separator.* constants.
		/// </summary>
		public XMLFormatOptions( Case _case, Separator _separator )
		{
			// Element and attribute names share the same case and separator.
			this.elementCase = _case;
			this.attributeCase = _case;
			this.elementSeparator = _separator;
			this.attributeSeparator = _separator;
			this.isIndentationEnabled = false;
		}
		
		/// <summary>
		/// This method initializes the options.
		/// @param _case One of the Case.* constants.
		/// @param _separator One of the Separator.* constants.
		/// </summary>
		public XMLFormatOptions( Case _case, Separator _separator, bool _isIndentationEnabled )
		{
			this.elementCase = _case;
			this.attributeCase = _case;
			this.elementSeparator = _separator;
			this.attributeSeparator = _separator;
			this.isIndentationEnabled = _isIndentationEnabled;
		}
		
		/// <summary>
		/// This method initializes the options.
		/// @param _case One of the Case.* constants.
		/// @param _separator One of the Separator.* constants.
		/// </summary>
		public XMLFormatOptions( Case _elementCase, Separator _elementSeparator, Case _attributeCase, Separator _attributeSeparator )
		{
			// Element and attribute names can differ here, for example Upper for elements and
			// Lower for attributes.
			this.elementCase = _elementCase;
			this.elementSeparator = _elementSeparator;
			this.attributeCase = _attributeCase;
			this.attributeSeparator = _attributeSeparator;
			this.isIndentationEnabled = false;
		}
		
		/// <summary>
		/// This method initializes the options.
		/// @param _case One of the Case.* constants.
		/// @param _separator One of the Separator.* constants.
		/// </summary>
		public XMLFormatOptions( Case _elementCase, Separator _elementSeparator, Case _attributeCase, Separator _attributeSeparator, bool _isIndentationEnabled )
		{
			this.elementCase = _elementCase;
			this.elementSeparator = _elementSeparator;
			this.attributeCase = _attributeCase;
			this.attributeSeparator = _attributeSeparator;
			this.isIndentationEnabled = _isIndentationEnabled;
		}
		
		#endregion
        
        #region Class Methods
        
        /// <summary>
        /// Copies field by field, including indentationWidth and isVersionLineEnabled, which no
        /// constructor takes.
        /// </summary>
        public XMLFormatOptions Copy()
        {
            XMLFormatOptions options = new XMLFormatOptions();
			options.elementCase = this.elementCase;
			options.elementSeparator = this.elementSeparator;
			options.attributeCase = this.attributeCase;
			options.attributeSeparator = this.attributeSeparator;
			options.isIndentationEnabled = this.isIndentationEnabled;
			options.indentationWidth = this.indentationWidth;
			options.isVersionLineEnabled = this.isVersionLineEnabled;
            return options;
        }
        
        #endregion
        
        #region Class Properties
        
        /// <summary>
        /// Write-only; sets the element and attribute case together, which are read back through
        /// ElementCase and AttributeCase.
        /// </summary>
        public Case Case
		{
			set
			{
				this.elementCase = value;
				this.attributeCase = value;
			}
		}
		
		/// <summary>
		/// Write-only; sets both separators together.
		/// </summary>
		public Separator Separator
		{
			set
			{
				this.elementSeparator = value;
				this.attributeSeparator = value;
			}
		}
		
		public Case ElementCase
		{
			get
			{
				return this.elementCase;
			}
			
			set
			{
				this.elementCase = value;
			}
		}
		
		public Separator ElementSeparator
		{
			get
			{
				return this.elementSeparator;
			}
			
			set
			{
				this.elementSeparator = value;
			}
		}
		
		public Case AttributeCase
		{
			get
			{
				return this.attributeCase;
			}
			
			set
			{
				this.attributeCase = value;
			}
		}
		
		public Separator AttributeSeparator
		{
			get
			{
				return this.attributeSeparator;
			}
			
			set
			{
				this.attributeSeparator = value;
			}
		}
		
		public bool IsIndentationEnabled
		{
			get
			{
				return this.isIndentationEnabled;
			}
			
			set
			{
				this.isIndentationEnabled = value;
			}
		}
		
		public int IndentationWidth
		{
			get
			{
				return this.indentationWidth;
			}
			
			set
			{
				// Widths of 0 or less become 1.
				this.indentationWidth = System.Math.Max( 1, value );
			}
		}
		
		public bool IsVersionLineEnabled
		{
			get
			{
				return this.isVersionLineEnabled;
			}
			
			set
			{
				this.isVersionLineEnabled = value;
			}
		}
		
		#endregion
        
		// This method formats the given name according to the current
		// set attribute separator and attribute case options.
		// @param name The name to format.
		// @return The formatted name.
		public string GetFormattedAttributeName( string name )
		{
			// The separator is a hyphen or an underscore for those two Separator values, and empty
			// for any other, so the parts are run together.
			string separator;
			
			if( this.attributeSeparator == Certes.Diagnostics.XML.Separator.Hyphen )
			{
				separator = XMLFormatOptions.HYPHEN;
			}
			else if( this.attributeSeparator == Certes.Diagnostics.XML.Separator.Underscore )
			{
				separator = XMLFormatOptions.UNDERSCORE;
			}
			else
			{
				separator = XMLFormatOptions.BLANK_STRING;
			}
			
			// Lower and Upper recase the whole name and join its parts, keeping empty parts:
			// "Event  Time" with Hyphen and Lower gives "event--time".
			if( this.attributeCase == Certes.Diagnostics.XML.Case.Lower )
			{
				return string.Join( separator, name.ToLower().Split( SPACE_ARRAY ) );
			}
			else if( this.attributeCase == Certes.Diagnostics.XML.Case.Upper )
			{
				return string.Join( separator, name.ToUpper().Split( SPACE_ARRAY ) );
			}
			else if( this.attributeCase == Certes.Diagnostics.XML.Case.HeadsDownCamel )
			{
				// Heads-down camel lowercases the whole first part and uppercases only the first
				// letter of each later part, leaving the rest as written. "XML data Value" gives
				// "xmlDataValue" with no separator and "xml_Data_Value" with Underscore.
				string[] parts = name.Split( SPACE_ARRAY );
                StringBuilder formattedNameBuilder = new StringBuilder( 64 );
				
				if( parts.Length > 0 )
				{
					formattedNameBuilder.Append( parts[0].ToLower() );
					
					for( int i = 1; i < parts.Length; ++i )
					{
						// The separator is added even before an empty part, so doubled spaces give
						// doubled separators.
						formattedNameBuilder.Append( separator );
						string part = parts[i];
						
						if( part.Length > 0 )
						{
							formattedNameBuilder.Append( char.ToUpper( part[0] ) );
							
							for( int j = 1; j < part.Length; ++j )
							{
								formattedNameBuilder.Append( part[j] );
							}
						}
					}
				}
				
				return formattedNameBuilder.ToString();
			}
			else    // Camel
			{
				// Any other Case value takes this branch. Every part, including the first, gets
				// only its first letter uppercased, so "XML data" gives "XMLData" and "event time"
				// gives "EventTime".
				string[] parts = name.Split( SPACE_ARRAY );
                StringBuilder formattedNameBuilder = new StringBuilder( 64 );
                
                if( parts.Length > 0 )
                {
                    string part = parts[0];
                    
                    if( part.Length > 0 )
                    {
                        formattedNameBuilder.Append( char.ToUpper( part[0] ) );
                        
                        for( int j = 1; j < part.Length; ++j )
                        {
                            formattedNameBuilder.Append( part[j] );
                        }
                    }
                    
                    for( int i = 1; i < parts.Length; ++i )
                    {
                        formattedNameBuilder.Append( separator );
                        part = parts[i];

                        if( part.Length > 0 )
                        {
                            formattedNameBuilder.Append( char.ToUpper( part[0] ) );

                            for( int j = 1; j < part.Length; ++j )
                            {
                                formattedNameBuilder.Append( part[j] );
                            }
                        }
                    }
                }
				
				return formattedNameBuilder.ToString();
			}
		}
		
		/// <summary>
		/// This method formats the given name according to the current
		/// set element separator and element case options.
		/// @param name The name to format.
		/// @return The formatted name.
		/// </summary>
		public string GetFormattedElementName( string name )
		{
			// Applies the same rules as GetFormattedAttributeName, using the element case and
			// separator instead.
			string separator;
			
			if( this.elementSeparator == Certes.Diagnostics.XML.Separator.Hyphen )
			{
				separator = XMLFormatOptions.HYPHEN;
			}
			else if( this.elementSeparator == Certes.Diagnostics.XML.Separator.Underscore )
			{
				separator = XMLFormatOptions.UNDERSCORE;
			}
			else
			{
				separator = XMLFormatOptions.BLANK_STRING;
			}
			
			if( this.elementCase == Certes.Diagnostics.XML.Case.Lower )
			{
                return string.Join( separator, name.ToLower().Split( SPACE_ARRAY ) );
			}
			else if( this.elementCase == Certes.Diagnostics.XML.Case.Upper )
			{
                // For example, "event time stamp" with Upper and Underscore gives
                // "EVENT_TIME_STAMP".
                return string.Join( separator, name.ToUpper().Split( SPACE_ARRAY ) );
			}
			else if( this.elementCase == Certes.Diagnostics.XML.Case.HeadsDownCamel )
			{
				// With HeadsDownCamel and Hyphen, "event time stamp" gives "event-Time-Stamp".
				string[] parts = name.Split( SPACE_ARRAY );
                StringBuilder formattedNameBuilder = new StringBuilder( 64 );
				
				if( parts.Length > 0 )
				{
					formattedNameBuilder.Append( parts[0].ToLower() );
					
					for( int i = 1; i < parts.Length; ++i )
					{
                        formattedNameBuilder.Append( separator );
                        string part = parts[i];
                        
                        if( part.Length > 0 )
                        {
                            formattedNameBuilder.Append( char.ToUpper( part[0] ) );
                            
                            for( int j = 1; j < part.Length; ++j )
                            {
                                formattedNameBuilder.Append( part[j] );
                            }
                        }
					}
				}
				
				return formattedNameBuilder.ToString();
			}
			else
			{
				string[] parts = name.Split( SPACE_ARRAY );
                StringBuilder formattedNameBuilder = new StringBuilder( 64 );
                
                if( parts.Length > 0 )
                {
                    string part = parts[0];
                    
                    // An empty first part, from a name starting with a space, adds nothing, but
                    // the separator still precedes the next part: " event" with Hyphen gives
                    // "-Event".
                    if( part.Length > 0 )
                    {
                        formattedNameBuilder.Append( char.ToUpper( part[0] ) );
                        
                        for( int j = 1; j < part.Length; ++j )
                        {
                            formattedNameBuilder.Append( part[j] );
                        }
                    }
                    
                    for( int i = 1; i < parts.Length; ++i )
                    {
                        formattedNameBuilder.Append( separator );
                        part = parts[i];

                        if( part.Length > 0 )
                        {
                            formattedNameBuilder.Append( char.ToUpper( part[0] ) );

                            for( int j = 1; j < part.Length; ++j )
                            {
                                formattedNameBuilder.Append( part[j] );
                            }
                        }
                    }
                }
				
				return formattedNameBuilder.ToString();
			}
		}
    }
}
