/*
 * One booked item as shown in a list. Most of its values come from the single "data" string
 * Content, which the read-only properties cut apart each time they are read: an index before the
 * first ':', a category between ':' and the first '>', and a surname and first name after '>'. The
 * other fields are bindable values set separately, and assigning ItemToSet also copies its
 * customer setting into ItemSettingValue.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Xamarin.Forms;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.OutputControl;

namespace ZenraDor.Entities.BookingDetails
{
    /// <summary>
    /// Item Booking
    /// </summary>
    [XmlType("id")]
    public class BookingDetailsItem : BaseEntity
    {
        #region Members

        private string nameCateg;
        private string size;
        private string itmLocalization;
        private string dateDuration;
        private string optionLabel;
        private bool isLinked;
        private string linkedItemCode;
        private bool isExtra;
        private Color backgroundColor;
        private OutputControlEntity itemToSet;
        private string itemSettingValue;

        #endregion Members

        #region Ctors

        public BookingDetailsItem() : base()
        {
            // IsLinked and IsExtra already default to false, so only the white background changes
            // the state here.
            IsLinked = false;
            IsExtra = false;
            BackgroundColor = Color.White;
        }

        #endregion Ctors

        #region Properties

        /// <summary>
        /// Content raises no change notification and is the only input of ItemCategory,
        /// IndexNumber, CustomerName and CustomerSurname.
        /// </summary>
        [XmlElement("data")]
        public string Content { get; set; }

        [DataMember]
        [XmlElement("NameCateg")]
        public string NameCateg
        {
            get { return nameCateg; }
            set
            {
                if (nameCateg != value)
                {
                    nameCateg = value;

                    OnPropertyChanged("NameCateg");
                }
            }
        }

        public string ItemCategory
        {
            get
            {
                // Takes the text between the first ':' and the first '>' and keeps only its first
                // word, e.g. "3:SKI 160>SURNAME First" gives "SKI 160" and then "SKI". Content
                // needs a '>' after its first ':' (or, with no ':', any '>'), otherwise the
                // computed length is negative and Substring throws.
                string itemCateg = Content.Substring(Content.IndexOf(':') + 1, Content.IndexOf('>') - (Content.IndexOf(':') + 1));

                if (itemCateg.Contains(" "))
                {
                    itemCateg = itemCateg.Substring(0, itemCateg.IndexOf(' '));
                }

                return itemCateg;
            }
        }

        public int IndexNumber
        {
            get
            {
                int indexNbr = 0;

                // The text before the first ':' is the index, and a Content of one character or
                // less gives no index. A longer Content must contain ':', since IndexOf would
                // return -1 and Substring(0, -1) throws before the try is reached.
                string indexStr = (Content.Length > 1) ? Content.Substring(0, Content.IndexOf(':')) : String.Empty;

                if (!String.IsNullOrEmpty(indexStr))
                {
                    try
                    {
                        // Non-numeric text such as "A1" is caught and gives 0, as does an empty
                        // prefix like ":SKI>..."; "3:..." gives 3.
                        indexNbr = Convert.ToInt32(indexStr);
                    }
                    catch (Exception)
                    {
                        indexNbr = 0;
                    }
                }

                return indexNbr;
            }
        }

        public string CustomerName
        {
            get
            {
                // Everything after the first '>' (the whole Content if there is none) is split at
                // the first space, and the part after it is the first name: "SURNAME First" gives
                // "First", and a text without a space is returned whole.
                string custNameAndSurname = Content.Substring(Content.IndexOf('>') + 1);
                int custNameIndex = (custNameAndSurname.Contains(" ")) ? custNameAndSurname.IndexOf(' ') + 1 : 0;

                return custNameAndSurname.Substring(custNameIndex);
            }
        }

        public string CustomerSurname
        {
            get
            {
                string custNameAndSurname;
                string custSurname = String.Empty;

                // Uses the same text after '>' as CustomerName, but keeps the part before the
                // first space: "SURNAME First" gives "SURNAME", a text without a space is returned
                // whole, and an empty text gives "".
                custNameAndSurname = Content.Substring(Content.IndexOf('>') + 1);

                if (custNameAndSurname.Length > 0)
                {
                    int spaceIndex = custNameAndSurname.IndexOf(' ');
                    if (spaceIndex == -1)
                        spaceIndex = custNameAndSurname.Length;
                    custSurname = custNameAndSurname.Substring(0, spaceIndex);

                }

                return custSurname;
            }
        }

        [DataMember]
        [XmlElement("Size")]
        public string Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;

                    OnPropertyChanged("Size");
                }
            }
        }

        [DataMember]
        [XmlElement("Localization")]
        public string ItmLocalization
        {
            get { return itmLocalization; }
            set
            {
                if (itmLocalization != value)
                {
                    itmLocalization = value;

                    OnPropertyChanged("ItmLocalization");
                }
            }
        }

        [DataMember]
        [XmlElement("DateDuration")]
        public string DateDuration
        {
            get { return dateDuration; }
            set
            {
                if (dateDuration != value)
                {
                    dateDuration = value;

                    OnPropertyChanged("DateDuration");
                }
            }
        }

        [DataMember]
        [XmlElement("OptLib")]
        public string OptionLabel
        {
            get { return optionLabel; }
            set
            {
                if (optionLabel != value)
                {
                    optionLabel = value;

                    OnPropertyChanged("OptionLabel");
                }
            }
        }

        [DataMember]
        public bool IsLinked
        {
            get { return isLinked; }
            set
            {
                if (isLinked != value)
                {
                    isLinked = value;

                    OnPropertyChanged("IsLinked");
                }
            }
        }

        [DataMember]
        public string LinkedItemCode
        {
            get { return linkedItemCode; }
            set
            {
                if (linkedItemCode != value)
                {
                    linkedItemCode = value;

                    OnPropertyChanged("LinkedItemCode");
                }
            }
        }

        [DataMember]
        public bool IsExtra
        {
            get { return isExtra; }
            set
            {
                if (isExtra != value)
                {
                    isExtra = value;

                    OnPropertyChanged("IsExtra");
                }
            }
        }

        public string LinkedIcon
        {
            get
            {
                // Chooses an icon name from IsExtra. No change is raised for it, so bindings
                // refresh it only when they read it again.
                return (IsExtra) ? "plussquare" : "check";
            }
        }

        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;

                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        [DataMember]
        public OutputControlEntity ItemToSet
        {
            get { return itemToSet; }
            set
            {
                if (itemToSet != value)
                {                    
                    itemToSet = value;

                    OnPropertyChanged("ItemToSet");
                   
                    // Only a non-null item copies its CustomerSetting, so assigning null keeps the
                    // last ItemSettingValue. The copy goes through the property, so its own change
                    // is raised too, after the one for ItemToSet.
                    if (itemToSet != null)
                    {
                        ItemSettingValue = itemToSet.CustomerSetting;
                    }

                }
            }
        }

        [DataMember]
        public string ItemSettingValue
        {
            get { return itemSettingValue; }
            set
            {
                if (itemSettingValue != value)
                {
                    itemSettingValue = value;

                    OnPropertyChanged("ItemSettingValue");
                }
            }
        }

        #endregion Properties
    }
}
