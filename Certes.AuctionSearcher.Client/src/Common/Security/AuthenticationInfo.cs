/*
 * Holds eight registration and licence values in private fields, each exposed through a read-write
 * property. An object is either built empty and filled through the setters, or built in one step
 * through the full constructor.
 */
using System;

namespace Certes.AuctionSearcher.Common.Security
{
	/// <summary>
	/// The registration sent to the licence server and its answer.
	/// </summary>
	public class AuthenticationInfo
	{
		private string _payerId;
		private string _registrationId;
		private string _productId;
		private string _version;
		private bool _authenticated;
		private string _description;
		private DateTime _expireDate;
		private DateTime _today;

		/// <summary>
		/// For SOAP serialization.
		/// </summary>
		public AuthenticationInfo() { }

		/// <summary>
		/// Stores each argument as given, with no checks, so null strings and default dates pass
		/// through unchanged.
		/// </summary>
		public AuthenticationInfo(string payerId, string registrationId, string productId, string version, bool authenticated, string description, DateTime expireDate, DateTime today)
		{
			_payerId = payerId;
			_registrationId = registrationId;
			_productId = productId;
			_version = version;
			_authenticated = authenticated;
			_description = description;
			_expireDate = expireDate;
			_today = today;
		}

		/// <summary>
		/// Every setter assigns straight to its field, so a value set after construction replaces
		/// the one the constructor stored.
		/// </summary>
		public string PayerId { get { return _payerId; } set { _payerId = value; } }
		public string RegistrationId { get { return _registrationId; } set { _registrationId = value; } }
		public string ProductId { get { return _productId; } set { _productId = value; } }
		public string Version { get { return _version; } set { _version = value; } }
		public bool Authenticated { get { return _authenticated; } set { _authenticated = value; } }
		public string Description { get { return _description; } set { _description = value; } }
		public DateTime ExpireDate { get { return _expireDate; } set { _expireDate = value; } }
		public DateTime Today { get { return _today; } set { _today = value; } }
	}
}
