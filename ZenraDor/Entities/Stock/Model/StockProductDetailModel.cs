/*
 * Pairs one StockProductDetailEntity with its collection of StockQuantityModel entries, so each
 * product size carries its own quantities. Both members start null because no constructor creates
 * them. The setters compare by reference, so adding or removing quantities in the same collection
 * raises nothing here, and only the collection's own events report such changes.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Stock.Entity;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ZenraDor.Entities.Stock.Model
{
    public class StockProductDetailModel : BaseModel
    {
        StockProductDetailEntity productDetailEntity;
        ObservableCollection<StockQuantityModel> quantityModelCollection;

        [DataMember(Name = "productDetailEntity")]
        public StockProductDetailEntity ProductDetailEntity
        {
            get
            {
                return this.productDetailEntity;
            }
            set
            {
                if (this.productDetailEntity != value)
                {
                    this.productDetailEntity = value;
                    OnPropertyChanged("ProductDetailEntity");
                }
            }
        }

        [DataMember(Name = "quantityModelCollection")]
        public ObservableCollection<StockQuantityModel> QuantityModelCollection
        {
            get
            {
                return this.quantityModelCollection;
            }
            set
            {
                if (this.quantityModelCollection != value)
                {
                    this.quantityModelCollection = value;
                    OnPropertyChanged("QuantityModelCollection");
                }
            }
        }

    }
}
