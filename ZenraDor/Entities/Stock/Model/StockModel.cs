/*
 * Groups a StockEntity with a collection of StockProductModel entries to form one stock result.
 * The products use the XML names Prods and Prod, while StockEntity has none of its own and uses
 * its property name. No constructor creates either member, so both start null.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Stock.Entity;

namespace ZenraDor.Entities.Stock.Model
{
    public class StockModel : BaseModel 
    {
        StockEntity stockEntity;
        ObservableCollection<StockProductModel> productModelCollection;

        [DataMember(Name = "stockEntity")]
        public StockEntity StockEntity
        {
            get
            {
                return this.stockEntity;
            }
            set
            {
                if (this.stockEntity != value)
                {
                    this.stockEntity = value;
                    OnPropertyChanged("StockEntity");
                }
            }
        }

        [XmlArrayItem("Prod")]
        [XmlArray("Prods")]
        [DataMember(Name = "productModelCollection")]
        public ObservableCollection<StockProductModel> ProductModelCollection
        {
            get
            {
                return this.productModelCollection;
            }
            // ObservableCollection does not overload !=, so only assigning another collection
            // raises ProductModelCollection. Item changes are reported by the collection's own
            // events.
            set
            {
                if (this.productModelCollection != value)
                {
                    this.productModelCollection = value;
                    OnPropertyChanged("ProductModelCollection");
                }
            }
        }

    }
}
