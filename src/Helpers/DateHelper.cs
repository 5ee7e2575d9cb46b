namespace eCard.Helpers
{
    using Models;
    using System;
    using System.Collections.Generic;

    internal class DateHelper
    {
        /// <summary>
        /// Converts the four licence dates to local time in place and returns the same instance. An
        /// Unspecified value is treated as UTC: it is first passed through ToUniversalTime, then
        /// back through ToLocalTime.
        /// </summary>
        internal static License MakeDateTimeLocal(License license)
        {
            // Without this step, ToLocalTime would read an Unspecified value as UTC anyway, so the
            // round trip only matters for the Kind of the result.
            if (license.DateOfBirth.Kind == DateTimeKind.Unspecified)
            {
                license.DateOfBirth = license.DateOfBirth.ToUniversalTime();
            }
            license.DateOfBirth = license.DateOfBirth.ToLocalTime();

            if (license.ExpiresOn.Kind == DateTimeKind.Unspecified)
            {
                license.ExpiresOn = license.ExpiresOn.ToUniversalTime();
            }
            license.ExpiresOn = license.ExpiresOn.ToLocalTime();

            // A null RetiredOn gives a null Kind, which never equals Unspecified, so null stays
            // null.
            if (license.RetiredOn?.Kind == DateTimeKind.Unspecified)
            {
                license.RetiredOn = license.RetiredOn?.ToUniversalTime();
            }
            license.RetiredOn = license.RetiredOn?.ToLocalTime();

            if (license.SuspendedUntil?.Kind == DateTimeKind.Unspecified)
            {
                license.SuspendedUntil = license.SuspendedUntil?.ToUniversalTime();
            }
            license.SuspendedUntil = license.SuspendedUntil?.ToLocalTime();
            return license;
        }
        /// <summary>
        /// Modifies each licence in place and returns the same list. An empty list comes back
        /// unchanged.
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
        /// The reverse of MakeDateTimeLocal. Here an Unspecified value is treated as local time
        /// before converting to UTC, so the two methods disagree on how Unspecified is read.
        /// </summary>
        internal static License MakeDateTimeUTC(License license)
        {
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
