/*
 * Storable subset of a license's fields, kept as an observable model whose Id is the SQLite key.
 * An explicit conversion builds one from a full License.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SQLite;

namespace eCard.Models
{
    // NOTE: This is used for saved licenses because the token is not part the received data
    public class SimpleLicense : ObservableObject
    {
        private string _id;
        /// <summary>
        /// Id is the table's primary key and marked unique, so two saved licenses cannot share an
        /// Id.
        /// </summary>
        [PrimaryKey, Unique]
        public string Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        private string _lastName;
        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        private string _country;
        public string Country
        {
            get => _country;
            set => SetProperty(ref _country, value);
        }

        private string _federation;
        public string Federation
        {
            get => _federation;
            set => SetProperty(ref _federation, value);
        }

        private string _role;
        public string Role
        {
            get => _role;
            set => SetProperty(ref _role, value);
        }

        /// <summary>
        /// Copies only these six fields. Other License data, such as ProfileImageData, is dropped,
        /// and a null License throws.
        /// </summary>
        public static explicit operator SimpleLicense(License v)
        {
            return new SimpleLicense
            {
                Id = v.Id,
                FirstName = v.FirstName,
                LastName = v.LastName,
                Country = v.Country,
                Federation = v.Federation,
                Role = v.Role
            };
        }
    }
}
