/*
 * List row for an item identified by an Ean13 code string and a raw date string, with customer
 * name, checked, header and background color state. Every setter raises PropertyChanged under its
 * own name, and only on a real change.
 */
using ZenraDor.Entities.Common;

using Xamarin.Forms;

using System.Runtime.Serialization;

namespace ZenraDor.Entities.DebugReturnControl
{
    public class OutItem : BaseEntity
    {
        /// <summary>
        /// Leaves BackgroundColor at the Color struct default rather than white, and leaves all
        /// strings null.
        /// </summary>
        public OutItem()
        {

        }

        public OutItem(string codeEan13, string date)
        {
            Ean13 = codeEan13;
            // The date is stored as given, with no parsing or format check.
            OutDateRaw = date;
            // False already matches the field defaults, so these two assignments raise no events.
            // CustomerName stays null until it is set.
            IsHeader = false;
            IsChecked = false;
            BackgroundColor = Color.White;
        }

        #region Properties
        [DataMember]
        public string Ean13
        {
            get { return ean13; }
            set { if (ean13 != value) { ean13 = value; OnPropertyChanged("Ean13"); } }
        }
        [DataMember]
        public string OutDateRaw
        {
            get { return outDateRaw; }
            set { if (outDateRaw != value) { outDateRaw = value; OnPropertyChanged("OutDateRaw"); } }
        }
        [DataMember]
        public string CustomerName
        {
            get { return customerName; }
            set { if (customerName != value) { customerName = value; OnPropertyChanged("CustomerName"); } }
        }
        [DataMember]
        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged("IsChecked"); } }
        }
        [DataMember]
        public bool IsHeader
        {
            get { return isHeader; }
            set { if (isHeader != value) { isHeader = value; OnPropertyChanged("IsHeader"); } }
        }
        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        }
        #endregion

        #region Attributes
        string ean13;
        string outDateRaw;
        string customerName;
        bool isChecked;
        bool isHeader;
        Color backgroundColor;
        #endregion
    }
}
