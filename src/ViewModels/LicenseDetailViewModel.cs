/*
 * Exposes one License as bindable properties computed on each read, so replacing the licence field
 * is all an update needs. The images are built lazily as stream factories.
 */
using System;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using eCard.Abstractions;
using eCard.Models;
using Xamarin.Forms;

namespace eCard.ViewModels
{
    /// <summary>
    /// What LicenseDetailPage shows of one licence. Update replaces the licence and raises
    /// PropertyChanged for every member, so the bound rows change.
    /// </summary>
    public class LicenseDetailViewModel : ObservableObject
    {
        private License license;

        public LicenseDetailViewModel(License license)
        {
            this.license = license;
        }

        public string Id => license.Id;
        public string Subject => license.Subject;
        public string MIN => license.MIN;
        public string Nationality => license.Nationality;
        public string Type => license.Type;
        /// <summary>
        /// Joined with a space: division "A" and type "Senior" give "A Senior".
        /// </summary>
        public string DivisionAndType => $"{license.Division} {license.Type}";
        public string Grade => license.Grade;
        public string Status => license.Status;
        public string HasAJSRating => license.HasAJSRating;
        /// <summary>
        /// Null when there is no array; otherwise joined with a comma and space, so [Latin,
        /// Standard] gives "Latin, Standard".
        /// </summary>
        public string Disciplines => license.DisciplinesArray == null ? null : string.Join(", ", license.DisciplinesArray);
        public DateTime DateOfBirth => license.DateOfBirth;
        public string AgeGroup => license.AgeGroup;
        public DateTime ExpiresOn => license.ExpiresOn;
        public DateTime? RetiredOn => license.RetiredOn;
        public DateTime? SuspendedUntil => license.SuspendedUntil;
        public string RenewalUrl => license.RenewalUrl;
        /// <summary>
        /// A couple licence is recognised only by a non-empty partner name.
        /// </summary>
        public bool IsCouple => !string.IsNullOrEmpty(license.PartnerName);
        public string PartnerName => license.PartnerName;
        public string CoupleAgeGroup => license.CoupleAgeGroup;
        public string MemberName => license.MemberName;
        public string MemberContactName => license.MemberContactName;
        public string MemberContactEmail => license.MemberContactEmail;

        /// <summary>
        /// The lambda opens a new MemoryStream over the stored bytes each time the image source
        /// asks for a stream. No photo data means no image.
        /// </summary>
        public ImageSource ProfileImage => license.ProfileImageData == null
            ? null
            : ImageSource.FromStream(() => new MemoryStream(license.ProfileImageData));

        /// <summary>
        /// The barcode is generated from MIN by the DependencyService barcode helper when the
        /// source is loaded, not when this property is read.
        /// </summary>
        public ImageSource BarcodeImage => ImageSource.FromStream(() => DependencyService.Get<IBarcodeService>().CreateFromText(license.MIN));

        public void Update(License license)
        {
            this.license = license;
            OnPropertyChanged(string.Empty);
        }
    }
}
