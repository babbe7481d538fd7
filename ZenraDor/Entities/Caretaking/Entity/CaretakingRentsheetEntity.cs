/*
 * Rent sheet part of a caretaking record: code, surname, out and return dates, a count of rent
 * days and a reservation flag. Each date exists twice, as a string read from the "OutDate" or
 * "ReturnDate" element and as a DateTime. Nothing in this class converts one into the other, so
 * callers must keep each pair in step. Every setter raises a change notification only when the
 * value differs.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Caretaking.Entity
{  
    public class CaretakingRentsheetEntity : BaseEntity
    {
        #region Members

        private string code;
        private string surname;
        private string outDateTimeStr;
        private DateTime outDateTime;
        private string inDateTimeStr;
        private DateTime inDateTime;
        private double nbrRentDays;
        private bool isResa;

        #endregion Members
      
        #region Properties   

        [DataMember]
        [XmlElement("Code")]       
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                if (code != value)
                {
                    code = value;

                    OnPropertyChanged("Code");
                }
            }
        }

        [DataMember]
        [XmlElement("Surname")]
        public string Surname
        {
            get
            {
                return surname;
            }
            set
            {
                if (surname != value)
                {
                    surname = value;

                    OnPropertyChanged("Surname");
                }
            }
        }

        /// <summary>
        /// Raw text of the "OutDate" element, kept as received; its format is whatever the server
        /// sends.
        /// </summary>
        [DataMember]
        [XmlElement("OutDate")]
        public string OutDateTimeStr
        {
            get
            {
                return outDateTimeStr;
            }
            set
            {
                if (outDateTimeStr != value)
                {
                    outDateTimeStr = value;

                    OnPropertyChanged("OutDateTimeStr");
                }
            }
        }

        /// <summary>
        /// Has no XmlElement attribute, so XmlSerializer would write it as "OutDateTime"; until set
        /// it is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime OutDateTime
        {
            get
            {
                return outDateTime;
            }
            set
            {
                if (outDateTime != value)
                {
                    outDateTime = value;

                    OnPropertyChanged("OutDateTime");
                }
            }
        }

        /// <summary>
        /// Raw text of the "ReturnDate" element; the property name uses "In" for the return date.
        /// </summary>
        [DataMember]
        [XmlElement("ReturnDate")]
        public string InDateTimeStr
        {
            get
            {
                return inDateTimeStr;
            }
            set
            {
                if (inDateTimeStr != value)
                {
                    inDateTimeStr = value;

                    OnPropertyChanged("InDateTimeStr");
                }
            }
        }

        /// <summary>
        /// Paired with InDateTimeStr the same way OutDateTime is paired with OutDateTimeStr: it is
        /// DateTime.MinValue until set and is never computed from the string here.
        /// </summary>
        [DataMember]
        public DateTime InDateTime
        {
            get
            {
                return inDateTime;
            }
            set
            {
                if (inDateTime != value)
                {
                    inDateTime = value;

                    OnPropertyChanged("InDateTime");
                }
            }
        }

        /// <summary>
        /// A double, so part days such as 1.5 can be stored; it is not computed from the two dates
        /// here.
        /// </summary>
        [DataMember]
        public double NbrRentDays
        {
            get
            {
                return nbrRentDays;
            }
            set
            {
                if (nbrRentDays != value)
                {
                    nbrRentDays = value;

                    OnPropertyChanged("NbrRentDays");
                }
            }
        }

        /// <summary>
        /// Read from the "IsResa" element as xs:boolean; false when the element is absent.
        /// </summary>
        [DataMember]
        [XmlElement("IsResa")]        
        public bool IsResa
        {
            get
            {
                return isResa;
            }
            set
            {
                if (isResa != value)
                {
                    isResa = value;

                    OnPropertyChanged("IsResa");
                }
            }
        }

        #endregion Properties
    }
}
