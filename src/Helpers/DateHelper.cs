/*
 * Converts the four date fields of License records between local time and UTC, changing them in
 * place. The list overloads call the single-licence overloads for each item and return the same
 * list they were given. The nullable RetiredOn and SuspendedUntil stay null when unset, while
 * DateOfBirth and ExpiresOn are converted on every call.
 */
namespace eCard.Helpers
{
    using Models;
    using System;
    using System.Collections.Generic;

    internal class DateHelper
    {
        /// <summary>
        /// Converts the four licence dates to local time in place and returns the same instance. An
        /// Unspecified value is treated as UTC: it is first marked as UTC, then passed through
        /// ToLocalTime.
        /// </summary>
        internal static License MakeDateTimeLocal(License license)
        {
            // ToLocalTime leaves a Local value unchanged, so a second call has no further effect.
            // For example, at UTC+2 an Unspecified 10:00 is marked Utc 10:00 and then becomes
            // Local 12:00.
            if (license.DateOfBirth.Kind == DateTimeKind.Unspecified)
            {
                license.DateOfBirth = DateTime.SpecifyKind(license.DateOfBirth, DateTimeKind.Utc);
            }
            license.DateOfBirth = license.DateOfBirth.ToLocalTime();

            if (license.ExpiresOn.Kind == DateTimeKind.Unspecified)
            {
                license.ExpiresOn = DateTime.SpecifyKind(license.ExpiresOn, DateTimeKind.Utc);
            }
            license.ExpiresOn = license.ExpiresOn.ToLocalTime();

            // For a null date the null-conditional check is false, and the assignment below keeps
            // the value null.
            if (license.RetiredOn?.Kind == DateTimeKind.Unspecified)
            {
                license.RetiredOn = DateTime.SpecifyKind(license.RetiredOn.Value, DateTimeKind.Utc);
            }
            license.RetiredOn = license.RetiredOn?.ToLocalTime();

            if (license.SuspendedUntil?.Kind == DateTimeKind.Unspecified)
            {
                license.SuspendedUntil = DateTime.SpecifyKind(license.SuspendedUntil.Value, DateTimeKind.Utc);
            }
            license.SuspendedUntil = license.SuspendedUntil?.ToLocalTime();
            return license;
        }
        /// <summary>
        /// Converts the elements in place and returns the same list, so an empty list comes back
        /// unchanged. A null list or a null element throws.
        /// </summary>
        internal static List<License> MakeDateTimeLocal(List<License> licenses)
        {
            foreach (License license in licenses)
            {
                MakeDateTimeLocal(license);
            }
            return licenses;
        }

        /// <summary>
        /// The reverse of MakeDateTimeLocal. Here too an Unspecified value is read as UTC: ToLocalTime
        /// reads it so, and ToUniversalTime turns it back.
        /// </summary>
        internal static License MakeDateTimeUTC(License license)
        {
            // ToLocalTime treats an Unspecified value as UTC, and ToUniversalTime shifts it back.
            // At UTC+2, Unspecified 10:00 becomes Local 12:00 and then Utc 10:00, so the clock
            // value stays the same and only the kind changes.
            if (license.DateOfBirth.Kind == DateTimeKind.Unspecified)
            {
                license.DateOfBirth = license.DateOfBirth.ToLocalTime();
            }

            license.DateOfBirth = license.DateOfBirth.ToUniversalTime();

            if (license.ExpiresOn.Kind == DateTimeKind.Unspecified)
            {
                license.ExpiresOn = license.ExpiresOn.ToLocalTime();
            }
            license.ExpiresOn = license.ExpiresOn.ToUniversalTime();

            if (license.RetiredOn?.Kind == DateTimeKind.Unspecified)
            {
                license.RetiredOn = license.RetiredOn?.ToLocalTime();
            }
            license.RetiredOn = license.RetiredOn?.ToUniversalTime();

            if (license.SuspendedUntil?.Kind == DateTimeKind.Unspecified)
            {
                license.SuspendedUntil = license.SuspendedUntil?.ToLocalTime();
            }
            license.SuspendedUntil = license.SuspendedUntil?.ToUniversalTime();

            return license;
        }
        /// <summary>
        /// Like the local overload, this changes the elements in place and returns the same list. A
        /// null list or a null element throws.
        /// </summary>
        internal static List<License> MakeDateTimeUTC(List<License> licenses)
        {
            foreach (License license in licenses)
            {
                MakeDateTimeUTC(license);
            }

            return licenses;
        }
    }
}
