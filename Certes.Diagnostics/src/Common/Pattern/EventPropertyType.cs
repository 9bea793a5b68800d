namespace Certes.Diagnostics.Common.Pattern 
{

	/// <summary>
	/// Event Property Types
	/// </summary>
	internal enum EventPropertyType 
	{

		#region Enumeration elements

        /// <summary>
		/// Level ID
		/// </summary>
		LevelID = 0,

		/// <summary>
		/// Level Name
		/// </summary>
		LevelName = 1,

		/// <summary>
		/// Level priority
		/// </summary>
		LevelPriority = 2, 

		/// <summary>
		/// Event ID
		/// </summary>
		ID = 3,

		/// <summary>
		/// Category
		/// </summary>
		Category = 4, 

		/// <summary>
		/// Code
		/// </summary>
		Code = 5 ,

		/// <summary>
		/// Year
		/// </summary>
		Year = 6 ,

		/// <summary>
		/// Month
		/// </summary>
		Month = 7 ,
		
		/// <summary>
		/// Day
		/// </summary>
		Day = 8 ,

		/// <summary>
		/// Hour
		/// </summary>
		Hour = 9 ,

		/// <summary>
		/// Minute
		/// </summary>
		Minute = 10 ,

		/// <summary>
		/// Second
		/// </summary>
		Second = 11 ,

		/// <summary>
		/// Millisecond
		/// </summary>
		Millisecond = 12 ,
		
		/// <summary>
		/// Date
		/// </summary>
		Date = 13 ,

		/// <summary>
		/// Time
		/// </summary>
		Time = 14 ,

		/// <summary>
		/// Timestamp
		/// </summary>
		Timestamp = 15 ,
		
		/// <summary>
		/// Time zone
		/// </summary>
		TimeZone = 16 ,

		/// <summary>
		/// Month's name
		/// </summary>
		MonthName = 17 ,

		/// <summary>
		/// Month's short name
		/// </summary>
		MonthShortName = 18 ,
		
		/// <summary>
		/// Weekday
		/// </summary>
		Weekday = 19 ,

		/// <summary>
		/// Weekday's name
		/// </summary>
		WeekdayName = 20 ,

		/// <summary>
		/// Weekday's short name
		/// </summary>
		WeekdayShortName = 21 ,

		/// <summary>
		/// Day of year
		/// </summary>
		DayOfYear = 22 ,

		/// <summary>
		/// Week of month
		/// </summary>
		WeekOfMonth = 23 ,
		
		/// <summary>
		/// Week of year
		/// </summary>
		WeekOfYear = 24

		#endregion

	} ;
}
