/*
 * Lists the push notification message kinds: changes to member, licence or couple fields, and the
 * outcomes of licence requests.
 */
namespace eCard.Models.PushNotification
{
    /// <summary>
    /// Members have no explicit values, so each takes its position from zero, and reordering or
    /// inserting members changes their numeric values.
    /// </summary>
    public enum MessageTemplate
    {
        ChangedMember,
        ChangedLicenseAgegroup,
        ChangedCoupleAgegroup,
        ChangedLicenseDivision,
        ChangedCoupleDivision,
        ChangedLicenseStatus,
        ChangedCoupleStatus,
        ChangedLicenseGrade,
        LicenseRequestWasAcceptedByNMB,
        LicenseRequestWasAcceptedByJALVATRA,
        LicenseRequestWasDeniedByNMB,
        LicenseRequestWasDeniedByJALVATRA,
        LicenseRequestWasPaid,
        ChangedLicenseExpireDate,
        ChangedLicenseRetireDate,
        ChangedLicenseSuspensionDate,
    }
}
