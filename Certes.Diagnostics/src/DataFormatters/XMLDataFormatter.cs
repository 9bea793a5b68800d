/*
 * Turns arbitrary objects into XML-like text in which each element written for a value carries a
 * type attribute naming its kind, such as string, integer, list or map. The public Format
 * overloads take the shared monitor lock and hand the object to FormatData at depth 1. FormatData
 * picks a branch by runtime type and calls itself for array elements, enumerable items, and
 * dictionary keys and values. Tag strings are prebuilt by Initialize from the current
 * XMLFormatOptions, so they must be rebuilt whenever the options change; the constructors and the
 * XMLFormatOptions setter do this under the same lock that formatting holds. Copy builds a new
 * instance with copied options, type formatters and value formats.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using Certes.Diagnostics;
using Certes.Diagnostics.XML;
using Certes.Diagnostics.Common;


namespace Certes.Diagnostics.DataFormatters
{
/// <summary> A <see cref="DataFormatter"/> that formats data as XML.
/// <br/><br/>
/// See <see cref="DataFormatter"/> for information about basic data formatters.
/// <br/><br/>
/// For more information about formatting data as XML using this class, see the
/// <a href="../../XMLformat.htm">data formatting guide</a>.
/// <br/><br/>
/// The formatter form all data types in the .NET Framework are built into this
/// class.  You can add formatting of data types in the Certes runtime libraries by
/// adding the appropriate <see cref="TypeFormatter"/>, see the
/// <see href="../../extending.htm">extending guide</see> for more information.</summary>
/// <remarks><b>WARNING: This formatter does not conform to XML Schema.  Using this 
/// formatter with a logger intended for a backend that validates XML will cause
/// problems in this logger.</b></remarks>

public sealed class XMLDataFormatter : DataFormatter
{
   //internal constants
   private const String AMPERSAND = "&"; 
   private const String APOSTROPHE = "'"; 
   private const String BLANK_STRING = ""; 
   private const String COLON = ":"; 
   private const String GREATER_THAN = ">"; 
   private const String HYPHEN = "-"; 
   private const String LESS_THAN = "<"; 
   private const String PERIOD = "."; 
   private const String QUOTE = "\""; 
   private const String SPACE = " "; 
   private const String UNDERSCORE = "_";

   /// <summary>
   /// Char forms of the escaped characters, so Escape can test with IndexOf before calling Replace
   /// and skip building a new string when the character is absent.
   /// </summary>
   private const char AMPERSAND_CHAR = '&'; 
   private const char APOSTROPHE_CHAR = '\''; 
   private const char COLON_CHAR = ':'; 
   private const char GREATER_THAN_CHAR = '>'; 
   private const char HYPHEN_CHAR = '-'; 
   private const char LESS_THAN_CHAR = '<'; 
   private const char PERIOD_CHAR = '.'; 
   private const char QUOTE_CHAR = '"'; 
   private const char SPACE_CHAR = ' '; 
   private const char UNDERSCORE_CHAR = '_';
   
   /// <summary>
   /// Allowed characters for ValidateXMLName are a space and the ASCII letters only, so digits
   /// fail, and hyphens and underscores pass only because they are mapped to spaces first.
   /// </summary>
   private const String VALID_XML_NAME_CHARACTERS = " abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
   
   /// <summary>
   /// Default DateTime pattern set by both constructors: year-month-day, a literal T,
   /// hours:minutes:seconds, a period, three fractional-second digits and the zzz offset. Quoting
   /// the separators keeps them literal, so a culture's own time separator cannot replace the
   /// colons.
   /// </summary>
   private const String TIMESTAMP_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";
   /// <summary>
   /// Closes both the type attribute's quoted value and the start tag; it is appended after
   /// typeAttribute and a descriptor.
   /// </summary>
   private const String START_TAG_END = "\">";
   private const String SINGLE_TAG_END = "\"/>";
   
   /// <summary>
   /// Letters used to write TimeSpan values in the duration form PnDTnHnMnS.
   /// </summary>
   private const char T_CHAR  = 'T'; 
   private const char P_CHAR  = 'P'; 
   private const char H_CHAR  = 'H'; 
   private const char M_CHAR  = 'M'; 
   private const char S_CHAR  = 'S'; 
   /// <summary>
   /// Days are followed by D and then the T that starts the time part, so this one constant emits
   /// both.
   /// </summary>
   private const String DT = "DT"; 

   
   /// <summary>
   /// Entity replacements that Escape applies to text content.
   /// </summary>
   private const String AMPERSAND_ESCAPE = "&amp;";
   private const String APOSTROPHE_ESCAPE = "&apos;";
   private const String LESS_THAN_ESCAPE = "&lt;";
   private const String GREATER_THAN_ESCAPE = "&gt;";
   private const String QUOTE_ESCAPE = "&quot;";


   /// <summary>
   /// The null branch writes this descriptor as the type and nullValue as the text, so a null and a
   /// string holding the word null differ only in their type attribute.
   /// </summary>
   private const String nullTypeDescriptor = "null";
   private const String nullValue = "null";
   private const String binaryTypeDescriptor = "binary";
   private const String booleanTypeDescriptor = "boolean";
   private const String dateTimeTypeDescriptor = "dateTime";
   private const String decimalTypeDescriptor = "decimal";
   private const String doubleTypeDescriptor = "double";
   private const String timespanTypeDescriptor = "duration";
   private const String floatTypeDescriptor = "float";
   private const String integerTypeDescriptor = "integer";
   private const String stringTypeDescriptor = "string";
   private const String listTypeDescriptor = "list";
   private const String dictionaryTypeDescriptor = "map";
   private const String xmlTypeDescriptor = "xml";

   
   /// <summary>
   /// Shared by all instances and indexed directly with TimeSpan.Milliseconds, which is between 1
   /// and 999 in the only branch that reads it.
   /// </summary>
   private static String[] millisecondStrings = Constants.MillisecondStrings;
   /// <summary> A carriage return followed by a line feed. </summary>
   private static string NEW_LINE = new string( new char[] { '\r', '\n' } );

   /// <summary> A <see cref="DataFormatter"/> that formats data as XML.</summary>
   /// <param name="options">The formatting options to use when formatting data.</param>
   /// <exception cref="ArgumentNullException">If options is null.</exception>
   public XMLDataFormatter( XMLFormatOptions options )
   {

      // Rejected here so that options.Copy() below is never called on null.
      if( options == null )
         throw new ArgumentNullException();
      
      // Keeps the result of Copy rather than the caller's instance. Initialize then builds every
      // tag from it, and it must run before any Format call because the tag fields start out null.
      xmlFormatOptions = options.Copy();
      dateTimeFormat = TIMESTAMP_FORMAT;
      Initialize();

   }

   /// <summary> A <see cref="DataFormatter"/> that formats data as XML.</summary>
   public XMLDataFormatter()
   {

      // Default options; Initialize still runs so that the tag fields reflect them.
      xmlFormatOptions = new XMLFormatOptions();
      dateTimeFormat = TIMESTAMP_FORMAT;
      Initialize();

   }


   //internal formatting constant    
   private string dataStartTag;
   /// <summary>
   /// Tag strings built by Initialize and read by FormatData. The data, key and value start tags
   /// end in a space so the type attribute can follow, while the entry start tag is closed because
   /// entries carry no attribute.
   /// </summary>
   private string dataEndTag;
   private string valueStartTag;
   private string valueEndTag;
   private string entryStartTag;
   private string entryEndTag;
   private string keyStartTag;
   private string keyEndTag;
   private string typeAttribute;
   
   
   //user changeable names
   private String dataElementName = "data";
   /// <summary>
   /// Base names that Initialize passes through the options' name-formatting methods before it
   /// builds the tags.
   /// </summary>
   private String typeAttributeName = "type";
   private String entryElementName = "entry";
   private String keyElementName = "key";
   private String valueElementName = "value";


   //internal XML format settings
   private XMLFormatOptions xmlFormatOptions;
   /// <summary>
   /// Starting values only; Initialize replaces both with IndentationWidth spaces. For a width of
   /// 4, indentation is four spaces and newLineIndentation is CRLF followed by four spaces.
   /// </summary>
   private String indentation = "   ";
   private String newLineIndentation = NEW_LINE + "   ";
  
   /// <summary>
   /// Rebuilds the tag strings and indentation from xmlFormatOptions. It holds the monitor, so a
   /// Format call on another thread sees either all old tags or all new ones, never a mix. For
   /// example, if the element and attribute names format to data and type, dataStartTag plus
   /// typeAttribute plus string plus START_TAG_END gives &lt;data type="string"&gt;.
   /// </summary>
   private void Initialize()
   { lock( monitor )
     {
        XMLFormatOptions options = xmlFormatOptions;

        // PadLeft on an empty string yields exactly IndentationWidth spaces. A width of 0 gives
        // empty indentation, leaving only the line break before each element.
        indentation = "".PadLeft( options.IndentationWidth );
        newLineIndentation = NEW_LINE + indentation;
        
        String dataTagName = options.GetFormattedElementName( dataElementName );
        dataStartTag = "<" + dataTagName + " ";
        dataEndTag = "</" + dataTagName + ">";     
   
        String entryTagName = options.GetFormattedElementName( entryElementName );
        entryStartTag = "<" + entryTagName + ">";
        entryEndTag = "</" + entryTagName + ">";
   
        String keyTagName = options.GetFormattedElementName( keyElementName );
        keyStartTag = "<" + keyTagName + " ";
        keyEndTag = "</" + keyTagName + ">";
   
        String valueTagName = options.GetFormattedElementName( valueElementName );
        valueStartTag = "<" + valueTagName + " ";
        valueEndTag = "</" + valueTagName + ">";
   
        // typeAttribute ends with an equals sign and an opening quote, so a descriptor followed by
        // START_TAG_END completes both the attribute and the tag.
        typeAttribute = options.GetFormattedAttributeName( typeAttributeName ) + "=\"";
     }
   }

   /// <summary> The XML format options used to format XML elements and attributes. </summary>
   /// <exception cref="ArgumentNullException">If value is null</exception>
   public XMLFormatOptions XMLFormatOptions
   {
      set
      { 

         if( value == null )
            throw new ArgumentNullException();

         // C# locks are reentrant, so Initialize taking the monitor again inside this block does
         // not deadlock. Holding the lock across both steps keeps Format from seeing new options
         // with old tags.
         lock( monitor )
         {
            this.xmlFormatOptions = value.Copy();
            Initialize();
         }
      }
   }
      
   /// <summary>
   /// Builds into a fresh StringBuilder with an initial capacity of 128 characters, which grows for
   /// larger output.
   /// </summary>
   public override String Format( Object o )
   {
      System.Text.StringBuilder sb = new System.Text.StringBuilder( 128 );
      Format( o, sb );
      return sb.ToString();  
   }
   
   public override void Format( Object o, System.Text.StringBuilder sb )
   {
      // Top-level data starts at depth 1, so it gets a newline and one indentation when indenting
      // is on. The monitor keeps new options from changing the tags halfway.
      lock( monitor )
      {
         // Top-level values use the data tags; nested items switch to the value, key and entry
         // tags.
         FormatData( o, sb, 1, dataStartTag, dataEndTag );
      }
   }
   
   
   /// <summary>
   /// Appends one element for data to sb, using the start and end tags the caller chooses. This
   /// lets the same code write top-level data, list items, dictionary keys and dictionary values.
   /// Depth counts nesting and controls both the indentation and the MaximumDepth cutoff.
   /// </summary>
   private void FormatData( Object data, System.Text.StringBuilder sb, int depth,
                            string startTag, string endTag )
   {
      //format indentation
      if( xmlFormatOptions.IsIndentationEnabled ) 
      { 
         // newLineIndentation supplies one level and the loop adds depth - 1 more, so an element
         // starts on a new line with depth indentations. With a width of 3, depth 1 gets 3 spaces
         // and depth 2 gets 6.
         sb.Append( newLineIndentation );
         for( int i = 1; i < depth; i++ ) 
            sb.Append( indentation );
      }

      //check for null
      if( data == null )
      {
         // Null is tested before GetType, which would throw on a null reference.
         sb.Append( startTag ).Append( typeAttribute ).Append( nullTypeDescriptor ).Append( START_TAG_END );
         sb.Append( nullValue );
         sb.Append( endTag );
         return;
      }

      //check option for primitives/wrapped primitives
      Type type = data.GetType();

      // format strings first - should be common  
      if ( type == DataFormatter.STRING )
      {
         // Strings are handled before the IEnumerable branch further down. String enumerates its
         // chars, so testing it later would write strings as lists of characters.
         sb.Append( startTag ).Append( typeAttribute ).Append( stringTypeDescriptor ).Append( START_TAG_END );
         sb.Append( Escape( ( (String) data ) ) );
         sb.Append( endTag );
         return;
      }

      
      //check for primitives
      if ( type.IsPrimitive )
      {
         // Each primitive branch picks its descriptor and, where one applies, a format string from
         // the base class; a null format falls back to ToString().
         String numFormat;
         
         if ( type == DataFormatter.BOOLEAN )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( booleanTypeDescriptor ).Append( START_TAG_END );
            // trueValue and falseValue come from the base class and are escaped like any other
            // text.
            sb.Append( Escape( ( (Boolean) data ) ? trueValue : falseValue ) );
            sb.Append( endTag );
         }
         else if( type == DataFormatter.INT32 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            // Int32, Int16, UInt16, UInt32, Byte and SByte all use integerFormat and the integer
            // descriptor. The value is cast back to its own type to reach that type's
            // ToString(string) overload.
            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (int) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.INT64 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            // Int64 and UInt64 use longFormat instead, but both are still reported as integer.
            numFormat = longFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (long) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.SINGLE )
         {
            // Single is reported as float and Double as double, each with its own format field.
            sb.Append( startTag ).Append( typeAttribute ).Append( floatTypeDescriptor ).Append( START_TAG_END );

            numFormat = floatFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (float) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.DOUBLE )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( doubleTypeDescriptor ).Append( START_TAG_END );
            
            numFormat = doubleFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (double) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.INT16 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );
            
            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (short) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.UINT16 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );
            
            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (UInt16) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.UINT32 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (UInt32) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.UINT64 )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            numFormat = longFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (UInt64) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );
               
            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.BYTE )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (byte) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );
            
            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.SBYTE )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );

            numFormat = integerFormat;
            if ( numFormat != null )
               sb.Append( Escape( ( (sbyte) data ).ToString( numFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if ( type == DataFormatter.CHAR )
         {
            // A char is written as a one-character string.
            sb.Append( startTag ).Append( typeAttribute ).Append( stringTypeDescriptor ).Append( START_TAG_END );
            sb.Append( Escape( data.ToString() ) );
            sb.Append( endTag );   
         }
         else
         {
            // The pointer-sized IntPtr and UIntPtr are reported as integers.
            sb.Append( startTag ).Append( typeAttribute ).Append( integerTypeDescriptor ).Append( START_TAG_END );
            sb.Append( Escape( data.ToString() ) );
            sb.Append( endTag );   
         }
      }
      else //check for special cases
      {

         // Covers non-primitive value types and reference types. The order of the tests below
         // matters, because several types match more than one branch.
         if( type == DataFormatter.DATE_TIME )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( dateTimeTypeDescriptor ).Append( START_TAG_END );
            
            // dateTimeFormat is set to TIMESTAMP_FORMAT by the constructors; if it is null,
            // DateTime.ToString() with no argument is used.
            String dateFormat = dateTimeFormat;
            if ( dateFormat != null )
               sb.Append( Escape( ( (DateTime) data ).ToString( dateFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );
            
            sb.Append( endTag );   
         }
         else if( type == DataFormatter.DECIMAL )
         {
            // decimal is not a primitive type in .NET, so it is handled here rather than in the
            // primitive branch.
            sb.Append( startTag ).Append( typeAttribute ).Append( decimalTypeDescriptor ).Append( START_TAG_END );
            
            String decFormat = decimalFormat;
            if ( decFormat != null )
               sb.Append( Escape( ( (decimal) data ).ToString( decFormat ) ) );
            else
               sb.Append( Escape( data.ToString() ) );

            sb.Append( endTag );   
         }
         else if( data is XmlDocument )
         {
            // XmlDocument is tested before XmlNode because it derives from XmlNode, and both come
            // before IEnumerable because XmlNode enumerates its children. WriteContentTo writes
            // the document's children, not the document node itself. The writer appends straight
            // into sb without Escape, so the markup stays markup.
            sb.Append( startTag ).Append( typeAttribute ).Append( xmlTypeDescriptor ).Append( START_TAG_END );
            XmlDocument doc = (XmlDocument) data;
            doc.WriteContentTo( new XmlTextWriter( new StringWriter( sb ) ) );
            sb.Append( endTag );   
         }
         else if( data is System.Xml.XmlNode )
         {
            sb.Append( startTag ).Append( typeAttribute ).Append( xmlTypeDescriptor ).Append( START_TAG_END );
            System.Xml.XmlNode node = (System.Xml.XmlNode) data;
            // WriteTo writes the node itself together with its children into sb, again without
            // escaping.
            node.WriteTo( new XmlTextWriter( new StringWriter( sb ) ) );
            sb.Append( endTag );      
         }
         //format timespan
         else if( type == DataFormatter.TIMESPAN )
         {
            // Written as P, days, DT, hours, H, minutes, M, seconds, an optional fraction and S.
            // For 1 day, 2 hours, 3 minutes, 4 seconds and zero milliseconds, this yields
            // P1DT2H3M4S.
            TimeSpan timespan = (TimeSpan) data;
            
            sb.Append( startTag ).Append( typeAttribute ).Append( timespanTypeDescriptor ).Append( START_TAG_END );
            
            sb.Append( P_CHAR );
            sb.Append( timespan.Days ).Append( DT );
            sb.Append( timespan.Hours ).Append( H_CHAR );
            sb.Append( timespan.Minutes ).Append( M_CHAR );
            sb.Append( timespan.Seconds );
            
            // A zero millisecond part leaves out the period and the fraction entirely.
            if( timespan.Milliseconds > 0 )
               sb.Append( PERIOD_CHAR ).Append( millisecondStrings[timespan.Milliseconds] );

             sb.Append( S_CHAR );

            sb.Append( endTag );    
         }
         else if ( type.IsArray )
         {
            //format a list
            if ( depth < MaximumDepth )
            {
               // Arrays are checked before IDictionary and IEnumerable because every array is also
               // enumerable. Each element is written with the value tags one level deeper, and an
               // empty array yields the start tag followed by the end tag. When depth has reached
               // MaximumDepth, this branch writes nothing, leaving only the indentation already
               // appended.
               sb.Append( startTag ).Append( typeAttribute ).Append( listTypeDescriptor ).Append( START_TAG_END );

               int nextDepth = depth + 1;
               Array array = (Array) data;

               for( int i = 0; i < array.Length; i++ )
                  FormatData( array.GetValue( i ), sb, nextDepth, valueStartTag, valueEndTag );

               // The closing tag gets depth indentations so it lines up with its own start tag
               // after the deeper nested items.
               if( xmlFormatOptions.IsIndentationEnabled ) 
               { 
                  sb.Append( newLineIndentation );
                  for( int i = 1; i < depth; i++ ) 
                     sb.Append( indentation );
               }

               sb.Append( endTag );    
            }
         }
         else if ( data is IDictionary )
         {
            //format a dictionary
            if ( depth < MaximumDepth )
            {
               sb.Append( startTag ).Append( typeAttribute ).Append( dictionaryTypeDescriptor ).Append( START_TAG_END );

               // Keys and values sit two levels deeper: one level for the entry element and one
               // for the key or value inside it. For a map at depth 1, entry tags get 2
               // indentations and keys and values get 3.
               int nextDepth = depth + 2;
               IDictionary dictionary = (IDictionary) data;

               // Entries follow the order in which the dictionary enumerates its Keys, and each
               // value is fetched through the indexer.
               IEnumerator enumerator = dictionary.Keys.GetEnumerator();
               
               while( enumerator.MoveNext() )
               {
                  //format indentation
                  if( xmlFormatOptions.IsIndentationEnabled ) 
                  { 
                     sb.Append( newLineIndentation );
                     // This loop starts at 0, not 1, giving depth + 1 indentations so that entry
                     // tags sit one level inside the map.
                     for( int i = 0; i < depth; i++ ) 
                        sb.Append( indentation );
                  }

                  sb.Append( entryStartTag );
                  Object key = enumerator.Current;

                  FormatData( key, sb, nextDepth, keyStartTag, keyEndTag );
                  // The key is written before its value, using the key and value tag names, both
                  // at nextDepth.
                  FormatData( dictionary[key], sb, nextDepth, valueStartTag, valueEndTag );
                   
                  //format indentation
                  if( xmlFormatOptions.IsIndentationEnabled ) 
                  { 
                     sb.Append( newLineIndentation );
                     for( int i = 0; i < depth; i++ ) 
                        sb.Append( indentation );
                  }

                  sb.Append( entryEndTag );
               }

               if( xmlFormatOptions.IsIndentationEnabled ) 
               { 
                  sb.Append( newLineIndentation );
                  for( int i = 1; i < depth; i++ ) 
                     sb.Append( indentation );
               }

               sb.Append( endTag );    
            }   
         }
         else if ( data is IEnumerable )
         {
            //format the list
            if ( depth < MaximumDepth )
            {

               // Any other IEnumerable is written as a list, walking the enumerator once in its
               // own order. This branch comes after IDictionary because dictionaries are
               // enumerable too.
               sb.Append( startTag ).Append( typeAttribute ).Append( listTypeDescriptor ).Append( START_TAG_END );

               int nextDepth = depth + 1;
               IEnumerator enumerator = ( (IEnumerable) data ).GetEnumerator();
               
               while( enumerator.MoveNext() )
                  FormatData( enumerator.Current, sb, nextDepth,
                              valueStartTag, valueEndTag );

               if( xmlFormatOptions.IsIndentationEnabled ) 
               { 
                  sb.Append( newLineIndentation );
                  for( int i = 1; i < depth; i++ ) 
                     sb.Append( indentation );
               }

               sb.Append( endTag );    
            }
         }
         else   // check for user defined type formatters
         {
            // Values matched by none of the branches above go to a registered TypeFormatter when
            // GetTypeFormatter returns one for this type, and the descriptor written is the one
            // that formatter reports.
            TypeFormatter typeFormatter = GetTypeFormatter( type );
            
            if( typeFormatter != null )
            {
               sb.Append( startTag ).Append( typeAttribute ).Append( typeFormatter.SupportedTypeDescriptor ).Append( START_TAG_END );
                     
               // Output from a pass-through formatter is appended unescaped, so it may contain
               // markup; otherwise the text is escaped like any other value.
               if( typeFormatter.IsPassThroughRequested )
                  sb.Append( typeFormatter.Format( data ) );
               else
                  sb.Append( Escape( typeFormatter.Format( data ) ) );            
                  
               sb.Append( endTag );     
            }
            else
            {
               // With no type formatter, the object's ToString() text is written and reported as
               // string.
               sb.Append( startTag ).Append( typeAttribute ).Append( stringTypeDescriptor ).Append( START_TAG_END );
               sb.Append( Escape( data.ToString() ) );
               sb.Append( endTag );
            }
         }
      }
   }

   /// <summary> Replaces all characters that need to be escaped with their
   /// escape characters.
   /// </summary>
   private static String Escape( String s )
   {  
      // Null passes through unchanged. Callers append the result, and StringBuilder.Append with a
      // null string appends nothing.
      if( s == null )
         return null;
   
      // The ampersand must be escaped first; otherwise the ampersands added by the later
      // replacements would be escaped a second time. For example, "<" becomes "&lt;", not
      // "&amp;lt;".
      if( s.IndexOf( AMPERSAND_CHAR ) >= 0 )
         s = s.Replace( AMPERSAND, AMPERSAND_ESCAPE );

      if( s.IndexOf( APOSTROPHE_CHAR ) >= 0 )
         s = s.Replace( APOSTROPHE, APOSTROPHE_ESCAPE );

      if( s.IndexOf( LESS_THAN_CHAR ) >= 0 )
         s = s.Replace( LESS_THAN, LESS_THAN_ESCAPE );

      if( s.IndexOf( GREATER_THAN_CHAR ) >= 0 )
         s = s.Replace( GREATER_THAN, GREATER_THAN_ESCAPE );

      if( s.IndexOf( QUOTE_CHAR ) >= 0 )
         s = s.Replace( QUOTE, QUOTE_ESCAPE );
      
      // Returns the original instance when none of the five characters occur. For a<b & "c", the
      // result is a&lt;b &amp; &quot;c&quot;.
      return s; 
   }

   /// <summary>
   /// Trims the name, rejects null or empty results, maps hyphens and underscores to spaces, and
   /// then allows only letters and spaces. For " my-key_name ", the result is "my key name"; "key1"
   /// throws on the character 1.
   /// </summary>
   private static String ValidateXMLName( String name )
   {
      if( name == null )
         throw new ArgumentNullException();
      
      name = name.Trim();
      
      if( name.Equals( "" ) )
         throw new System.ArgumentException( "The name must contain characters" );
      
      name = name.Replace( HYPHEN, SPACE );
      name = name.Replace( UNDERSCORE, SPACE );
         
      for( int i = 0; i < name.Length; i++ )   
         if( VALID_XML_NAME_CHARACTERS.IndexOf( name[ i ] ) < 0 )
            throw new System.ArgumentException( "Character " + name[i] + " not allowed" );
   
      return name;
   }

   public override DataFormatter Copy()
   {
      // The new formatter starts with default options and tags. Setting XMLFormatOptions through
      // the property copies the options again and reruns Initialize, so the copy's tags match the
      // copied options.
      XMLDataFormatter formatter = new XMLDataFormatter();

      formatter.XMLFormatOptions = xmlFormatOptions.Copy();

      // Each TypeFormatter is added through the result of its own Copy() rather than being shared
      // directly.
      TypeFormatter[] typeFormatters = TypeFormatters;
      for ( int i = 0; i < typeFormatters.Length; i++ )
         formatter.AddTypeFormatter( typeFormatters[i].Copy() );

      // Value formats, boolean texts and sorting flags held by the base class are carried over
      // field by field.
      formatter.dateTimeFormat = dateTimeFormat;
      formatter.decimalFormat = decimalFormat;
      formatter.doubleFormat = doubleFormat;
      formatter.falseValue = falseValue;
      formatter.floatFormat = floatFormat;
      formatter.integerFormat = integerFormat;
      formatter.isKeySortingEnabled = isKeySortingEnabled;
      formatter.isListSortingEnabled = isListSortingEnabled;
      formatter.longFormat = longFormat;
      formatter.trueValue = trueValue;

      return formatter;
   }

}
}
