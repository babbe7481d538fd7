/*
 * Header record of a rent sheet, read from an FL element by XmlSerializer and bindable through
 * change notification. Each property keeps a private backing field, maps to the child element
 * named in its XmlElement attribute, and calls the inherited OnPropertyChanged only when the
 * assigned value differs. Most values stay as raw text. CreationDate is the one computed member:
 * it parses RawCreationDate on every read instead of storing a value.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.AttachEmptyPack.Entity
{
    /// <summary>
    /// The wire names come from these attributes, not the property names. Renaming a property keeps
    /// the XML format, but editing an attribute string changes which element is read.
    /// </summary>
    [XmlType("FL")]
    public class AttachEmptyPackEntity : Common.BaseEntity
    {
        private int rentSheetCode;
        [XmlElement("Code")]
        [DataMember]
        public int RentSheetCode
        {
            get { return rentSheetCode; }
            set
            {
                // The early return stops a notification when the same value is assigned again.
                // Every setter in this file follows this pattern, and string comparison here is by
                // value.
                if (rentSheetCode == value)
                    return;

                rentSheetCode = value;
                OnPropertyChanged("RentSheetCode");
            }
        }

        private string packTotalNbr;
        /// <summary>
        /// The pack count is kept as the text received, so this class does no numeric parsing or
        /// range check on it.
        /// </summary>
        [XmlElement("NbrPack")]
        [DataMember]
        public string PackTotalNbr
        {
            get { return packTotalNbr; }
            set
            {
                if (packTotalNbr == value)
                    return;

                packTotalNbr = value;
                OnPropertyChanged("PackTotalNbr");
            }
        }

        private string customerName;
        [XmlElement("CName")]
        [DataMember]
        public string CustomerName
        {
            get
            { return customerName; }
            set
            {
                if (customerName == value)
                    return;

                customerName = value;
                OnPropertyChanged("CustomerName");
            }
        }

        private string customerSurmane;
        [XmlElement("CSurname")]
        [DataMember]
        public string CustomerSurname
        {
            get
            { return customerSurmane; }
            set
            {
                if (customerSurmane == value)
                    return;

                customerSurmane = value;
                OnPropertyChanged("CustomerSurname");
            }
        }

        /// <summary>
        /// This combined date-and-duration text is stored separately from RawCreationDate and
        /// LocationDuration. Nothing here derives it from them or keeps it in step with them.
        /// </summary>
        private string dateAndDuration;
        [XmlElement("DateDuration")]
        [DataMember]
        public string DateAndDuration
        {
            get
            { return dateAndDuration; }
            set
            {
                if (dateAndDuration == value)
                    return;

                dateAndDuration = value;
                OnPropertyChanged("DateAndDuration");
            }
        }

        private string rawCreationDate;
        /// <summary>
        /// Source text for CreationDate. Setting it raises a notification for RawCreationDate only,
        /// so a binding on CreationDate is not told that its value changed.
        /// </summary>
        [XmlElement("Date")]
        [DataMember]
        public string RawCreationDate
        {
            get
            { return rawCreationDate; }
            set
            {
                if (rawCreationDate == value)
                    return;

                rawCreationDate = value;
                OnPropertyChanged("RawCreationDate");
            }
        }

        private DateTime? creationDate;

        /// <summary>
        /// This property is read-only and computed on each get from RawCreationDate. Having no
        /// setter, XmlSerializer neither reads it from nor writes it to XML.
        /// </summary>
        [DataMember]
        public DateTime? CreationDate
        {
            get
            {
                // Null or empty raw text yields null rather than an exception.
                if (string.IsNullOrEmpty(RawCreationDate))
                    return null;

                // The fr-FR culture reads dates day first, so "03/04/2020" gives 3 April 2020.
                // Text that is not a valid date makes Convert.ToDateTime throw a FormatException
                // on every read.
                return Convert.ToDateTime(RawCreationDate, new System.Globalization.CultureInfo("fr-FR"));
            }
        }

        private string locationDuration;
        /// <summary>
        /// The Duration element is held as text, with no unit or format checked here.
        /// </summary>
        [XmlElement("Duration")]
        [DataMember]
        public string LocationDuration
        {
            get
            { return locationDuration; }
            set
            {
                if (locationDuration == value)
                    return;

                locationDuration = value;
                OnPropertyChanged("LocationDuration");
            }
        }

        private string codePoste;
        [XmlElement("CodePoste")]
        [DataMember]
        public string CodePoste
        {
            get
            { return codePoste; }
            set
            {
                if (codePoste == value)
                    return;

                codePoste = value;
                OnPropertyChanged("CodePoste");
            }
        }

        private string postIt;
        /// <summary>
        /// Free-text note taken from the PostIt element. Like the other string fields, it is null
        /// when that element is missing.
        /// </summary>
        [XmlElement("PostIt")]
        [DataMember]
        public string PostIt
        {
            get
            { return postIt; }
            set
            {
                if (postIt == value)
                    return;

                postIt = value;
                OnPropertyChanged("PostIt");
            }
        }
    }
}
