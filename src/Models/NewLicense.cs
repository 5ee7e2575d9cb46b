/*
 * Plain holder for the fields of a new license request, including a challenge value, with no logic
 * or validation.
 */
using SQLite;
using Xamarin.Forms;

namespace eCard.Models
{
    public class NewLicense
    {
        public string AgeCategory { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string LicenseType { get; set; }
        public string Dob { get; set; }
        public string Country { get; set; }
        public string Challenge { get; set; }
    }
}
