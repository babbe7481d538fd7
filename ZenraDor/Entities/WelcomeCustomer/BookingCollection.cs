/*
 * Holds a booking search result: a collection of bookings plus a single top-level booking element,
 * on top of the common reply fields of BasicGetMessage. Each BookingEntity turns its raw integer
 * type into BookingType as it is set, and parses its date text on every read. The entity then
 * picks a list icon from the type and, for one type, from the state letter. The colour properties
 * are plain values with no XML mapping.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Entities.CustomerDetails;
using ZenraDor.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Xamarin.Forms;


namespace ZenraDor.Entities.WelcomeCustomer
{
    [XmlTypeAttribute("BookingCollection")]
    public class BookingCollection : BasicGetMessage
    {
        public BookingCollection()
        {
            Bookings = new List<BookingEntity>();
        }

        /// <summary>
        /// Items are BookingItem elements inside a Bookings wrapper. The single localBookingMsg
        /// below binds to a BookingItem that sits directly under the root instead.
        /// </summary>
        [XmlArray("Bookings")]
        [XmlArrayItem("BookingItem")]
        public List<BookingEntity> Bookings { get; set; }

        [XmlElement("BookingItem")]
        public BookingEntity localBookingMsg { get; set; }
    }

    [XmlTypeAttribute("BookingItem")]
    public class BookingEntity
    {
        /// <summary>
        /// Starts with a transparent light colour, dim grey text and iOutdated set to 1, so a
        /// booking whose XML lacks Outdated is treated as outdated.
        /// </summary>
        public BookingEntity()
        {
            cLightColor = Color.Transparent;
            cTxtColor = Color.DimGray;
            iOutdated = 1; //Pour eviter les mauvaises surprises
        }

        public BookingType Type { get; set; }

        /// <summary>
        /// Backing store for RawType; the setter also updates Type, so Type tracks the last integer
        /// received. A value with no matching BookingType member still casts without error and then
        /// hits the default branch in IconName.
        /// </summary>
        private int rawType;
        [XmlElement("ItemType")]
        public int RawType
        {
            get { return rawType; }
            set
            {
                rawType = value;
                Type = (BookingType)rawType;
            }
        }

        [XmlElement("CustomerData")]
        public CustomerEntity Customer { get; set; }

        [XmlElement("BookingCode")]
        public string Code { get; set; }

        [XmlElement("BookingCentralCode")]
        public string CentralCode { get; set; }

        [XmlElement("BookingState")]
        public string BookingState { get; set; }

        [XmlElement("BookingDate")]
        public string RawDate { get; set; }
        /// <summary>
        /// Parsed again on every read with French culture rules, so "01/02/2022" means 1 February.
        /// Empty or null gives null, and text that cannot be parsed makes the read throw
        /// FormatException.
        /// </summary>
        public DateTime? Date { get
            {
                return (String.IsNullOrEmpty(RawDate)) ? default(DateTime?) : Convert.ToDateTime(RawDate, new CultureInfo("fr-FR"));
            } }

        [XmlElement("idMagRef")]
        public string sIdMagRef { get; set; }

        [XmlElement("FromDifferentMag")]
        public string sFromDiffMag { get; set; }

        [XmlElement("CodeMag")]
        public string sCodeMag { get; set; }

        [XmlElement("LabelMag")]
        public string sLabMag { get; set; }

        [XmlElement("Outdated")]
        public int iOutdated { get; set; }

        [XmlElement("Overdated")]
        public int iOverdated { get; set; }

        [XmlElement("ExpiredBooking")]
        public int Expired { get; set; }

        public Color cLightColor { get; set; }
        public Color cTxtColor { get; set; }
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// BookingEllevik maps the state letter "E", "U" or "O" to a clipboard icon, and any other
        /// state gives an empty name. Customer and BookingWeb each have a fixed icon, and any other
        /// type returns String.Empty.
        /// </summary>
        public string IconName
        {
            get
            {
                string icon = String.Empty;
                switch (Type)
                {
                    case BookingType.BookingEllevik:
                        {
                            switch (BookingState)
                            {
                                case "E" :
                                    icon = "clipboardcheckgrey40";
                                    break;
                                case "U":
                                    icon = "clipboardcheckorange";
                                    break;
                                case "O":
                                    icon = "clipboardcheckopengrey40";
                                    break;
                            }
                        }
                        break;
                    case BookingType.Customer:
                        icon = "usergrey40";
                        break;
                    case BookingType.BookingWeb:
                        icon = "globegrey40";
                        break;
                    default:
                        break;
                }
                return icon;
            }
        }

    }
}
