/*
 * Data model for a license request, stored in the "Requests" SQLite table and filled from API
 * JSON. The three booleans record acceptance by the two bodies and payment, and UseLicenseToken is
 * left out of the JSON when it is null. The unattributed properties map to JSON by property name.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace eCard.Models
{
	[Table("Requests")]
	public class Request
	{
		/// <summary>
		/// ApiService overwrites this with the full prefixed ID from the TokenQuery, so the
		/// database key includes the 'r'.
		/// </summary>
		[PrimaryKey]
		public string Id { get; set; }
		[JsonProperty("tag")] 
		public string NotificationTag { get; set; }
		[JsonProperty("subject")] 
		public string Subject { get; set; }
		[JsonProperty("type")] 
		public string Type { get; set; }
		[JsonProperty("division")] 
		public string Division { get; set; }
		[JsonProperty("isAcceptedByNMB")] 
		public bool IsAcceptedByNMB { get; set; }
		[JsonProperty("isAcceptedByJALVATRA")] 
		public bool IsAcceptedByJALVATRA { get; set; }
		[JsonProperty("isPaid")] 
		public bool IsPaid { get; set; }
		[JsonProperty("useLicenseToken", NullValueHandling = NullValueHandling.Ignore)] 
		public string UseLicenseToken { get; set; }
		public string Email { get; set; }
		public string FullName { get; set; }
		public string LicenseType { get; set; }
		public string Status { get; set; }
		public DateTime DateCreated { get; set; }
	}
}
