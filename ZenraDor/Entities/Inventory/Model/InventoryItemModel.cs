/*
 * Presents an inventory item in a Xamarin.Forms list with the same identifiers as
 * InventoryItemEntity, the quantity as display text, a header flag and a row colour. The entity
 * constructor shows a zero quantity as an empty cell. The CodeInventaire setter picks the row
 * colour from the sign of the code. Both it and IsHeader also notify IsActionVisible, which is
 * computed from those two values.
 */
using Xamarin.Forms;

namespace ZenraDor.Entities.Inventory.Model
{
    using System.Runtime.Serialization;
    using ZenraDor.Entities.Common;

    public class InventoryItemModel : BaseEntity
    {
        private int id;

        private int idParent;

        private int codeInventaire;

        private string ean13;

        private string productCode;

        private string sizeValue;
        
        private bool isHeader;

        private Color backgroundColor;

        private string totalNumber;

        /// <summary>
        /// Empty non-header row. CodeInventaire keeps 0 and BackgroundColor keeps its default
        /// struct value, because their setters never run.
        /// </summary>
        public InventoryItemModel()
        {
            this.IsHeader = false;
            this.Id = -1;
            this.IdParent = -1;
            this.Ean13 = string.Empty;
            this.ProductCode = string.Empty;
            this.SizeValue = string.Empty;
            this.TotalNumber = string.Empty;
        }

        /// <summary>
        /// White is set first and is overridden only when the CodeInventaire setter sees a change
        /// from the field's initial 0. Code 0 stays White, -1 gets FF6666 and 7 gets 80FF80.
        /// IdParent is written straight to the field, so it raises no notification.
        /// </summary>
        public InventoryItemModel(InventoryItemEntity inventorySource)
        {
            this.BackgroundColor = Color.White;
            this.IsHeader = false;
            this.Id = inventorySource.Id;
            this.idParent = inventorySource.IdParent;
            this.CodeInventaire = inventorySource.CodeInventaire;
            this.Ean13 = inventorySource.Ean13;
            this.ProductCode = inventorySource.ProductCode;
            this.SizeValue = inventorySource.SizeValue;
            // A quantity of 0 becomes an empty string and 12 becomes "12", so the model never
            // shows a zero.
            if (inventorySource.TotalNumber == 0)
                this.TotalNumber = string.Empty;
            else
                this.TotalNumber = (inventorySource.TotalNumber).ToString();
        }

        [DataMember]
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        [DataMember]
        public int IdParent
        {
            get
            {
                return this.idParent;
            }

            set
            {
                if (this.idParent != value)
                {
                    this.idParent = value;
                    this.OnPropertyChanged("IdParent");
                }
            }
        }

        [DataMember]
        public int CodeInventaire
        {
            get
            {
                return this.codeInventaire;
            }

            set
            {
                // The colour is chosen before the code is stored: negative codes get FF6666, and
                // zero and positive ones get 80FF80. IsActionVisible is notified too, because it
                // reads this code.
                if (this.codeInventaire != value)
                {
                    if (value < 0)
                        this.BackgroundColor = Color.FromHex("FF6666");
                    else
                        this.BackgroundColor = Color.FromHex("80FF80");

                    this.codeInventaire = value;
                    this.OnPropertyChanged("CodeInventaire");
                    this.OnPropertyChanged("IsActionVisible");
                }
            }
        }

        [DataMember]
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
                    this.OnPropertyChanged("Ean13");
                }
            }
        }

        [DataMember]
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
                    this.OnPropertyChanged("ProductCode");
                }
            }
        }

        [DataMember]
        public string SizeValue
        {
            get
            {
                return this.sizeValue;
            }

            set
            {
                if (this.sizeValue != value)
                {
                    this.sizeValue = value;
                    this.OnPropertyChanged("SizeValue");
                }
            }
        }

        [DataMember]
        public bool IsHeader
        {
            get
            {
                return this.isHeader;
            }

            set
            {
                if (this.isHeader != value)
                {
                    this.isHeader = value;
                    this.OnPropertyChanged("IsHeader");
                    this.OnPropertyChanged("IsActionVisible");
                }
            }
        }

        [DataMember]
        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }

            set
            {
                if (this.backgroundColor != value)
                {
                    this.backgroundColor = value;
                    this.OnPropertyChanged("BackgroundColor");
                }
            }
        }

        public bool IsActionVisible
        {
            get
            {
                // For example, code 3 on a non-header row gives true. Code 0 gives false even
                // though its colour matches the positive codes, and any header row gives false.
                return !IsHeader && CodeInventaire > 0;
            }
        }

        /// <summary>
        /// Kept as text so that an empty string can stand for zero; nothing here converts it back
        /// to a number.
        /// </summary>
        [DataMember]
        public string TotalNumber
        {
            get
            {
                return this.totalNumber;
            }

            set
            {
                if (this.totalNumber != value)
                {
                    this.totalNumber = value;
                    this.OnPropertyChanged("TotalNumber");
                }
            }
        }
    }
}
