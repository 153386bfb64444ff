/*
 * Holds a street address with phone and fax numbers as six strings, stored exactly as passed to
 * the constructor with no checks, so null or empty values are kept as given.
 */
namespace VBECS.Common2.Dto.Divisions
{
    public class Address
    {
        public Address(string streetAddress, string city, string stateProvince, string zipcode, string phone, string fax)
        {
            StreetAddress = streetAddress;
            City = city;
            ZipCode = zipcode;
            StateProvinceRegion = stateProvince;
            Phone = phone;
            Fax = fax;
        }

        /// <summary>
        /// The setters are protected, so after construction only this class or a subclass can
        /// change these values.
        /// </summary>
        public string StreetAddress { get; protected set; }
        public string StateProvinceRegion { get; protected set; }
        public string City { get; protected set; }
        public string ZipCode { get; protected set; }
        public string Phone { get; protected set; }
        public string Fax { get; protected set; }
	}
}
