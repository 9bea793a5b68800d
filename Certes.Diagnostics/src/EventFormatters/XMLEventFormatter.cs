/*
 * Turns one Event into an XML string. Initialize turns the options into ready-made tag names and
 * attribute prefixes, and Format then appends these with escaped values while holding the monitor
 * lock. Because the options setter takes the same lock, the options cannot change partway through
 * an event. Setting new options rebuilds the prefixes and also passes the options on to the data
 * formatter when it is an XMLDataFormatter. The list header and footer wrap several events in one
 * outer element.
 */
using System;
using System.Globalization;
using System.Security;
using System.Text;
using Certes.Diagnostics.XML;
using Certes.Diagnostics.DataFormatters;

namespace Certes.Diagnostics.EventFormatters
{
   /// <summary> Formats <see cref="Event"/> objects as XML: an event element with the id, time,
   /// level, category and code as attributes, then the message, the data (through an
   /// <see cref="XMLDataFormatter"/> by default) and the context. Element and attribute names follow
   /// the <see cref="XMLFormatOptions"/>.</summary>
   public sealed class XMLEventFormatter : EventFormatter
   {
      /// <summary>
      /// The quoted separators stay literal whatever the culture. The pattern gives milliseconds
      /// and an offset such as +02:00.
      /// </summary>
      private const string TIMESTAMP_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz";
      /// <summary>
      /// Line breaks are always CR LF, whatever the platform.
      /// </summary>
      private static readonly string NEW_LINE = new string( new char[] { '\r', '\n' } );

      private XMLFormatOptions xmlFormatOptions;
      /// <summary>
      /// Tag fields hold bare names. Attribute fields hold a leading space, the name, '=' and the
      /// opening quote, so AppendAttribute only adds the escaped value and the closing quote.
      /// </summary>
      private string eventTag, messageTag, contextTag, listTag;
      private string idAttribute, timeAttribute, levelAttribute, categoryAttribute, codeAttribute;
      private string applicationAttribute, systemAttribute, userAttribute, threadAttribute;

      public XMLEventFormatter() : this( new XMLFormatOptions() ) {}

      /// <exception cref="ArgumentNullException">If options is null.</exception>
      public XMLEventFormatter( XMLFormatOptions options )
      {
         if( options == null )
            throw new ArgumentNullException();
         xmlFormatOptions = options;
         // The data formatter is built on the same options object, so event and data markup follow
         // one naming scheme.
         dataFormatter = new XMLDataFormatter( options );
         // Initialize reads xmlFormatOptions, so it must run after that field is set.
         Initialize();
      }

      /// <summary> The options that name the elements and attributes; the data formatter, if an
      /// <see cref="XMLDataFormatter"/>, follows them.</summary>
      public XMLFormatOptions XMLFormatOptions
      {
         get { return xmlFormatOptions; }
         set
         {
            if( value == null )
               throw new ArgumentNullException();
            lock( monitor )
            {
               xmlFormatOptions = value;
               // Only an XMLDataFormatter is updated; any other data formatter keeps its own
               // output.
               if( dataFormatter is XMLDataFormatter )
                  ( (XMLDataFormatter) dataFormatter ).XMLFormatOptions = value;
               Initialize();
            }
         }
      }

      /// <summary> Builds the tag and attribute texts from the options.</summary>
      public override void Initialize()
      {
         lock( monitor )
         {
            XMLFormatOptions options = xmlFormatOptions.Copy();
            eventTag = options.GetFormattedElementName( "event" );
            messageTag = options.GetFormattedElementName( "message" );
            contextTag = options.GetFormattedElementName( "context" );
            listTag = options.GetFormattedElementName( "events" );
            // For example, if the options leave "id" as id, the stored text is ` id="`.
            idAttribute = " " + options.GetFormattedAttributeName( "id" ) + "=\"";
            timeAttribute = " " + options.GetFormattedAttributeName( "time" ) + "=\"";
            levelAttribute = " " + options.GetFormattedAttributeName( "level" ) + "=\"";
            categoryAttribute = " " + options.GetFormattedAttributeName( "category" ) + "=\"";
            codeAttribute = " " + options.GetFormattedAttributeName( "code" ) + "=\"";
            applicationAttribute = " " + options.GetFormattedAttributeName( "application name" ) + "=\"";
            systemAttribute = " " + options.GetFormattedAttributeName( "system name" ) + "=\"";
            userAttribute = " " + options.GetFormattedAttributeName( "user name" ) + "=\"";
            threadAttribute = " " + options.GetFormattedAttributeName( "thread name" ) + "=\"";
         }
      }

      public override string Format( Event _event )
      {
         StringBuilder sb = new StringBuilder( 512 );
         lock( monitor )
         {
            bool indent = xmlFormatOptions.IsIndentationEnabled;
            // This is CR LF followed by IndentationWidth spaces; a width of 3 gives CR LF and
            // three spaces. It is used only when indentation is on.
            string newLineIndentation = NEW_LINE + "".PadLeft( xmlFormatOptions.IndentationWidth );

            sb.Append( '<' ).Append( eventTag );
            AppendAttribute( sb, idAttribute, _event.ID );
            AppendAttribute( sb, timeAttribute, _event.Timestamp.ToString( TIMESTAMP_FORMAT, CultureInfo.InvariantCulture ) );
            // A null level gives a null value, which leaves the attribute out. A null category or
            // code is left out in the same way.
            AppendAttribute( sb, levelAttribute, _event.Level == null ? null : _event.Level.Name );
            AppendAttribute( sb, categoryAttribute, _event.Category );
            AppendAttribute( sb, codeAttribute, _event.Code );
            sb.Append( '>' );

            if( _event.Message != null )
            {
               if( indent )
                  sb.Append( newLineIndentation );
               // SecurityElement.Escape replaces <, >, &, " and ' with entities, so message text
               // cannot break the markup.
               sb.Append( '<' ).Append( messageTag ).Append( '>' ).Append( SecurityElement.Escape( _event.Message ) );
               sb.Append( "</" ).Append( messageTag ).Append( '>' );
            }

            // The data formatter puts its own line break and indentation in front of the data.
            if( _event.Data != null )
               dataFormatter.Format( _event.Data, sb );

            // The context is written as one self-closing element that carries only attributes; any
            // null part is left out.
            Context context = _event.Context;
            if( context != null )
            {
               if( indent )
                  sb.Append( newLineIndentation );
               sb.Append( '<' ).Append( contextTag );
               AppendAttribute( sb, applicationAttribute, context.ApplicationName );
               AppendAttribute( sb, systemAttribute, context.SystemName );
               AppendAttribute( sb, userAttribute, context.UserName );
               AppendAttribute( sb, threadAttribute, context.ThreadName );
               sb.Append( "/>" );
            }

            // Without indentation, this method adds no line breaks of its own.
            if( indent )
               sb.Append( NEW_LINE );
            sb.Append( "</" ).Append( eventTag ).Append( '>' );
         }
         return sb.ToString();
      }

      /// <summary> An attribute with no value is left out.</summary>
      private static void AppendAttribute( StringBuilder sb, string attribute, string value )
      {
         if( value != null )
            sb.Append( attribute ).Append( SecurityElement.Escape( value ) ).Append( '"' );
      }

      /// <summary>
      /// The header and footer use the element name formatted from "events" and carry no XML
      /// declaration.
      /// </summary>
      public override string GetEventListHeader()
      {
         return "<" + listTag + ">";
      }

      public override string GetEventListFooter()
      {
         return "</" + listTag + ">";
      }
   }
}
