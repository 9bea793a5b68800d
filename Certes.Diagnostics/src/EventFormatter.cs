using System;
using System.Text;
using Certes.Diagnostics;
using Certes.Diagnostics.Common;

namespace Certes.Diagnostics
{
   /// <summary> Converts <see cref="Event"/> objects into
   /// formatted <see cref="String"/>s.
   /// Each event formatter is associated with a specific <see cref="DataFormatter"/>.
   /// Use different <see cref="DataFormatter"/> to format your data in new and
   /// different ways.  Simply set the <see cref="DataFormatter"/> property in your
   /// <see cref="EventFormatter"/> to set the <see cref="DataFormatter"/> to be used
   /// to format log data.</summary>
   /// <remarks>For more information on the settings used to configure an
   ///   <see cref="EventFormatter"/>, see the
   ///   <a href="../../eventformat.htm">event formatting guide</a>.
   /// <br/><br/>
   /// For more information on different <see cref="DataFormatter"/> see
   ///   <see cref="DataFormatter"/>.</remarks>
   /// <see cref="DataFormatter"/>
   public abstract class EventFormatter
   {

      protected DataFormatter dataFormatter;
      
      /// <summary> Formats the given event.</summary>
      /// <remarks>For more information on event formatters, see the
      /// <a href="../../eventformat.htm">event format guide</a>.</remarks>
      public abstract String Format( Event _event );

      /// <summary> Returns the header that separates many formatted
      /// events, if any.</summary>
      /// <remarks>This is useful for tables that are going to be followed
      /// by headers.</remarks>
      public abstract String GetEventListHeader();

      /// <summary> Returns the footer that terminates a list of many
      /// formatted events, if any.</summary>
      /// <remarks>This is useful for tables that are initiated with a header.</remarks>
      public abstract String GetEventListFooter();

      /// <summary> The <see cref="DataFormatter"/> to use for formatting
      ///   objects that are compatible with Certes.</summary>
      /// <remarks>This is a deep copy of the <b>DataFormatter</b> that was
      ///   set in this property.<br/>
      /// If this does not copy your <b>DataFormatter</b> correctly, override
      ///   the <see cref="DataFormatter.Copy()"/> method.
      /// For more information on event formatters, see the
      /// <a href="../../eventformat.htm">event format guide</a>.</remarks>
      /// <exception cref="ArgumentNullException">If the argument is null.</exception>
      public DataFormatter DataFormatter
      {
      	get
      	{
      		return dataFormatter;
      	}
      	set
      	{
      		if ( value == null ) 
      			throw new ArgumentNullException();
            
			// The value is copied first, so the caller cannot later change the formatter in use.
			DataFormatter newDataFormatter = value.Copy();

			lock( monitor )
			{
        		
				// The subclass may reject the new formatter; in that case, the previous formatter
				// stays in place and an exception is thrown.
				if ( UpdateDataFormatter( newDataFormatter ) )
	            	dataFormatter = newDataFormatter;
	            else
	            	throw new ArgumentException( "Invalid data formatter" );
        	}
      	}
      }
      
   
      /// <summary> Override this method to do any updates to a subclass of
      ///   a<see cref="EventFormatter"/> whenever a
      ///   <see cref="DataFormatter"/> is set.</summary>
      protected virtual bool UpdateDataFormatter(DataFormatter _newDataFormatter) {return true;}
      
      /// <summary> Override this method to do any initialization/configuring of an
      ///   <see cref="EventFormatter"/> after the <see cref="EventFormatter"/> has been
      ///   completely constructed and before it is used.</summary>
      public virtual void Initialize() {}

      /// <summary> The <see cref="Encoding"/> to use for encoding characters.</summary>
      /// <remarks>By default, this value is set to <see cref="Encoding.UTF8"/>.
      /// Use <see cref="Encoding.GetEncoding"/> to obtain different
      /// <b>Encoding</b>.</remarks>
      /// <exception cref="ArgumentNullException">If the argument is null.</exception>
      public Encoding Encoding
      {
      	get { return encoding; }
      	set
      	{
        	if ( value == null )
         		throw new ArgumentNullException();

			lock( monitor )
			{
         		// When the subclass rejects the value, the exception is thrown before any encoding
         		// state is changed.
         		if ( !UpdateEncoding( value ) )
            		throw new ArgumentException( "Invalid encoding" );
            	dataFormatter.Encoding = encoding;
            	encoding = value;
				dataFormatter.Encoding = encoding;
			}
      	}
      }

      /// <summary> Override to update any subclasses of <see cref="EventFormatter"/> that need
      ///   to update when the <see cref="Encoding"/> is changed.</summary>
      protected virtual bool UpdateEncoding( Encoding _newEncoding ) {return true;}

      /// <summary>Internal.  Do not call.</summary>
      /// <remarks>Used by a <see cref="Logger"/>.</remarks>
      public Logger Logger
      {
      	set
      	{
        		// The logger can be set only once per instance. Passing null is ignored and never
        		// clears it.
        		lock (monitor)
        		{
		        	if ( value == null )
        				return;
            
          			if ( logger != null )
            			throw new InvalidOperationException( "An EventFormatter instance can only be used with one logger.  (Try using Copy() to create a deep copy)" );
        
          			logger = value;
        		}
      	}
      }
      
      /// <summary> A private time zone formatting function.  Given a month, this method
      ///   determines whether the time zone in that particular month is daylight
      ///   savings time or standard time.</summary>
      protected static string GetLocalTimeZone( int month, int day )
      {
         // The result depends only on the month and day, using the fixed day thresholds below, not
         // on the actual local time zone rules. For example, April 3 gives julyTimeZone, while October
         // 30 gives januaryTimeZone.
         switch( month )
         {
            case 1: case 2: case 3:
               return januaryTimeZone;
            case 4:
               if( day > 2 )
                  return julyTimeZone;
               return januaryTimeZone; 
            case 5: case 6: case 7: case 8: case 9:
               return julyTimeZone;
            case 10:
               if( day < 30 )
                  return julyTimeZone;
               return januaryTimeZone;
            case 11: case 12:
               return januaryTimeZone;
            default:
               return julyTimeZone;
         }
      }

      private static string julyTimeZone = Constants.ISO_8601_JULY_TIME_ZONE;
      private static string januaryTimeZone = Constants.ISO_8601_JANUARY_TIME_ZONE; 
   
      private Logger logger = null;
      /// <summary>
      /// UTF-8 is the default until the Encoding property is set.
      /// </summary>
      protected Encoding encoding = Encoding.UTF8;
      /// <summary>
      /// This single lock guards the formatter, encoding and logger changes in this class and in
      /// its subclasses.
      /// </summary>
      protected Object monitor = new Object();
      
   protected EventFormatter() {}
   }
}
