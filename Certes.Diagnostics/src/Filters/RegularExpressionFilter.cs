using System;
using System.Text.RegularExpressions;

namespace Certes.Diagnostics.Filters
{
	/*
	 * An Certes Diagnostic Filter that accepts events based on the evaluation of
	 * a inbuilt <c>System.Text.RegularExpressions.Regex</c>.
	 * */
	/// <summary>
	/// Accepts events that match a regular expression.
	/// </summary>
	public sealed class RegularExpressionFilter : Filter
	{
		Regex regex;
		string regularExpression;


		/*
		 * Creates an empty filter.
		 * */
		RegularExpressionFilter()
		{}


		/*
		 * Creates a new RegularExpressionFilter with the specified regular expression.
		 * */
		/// <summary>
		/// Creates a filter that accepts event based on the given regular expression.
		/// </summary>
		/// <param name="expression">A regular expression.</param>
		public RegularExpressionFilter(string expression)
		{
			if (expression == null)
				throw new ArgumentNullException();
			regularExpression = expression;
			// The one-argument constructor always compiles the expression, while the options
			// constructor uses exactly the options given.
			regex = new Regex(expression, RegexOptions.Compiled);
		}


		/*
		 * Creates a new RegularExpressionFilter with the specified regular expression.
		 * */
		/// <summary>
		/// Creates a filter that accepts event based on the given regular expression and options.
		/// </summary>
		/// <param name="expression">A regular expression.</param>
		/// <param name="options">The regular expression construction options.</param>
		public RegularExpressionFilter(string expression, RegexOptions options)
		{
			if (expression == null)
				throw new ArgumentNullException();
			regularExpression = expression;
			regex = new Regex(expression, options);
		}


		/*
		 * Accessor for the property indicating the regular expression to use in
		 * evaluating the filter. The return was given as a constructor argument,
		 * and this should not be used to implement a filter state machine.
		 * */
		/// <summary>
		/// Gets or Sets the regular expression to use in evaluating the filter.
		/// </summary>
		public string RegularExpression
		{
			get
			{
				return regularExpression;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				// The setter rebuilds the regex with default options, so options from the
				// constructor are not kept.
				lock (this)
				{
					// The Regex is built before either field changes, so an invalid pattern throws
					// and leaves the previous expression in place.
					regex = new Regex(value);
					regularExpression = value;
				}
			}
		}

		/*
		 * Apply the the regular expression 
		 * returning false if this event's message is null.
		 * */
		protected override bool Matches(Event _event)
		{
			// A null message never matches, whatever the pattern, before inclusiveness is applied.
			if (_event.Message == null)
				return false;
			return regex.IsMatch(_event.Message);
		}
	}  // class RegularExpressionFilter
} // namespace
