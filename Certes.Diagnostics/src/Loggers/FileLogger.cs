/*
 * Writes formatted log events as text lines to files whose paths come from a FilePathPattern
 * applied to each event, appending to each file and optionally moving it into an archive directory
 * once it grows past a size limit. The configuration properties can only change while the logger
 * is closed. A single event opens, writes and closes its own file. A batch instead keeps a small
 * most-recently-used set of open writers, so events for the same few files avoid reopening them,
 * and closes them all before returning. Directories already created are remembered in a table
 * shared by every instance.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Text;

using Certes.Diagnostics;
using Certes.Diagnostics.Exceptions;
using Certes.Diagnostics.Common;
using Certes.Diagnostics.Common.Pattern;
using Certes.Diagnostics.Common.Pattern.Patterns;

#endregion

namespace Certes.Diagnostics.Loggers
{
    /// <summary>
    /// This class is a basic logger for simple file output.
    /// </summary>
	public sealed class FileLogger : Logger
	{
		#region Constants
		
		private const char PERIOD_CHAR = '.';
		
		private const string BLANK_STRING = "";
		
		#endregion
		
		#region Class Variables
		
		/// <summary>
		/// Lookup tables indexed directly by a date or time component value; CreateArchiveFilePath
		/// appends the entry for each component to build the archive stamp.
		/// </summary>
		private static readonly string[] dateStrings = Certes.Diagnostics.Common.Constants.DateStrings;
		private static readonly string[] millisecondStrings = Certes.Diagnostics.Common.Constants.MillisecondStrings;
		private static readonly string[] yearStrings = Certes.Diagnostics.Common.Constants.YearStrings;
		
        /// <summary>
        /// Lines always end with carriage return plus line feed, whatever the platform's own
        /// newline is.
        /// </summary>
        private static readonly string NEW_LINE = new string( new char[] { '\r', '\n' } );
        #endregion
        
        #region Instance Variables
        
        private string filePath;
        /// <summary>
        /// Parsed form of filePath, rebuilt whenever FilePath is set; every write formats it
        /// against the event to get the target path.
        /// </summary>
        private FilePathPattern pattern;
        
        /// <summary>
        /// Writer cache used only by batch writes. Slot 0 holds the most recently promoted writer,
        /// and openFilePaths holds the path for the writer in the same slot. Both arrays are sized
        /// to maximumOpenFileCount when the logger opens and are emptied at the end of each batch.
        /// </summary>
        private StreamWriter[] openStreams;
        private string[] openFilePaths;
        
        private bool isArchivingEnabled = false;
        /// <summary>
        /// Size in bytes past which a closed file is archived; the default is 10 MiB, or 10,485,760
        /// bytes.
        /// </summary>
        private int maximumFileSize = 10 * 1024 * 1024;
		/// <summary>
		/// AcquireResources replaces this with a full path ending in a directory separator.
		/// </summary>
		private string archiveDirectoryPath = null;
		private string archiveFileExtension = ".txt";
        
		/// <summary>
		/// Supplies the random last piece of archive names, so two archives of the same file within
		/// the same millisecond are unlikely to get the same name.
		/// </summary>
		private Random random = new Random();
		
		private int maximumOpenFileCount = 10;
		
		#endregion
		
		#region Class Variables
		
		/// <summary>
		/// Full paths of directories already created, shared by all FileLogger instances and
		/// guarded by locking the table itself; ReleaseResources of any instance clears it for all
		/// of them.
		/// </summary>
		private static Hashtable validDirectories = new Hashtable( 100 );
		
		#endregion
		
		#region Class Constructors
		
		/// <summary>
		/// This method initializes the log.
		/// </summary>
		public FileLogger()
		{
			// FilePath is not set here, so it must be assigned before the logger opens:
			// AcquireResources and both Write methods use the pattern that it builds.
			this.eventFormatter = new Certes.Diagnostics.EventFormatters.PatternEventFormatter( "{ts}{z}  [{ln:1w}]  {msg}{data}" );
			Certes.Diagnostics.DataFormatters.FlatDataFormatter dataFormatter = new Certes.Diagnostics.DataFormatters.FlatDataFormatter();
			dataFormatter.Prefix = "  ";
			this.eventFormatter.DataFormatter = dataFormatter;
			this.IsBufferingEnabled = true;
			this.BufferSize = 1000;
			this.AutoFlushInterval = 10000;
		}
		
		/// <summary>
		/// This method initializes the log.
		/// </summary>
		public FileLogger( string _filePath )
		{
			// Setting FilePath first validates the path and builds the pattern; an empty or blank
			// path throws before any formatter is created.
			this.FilePath = _filePath;
			this.eventFormatter = new Certes.Diagnostics.EventFormatters.PatternEventFormatter( "{ts}{z}  [{ln:1w}]  {msg}{data}" );
			Certes.Diagnostics.DataFormatters.FlatDataFormatter dataFormatter = new Certes.Diagnostics.DataFormatters.FlatDataFormatter();
			dataFormatter.Prefix = "  ";
			this.eventFormatter.DataFormatter = dataFormatter;
			this.IsBufferingEnabled = true;
			this.BufferSize = 1000;
			this.AutoFlushInterval = 10000;
		}
        
        /// <summary>
        /// Unlike the other constructors, the given output pattern is used as is and the data
        /// formatter gets no indent prefix; a null pattern throws ArgumentNullException before
        /// FilePath is checked.
        /// </summary>
        public FileLogger( string _filePath, string _outputPattern )
        {
            if( _outputPattern == null )
            {
				throw new ArgumentNullException();
            }
            
            this.FilePath = _filePath;
            this.eventFormatter = new Certes.Diagnostics.EventFormatters.PatternEventFormatter( _outputPattern );
			this.eventFormatter.DataFormatter = new Certes.Diagnostics.DataFormatters.FlatDataFormatter();
			this.IsBufferingEnabled = true;
			this.BufferSize = 1000;
			this.AutoFlushInterval = 10000;
        }
        
		#endregion
        
        #region Class Properties

		public bool IsArchivingEnabled
		{
			get
			{
				return this.isArchivingEnabled;
			}
			
			set
			{
                // Every setter below takes the same lock and refuses with ApplicationException
                // while open, because these values drive AcquireResources and the write paths.
                lock( this.monitor )
                {
                    if( this.IsOpen )
                    {
					    throw new ApplicationException( "Cannot set this property while the " +
						    "logger is open" );
                    }
					this.isArchivingEnabled = value;
                }
			}
		}
		
		public int MaximumFileSize
		{
			get
			{
				return this.maximumFileSize;
			}
			
			set
			{
                lock( this.monitor )
                {
                    if( this.IsOpen )
                    {
					    throw new ApplicationException(
                            "Cannot set this property while the logger is open" );
                    }
                    
					// Values under 5 KiB are raised to it: setting 1000 stores 5120.
					this.maximumFileSize = System.Math.Max( 5 * 1024, value );
                }
			}
		}
		
		public string ArchiveDirectoryPath
		{
			get
			{
				return this.archiveDirectoryPath;
			}
			
			set
			{
                lock( this.monitor )
                {
					if( this.IsOpen )
					{
						throw new ApplicationException( "Cannot set this property while the logger is open" );
					}
                    
					// A blank value clears the path, which makes AcquireResources refuse to start
					// while archiving is enabled.
					value = value.Trim();
                    
					if( value.Length == 0 )
					{
						this.archiveDirectoryPath = null;
					}
					else
					{
						this.archiveDirectoryPath = value;
					}
                }
			}
		}
		
		public string ArchiveFileExtension
		{
			get
			{
                return this.archiveFileExtension;
			}
			
			set
			{
				lock( this.monitor )
				{
					if( this.IsOpen )
					{
						throw new ApplicationException( "Cannot set this property while the logger is open" );
					}
					
					if( value == null )
					{
						this.archiveFileExtension = null;
						return;
					}
					else
					{
						// Keeps only letters and digits, lowercases them and adds a leading
						// period: ".TXT" becomes ".txt". A value of "!!" or null leaves no
						// extension, so archive names end with the stamp.
						StringBuilder extensionBuilder = new StringBuilder();
						
						for( int i = 0; i < value.Length; ++i )
						{
							if( char.IsLetterOrDigit( value, i ) )
							{
								extensionBuilder.Append( value[i] );
							}
						}
						
						value = extensionBuilder.ToString().ToLower();
						
						if( value.Length == 0 )
						{
							this.archiveFileExtension = null;
						}
						else
						{
							this.archiveFileExtension = "." + value;
						}
					}
				}
			}
		}
		
		public int MaximumOpenFileCount
		{
			get
			{
				return this.maximumOpenFileCount;
			}
			
			set
			{
                lock( this.monitor )
                {
					if( this.IsOpen )
					{
						throw new ApplicationException(
                            "Cannot set this property while the logger is open" );
					}
                    
					// At least one writer slot is kept; 0 or negative values become 1.
					this.maximumOpenFileCount = System.Math.Max( 1, value );
                }
			}
		}
		
		public string FilePath
		{
			get
			{
                return this.filePath;
			}
			
			set
			{
                // Null, empty or whitespace-only paths are rejected before the lock is taken.
                if( value == null || value.Trim().Equals( BLANK_STRING ) )
                {
                    throw new ArgumentException( "Invalid file path" );
                }
                
                lock( this.monitor )
                {
                    if( this.IsOpen )
                    {
                        throw new ApplicationException(
                            "Cannot set this property while the logger is open" );
                    }
                    
                    this.filePath = value;
                    this.pattern = new FilePathPattern( this.filePath );
                }
			}
		}
		
        #endregion

		#region Logger Methods
		
        /// <summary>
        /// Runs when the logger opens. It checks and creates the archive directory, allocates the
        /// writer cache, and creates a static directory once so Write can skip ValidateDirectory.
        /// </summary>
        protected override void AcquireResources()
		{
			if( this.isArchivingEnabled )
			{
				if( this.archiveDirectoryPath == null )
				{
					throw new ApplicationException( "Archiving is enabled, but no archive " +
						"directory path is set-- cannot start" );
				}

				DirectoryInfo directory = new DirectoryInfo( this.archiveDirectoryPath );

				if( !directory.Exists )
				{
					directory.Create();
				}

				// Storing the full path with a trailing separator lets CreateArchiveFilePath
				// append the file name directly.
				this.archiveDirectoryPath = directory.FullName + Path.DirectorySeparatorChar;
			}
            
            this.openStreams = new StreamWriter[ this.maximumOpenFileCount ];
            this.openFilePaths = new string[ this.maximumOpenFileCount ];
			
			if( this.pattern.IsDirectoryPathStatic )
			{
				// When the directory part is static, any event yields the same directory, so a
				// placeholder Info event is formatted just to learn it.
				new FileInfo( this.pattern.Format(
					new Event( Level.Info, "dummy", null, null, null ) ) ).Directory.Create();
			}
		}
		
		/// <summary>
		/// Clearing the shared table means each directory is checked and created again on its next
		/// use by any instance.
		/// </summary>
		protected override void ReleaseResources()
        {
            lock( validDirectories )
            {
                validDirectories.Clear();
            }
		}
		
		/// <summary>
		/// Builds the archive directory, the file name, a period, the year, month, day, hour,
		/// minute, second and millisecond pieces, a random piece for 0 to 999, and then the
		/// extension if one is set. For example, "app.log" with ".txt" gives the archive directory,
		/// "app.log.", the stamp pieces and ".txt".
		/// </summary>
		private string CreateArchiveFilePath( string fileName )
		{
			DateTime timestamp = DateTime.Now;
			
			string directoryPath = this.archiveDirectoryPath;
			
			StringBuilder pathBuilder;
			
			if( this.archiveFileExtension == null )
			{
				pathBuilder = new StringBuilder( directoryPath.Length + fileName.Length + 21 );
				pathBuilder.Append( directoryPath );
				pathBuilder.Append( fileName );
				pathBuilder.Append( PERIOD_CHAR );
				pathBuilder.Append( FileLogger.yearStrings[ timestamp.Year ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Month ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Day ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Hour ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Minute ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Second ] );
				pathBuilder.Append( FileLogger.millisecondStrings[ timestamp.Millisecond ] );
				pathBuilder.Append( FileLogger.millisecondStrings[ this.random.Next( 1000 ) ] );
			}
			else
			{
				pathBuilder = new StringBuilder( directoryPath.Length + fileName.Length + 21 +
					this.archiveFileExtension.Length );
				pathBuilder.Append( directoryPath );
				pathBuilder.Append( fileName );
				pathBuilder.Append( PERIOD_CHAR );
				pathBuilder.Append( FileLogger.yearStrings[ timestamp.Year ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Month ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Day ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Hour ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Minute ] );
				pathBuilder.Append( FileLogger.dateStrings[ timestamp.Second ] );
				pathBuilder.Append( FileLogger.millisecondStrings[ timestamp.Millisecond ] );
				pathBuilder.Append( FileLogger.millisecondStrings[ this.random.Next( 1000 ) ] );
				pathBuilder.Append( this.archiveFileExtension );
			}
			
			return pathBuilder.ToString();
		}
		
		private void ArchiveFile( string filePath )
		{
			FileInfo file = new FileInfo( filePath );

			// Only files strictly larger than the limit move: a 5120-byte file with a 5120 limit
			// stays.
			if( file.Length > this.maximumFileSize )
			{
				string archiveFilePath = this.CreateArchiveFilePath( file.Name );
				
				try
				{
					// A failed move is ignored, so the file stays in place and keeps growing until
					// a later check moves it.
					file.MoveTo( archiveFilePath );
				}
				catch {}
			}
		}
        
        /// <summary>
        /// Makes sure the directory of filePath exists before a writer is opened there.
        /// </summary>
        private void ValidateDirectory( string filePath )
		{
			FileInfo file = new FileInfo( filePath );
			DirectoryInfo directory = file.Directory;
			
			// For a volatile directory part, Create is called on every write without consulting
			// the table; Create does nothing if the directory already exists.
			if( this.pattern.IsDirectoryPathVolatile )
			{
				directory.Create();
			}
			else
			{
				string directoryPath = directory.FullName;
				
				// The table is shared by every FileLogger, so the check and the add are made under
				// its lock.
				lock( FileLogger.validDirectories )
				{
					if( !FileLogger.validDirectories.ContainsKey( directoryPath ) )
					{
						directory.Create();
						FileLogger.validDirectories.Add( directoryPath, directoryPath );
					}
				}
			}
		}
        
        /// <summary>
        /// Writes one event. It formats the target path and makes sure the directory exists unless
        /// it is static. It then appends the formatted line through a writer opened and closed for
        /// this event alone, and archives the file if it has grown past the limit. Failures
        /// propagate to the caller.
        /// </summary>
        protected override void Write( Event _event )
        {
			// The pattern is formatted per event, so consecutive events may land in different
			// files.
			string filePath = this.pattern.Format( _event );
			
			if( !pattern.IsDirectoryPathStatic )
			{
				this.ValidateDirectory( filePath );
			}
			
			StreamWriter _out = new StreamWriter( filePath, true, this.encoding, 4096 );
			
			// The writer is closed even when formatting or writing fails.
			try
			{
				_out.Write( this.eventFormatter.Format( _event ) );
				_out.Write( FileLogger.NEW_LINE );
			}
			finally
			{
				_out.Close();
			}
			
			// Archiving runs after Close, so the measured length includes this line and the file
			// is not held open during the move.
			if( this.isArchivingEnabled )
			{
				this.ArchiveFile( filePath );
			}
		}
        
        /// <summary>
        /// Writes the first length events of the array, either one by one or through the writer
        /// cache.
        /// </summary>
        protected override void Write( Event[] events, int length )
        {
            if( length == 0 )
            {
                return;
            }
            
            // When the file path varies per event, caching is skipped. Each event goes through the
            // single-event Write, its failure is reported, and the loop continues.
            if( this.pattern.IsFilePathVolatile )
            {
                for( int i = 0; i < length; ++i )
                {
                    try
                    {
                        this.Write( events[i] );
                    }
                    catch( Exception exception )
                    {
						ExceptionHandler.Handle( new LoggerException( this, events[i], exception ) );
                    }
                }
            }
            else
            {
                // Entries 0 to openFileCount - 1 of the cache are live; the count starts at zero
                // for every batch.
                int openFileCount = 0;
				
                for( int i = 0; i < length; ++i )
                {
                    StreamWriter _out = null;

					Event _event = events[i];
					string filePath = this.pattern.Format( _event );
                    
					bool fileStreamAlreadyOpen = false;
                    
                    // Linear search of the cache by exact, case-sensitive path string.
                    for( int j = 0; j < openFileCount; ++j )
                    {
                        if( this.openFilePaths[j].Equals( filePath ) )
                        {
                            try
                            {
                                _out = this.openStreams[j];
                                _out.Write( this.eventFormatter.Format( _event ) );
                                _out.Write( FileLogger.NEW_LINE );
								
								// A hit swaps its entry one slot toward the front, so often-used
								// paths drift away from the eviction slot at the end. For example,
								// cache [A, B, C] and an event for C gives [A, C, B].
								if( j > 0 )
								{
									this.openStreams[j] = this.openStreams[j - 1];
                                	this.openFilePaths[j] = this.openFilePaths[j - 1];
                                	this.openStreams[j - 1] = _out;
                                	this.openFilePaths[j - 1] = filePath;
								}
                                fileStreamAlreadyOpen = true;
                            }
                            catch
                            {
                                // A writer that fails is closed and removed by shifting later
                                // entries left. fileStreamAlreadyOpen stays false, so the same
                                // event is retried below with a newly opened writer.
                                try
                                {
                                    _out.Close();
                                }
                                catch {}
                                
                                for( int k = j; k < openFileCount - 1; ++k )
                                {
                                    this.openStreams[k] = this.openStreams[k + 1];
                                    this.openFilePaths[k] = this.openFilePaths[k + 1];
                                }
                                
                                this.openStreams[openFileCount - 1] = null;
                                this.openFilePaths[openFileCount - 1] = null;
                                openFileCount--;
                            }
                            
                            break;
                        }
                    }
                    
                    if( !fileStreamAlreadyOpen )
                    {
                        try
                        {
							// A folder that cannot be made fails this event alone; the cached
							// writers are still closed below.
							if( !this.pattern.IsDirectoryPathStatic )
							{
								this.ValidateDirectory( filePath );
							}
							
                            // Append mode keeps existing file content.
                            _out = new StreamWriter( filePath, true, this.encoding, 8192 );
                            _out.Write( this.eventFormatter.Format( _event ) );
                            _out.Write( FileLogger.NEW_LINE );
                        }
                        catch( Exception exception )
                        {
                            try
                            {
                                _out.Close();
                            }
                            catch {}
                            
                            ExceptionHandler.Handle( new LoggerException( this, _event, exception ) );
                            
                            // The event is dropped and nothing is added to the cache.
                            continue;
                        }
                        
                        // With the cache full, the last writer is closed and its file archived if
                        // enabled. The rest shift right and the new writer takes slot 0. For
                        // example, with a maximum of 3, cache [A, B, C] and new path D, C is
                        // closed and [D, A, B] remains.
                        if( openFileCount == this.maximumOpenFileCount )
                        {
                            try
                            {
                                this.openStreams[ openFileCount - 1 ].Close();
                            }
                            catch {}
                            
                            if( this.isArchivingEnabled )
                            {
                                this.ArchiveFile( this.openFilePaths[ openFileCount - 1 ] );
                            }
                            
                            for( int j = openFileCount - 1; j > 0; j-- )
                            {
                                this.openStreams[j] = this.openStreams[j - 1];
                                this.openFilePaths[j] = this.openFilePaths[j - 1];
                            }
                            
                            this.openStreams[0] = _out;
                            this.openFilePaths[0] = filePath;
                        }
                        else
                        {
                            // Otherwise entries shift right into the free slot and the count grows
                            // by one.
                            for( int j = openFileCount; j > 0; j-- )
                            {
                                this.openStreams[j] = this.openStreams[j - 1];
                                this.openFilePaths[j] = this.openFilePaths[j - 1];
                            }
                            
                            this.openStreams[0] = _out;
                            this.openFilePaths[0] = filePath;
                            openFileCount++;
                        }
                    }
				}
                
                // All cached writers are closed at the end of every batch, so no file stays open
                // between batches. With archiving on, each file's size is checked only after its
                // writer is closed.
                if( this.isArchivingEnabled )
                {
                    for( int i = 0; i < openFileCount; ++i )
                    {
                        try
                        {
                            this.openStreams[i].Close();
                        }
                        catch {}
                        
                        this.ArchiveFile( this.openFilePaths[i] );
                    }
                }
                else
                {
                    for( int i = 0; i < openFileCount; ++i )
                    {
                        try
                        {
                            this.openStreams[i].Close();
                        }
                        catch {}
                    }
                }
				
				// Clearing the used slots drops references to the closed writers until the next
				// batch.
				Array.Clear( this.openStreams, 0, openFileCount );
				Array.Clear( this.openFilePaths, 0, openFileCount );
            }
        }
        
		#endregion
    }
}
