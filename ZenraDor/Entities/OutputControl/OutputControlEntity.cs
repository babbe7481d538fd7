/*
 * Models one row of the output control list, which is either a header row or an item. An item row
 * carries its sheet code and index, the item details, customer fields, parameters and the server's
 * feedback, and is serialized under the XML type PoiSor. Flags arrive as raw strings and get-only
 * booleans turn them into true or false. Five separate warning strings are tested by HasWarning
 * and joined by WarningMessage. An error counts only when ReturnedError carries a non-empty Code.
 * BackgroundColor and IsHeader are display state that callers set.
 */
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace ZenraDor.Entities.OutputControl
{
    /// <summary>
    /// XmlSerializer only writes public read/write properties, so the get-only members below, such
    /// as HasWarning, WarningMessage and the Is… flags, never appear in the XML.
    /// </summary>
    [XmlType("PoiSor")]
    public class OutputControlEntity : BaseEntity
    {
        string skimanSheetCode;
        string skimanIndiceNumber;
        string itemCode;
        string itemName;
        string itemCategory;
        string itemSize;
        string customerName;
        /// <summary>
        /// Both raw flags are kept exactly as received. IsCustomerNameRequired and
        /// IsCustomerSettingRequired turn them into booleans that are true only for the exact
        /// string O.
        /// </summary>
        string isCustomerNameRequiredRaw;
        string isCustomerSettingRequiredRaw;
        /// <summary>
        /// Stays null unless the deserializer or a caller assigns a list, because the constructor
        /// does not create one.
        /// </summary>
        List<ParamEntity> parameters;
        string customerSetting;
        /// <summary>
        /// Raw text whose only meaning in this class comes from IsBanalised, which accepts exactly
        /// 1.
        /// </summary>
        string banalise;
        Color backgroundColor;
        bool isHeader;
        string warningStdMessage;
        string warningSheetMessage;
        string warningSkimanMessage;
        string warningScrappedItem;
        string warningOutdatedItem;
        /// <summary>
        /// Null when no erreur element was read. HasError checks for that before it touches Code.
        /// </summary>
        ErrorEntity returnedError;
        OutputControlBasicGetMessage basicGetDelete;
        OutputControlBasicGetMessage basicGetValid;

        /// <summary>
        /// Every new row, including one created by XmlSerializer through this constructor, starts
        /// with a white background until something sets another colour.
        /// </summary>
        public OutputControlEntity()
        {
            this.BackgroundColor = Color.White;
        }

        /// <summary>
        /// Get the code of item related to the controlled OC.
        /// </summary>
        [XmlElement(ElementName = "codeSkiman")]
        [DataMember(Name = "skimanSheetCode")]
        public string SkimanSheetCode
        {
            get
            {
                return this.skimanSheetCode;
            }
            set
            {
                if (this.skimanSheetCode != value)
                {
                    this.skimanSheetCode = value;
                    OnPropertyChanged("SkimanSheetCode");
                }
            }
        }

        /// <summary>
        /// Get the index of the OC. 1, 2 or 3.
        /// </summary>
        [XmlElement(ElementName = "indiceSkiman")]
        [DataMember(Name = "skimanIndiceNumber")]
        public string SkimanIndiceNumber
        {
            get
            {
                return this.skimanIndiceNumber;
            }
            set
            {
                if (this.skimanIndiceNumber != value)
                {
                    this.skimanIndiceNumber = value;
                    this.OnPropertyChanged("SkimanIndiceNumber");
                }
            }
        }

        /// <summary>
        /// Get the item code.
        /// </summary>
        [XmlElement(ElementName = "code")]
        [DataMember(Name = "itemCode")]
        public string ItemCode
        {
            get
            {
                return this.itemCode;
            }
            set
            {
                if (this.itemCode != value)
                {
                    this.itemCode = value;
                    this.OnPropertyChanged("ItemCode");
                }
            }
        }

        /// <summary>
        ///  Get the item label.
        /// </summary>
        [XmlElement(ElementName = "lib")]
        [DataMember(Name = "ItemName")]
        public string ItemName
        {
            get
            {
                return this.itemName;
            }
            set
            {
                if (this.itemName != value)
                {
                    this.itemName = value;
                    this.OnPropertyChanged("ItemName");
                }
            }
        }

        /// <summary>
        /// Get the item category.
        /// </summary>
        [XmlElement(ElementName = "categ")]
        [DataMember(Name = "itemCategory")]
        public string ItemCategory
        {
            get
            {
                return this.itemCategory;
            }
            set
            {
                if (this.itemCategory != value)
                {
                    this.itemCategory = value;
                    this.OnPropertyChanged("ItemCategory");
                }
            }
        }

        /// <summary>
        /// Get the item size.
        /// </summary>
        [XmlElement(ElementName = "taille")]
        [DataMember(Name = "ItemSize")]
        public string ItemSize
        {
            get
            {
                return this.itemSize;
            }
            set
            {
                if (this.itemSize != value)
                {
                    this.itemSize = value;
                    this.OnPropertyChanged("ItemSize");
                }
            }
        }

        /// <summary>
        /// Get the customer name.
        /// </summary>
        [XmlElement(ElementName = "prenom")]
        [DataMember(Name = "CustomerName")]
        public string CustomerName
        {
            get
            {
                return this.customerName;
            }
            set
            {
                if (this.customerName != value)
                {
                    this.customerName = value;
                    this.OnPropertyChanged("CustomerName");
                }
            }
        }

        /// <summary>
        /// Get if customer name is required to close the OC.
        /// </summary>
        [XmlElement(ElementName = "prenomSaisie")]
        [DataMember(Name = "IsCustomerNameRequiredRaw")]
        public string IsCustomerNameRequiredRaw
        {
            get
            {
                return this.isCustomerNameRequiredRaw;
            }
            set
            {
                if (this.isCustomerNameRequiredRaw != value)
                {
                    this.isCustomerNameRequiredRaw = value;
                    this.OnPropertyChanged("IsCustomerNameRequiredRaw");
                }
            }
        }

        /// <summary>
        /// True only when the raw value is exactly the string O, compared case-sensitively. O gives
        /// true, while o, N, null or empty give false. The IsNullOrEmpty test comes first so that
        /// Equals is never called on null.
        /// </summary>
        public bool IsCustomerNameRequired
        {
            get
            {
                return false == string.IsNullOrEmpty(isCustomerNameRequiredRaw) && isCustomerNameRequiredRaw.Equals("O");
            }
        }

        /// <summary>
        /// Get if customer setting is required to close the OC.
        /// </summary>
        [XmlElement(ElementName = "reglageSaisie")]
        [DataMember(Name = "IsCustomerSettingRequiredRaw")]
        public string IsCustomerSettingRequiredRaw
        {
            get
            {
                return this.isCustomerSettingRequiredRaw;
            }
            set
            {
                if (this.isCustomerSettingRequiredRaw != value)
                {
                    this.isCustomerSettingRequiredRaw = value;
                    this.OnPropertyChanged("IsCustomerSettingRequiredRaw");
                }
            }
        }

        /// <summary>
        /// Wrapped in a Params element with one Param element per entry. Only assigning a different
        /// list raises Parameters, and edits inside the same list raise nothing.
        /// </summary>
        [XmlArray("Params")]
        [XmlArrayItem(ElementName = "Param")]
        [DataMember(Name = "Parameters")]
        public List<ParamEntity> Parameters
        {
            get
            {
                return this.parameters;
            }
            set
            {
                if (this.parameters != value)
                {
                    this.parameters = value;
                    OnPropertyChanged("Parameters");
                }
            }
        }

        /// <summary>
        /// Same rule as IsCustomerNameRequired, applied to the setting flag: only the exact string
        /// O gives true.
        /// </summary>
        public bool IsCustomerSettingRequired
        {
            get
            {
                return false == string.IsNullOrEmpty(this.isCustomerSettingRequiredRaw) && this.isCustomerSettingRequiredRaw.Equals("O");
            }
        }

        /// <summary>
        /// Get the customer setting.
        /// </summary>
        [XmlElement(ElementName = "Reglage")]
        [DataMember(Name = "CustomerSetting")]
        public string CustomerSetting
        {
            get
            {
                return this.customerSetting;
            }
            set
            {
                if (this.customerSetting != value)
                {
                    this.customerSetting = value;
                    this.OnPropertyChanged("CustomerSetting");
                }
            }
        }

        /// <summary>
        /// Get if the item is banalised.
        /// </summary>
        [XmlElement(ElementName = "banalise")]
        [DataMember(Name = "Banalise")]
        public string Banalise
        {
            get
            {
                return this.banalise;
            }
            set
            {
                if (this.banalise != value)
                {
                    this.banalise = value;
                    this.OnPropertyChanged("Banalise");
                }
            }
        }

        /// <summary>
        /// True only for the exact string 1, so 0, an empty value or null give false. The null test
        /// reads the property and the comparison reads the field, and both hold the same value.
        /// </summary>
        public bool IsBanalised
        {
            get
            {
                return false == string.IsNullOrEmpty(this.Banalise) && this.banalise.Equals("1");
            }
        }

        #region Status

        /// <summary>
        /// Display state with no XmlElement. The setter uses the != operator of Xamarin.Forms
        /// Color, so only a different colour value raises BackgroundColor.
        /// </summary>
        [DataMember(Name = "BackgroundColor")]
        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                }
            }
        }

        /// <summary>
        /// Marks a row that serves as a section header rather than an item. OutputControlCollection
        /// skips such rows when it looks for the sheet code.
        /// </summary>
        [DataMember(Name = "IsHeader")]
        public bool IsHeader
        {
            get { return this.isHeader; }
            set
            {
                if (this.isHeader != value)
                {
                    this.isHeader = value;
                    OnPropertyChanged("IsHeader");
                }
            }
        }

        /// <summary>
        /// Has no field of its own. It is computed as the negation of IsHeader each time it is
        /// read.
        /// </summary>
        public bool IsActionVisible
        {
            get
            {
                return false == IsHeader;
            }
        }

        /// <summary>
        /// If return is NOK, no data are returned, except for error values
        /// If return is OK, every other return values (error values too) are available 
        /// </summary>
        [XmlElement(ElementName = "retour")]
        public string ReturnedCode { get; set; }

        [XmlElement(ElementName = "msg")]
        [DataMember(Name = "warningStdMessage")]
        public string WarningStdMessage
        {
            get
            {
                return this.warningStdMessage;
            }
            set
            {
                if (this.warningStdMessage != value)
                {
                    this.warningStdMessage = value;
                    this.OnPropertyChanged("WarningStdMessage");
                }
            }
        }

        [XmlElement(ElementName = "msgFiche")]
        [DataMember(Name = "warningSheetMessage")]
        public string WarningSheetMessage
        {
            get
            {
                return this.warningSheetMessage;
            }
            set
            {
                if (this.warningSheetMessage != value)
                {
                    this.warningSheetMessage = value;
                    this.OnPropertyChanged("WarningSheetMessage");
                }
            }
        }

        [XmlElement(ElementName = "msgSkiman")]
        [DataMember(Name = "warningSkimanMessage")]
        public string WarningSkimanMessage
        {
            get
            {
                return this.warningSkimanMessage;
            }
            set
            {
                if (this.warningSkimanMessage != value)
                {
                    this.warningSkimanMessage = value;
                    this.OnPropertyChanged("WarningSkimanMessage");
                }
            }
        }

        [XmlElement(ElementName = "msgRebut")]
        [DataMember(Name = "warningScrappedItem")]
        public string WarningScrappedItem
        {
            get
            {
                return this.warningScrappedItem;
            }
            set
            {
                if (this.warningScrappedItem != value)
                {
                    this.warningScrappedItem = value;
                    this.OnPropertyChanged("WarningScrappedItem");
                }
            }
        }

        [XmlElement(ElementName = "msgEntretien")]
        [DataMember(Name = "warningOutdatedItem")]
        public string WarningOutdatedItem
        {
            get
            {
                return this.warningOutdatedItem;
            }
            set
            {
                if (this.warningOutdatedItem != value)
                {
                    this.warningOutdatedItem = value;
                    this.OnPropertyChanged("WarningOutdatedItem");
                }
            }
        }

        /// <summary>
        /// True when at least one of the five warning fields holds text. Null and empty strings
        /// both count as no warning.
        /// </summary>
        public bool HasWarning
        {
            get
            {
                return false == string.IsNullOrEmpty(this.warningStdMessage)
                    || false == string.IsNullOrEmpty(this.warningSheetMessage)
                    || false == string.IsNullOrEmpty(this.warningSkimanMessage)
                    || false == string.IsNullOrEmpty(this.warningScrappedItem)
                    || false == string.IsNullOrEmpty(this.warningOutdatedItem);
            }
        }

        /// <summary>
        /// Joins the non-empty warnings in a fixed order: standard, sheet, skiman, scrapped,
        /// outdated. A newline follows each of the first four that is present. Example: with only
        /// the standard text A and the scrapped text B set, the result is A, newline, B, newline.
        /// The result is empty when HasWarning is false.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                string result = string.Empty;

				if (HasWarning)
				{
                    result = (false == string.IsNullOrEmpty(this.warningStdMessage)) ? this.warningStdMessage + "\n": "";
                    result += (false == string.IsNullOrEmpty(this.warningSheetMessage)) ? this.warningSheetMessage + "\n": "";
                    result += (false == string.IsNullOrEmpty(this.warningSkimanMessage)) ? this.warningSkimanMessage + "\n": "";
                    result += (false == string.IsNullOrEmpty(this.warningScrappedItem)) ? this.warningScrappedItem + "\n": "";
                    // The outdated text gets no trailing newline. A message that ends with it
                    // therefore has none, while a message that ends with any other warning keeps
                    // one.
                    result += (false == string.IsNullOrEmpty(this.warningOutdatedItem)) ? this.warningOutdatedItem : "";
                }

                return result;
            }
        }

        /// <summary>
        /// True only when ReturnedError exists and its Code is non-empty, so an erreur element with
        /// an empty code does not count as an error.
        /// </summary>
        public bool HasError
        {
            get
            {
                return null != ReturnedError && false == string.IsNullOrEmpty(ReturnedError.Code);
            }
        }

        [XmlElement(ElementName = "erreur")]
        [DataMember(Name = "returnedError")]
        public ErrorEntity ReturnedError
        {
            get
            {
                return this.returnedError;
            }
            set
            {
                if (this.returnedError != value)
                {
                    this.returnedError = value;
                    OnPropertyChanged("ReturnedError");
                }
            }
        }

        /// <summary>
        /// The suppr and valide elements both reuse OutputControlBasicGetMessage, so each holds a
        /// single code read from its own inner codeSkiman element.
        /// </summary>
        [XmlElement(ElementName = "suppr")]
        [DataMember(Name = "basicGetDelete")]
        public OutputControlBasicGetMessage BasicGetDelete
        {
            get
            {
                return this.basicGetDelete;
            }
            set
            {
                if (this.basicGetDelete != value)
                {
                    this.basicGetDelete = value;
                    OnPropertyChanged("BasicGetDelete");
                }
            }
        }

        /// <summary>
        /// Null when the row has no valide element, and the same holds for BasicGetDelete with
        /// suppr.
        /// </summary>
        [XmlElement(ElementName = "valide")]
        [DataMember(Name = "BasicGetValid")]
        public OutputControlBasicGetMessage BasicGetValid
        {
            get
            {
                return this.basicGetValid;
            }
            set
            {
                if (this.basicGetValid != value)
                {
                    this.basicGetValid = value;
                    OnPropertyChanged("BasicGetValid");
                }
            }
        }
        #endregion
    }
}
