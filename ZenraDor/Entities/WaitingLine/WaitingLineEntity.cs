/*
 * One waiting-line entry deserialised from XML, with booking and card identifiers, customer names,
 * waiting time, a message and an optional error. The name setters normalise their input as they
 * store it, and FullName builds a shortened display label from the stored values. BackgroundColor
 * and IsHeader are display state that raise change notifications, while the XML-mapped
 * auto-properties do not.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace ZenraDor.Entities.WaitingLine
{
    [XmlTypeAttribute("WaitingLine")]
    public class WaitingLineEntity : BaseEntity
    {
        [XmlElement("bookingCode")]
        public string BookingCode { get; set; }

        [XmlElement("cardNumber")]
        public string CardNumber { get; set; }

        [XmlElement("userShortNumber")]
        public string UserShortNumber { get; set; }

        /// <summary>
        /// A null or empty value is stored as String.Empty; anything else goes through
        /// RemoveHTMLCharacters and is then upper-cased in full.
        /// </summary>
        [XmlElement("customerSurname")]
        public string Surname
        {
            get { return surname; }
            set { surname = String.IsNullOrEmpty(value) ? String.Empty : value.RemoveHTMLCharacters().ToUpper(); }
        }

        /// <summary>
        /// A null or empty value is stored as String.Empty; anything else goes through
        /// RemoveHTMLCharacters and then UppercaseFirstChar.
        /// </summary>
        [XmlElement("customerName")]
        public string Name
        {
            get { return name; }
            set { name = String.IsNullOrEmpty(value) ? String.Empty : value.RemoveHTMLCharacters().UppercaseFirstChar(); }
        }

        /// <summary>
        /// Shortens the first name to 10 characters plus a period when its trimmed length exceeds
        /// 10, then appends a space and the surname. For example, Name "Christopher" (11 chars)
        /// with Surname "DUPONT" gives "Christophe. DUPONT". With an empty Name the result starts
        /// with a space.
        /// </summary>
        public string FullName
        {
            get
            {
                string strName = (Name ?? string.Empty).Trim();
                if(strName.Length > 10)
                {
                    strName = Name.Remove(10) + ".";
                }

                return strName + " " + Surname;
            }
        }

        [XmlElement("waitingDuration")]
        public string WaitingDuration { get; set; }

        [XmlElement("message")]
        public string Message { get; set; }

        [XmlElement("error")]
        public ErrorEntity ReturnedError { get; set; }


        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        }

        [DataMember]
        public bool IsHeader
        {
            get { return isHeader; }
            set { if (isHeader != value) { isHeader = value; OnPropertyChanged("IsHeader"); } }
        }


        #region Fields

        private string surname;
        private string name;

        private Color backgroundColor;
        private bool isHeader;
        #endregion
    }
}
