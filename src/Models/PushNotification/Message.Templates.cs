/*
 * Part of Message that maps each MessageTemplate value to an English format string and renders a
 * message by filling that string with MessageParameters. Most templates use {0} for the previous
 * value and {1} for the new one. Some use only {1}, and the acceptance, denial and payment ones
 * use no placeholder. It also holds two tag prefix strings.
 */
using System.Collections.Generic;

namespace eCard.Models.PushNotification
{
	public partial class Message
	{
		/// <summary>
		/// Each template needs at least as many parameters as its highest placeholder index plus
		/// one. For example, "Your license now expires on {1}." needs two entries even though {0}
		/// is never shown.
		/// </summary>
		public static readonly Dictionary<MessageTemplate, string> Templates = new()
		{
			{ MessageTemplate.ChangedMember, "You have changed membership from {0} to {1}."},
			{ MessageTemplate.ChangedLicenseAgegroup, "Your age group changed from {0} to {1}." },
			{ MessageTemplate.ChangedCoupleAgegroup, "Your couple age group changed from {0} to {1}." },
			{ MessageTemplate.ChangedLicenseDivision, "Your division changed from {0} to {1}." },
			{ MessageTemplate.ChangedCoupleDivision, "Your couple division changed from {0} to {1}." },
			{ MessageTemplate.ChangedLicenseStatus, "Your license status changed from {0} to {1}." },
			{ MessageTemplate.ChangedCoupleStatus, "Your couple status changed from {0} to {1}." },
			{ MessageTemplate.ChangedLicenseGrade, "Your license grade changed from {0} to {1}." },
			{ MessageTemplate.ChangedLicenseExpireDate, "Your license now expires on {1}." },
			{ MessageTemplate.ChangedLicenseRetireDate, "Your license retires on {1}." },
			{ MessageTemplate.ChangedLicenseSuspensionDate, "Your license is suspended until {1}." },
			{ MessageTemplate.LicenseRequestWasAcceptedByNMB, "Your JALVATRA ID-Card was accepted by your federation." },
			{ MessageTemplate.LicenseRequestWasAcceptedByJALVATRA, "Your JALVATRA ID-Card was accepted by the JALVATRA." },
			{ MessageTemplate.LicenseRequestWasDeniedByNMB, "Your JALVATRA ID-Card was denied by your federation, please contact your federation."},
			{ MessageTemplate.LicenseRequestWasDeniedByJALVATRA, "Your JALVATRA ID-Card was denied by the JALVATRA, please contact your federation."},
			{ MessageTemplate.LicenseRequestWasPaid, "Your JALVATRA ID-Card was paid."}
		};
		public static readonly string UserTagFormat = "User_";
		public static readonly string LicenseRequestTagFormat = "Request_";

		public string Tag { get; set; }
		public MessageTemplate MessageId { get; set; }
		public object[] MessageParameters { get; set; }

		/// <summary>
		/// Throws KeyNotFoundException if MessageId has no entry and FormatException if there are
		/// too few parameters. For example, ChangedLicenseDivision with ["Adult","Senior"] gives
		/// "Your division changed from Adult to Senior."
		/// </summary>
		public override string ToString() => string.Format(Templates[MessageId], MessageParameters);
	}
}
