/*
 * Holds the colour text of a product, read under the XML type Prod. This Color is a plain string,
 * and its setter raises Color only when the text changes.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Stock.Entity
{
    [XmlType("Prod")]
    public class StockProductEntity : BaseEntity 
    {
        string color;

        [DataMember(Name = "color")]
        public string Color
        {
            get
            {
                return this.color;
            }
            set
            {
                if (this.color != value)
                {
                    this.color = value;
                    OnPropertyChanged("Color");
                }
            }
        }
    }
}
