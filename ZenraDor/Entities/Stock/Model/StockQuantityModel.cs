/*
 * Wraps one StockQuantityEntity so a StockProductDetailModel can list it. The setter raises
 * QuantityEntity only when a different object is assigned, and changes inside the entity are
 * reported by the entity itself.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.Stock.Entity;

namespace ZenraDor.Entities.Stock.Model
{
    public class StockQuantityModel : BaseModel
    {
        StockQuantityEntity quantityEntity;

        [DataMember(Name = "quantityEntity")]
        public StockQuantityEntity QuantityEntity
        {
            get
            {
                return this.quantityEntity;
            }
            set
            {
                if (this.quantityEntity != value)
                {
                    this.quantityEntity = value;
                    OnPropertyChanged("QuantityEntity");
                }
            }
        }

    }
}
