/*
 * Holds search criteria as parameter objects keyed by SearchProperty. SearchParameter pairs a
 * property with an optional name and a string value. SearchParameterCollection is a Hashtable that
 * maps each SearchProperty to one SearchParameter and seeds defaults for auction and seller
 * searches. The Add and Remove overrides route the untyped Hashtable entry points to the typed
 * overloads, so a key or value of another type fails with a cast exception.
 */
using System;
using System.Collections;

namespace Certes.AuctionSearcher.Client.Net.eBay
{
	public class SearchParameter
	{
		private string _name = null;
		private SearchProperty _property = SearchProperty.NA; // default
		private string _value = null;

		public string ParameterName
		{
			get { return _name; }
			set { _name = value; }
		}

		public SearchProperty Property
		{
			get { return _property; }
			set { _property = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public SearchParameter()
		{}

		public SearchParameter(string parameterName, SearchProperty searchProperty, string val)
		{
			this._name = parameterName;
			this._property = searchProperty;
			this._value = val;
		}
	}


	/// <summary>
	/// Hashtable.Add throws on a duplicate key, so adding a property the constructor already seeded
	/// fails; use the indexer to replace an entry.
	/// </summary>
	public class SearchParameterCollection : Hashtable
	{
		/// <summary>
		/// Auction and Seller both get the same nine entries, all with null names. Values are
		/// strings: for example MaxResults is "1000" and RetrieveBids is "True", while Title,
		/// Category, Seller and the price bounds start null. Other search types start empty.
		/// </summary>
		public SearchParameterCollection(SearchType type)
		{
			// default initialization
			switch (type)
			{
				case SearchType.Auction:
				case SearchType.Seller:
                    Add(SearchProperty.Title, new SearchParameter(null, SearchProperty.Title, null));
					Add(SearchProperty.Category, new SearchParameter(null, SearchProperty.Category, null));
					Add(SearchProperty.Seller, new SearchParameter(null, SearchProperty.Seller, null));
					Add(SearchProperty.MinPrice, new SearchParameter(null, SearchProperty.MinPrice, null));
					Add(SearchProperty.MaxPrice, new SearchParameter(null, SearchProperty.MaxPrice, null));
					Add(SearchProperty.MaxResults, new SearchParameter(null, SearchProperty.MaxResults, "1000"));
					Add(SearchProperty.RetrieveBids, new SearchParameter(null, SearchProperty.RetrieveBids, bool.TrueString));
					// Stores the default site's enum number as text, read from the startup options
					// when the collection is built.
					Add(SearchProperty.EbaySite, new SearchParameter(null, SearchProperty.EbaySite, Convert.ToString((int) Client.UI.ToolsOptions.StartupOptions.DefaultEbaySite)));
					Add(SearchProperty.SearchTitleAndDescription, new SearchParameter(null, SearchProperty.SearchTitleAndDescription, bool.FalseString));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Looking up an absent property returns null; the setter adds or replaces an entry without
		/// the duplicate check of Add.
		/// </summary>
		public SearchParameter this[SearchProperty property]
		{
			get { return (SearchParameter) base[property]; }
			set { base[property] = value; }
		}

		public override void Add(object key, object val)
		{
			Add((SearchProperty) key, (SearchParameter) val);
		}

		public void Add(SearchProperty property, SearchParameter sp)
		{
			base.Add(property, sp);
		}

		public override void Remove(object key)
		{
			this.Remove((SearchProperty) key);
		}

		public void Remove(SearchProperty property)
		{
			base.Remove(property);
		}
	}
}
