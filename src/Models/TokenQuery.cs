/*
 * Checks an ID of exactly 12 characters whose first character is 'a' for a license or 'r' for a
 * request, and keeps the other 11 characters as Token. Token is the only property written to JSON.
 * For invalid input, IsValid stays false and Id and Token stay null.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace eCard.Models
{
	[JsonObject]
	public class TokenQuery
	{
		public const char LicenseToken = 'a';
		public const char RequestToken = 'r';
		private readonly char[] allowedPrefix = new char[] { LicenseToken, RequestToken };

		public TokenQuery(string id)
		{
			IsValid = false;

			if (String.IsNullOrEmpty(id))
				return;

			// For example, "r" followed by 11 characters gives IsRequest true and Token equal to
			// those 11 characters. An ID starting with "x", or one 13 characters long, is
			// rejected.
			if (!allowedPrefix.Contains(id[0]) || id.Length != 12)
				return;

			Id = id;
			IsRequest = id.StartsWith(RequestToken.ToString());
			Token = id.Substring(1);
			IsValid = true;
		}

		[JsonIgnore]
		public bool IsValid { get; private set; }

		[JsonIgnore]
		public string Id { get; private set; }

		[JsonIgnore]
		public bool IsRequest { get; private set; }

		[JsonProperty("token")]
		public string Token { get; private set; }
	}
}
