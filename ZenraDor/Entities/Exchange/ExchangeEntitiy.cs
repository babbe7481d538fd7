/*
 * Holds the state of an item exchange: an incoming item part, an outgoing item part and a sheet,
 * each a notifying entity. The container creates all three parts at construction. Clear resets
 * them in place, so views bound to the part instances keep their bindings while the text returns
 * to empty. Replacing a part through its property instead raises PropertyChanged for that property
 * name on the container.
 */
using ZenraDor.Entities.Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenraDor.Entities.Exchange
{
    public class ExchangeEntitiy : BaseEntity
    {
        public ExchangeEntitiy()
        {
            // Creating the parts here means IncomeItem, OutcomeItem and Sheet are never null
            // unless a caller assigns null.
            IncomeItem = new ExchangeIncomeItemEntity();
            OutcomeItem = new ExchangeOutcomeItemEntity();
            Sheet = new ExchangeSheetEntity();
        }

        /// <summary>
        /// Resets the field values inside the existing parts without creating new objects. No
        /// IncomeItem, OutcomeItem or Sheet change event fires on the container. Only the parts'
        /// own field events fire, and only for fields that were not already empty.
        /// </summary>
        public void Clear()
        {
            IncomeItem.Clear();
            OutcomeItem.Clear();
            Sheet.Clear();
        }

        #region Properties
        [DataMember]
        public ExchangeIncomeItemEntity IncomeItem
        {
            get { return incomeItem; }
            // The comparison is by reference, since the part types do not overload !=. Assigning a
            // different instance with identical text still raises the event.
            set { if (incomeItem != value) { incomeItem = value; OnPropertyChanged("IncomeItem"); } }
        }

        [DataMember]
        public ExchangeOutcomeItemEntity OutcomeItem
        {
            get { return outcomeItem; }
            set { if (outcomeItem != value) { outcomeItem = value; OnPropertyChanged("OutcomeItem"); } }
        }

        [DataMember]
        public ExchangeSheetEntity Sheet
        {
            get { return sheet; }
            set { if (sheet != value) { sheet = value; OnPropertyChanged("Sheet"); } }
        }
        #endregion

        #region Attributes
        ExchangeIncomeItemEntity incomeItem;
        ExchangeOutcomeItemEntity outcomeItem;
        ExchangeSheetEntity sheet;
        #endregion
    }

    /// <summary>
    /// Item part with label, category, size, Ean13 code and product code, all strings that start
    /// empty rather than null.
    /// </summary>
    public class ExchangeIncomeItemEntity : BaseEntity
    {
        public ExchangeIncomeItemEntity()
        {
            // Calling Clear from the constructor turns the null fields into empty strings, raising
            // events that nobody can hear yet.
            Clear();
        }

        public void Clear()
        {
            // The order does not matter here: each field is independent, and each setter raises
            // its own event only when the value was not already empty.
            Category = string.Empty;
            CodeEan13 = string.Empty;
            CodeProduct = string.Empty;
            Label = string.Empty;
            Size = string.Empty;
        }

        #region Properties
        [DataMember]
        public string Label
        {
            get { return label; }
            set { if (label != value) { label = value; OnPropertyChanged("Label"); } }
        }

        [DataMember]
        public string Category
        {
            get { return category; }
            set { if (category != value) { category = value; OnPropertyChanged("Category"); } }
        }

        [DataMember]
        public string Size
        {
            get { return size; }
            set { if (size != value) { size = value; OnPropertyChanged("Size"); } }
        }

        [DataMember]
        public string CodeEan13
        {
            get { return codeEan13; }
            set { if (codeEan13 != value) { codeEan13 = value; OnPropertyChanged("CodeEan13"); } }
        }

        [DataMember]
        public string CodeProduct
        {
            get { return codeProduct; }
            set { if (codeProduct != value) { codeProduct = value; OnPropertyChanged("CodeProduct"); } }
        }
        #endregion

        #region Attributes
        string label;
        string category;
        string size;
        string codeEan13;
        string codeProduct;
        #endregion
    }

    /// <summary>
    /// Same shape and behavior as ExchangeIncomeItemEntity, kept as a separate type for the
    /// OutcomeItem part.
    /// </summary>
    public class ExchangeOutcomeItemEntity : BaseEntity
    {
        public ExchangeOutcomeItemEntity()
        {
            Clear();
        }

        public void Clear()
        {
            Category = string.Empty;
            Label = string.Empty;
            Size = string.Empty;
            CodeEan13 = string.Empty;
            CodeProduct = string.Empty;
        }
        #region Properties
        [DataMember]
        public string Label
        {
            get { return label; }
            set { if (label != value) { label = value; OnPropertyChanged("Label"); } }
        }

        [DataMember]
        public string Category
        {
            get { return category; }
            set { if (category != value) { category = value; OnPropertyChanged("Category"); } }
        }

        [DataMember]
        public string Size
        {
            get { return size; }
            set { if (size != value) { size = value; OnPropertyChanged("Size"); } }
        }

        [DataMember]
        public string CodeEan13
        {
            get { return codeEan13; }
            set { if (codeEan13 != value) { codeEan13 = value; OnPropertyChanged("CodeEan13"); } }
        }

        [DataMember]
        public string CodeProduct
        {
            get { return codeProduct; }
            set { if (codeProduct != value) { codeProduct = value; OnPropertyChanged("CodeProduct"); } }
        }
        #endregion

        #region Attributes
        string label;
        string category;
        string size;
        string codeEan13;
        string codeProduct;
        #endregion
    }

    /// <summary>
    /// Sheet part with XML type fiche, mapping SheetCode, SheetIndex, ClientName and ClientSurname
    /// to codeFiche, indiceFiche, client and prenom.
    /// </summary>
    [XmlTypeAttribute("fiche")]
    public class ExchangeSheetEntity : BaseEntity
    {
        public ExchangeSheetEntity()
        {
            Clear();
        }

        public void Clear()
        {
            // The empty literal equals string.Empty, so clearing an already cleared sheet raises
            // no events.
            SheetCode = "";
            SheetIndex = "";
            ClientName = "";
            ClientSurname = "";
        }

        #region Properties
        /// <summary>
        /// ExchangePostMessage uses the same codeFiche and indiceFiche element names.
        /// </summary>
        [XmlElement("codeFiche"), DataMemberAttribute]
        public string SheetCode
        {
            get { return sheetCode; }
            set { if (sheetCode != value) { sheetCode = value; OnPropertyChanged("SheetCode"); } }
        }

        [XmlElement("indiceFiche"), DataMemberAttribute]
        public string SheetIndex
        {
            get { return sheetIndex; }
            set { if (sheetIndex != value) { sheetIndex = value; OnPropertyChanged("SheetIndex"); } }
        }

        [XmlElement("client"), DataMemberAttribute]
        public string ClientName
        {
            get { return clientName; }
            set { if (clientName != value) { clientName = value; OnPropertyChanged("ClientName"); } }
        }

        [XmlElement("prenom"), DataMemberAttribute]
        public string ClientSurname
        {
            get { return clientSurname; }
            set { if (clientSurname != value) { clientSurname = value; OnPropertyChanged("ClientSurname"); } }
        }

        #endregion

        #region Attributes
        string sheetCode;
        string sheetIndex;
        string clientName;
        string clientSurname;
        #endregion
    }
}
