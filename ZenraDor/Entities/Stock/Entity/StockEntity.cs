/*
 * Holds the label and code of a product for the stock screen, under the XML type VntStk. Neither
 * property has an XmlElement, so the element names are ProductLabel and ProductCode. String !=
 * compares content, so setting equal text raises nothing.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Stock.Entity
{
    [XmlType("VntStk")]
    public class StockEntity : BaseEntity
    {
        string productLabel;
        string productCode;

        [DataMember(Name = "productLabel")]
        public string ProductLabel
        {
            get
            {
                return this.productLabel;
            }
            set
            {
                if (this.productLabel != value)
                {
                    this.productLabel = value;
                    OnPropertyChanged("ProductLabel");
                }
            }
        }

        [DataMember(Name = "productCode")]
        public string ProductCode
        {
            get
            {
                return this.productCode;
            }
            set
            {
                if (this.productCode != value)
                {
                    this.productCode = value;
                    OnPropertyChanged("ProductCode");
                }
            }
        }
    }
}
