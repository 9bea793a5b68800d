/*
 * Sends formatted events to System.Diagnostics.Trace, tagging each line with the event's own
 * category, else the configured default category, else none. Trace is flushed once per call, so a
 * batch goes out with a single flush rather than one per event.
 */
#region Using Directives

using System;
using System.Diagnostics;

using Certes.Diagnostics;

#endregion

namespace Certes.Diagnostics.Loggers
{
    /// <summary>
    /// This class defines a logger for .NET trace output.
    /// </summary>
	public sealed class TraceLogger : Logger
	{
		#region Instance Variables
		
		private string defaultCategory = null;
		
		#endregion
        
        #region Class Constructors
		
		/// <summary>
		/// This method initializes the log.
		/// </summary>
		public TraceLogger()
		{
			this.eventFormatter = new Certes.Diagnostics.EventFormatters.PatternEventFormatter( "{message}" );
            // Trace.AutoFlush is process-wide, so this turns off automatic flushing for every
            // Trace user in the process; the Write methods flush explicitly instead.
            Trace.AutoFlush = false;
			this.IsBufferingEnabled = true;
			this.AutoFlushInterval = 10000;
		}
		
		#endregion
        
        #region Class Properties
        
        public string DefaultCategory
        {
            get
            {
                return this.defaultCategory;
            }
            
            set
            {
                if( value == null )
                {
                    this.defaultCategory = null;
                }
                else
                {
                    // Surrounding whitespace is trimmed, and a blank result is stored as null,
                    // meaning no default category.
                    value = value.Trim();
                    
                    if( value.Equals( "" ) )
                    {
                        value = null;
                    }
                    
                    this.defaultCategory = value;
                }
            }
        }
        
        #endregion

		#region Logger Methods
		
        protected override void Write( Event _event )
        {
            // An event's own category takes precedence over the default one.
            if( _event.Category != null )
            {
                Trace.WriteLine( this.eventFormatter.Format( _event ), _event.Category );
            }
            else if( this.defaultCategory != null )
            {
                Trace.WriteLine( this.eventFormatter.Format( _event ), this.defaultCategory );
            }
            else
            {
                Trace.WriteLine( this.eventFormatter.Format( _event ) );
            }
            
            Trace.Flush();
        }
		
        /// <summary>
        /// Branching once on defaultCategory outside the loop gives the same category choice as the
        /// single-event Write, while flushing only after the whole batch.
        /// </summary>
        protected override void Write( Event[] events, int length )
        {
            if( this.defaultCategory == null )
            {
                for( int i = 0; i < length; ++i )
                {
                    Event _event = events[i];
                    
                    if( _event.Category != null )
                    {
                        Trace.WriteLine( this.eventFormatter.Format( _event ), _event.Category );
                    }
                    else
                    {
                        Trace.WriteLine( this.eventFormatter.Format( _event ) );
                    }
                }
            }
            else
            {
                for( int i = 0; i < length; ++i )
                {
                    Event _event = events[i];
                    
                    if( _event.Category != null )
                    {
                        Trace.WriteLine( this.eventFormatter.Format( _event ), _event.Category );
                    }
                    else
                    {
                        Trace.WriteLine( this.eventFormatter.Format( _event ), this.defaultCategory );
                    }
                }
            }
            
            Trace.Flush();
        }
        
		#endregion
    }
}
