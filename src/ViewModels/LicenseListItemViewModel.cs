using System;
using CommunityToolkit.Mvvm.ComponentModel;
using eCard.Models;
using Xamarin.Forms;

namespace eCard.ViewModels
{
    /// <summary>
    /// One row of LicensesPage, for a licence or a request. Update replaces the card and raises
    /// PropertyChanged for every member.
    /// </summary>
    public class LicenseListItemViewModel : ObservableObject
    {
        private License license;
        private Request request;

        public LicenseListItemViewModel(License license)
        {
            this.license = license;
        }

        public LicenseListItemViewModel(Request request)
        {
            this.request = request;
        }

        public bool IsRequest => request != null;
        public string Id => license?.Id ?? request.Id;
        public string Subject => license?.Subject ?? request.Subject;
        public string SubjectAndMin => IsRequest ? Subject : $"{Subject} ({license.MIN})";
        public string Type => license?.Type ?? request.Type;
        public string Division => license?.Division ?? request.Division;

        /// <summary>
        /// A request names the step that it waits for.
        /// </summary>
        public string Status => !IsRequest ? license.Status
            : !request.IsAcceptedByNMB ? "Waiting for acceptance by your federation"
            : !request.IsAcceptedByJALVATRA ? "Waiting for acceptance by the JALVATRA"
            : !request.IsPaid ? "Waiting for payment"
            : "Approved";

        public bool HasStatus => !string.IsNullOrEmpty(Status);
        public Style StatusStyle => (Style)Application.Current.Resources[IsRequest || license.Status == "Active" ? "Content" : "ContentWarning"];

        /// <summary>
        /// As on the detail page, a licence that the server gave a renewal URL warns of its expiry.
        /// </summary>
        public bool IsExpiring => !IsRequest && !string.IsNullOrEmpty(license.RenewalUrl);

        public string ExpiresIn
        {
            get
            {
                if (!IsExpiring)
                    return null;
                if (license.ExpiresOn <= DateTime.Now)
                    return "Your license has expired.";
                int days = (int)(license.ExpiresOn - DateTime.Now).TotalDays;
                return $"Your license expires in {days} day{(days > 1 ? "s" : string.Empty)}";
            }
        }

        public void Update(License license)
        {
            this.license = license;
            OnPropertyChanged(string.Empty);
        }

        public void Update(Request request)
        {
            this.request = request;
            OnPropertyChanged(string.Empty);
        }
    }
}
