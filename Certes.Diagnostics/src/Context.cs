using System;
using System.Threading;
using System.Collections;
using System.Globalization;

namespace Certes.Diagnostics 
{

	/// <summary>
	/// Defines the execution context of the log. This class is abstract and the 
	/// implementation is <see cref="Certes.Diagnostics.Context.MutableContext" /> 
	/// (used when a logger is not passed an event with attached context) or 
	/// <see cref="Certes.Diagnostics.Context.ImmutableContext" /> (used when a logger is 
	/// passed an event with contexct).
	/// 
	/// Contexts are maintained per thread and can be accessed from 
	/// <see cref="CurrentContext" /> property.
	/// 
	/// Although <see cref="Event" /> object holds Context property it is non mandatory for 
	/// clients to set the context, associated with the event that will be logged. If the event has 
	/// no context then the Logger needing the context gets hold of the context of the current 
	/// thread where it is currently executing, this way the event will not travel anywhere with 
	/// out its context. Although this adds a minor overhead on the Logger, but this has proved 
	/// to be a very good decision as clients are now free not to set the context on the event
	/// and this is a feature which plays a very good role in an SMP (symetric multi-processor) environment, 
	/// where you might wanna try serializing a MutableContext, as MutableContext is not thread-safe.
	/// 
	/// Various properties associated with the Context are:
	/// 
	/// Thread-related properties:
	///  - name 
	///  - priority
	///  - culture
	///  - current UI culture
	/// 
	/// Application-related properties
	///  - application name
	///  - system name
	///  - user name
	///  
	/// </summary>
	public abstract class Context
	{
        #region Constants

        /// <summary>
		/// Empty string array
		/// </summary>
		protected static string[] EMPTY_STRING_ARRAY = new string[0] ;
	
        /// <summary>
		/// File extensions that will be stripped from the end of the 
		/// application name
		/// </summary>
		private static string[] FILE_EXTENSIONS = new string[] { ".asp", ".aspx", ".dll", ".exe" } ;
	
		/// <summary>
		/// Name of the thread data slot used to store the Context object
		/// </summary>
		private static readonly string GUID = System.Guid.NewGuid ().ToString ().ToUpper().Substring(0,16) ;

		#endregion

		#region Fields

        /// <summary>
		/// Name of the thread associated with this context
		/// </summary>
		protected string threadName ;
	
		/// <summary>
		/// Priority of the thread associated with this context
		/// </summary>
		protected ThreadPriority threadPriority ;
	
		/// <summary>
		/// Culture of the thread associated with this context
		/// </summary>
		protected System.Globalization.CultureInfo culture ;
	
		/// <summary>
		/// UI culture of the thread associated with this context
		/// </summary>
		protected System.Globalization.CultureInfo uiCulture ;
	
		/// <summary>
		/// Default value for the system name if the system name is not given. 
		/// By default it points to the hostname of the machine
		/// </summary>
		protected static string defaultSystemName = Environment.MachineName;
	
		/// <summary>
		/// System name of the context
		/// </summary>
		protected string systemName ;
	
		/// <summary>
		/// Application name of the context
		/// </summary>
		protected string applicationName ;
	
		/// <summary>
		/// User name of the context
		/// </summary>
		protected string userName ;

		#endregion

		#region Public implementation-independent API of Context

        /// <summary>
		/// Tells whether this context is mutable.
		/// </summary>
		public abstract bool IsMutable {
			get ;
		}
	
		/// <summary>
		/// Gets the collection of property names (<see cref="System.String[]" />) in this context
		/// </summary>
		public abstract string[] PropertyNames {
			get ;
		}
	
		/// <summary>
		/// Gets the number of properties present in this context
		/// </summary>
		public abstract int PropertyCount {
			get ;
		}
	
		/// <summary>
		/// Gets the name of the property present at a specific index in this context
		/// </summary>
		public abstract string GetPropertyName (int index) ;
	
		/// <summary>
		/// Gets the value of the property present at a specific index in this context
		/// </summary>
		public abstract string GetProperty (int index) ;
	
		/// <summary>
		/// Gets the value of a specific property present in this context
		/// </summary>
		/// <param name="propertyName">property name</param>
		/// <returns>Value of the property specified (<see cref="System.String" />), null if the property is not defined</returns>
		public abstract string GetProperty (string propertyName) ;
	
		/// <summary>
		/// Refreshes all the fields of this context specific to the thread, 
		/// application, system, and user.
		/// </summary>
		public abstract void Refresh () ;
	
		/// <summary>
		/// Removes all the properties present in this context
		/// </summary>
		public abstract void ClearProperties () ;
	
		/// <summary>
		/// Removes a specific property present in this context
		/// </summary>
		/// <param name="propertyName">Name of the property to be removed</param>
		public abstract void RemoveProperty (String propertyName) ;
	
		/// <summary>
		/// Sets the value of a specific property in this context
		/// </summary>
		/// <param name="propertyName">Name of the property to be set</param>
		/// <param name="propertyValue">Value of the property. It should not be <code>null</code></param>
		public abstract void SetProperty (String propertyName, String propertyValue) ;
	
		/// <summary>
		/// Gets a copy of this Context object. If the context is mutable then an immutable
		/// copy is returned. Else this is returned.
		/// </summary>
		/// <returns>Copy of this Context (<see cref="Certes.Diagnostics.Context" />)</returns>
		/// <see cref="Certes.Diagnostics.Context.ImmutableContext" />
		public abstract Context Copy () ;

		#endregion

		#region Static Properties

        /// <summary>
		/// Gets the context of the current thread. The context is fully populated 
		/// mutable one (<see cref="Certes.Diagnostics.Context.MutableContext" />). If the current thread 
		/// (the thread in which this property is being accessed) does not have a context, 
		/// it creates one.
		/// </summary>
		public static Context CurrentContext {
			get {
			
				// The slot is looked up by a per-process random name, so each thread keeps at most
				// one context under it and a new process never sees another's slot.
				LocalDataStoreSlot lds = Thread.GetNamedDataSlot (GUID) ;
				Context context = (Context) Thread.GetData (lds) ;
				// Created lazily on first access in each thread, so the constructor reads the
				// properties of the thread doing the access, not of any other thread.
				if (context == null)
				{
					// The context is built on and stored for the calling thread only; it is never
					// shared, which is why a mutable context needs no locking here.
					context = new MutableContext () ;
					Thread.SetData (lds, context) ;
				}
				return context ;
			}
		}

		#endregion

		#region Public properties - implementation independent API of Context

        /// <summary>
		/// Gets and sets the application name of this context
		/// </summary>
		public string ApplicationName {
			get {
				return applicationName ;
			}
			set {
				applicationName = value ;
			}
		}
	
		/// <summary>
		/// Gets and sets the system name of this context
		/// </summary>
		public string SystemName {
			get {
				return systemName ;
			}
			set {
				systemName = value ;
			}
		}
	
		/// <summary>
		/// Gets and sets the user name of this context
		/// </summary>
		public string UserName {
			get {
				return userName ;
			}
			set {
				userName = value ;
			}
		}
	
		/// <summary>
		/// Gets the name of the thread associated with this context
		/// </summary>
		public string ThreadName {
			get {
				return threadName;
			}
		}
	
		/// <summary>
		/// Gets the culture of the thread associated with this context
		/// </summary>
		public CultureInfo Culture {
			get {
				return culture ;
			}
		}
	
		/// <summary>
		/// Gets the current UI culture of the thread associated with this context
		/// </summary>
		public CultureInfo UICulture {
			get {
				return uiCulture ;
			}
		}
	
		/// <summary>
		/// Gets the current thread priority of the thread associate with this context
		/// </summary>
		public ThreadPriority ThreadPriority {
			get {
				return threadPriority ;
			}
		}

		#endregion

		#region Nested class MutableContext

		/// <summary>
		/// Mutable context. The context instances are maintained in each thread. At any 
		/// time the current thread has one and only one instance of Context class. The 
		/// context will be automatically created as soon as it is accessed.
		/// 
		/// This is the default implementation of Context. This is mutable as you can change any
		/// field, even further more user can represent the context as pairs of properties,
		/// which cane be manipulated using GetProperty(int), GetProperty(string),
		/// GetPropertyName(int), GetPropertyNames(), RemoveProperty(string) methods.
		/// </summary>
		private sealed class MutableContext : Context
		{
		
			/// <summary>
			/// Property names and their associated values.
			/// </summary>
			private Hashtable properties ;
		
			/// <summary>
			/// Array of properties
			/// </summary>
			private string[] propertyNames ;
		
			/// <summary>
			/// Number of properties
			/// </summary>
			private int propertyCount ;
		
			/// <summary>
			/// Whether property names have changed since last time
			/// </summary>
			private bool arePropertyNamesChanged ;
		
		
			#region Constructors

            /// <summary>
			/// Creates a new mutable context
			/// </summary>
			public MutableContext () 
			{
				// Capacity 50 with load factor 0.5 lets up to about 25 properties be added before
				// the table regrows.
				properties = new Hashtable(50, 0.5F) ;
				// Starts at 50 slots; the name getters grow it to twice the property count when
				// the count reaches the array length.
				propertyNames = new string[50] ;
				propertyCount = 0 ;
				arePropertyNamesChanged = false ;
			
				// Private fields
				Thread currentThread = Thread.CurrentThread;
				threadName = currentThread.Name ;
				culture = currentThread.CurrentCulture ;
				uiCulture = currentThread.CurrentUICulture ;
				threadPriority = currentThread.Priority ;
				systemName = defaultSystemName ;
				userName = Environment.UserName ;
			
				// Application name
				applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName ;
				// ApplicationName in the setup information can be null, for example in a default
				// domain; the domain friendly name is then used instead.
				if (applicationName == null)
				{
					applicationName = Thread.GetDomain ().FriendlyName ;
					// Extensions are matched on a lower-cased copy but cut from the original, so
					// "MyApp.EXE" becomes "MyApp" with its case kept.
					string lower = applicationName.ToLower () ;
					for (int i = 0; i < FILE_EXTENSIONS.Length; i++)
					{
						if (lower.EndsWith (FILE_EXTENSIONS [i]))
						{
							applicationName = applicationName.Substring (0, applicationName.Length - FILE_EXTENSIONS [i].Length) ;
							// Only the first matching extension is removed, so "a.dll.exe" becomes
							// "a.dll".
							break ;
						}
					}
				}
            }

            #endregion

            #region Public properties (Context implementation)

            /// <summary>
			/// Gets the number of properties in this context
			/// </summary>
			public override int PropertyCount {
				get {
					return propertyCount ;
				}
			}
		
			/// <summary>
			/// Gets all the property names in this context
			/// </summary>
			public override string[] PropertyNames {
				get {
				
					// The sorted name array is rebuilt only after a property was added or removed,
					// so repeated reads between changes cost only the copy below.
					if (arePropertyNamesChanged)
					{
						// Save memory when array size is doubled
						if (propertyCount >= propertyNames.Length)
						{
							// Doubling leaves room, for example 50 properties give a 100-slot
							// array, so the next few additions do not force another allocation.
							propertyNames = new String [propertyCount * 2] ;
						}
						else
						{
							// Clearing the whole array drops names of removed properties left
							// beyond the new count.
							Array.Clear (propertyNames, 0, propertyNames.Length) ;
						}
						if (propertyCount != 0)
						{
							// Copy all keys (hashtable) into the propertyNames array
							IEnumerator names = properties.Keys.GetEnumerator () ;
							int i = 0 ;
							while (names.MoveNext ())
							{
								propertyNames [i++] = (string) names.Current ;
							}
						
							// Sort the propertyNames array
							Array.Sort (propertyNames, 0, propertyCount) ;
						}
						arePropertyNamesChanged = false ;
					}
				
					// An empty context returns the shared empty array rather than allocating one
					// on each call.
					if (propertyCount == 0)
					{
						return EMPTY_STRING_ARRAY ;
					}
				
					// We need to only return the valid property names (indexes 0 through propertyCount - 1).
					string [] result = new string [propertyCount] ;
					Array.Copy (propertyNames, 0, result, 0, propertyCount) ;
				
					return result ;
				}
			}
		
			/// <summary>
			/// Gets the property name at a specific index
			/// </summary>
			/// <param name="index">index</param>
			/// <returns>Property name</returns>
			/// <exception cref="IndexOutOfRangeException">Index is invalid (index &lt; 0 || index &gt;= propertyCount)</exception>
			public override string GetPropertyName(int index) 
			{
				// Checked before the rebuild so an out-of-range index throws without touching the
				// cached names.
				if (index < 0 || index >= propertyCount)
				{
					throw new IndexOutOfRangeException();
				}
			
				// Same rebuild as in PropertyNames; the three copies must stay in step or index
				// order would differ between the getters.
				if (arePropertyNamesChanged)
				{
					// Save memory when array size is doubled
					if (propertyCount >= propertyNames.Length)
					{
						propertyNames = new String [propertyCount * 2];
					}
					else
					{
						Array.Clear(propertyNames, 0, propertyNames.Length) ;
					}
				
					if (propertyCount != 0)
					{
						// Copy all keys (hashtable) into the propertyNames array
						IEnumerator names = properties.Keys.GetEnumerator() ;
						int i = 0 ;
						while (names.MoveNext())
						{
							propertyNames [i++] = (string) names.Current;
						}
					
						// Sort the propertyNames array
						Array.Sort(propertyNames, 0, propertyCount) ;
					}
					arePropertyNamesChanged = false;
				}
			
				// Index i here and in GetProperty(int) refers to the i-th name in sorted order.
				return propertyNames [index] ;
			}
		
			/// <summary>
			/// Gets a property at a specific index in this context
			/// </summary>
			/// <param name="index">index in this context</param>
			/// <returns>Value of the property specified</returns>
			/// <exception cref="IndexOutOfRangeException">Index is invalid (index &lt; 0 || index &gt;= propertyCount)</exception>
			public override string GetProperty(int index) 
			{
				// A negative index is not checked here and reaches the array access below, which
				// throws for it.
				if (index >= propertyCount)
				{
					throw new IndexOutOfRangeException() ;
				}
			
				if (arePropertyNamesChanged)
				{
					// Save memory when array size is doubled
					if (propertyCount >= propertyNames.Length)
					{
						propertyNames = new string [propertyCount * 2] ;
					}
					else
					{
						Array.Clear(propertyNames, 0, propertyNames.Length) ;
					}
				
					if (propertyCount != 0)
					{
						// Copy all keys (hashtable) into the propertyNames array
						IEnumerator names = properties.Keys.GetEnumerator() ;
						int i = 0 ;
						while (names.MoveNext())
						{
							propertyNames [i++] = (string) names.Current;
						}
					
						// sort the propertyNames array
						Array.Sort(propertyNames, 0, propertyCount) ;
					}
					arePropertyNamesChanged = false ;
				}
			
				// The value is found through the sorted name, so index i pairs with
				// GetPropertyName(i).
				return (string) properties [propertyNames [index]] ;
			}
		
			/// <summary>
			/// Gets the value of a specific property in this context.
			/// </summary>
			/// <param name="propertyName">Name of the property to be retrieved</param>
			/// <returns>Value of the property</returns>
			public override string GetProperty(string propertyName)
			{
				// A null name returns null instead of letting the hashtable throw on a null key.
				if (propertyName == null)
				{
					return null ;
				}
				return (string) properties [propertyName] ;
			}

			/// <summary>
			/// Refreshes all the fields specific to the current thread, and fills in 
			/// the application name, system name and user name where they are not set.
			/// </summary>
			public override void Refresh()
			{
				// Private fields
				Thread currentThread = Thread.CurrentThread ;
				threadName = currentThread.Name ;
				culture = currentThread.CurrentCulture ;
				uiCulture = currentThread.CurrentUICulture ;
				threadPriority = currentThread.Priority ;
			
				// Application name
				if (applicationName == null)
				{
					applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName ;
					if (applicationName == null)
					{
						applicationName = Thread.GetDomain ().FriendlyName ;
						string lower = applicationName.ToLower () ;
						for (int i = 0; i < FILE_EXTENSIONS.Length; i++)
						{
							if (lower.EndsWith (FILE_EXTENSIONS [i]))
							{
								applicationName = applicationName.Substring (0, applicationName.Length - FILE_EXTENSIONS [i].Length) ;
								break ;
							}
						}
					}
				}
			
				// System name
				if (systemName == null)
				{
					systemName = Environment.MachineName ;
				}
			
				// User name
				if (userName == null)
				{
					userName = Environment.UserName ;
				}
			}
		
			/// <summary>
			/// Removes all properties in this context
			/// </summary>
			public override void ClearProperties()
			{
				properties.Clear() ;
				// The whole array is cleared, because a stale cache may hold fewer slots than
				// propertyCount.
				Array.Clear(propertyNames, 0, propertyNames.Length) ;
				propertyCount = 0 ;
				// With no properties left there is nothing to rebuild, so the flag is reset.
				arePropertyNamesChanged = false ;
			}
		
			/// <summary>
			/// Removes a specific property in this context.
			/// </summary>
			/// <param name="propertyName">Name of the property to be removed</param>
			public override void RemoveProperty(string propertyName)
			{
				if (propertyName == null) 
				{
					return ;
				}
			
				// The count is only decremented when the key really existed, keeping propertyCount
				// equal to the table size.
				if(properties.ContainsKey(propertyName))
				{
					properties.Remove (propertyName) ;
					propertyCount-- ;
					arePropertyNamesChanged = true ;
				}
			}
		
			/// <summary>
			/// Sets the value of a specific property into this context.
			/// </summary>
			/// <param name="propertyName">Name of the property to be set (<see cref="System.String" />)</param>
			/// <param name="propertyValue">Value of the property to be set (<see cref="System.String" />)</param>
			/// <exception cref="ArgumentNullException">propertyName is <code>null</code></exception>
			public override void SetProperty(string propertyName, string propertyValue)
			{
				if (propertyName == null)
				{
					throw new ArgumentNullException () ;
				}
			
				// A null value removes the property, so the table never holds null values and
				// GetProperty returning null always means "not set".
				if (propertyValue == null)
				{
					RemoveProperty (propertyName) ;
					return ;
				}
			
				// Overwriting an existing key leaves the count and the sorted names unchanged;
				// only a new key marks them stale.
				if (!properties.ContainsKey (propertyName))
				{
					arePropertyNamesChanged = true ;
					propertyCount++ ;
				}
				properties [propertyName] = propertyValue ;
			
			}

			/// <summary>
			/// Gets an immutable copy of this context.
			/// </summary>
			/// <returns></returns>
			public override Context Copy() 
			{
				// The copy snapshots the current state; later changes to this context do not show
				// in it.
				return new ImmutableContext (this) ;
			}

			/// <summary>
			/// Returns whether the context is mutable or not. Should be true for this 
			/// implementation.
			/// </summary>
			/// <returns><code>true</code> signifying that this context is a mutable one</returns> 
			public override bool IsMutable {
				get {
					return true ;
				}
			}

            #endregion

        }

		#endregion
	
		#region Nested class ImmutableContext

		/// <summary>
		/// Immutable Context. This has all the public APIs of a MutableContext (with the sole
		/// exception of SetProperty (String, String) method.
		/// </summary>
		private sealed class ImmutableContext : Context
		{

			/// <summary>
			/// Names of the properties available in this immutable context object
			/// </summary>
			private string[] propertyNames ;
		
			/// <summary>
			/// The values of each property present in this context object
			/// </summary>
			private string[] propertyValues ;

		
			#region ImmutableContext constructor

			/// <summary>
			/// Creates a new <code>ImmutableContext</code> object from a mutable copy.
			/// </summary>
			/// <param name="context">MutableContext</param>
			public ImmutableContext (MutableContext context) 
			{
				// Private fields
				threadName = context.threadName ;
				// The culture objects are shared with the source context, not cloned.
				culture = context.culture ;
				uiCulture = context.uiCulture ;
				threadPriority = context.threadPriority ;
			
				// Application name
				applicationName = context.applicationName ;
			
				// System name
				systemName = context.systemName ;
			
				// User name
				userName = context.userName ;
			
				// Property names
				propertyNames = context.PropertyNames ;
			
				// A context without properties shares the empty array for values as well.
				if (propertyNames.Length == 0)
				{
					propertyValues = EMPTY_STRING_ARRAY ;
				}
				else
				{
					propertyValues = new string [propertyNames.Length] ;
					for (int i = 0; i < propertyValues.Length; i++)
					{
						// Values are taken in name order so propertyValues[i] always belongs to
						// propertyNames[i].
						propertyValues [i] = context.GetProperty (propertyNames [i]) ;
					}
				}
            }

            #endregion

            #region Public methods (Context implementation)

            /// <summary>
			/// Number of properties in this context.
			/// </summary>
			public override int PropertyCount {
				get {
					// The arrays are fixed at construction, so the count is just their length.
					return propertyNames.Length ;
				}
			}
		
			/// <summary>
			/// Gets all the property names in this context.
			/// </summary>
			public override string[] PropertyNames {
				get {
					int length = propertyNames.Length ;
					if (length == 0)
					{
						// The empty array is shared; other callers get a copy so the snapshot
						// cannot be changed through it.
						return EMPTY_STRING_ARRAY ;
					}
					string [] result = new String [length] ;
					Array.Copy (propertyNames, 0, result, 0, length) ;
					return result;
				}
			}
		
			/// <summary>
			/// Gets the name of the property at the specified index in this context
			/// </summary>
			/// <param name="index">Index of the property to be retrieved</param>
			/// <returns>Name of the property at the specified index in this context</returns>
			public override string GetPropertyName(int index) 
			{
				// No range check; an invalid index throws from the array access.
				return propertyNames [index] ;
			}
		
			/// <summary>
			/// Gets the value of a property at the specified index in this context
			/// </summary>
			/// <param name="index">Index of the property to be retrieved</param>
			/// <returns>Value of the property at the specified index in this context</returns>
			public override string GetProperty(int index) 
			{
				return propertyValues [index] ;
			}
		
			/// <summary>
			/// Gets the value of a specific property in this context.
			/// </summary>
			/// <param name="propertyName">Name of the property to be retrieved</param>
			/// <returns>Value of the specified property name, or null if the property is not set</returns>
			public override string GetProperty(string propertyName)
			{
				for (int i = 0; i < propertyNames.Length; i++)
				{
					// A linear search over the sorted names; a null argument simply finds no match
					// and returns null.
					if (propertyNames [i].Equals (propertyName))
					{
						return propertyValues [i] ;
					}
				}
				return null ;
			}
		
			/// <summary>
			/// This method does not do anything.
			/// </summary>
			public override void Refresh () 
			{
			}
		
			/// <summary>
			/// This method does not do anything.
			/// </summary>
			public override void ClearProperties() 
			{
			}
		
			/// <summary>
			/// Does not do anything.
			/// </summary>
			/// <param name="propertyName"></param>
			public override void RemoveProperty(String propertyName) 
			{
			}
		
			/// <summary>
			/// Does not do anything.
			/// </summary>
			/// <param name="propertyName"></param>
			/// <param name="propertyValue"></param>
			public override void SetProperty(string propertyName, string propertyValue) 
			{
			}
		
			/// <summary>
			/// Gets this object.
			/// </summary>
			/// <returns>This object</returns>
			public override Context Copy() 
			{
				// An immutable context cannot change, so returning itself is an adequate copy.
				return this ;
			}
		
			/// <summary>
			/// Tells whether this context is mutable. Returns <c>false</c> for an ImmutableContext 
			/// implementation.
			/// </summary>
			/// <returns><c>false</c> since this context is immutable</returns>
			public override bool IsMutable {
				get {
					return false ;
				}
			}

            #endregion

        }

		#endregion

    }

}
