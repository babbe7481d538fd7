/*
 * Maps an exchange lookup reply from XML onto a bindable object: item details, the owning client,
 * a list of sheets, up to five warning texts and an error block. Each settable property stores
 * into a private field and calls OnPropertyChanged only when the new value differs, so setting a
 * value equal to the current one raises no notification. HasWarning and WarningMessage read the
 * warning fields directly and combine them on each read. HasError depends on ReturnedError being
 * filled, and an absent erreur element leaves it null so HasError is false.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Exchange;


namespace ZenraDor.Entities
{
    /// <summary>
    /// XML element names here differ from the property names, so renaming a property is safe but
    /// changing an XmlElement or XmlType string changes the expected wire format.
    /// </summary>
    [XmlTypeAttribute("PoiEch")]
    public class ExchangeGetMessage : BaseEntity
    {
        #region Properties

        [XmlElement("code")]
        [DataMember]
        public string Code
        {
            get { return code; }
            set { if (code != value) { code = value; OnPropertyChanged("Code"); } }
        }

        [XmlElement("lib")]
        [DataMember]
        public string Label
        {
            get { return label; }
            set { if (label != value) { label = value; OnPropertyChanged("Label"); } }
        }

        [XmlElement("taille")]
        [DataMember]
        public string Size
        {
            get { return size; }
            set { if (size != value) { size = value; OnPropertyChanged("Size"); } }
        }

        [XmlElement("categ")]
        [DataMember]
        public string Category
        {
            get { return category; }
            set { if (category != value) { category = value; OnPropertyChanged("Category"); } }
        }

        [XmlElement("codeFiche")]
        [DataMember]
        public string SheetCode
        {
            get { return sheetCode; }
            set { if (sheetCode != value) { sheetCode = value; OnPropertyChanged("SheetCode"); } }
        }

        [XmlElement("indiceFiche")]
        [DataMember]
        public string SheetIndex
        {
            get { return sheetIndex; }
            set { if (sheetIndex != value) { sheetIndex = value; OnPropertyChanged("SheetIndex"); } }
        }

        [XmlElement("client")]
        [DataMember]
        public string ClientName
        {
            get { return clientName; }
            set { if (clientName != value) { clientName = value; OnPropertyChanged("ClientName"); } }
        }

        [XmlElement("prenom")]
        [DataMember]
        public string ClientSurname
        {
            get { return clientSurname; }
            set { if (clientSurname != value) { clientSurname = value; OnPropertyChanged("ClientSurname"); } }
        }

        /// <summary>
        /// Items are read from fiche elements nested inside a lstFiches wrapper; if the wrapper is
        /// absent the list stays null, so callers must check before iterating.
        /// </summary>
        [XmlArray("lstFiches")]
        [XmlArrayItem("fiche")]
        [DataMember]
        public List<ExchangeSheetEntity> SheetsList
        {
            get { return sheetsList; }
            set { if (sheetsList != value) { sheetsList = value; OnPropertyChanged("SheetsList"); } }
        }

        /// <summary>
        /// Plain auto-property: it is filled from retour but raises no change notification, unlike
        /// the other properties.
        /// </summary>
        [XmlElement("retour")]
        public string ReturnedCode { get; set; }

        [XmlElement("msg")]
        [DataMember]
        public string WarningStdMessage
        {
            get { return warningStdMessage; }
            set { if (warningStdMessage != value) { warningStdMessage = value; OnPropertyChanged("WarningStdMessage"); } }
        }
        [XmlElement("msgFiche")]
        [DataMember]
        public string WarningSheetMessage
        {
            get { return warningSheetMessage; }
            set { if (warningSheetMessage != value) { warningSheetMessage = value; OnPropertyChanged("WarningSheetMessage"); } }
        }
        [XmlElement("msgSkiman")]
        [DataMember]
        public string WarningSkimanMessage
        {
            get { return warningSkimanMessage; }
            set { if (warningSkimanMessage != value) { warningSkimanMessage = value; OnPropertyChanged("WarningSkimanMessage"); } }
        }
        [XmlElement("msgRebut")]
        [DataMember]
        public string WarningScrappedItem
        {
            get { return warningScrappedItem; }
            set { if (warningScrappedItem != value) { warningScrappedItem = value; OnPropertyChanged("WarningScrappedItem"); } }
        }
        [XmlElement("msgEntretien")]
        [DataMember]
        public string WarningOutdatedItem
        {
            get { return warningOutdatedItem; }
            set { if (warningOutdatedItem != value) { warningOutdatedItem = value; OnPropertyChanged("WarningOutdatedItem"); } }
        }

        /// <summary>
        /// True as soon as any one of the five warning fields is non-null and non-empty;
        /// whitespace-only text still counts as a warning.
        /// </summary>
        public bool HasWarning
        {
            get
            {
                return (!String.IsNullOrEmpty(warningStdMessage) || !String.IsNullOrEmpty(warningSheetMessage) || !String.IsNullOrEmpty(warningSkimanMessage) || !String.IsNullOrEmpty(warningScrappedItem) || !String.IsNullOrEmpty(warningOutdatedItem));
            }
        }

        /// <summary>
        /// Returns String.Empty when HasWarning is false, otherwise the non-empty warnings in a
        /// fixed order: standard, sheet, skiman, scrapped, outdated.
        /// </summary>
        public string WarningMessage
        {
            get
            {
                string message = String.Empty;

                if (HasWarning)
                {
                    // The first four warnings each get a trailing newline and the last gets none.
                    // For example, with only std "A" and scrapped "B" set, the result is "A\nB\n",
                    // while with std "A" and outdated "C" it is "A\nC".
                    message = (!String.IsNullOrEmpty(warningStdMessage)) ? warningStdMessage + "\n" : "";
                    message += (!String.IsNullOrEmpty(warningSheetMessage)) ? warningSheetMessage + "\n" : "";
                    message += (!String.IsNullOrEmpty(warningSkimanMessage)) ? warningSkimanMessage + "\n" : "";
                    message += (!String.IsNullOrEmpty(warningScrappedItem)) ? warningScrappedItem + "\n" : "";
                    message += (!String.IsNullOrEmpty(warningOutdatedItem)) ? warningOutdatedItem : "";
                }

                return message;
            }
        }

        /// <summary>
        /// Requires a non-null ReturnedError and then defers to its HasErrorCode, so an erreur
        /// element that carries no error code does not count as an error.
        /// </summary>
        public bool HasError
        {
            get { return (ReturnedError != null && ReturnedError.HasErrorCode); }
        }

        [XmlElement("erreur")]
        [DataMember]
        public ErrorEntity ReturnedError
        {
            get { return returnedError; }
            set { if (returnedError != value) { returnedError = value; OnPropertyChanged("ReturnedError"); } }
        }
        #endregion

        #region FieldEntity
        private string code;
        private string label;
        private string size;
        private string category;
        private string sheetCode;
        private string sheetIndex;
        private string clientName;
        private string clientSurname;
        private List<ExchangeSheetEntity> sheetsList;

        private string warningStdMessage;
        private string warningSheetMessage;
        private string warningSkimanMessage;
        private string warningScrappedItem;
        private string warningOutdatedItem;

        private ErrorEntity returnedError;
        #endregion
    }
}
