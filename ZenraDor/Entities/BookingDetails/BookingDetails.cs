/*
 * Holds one booking reply of XML type "PoiRes": the booked items, the server's return code and
 * message, sheet and item codes and a list of parameters. Items and parameters raise change
 * notifications when replaced; the plain elements do not.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.BookingDetails
{   
    /// <summary>
    /// Represent a complete Booking
    /// </summary>
    [XmlType("PoiRes")]
    public class BookingDetails : BaseEntity
    {
        #region Members

        private ObservableCollection<BookingDetailsItem> bookingItems;
        private List<ParamEntity> parameters;

        #endregion Members

        #region Ctors

        public BookingDetails() : base()
        {
            // Only the item collection is created here; Parameters stays null until it is assigned
            // or deserialized.
            bookingItems = new ObservableCollection<BookingDetailsItem>();
        }

        #endregion Ctors

        /// <summary>
        /// Each item is an "id" element inside "lstId", the same name BookingDetailsItem declares
        /// as its XML type.
        /// </summary>
        [DataMember]        
        [XmlArray("lstId"), XmlArrayItem("id")]       
        public ObservableCollection<BookingDetailsItem> BookingItems
        {
            get { return bookingItems; }
            set
            {
                if (bookingItems != value)
                {
                    bookingItems = value;

                    OnPropertyChanged("BookingItems");
                }
            }
        }

        [XmlElement("codeFicheSkiman")]
        public string SkimanSheetCode { get; set; }

        /// <summary>
        /// Nullable, so a reply without this element leaves the value null rather than 0.
        /// </summary>
        [XmlElement("retour")]
        public int? ReturnedCode { get; set; }

        [XmlElement("msg")]
        public string ReturnedMessage { get; set; }

        /// <summary>
        /// Also nullable: null means the element was absent, which is distinct from any number the
        /// server sends.
        /// </summary>
        [XmlElement("reglageSaisie")]
        public int? IsSettingRequired { get; set; }

        [XmlElement("indiceFicheSkiman")]
        public string SkimanSheetIndiceNumber { get; set; }

        [XmlElement("codeArticle")]
        public string ItemCode { get; set; }

        [DataMember]
        [XmlArray("Params"), XmlArrayItem("Param")]
        public List<ParamEntity> Parameters
        {
            get { return parameters; }
            set
            {
                if (parameters != value)
                {
                    parameters = value;

                    OnPropertyChanged("Parameters");
                }
            }
        }
    }
}
