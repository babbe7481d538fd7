/*
 * Holds one size variant of a product: the Ean13 value and the size, both as plain strings that
 * nothing here parses or validates. Each setter raises its own property name only when the text
 * differs.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Stock.Entity
{
    public class StockProductDetailEntity : BaseEntity 
    {
        string ean13;
        string size;

        [DataMember(Name = "ean13")]
        public string Ean13
        {
            get
            {
                return this.ean13;
            }
            set
            {
                if (this.ean13 != value)
                {
                    this.ean13 = value;
                    OnPropertyChanged("Ean13");
                }
            }
        }

        [DataMember(Name = "size")]
        public string Size
        {
            get
            {
                return this.size;
            }
            set
            {
                if (this.size != value)
                {
                    this.size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

    }
}
