/*
 * Storable subset of a request's fields, observable for binding, with Id as the SQLite primary
 * key. An explicit conversion builds one from a full Request.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;

namespace eCard.Models
{
    // NOTE: This is used for saved requests because the request data is not saved along
    public class SimpleRequest : ObservableObject
    {
        private string _id;
        [PrimaryKey, Unique]
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private string _email;
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _fullName;
        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        private string _licenseType;
        public string LicenseType
        {
            get => _licenseType;
            set => SetProperty(ref _licenseType, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        private string _dateCreated;
        public string DateCreated
        {
            get => _dateCreated;
            set => SetProperty(ref _dateCreated, value);
        }

        /// <summary>
        /// Copies five fields as they are. DateCreated goes through
        /// EntryDetailView.FormatDateString, so the stored value is the formatted string, not the
        /// original date. A null Request throws.
        /// </summary>
        public static explicit operator SimpleRequest(Request v)
        {
            return new SimpleRequest
            {
                Id = v.Id,
                Email = v.Email,
                FullName = v.FullName,
                LicenseType = v.LicenseType,
                Status = v.Status,
                DateCreated = EntryDetailView.FormatDateString(v.DateCreated)
            };
        }
    }
}
