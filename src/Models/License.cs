/*
 * Data model for a license, mapped both to the "Licenses" SQLite table and to the JSON the API
 * returns. Properties marked NullValueHandling.Ignore are left out when they are null during
 * serialization, and they are left unchanged when the incoming JSON holds null. Disciplines is
 * stored in the database as a single pipe-joined column, because SQLite skips the array form,
 * while the JSON fills the array. The last five properties have no JSON attribute, so Newtonsoft
 * matches them by property name.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.ComponentModel;
using System.Linq;

namespace eCard.Models
{
	[Table("Licenses")]
	public class License
	{
		#region Attributes
		[PrimaryKey] 
		public string Id { get; set; }
		[JsonProperty("tag")] 
		public string NotificationTag { get; set; }
		[JsonProperty("subject")] 
		public string Subject { get; set; }
		[JsonProperty("min")] 
		public string MIN { get; set; }
		[JsonProperty("nationality")] 
		public string Nationality { get; set; }
		[JsonProperty("memberName")] 
		public string MemberName { get; set; }
		[JsonProperty("memberContactName")] 
		public string MemberContactName { get; set; }
		[JsonProperty("memberContactEmail")] 
		public string MemberContactEmail { get; set; }
		[JsonProperty("type")] 
		public string Type { get; set; }
		[JsonProperty("division")] 
		public string Division { get; set; }
		[JsonProperty("status")] 
		public string Status { get; set; }
		[JsonProperty("gender")] 
		public string Gender { get; set; }
		[JsonProperty("hasAJSRating", NullValueHandling = NullValueHandling.Ignore)] 
		public string HasAJSRating { get; set; }
		[JsonProperty("grade", NullValueHandling = NullValueHandling.Ignore)] 
		public string Grade { get; set; }
		/// <summary>
		/// JSON fills this array. SQLite skips it because of Ignore and stores Disciplines instead.
		/// </summary>
		[JsonProperty("disciplines", NullValueHandling = NullValueHandling.Ignore), Ignore]// string[] cannot be saved in database, database gets 'Disciplines' instead
		public string[] DisciplinesArray { get; set; }
		[JsonIgnore] 
		public string Disciplines
		{
			// For example, ["A","B"] becomes "A|B", and reading "A|B" back gives the two-element
			// array again. A null array maps to a null column and back.
			get => DisciplinesArray == null
				? null
				: string.Join("|", DisciplinesArray);
			set => DisciplinesArray = value?.Split('|');
		}
		[JsonProperty("retiredOn", NullValueHandling = NullValueHandling.Ignore)] 
		public DateTime? RetiredOn { get; set; }
		[JsonProperty("expiresOn")] 
		public DateTime ExpiresOn { get; set; }
		[JsonProperty("SuspendedUntil", NullValueHandling = NullValueHandling.Ignore)] 
		public DateTime? SuspendedUntil { get; set; }
		[JsonProperty("ageGroup", NullValueHandling = NullValueHandling.Ignore)] 
		public string AgeGroup { get; set; }
		[JsonProperty("dateOfBirth")] 
		public DateTime DateOfBirth { get; set; }
		[JsonProperty("coupleAgeGroup", NullValueHandling = NullValueHandling.Ignore)] 
		public string CoupleAgeGroup { get; set; }
		[JsonProperty("partnerName", NullValueHandling = NullValueHandling.Ignore)] 
		public string PartnerName { get; set; }
		[JsonProperty("renewalUrl", NullValueHandling = NullValueHandling.Ignore)] 
		public string RenewalUrl { get; set; }
		/// <summary>
		/// The image bytes are not part of the JSON. They still have no SQLite Ignore, so they are
		/// stored as a column.
		/// </summary>
		[JsonIgnore] 
		public byte[] ProfileImageData { get; set; }
		/// <summary>
		/// Newtonsoft matches these unattributed properties by name, ignoring case when reading.
		/// </summary>
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Country { get; set; }
		public string Federation { get; set; }
		public string Role { get; set; }
		#endregion
	}
}
