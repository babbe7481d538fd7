/*
 * Represents one product on the stock screen: its entity, a collection of StockMagasinModel
 * entries and a collection of per-size detail models. HeightComputed derives a display height of
 * 40 per detail row. It falls back to its stored field only when the details collection is null.
 * Each setter raises its own property name only when a different value or object is assigned.
 */
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Stock.Entity;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using ZenraDor.Entities.Inventory.Model;

namespace ZenraDor.Entities.Stock.Model
{
    public class StockProductModel : BaseModel
    {
        int heightComputed;
        StockProductEntity productEntity;
        ObservableCollection<StockMagasinModel> magasinModelCollection;
        ObservableCollection<StockProductDetailModel> productDetailModelCollection;

        [DataMember(Name = "heightComputed")]
        public int HeightComputed
        {
            // Example: three detail rows give 3 * 40 = 120, and an empty collection gives 0. While
            // a details collection exists, any value stored through the setter is not returned.
            get
            {
                return ProductDetailModelCollection != null ? ProductDetailModelCollection.Count * 40 : heightComputed;
            }
            // Writes the fallback field and notifies only when that field changes, even though the
            // getter ignores the field whenever details exist.
            set
            {
                if (heightComputed != value)
                {
                    heightComputed = value;
                    OnPropertyChanged("HeightComputed");
                }
            }
        }

        [DataMember(Name = "productEntity")]
        public StockProductEntity ProductEntity
        {
            get
            {
                return this.productEntity;
            }
            set
            {
                if (this.productEntity != value)
                {
                    this.productEntity = value;
                    OnPropertyChanged("ProductEntity");
                }
            }
        }

        [DataMember(Name = "magasinModelCollection")]
        public ObservableCollection<StockMagasinModel> MagasinModelCollection
        {
            get
            {
                return this.magasinModelCollection;
            }
            set
            {
                if (this.magasinModelCollection != value)
                {
                    this.magasinModelCollection = value;
                    OnPropertyChanged("MagasinModelCollection");
                }
            }
        }

        [DataMember(Name = "productDetailModelCollection")]
        public ObservableCollection<StockProductDetailModel> ProductDetailModelCollection
        {
            get
            {
                return this.productDetailModelCollection;
            }
            set
            {
                if (this.productDetailModelCollection != value)
                {
                    this.productDetailModelCollection = value;
                    OnPropertyChanged("ProductDetailModelCollection");
                }
            }
        }

    }
}
