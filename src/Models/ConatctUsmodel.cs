/*
 * Contact details as a numeric code plus a data record. The record holds the address, country,
 * state and city names with their ids, email, two phone numbers, pin code and coordinates, all as
 * strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class ConatctUsmodel
    {
        public int code { get; set; }
        public ConatctData data { get; set; }
    }

    public class ConatctData 
    {
       
        public string address { get; set; }
        public string countryId { get; set; }
        public string country { get; set; }
        public string stateId { get; set; }
        public string state { get; set; }
        public string cityId { get; set; }
        public string city { get; set; }
        public string email { get; set; }
        public string contact_no1 { get; set; }
        public string contact_no2 { get; set; }
        public string pincode { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        /// <summary>
        /// Backing value for whether the second phone number is shown; nothing in this class
        /// derives it from contact_no2.
        /// </summary>
        private bool _isShowSecondNumber;
        /// <summary>
        /// The setter raises IsShowSecondNumber on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsShowSecondNumber { get { return _isShowSecondNumber; } set { _isShowSecondNumber = value; OnPropertyChanged("IsShowSecondNumber"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
