/*
 * Holds three quantities for one stock line (stock, sold and remaining), all as strings. Remain is
 * stored as given and is not computed from the other two. Each setter raises its own property name
 * only when the text changes.
 */
using System.Runtime.Serialization;
using ZenraDor.Entities.Common;

namespace ZenraDor.Entities.Stock.Entity
{
    public class StockQuantityEntity : BaseEntity 
    {
        /// <summary>
        /// Kept as received text. A caller that needs numbers must parse them and handle null or
        /// empty values itself.
        /// </summary>
        string stck;
        string sold;
        string remain;

        /// <summary>
        /// 0 -> qte en stock
        /// </summary>
        [DataMember(Name = "stck")]
        public string Stck
        {
            get
            {
                return this.stck;
            }
            set
            {
                if (this.stck != value)
                {
                    this.stck = value;
                    OnPropertyChanged("Stck");
                }
            }
        }

        /// <summary>
        /// 1 -> qte vendue
        /// </summary>
        [DataMember(Name = "sold")]
        public string Sold
        {
            get
            {
                return this.sold;
            }
            set
            {
                if (this.sold != value)
                {
                    this.sold = value;
                    OnPropertyChanged("Sold");
                }
            }
        }

        /// <summary>
        /// 2 -> qte restante
        /// </summary>
        [DataMember(Name = "remain")]
        public string Remain
        {
            get
            {
                return this.remain;
            }
            set
            {
                if (this.remain != value)
                {
                    this.remain = value;
                    OnPropertyChanged("Remain");
                }
            }
        }
    }
}
