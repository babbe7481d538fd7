/*
 * Display model of one inventory, filled from an InventoryEntity either by the mapping constructor
 * or later by CopyFromEntity. Every stored property raises PropertyChanged on a real change. The
 * type flags and the list rank are computed from InventoryType and the visibility, validity and
 * loaded flags rather than stored. The parameterless constructor builds a placeholder with Code
 * "-1" and Id -1.
 */
using System;

using ZenraDor.Entities.Common;
using ZenraDor.Entities.Inventory.Enum;
using System.Runtime.Serialization;
using ZenraDor.Helpers;

using Xamarin.Forms;

namespace ZenraDor.Entities.Inventory.Model
{
    public class InventoryModel : BaseEntity
    {
        #region Constructors

        /// <summary>
        /// IsLoaded stays false and InventoryType stays at its enum default. A placeholder built
        /// here therefore ranks 3 in EvaluatePrioriyInList, unless that default is Header.
        /// </summary>
        public InventoryModel()
        {
            // Default values:
            Code = "-1";
            Id = -1;
            IsSynchronized = true;
            IsVisible = true;
            IsValid = true;
        }

        public InventoryModel(InventoryEntity entitySource)
        {
            // The model keeps Code as text from ToString. A null entitySource throws
            // NullReferenceException here, before any property is set.
            Code = entitySource.Code.ToString();
            InventoryType = entitySource.CurrentInventoryType;
            CodeMag = entitySource.CodeMag;
            ShopName = entitySource.ShopName;
            // A missing activation date becomes an empty string. Otherwise the format gives a
            // two-digit day, a two-digit month and a four-digit year, with the slashes replaced by
            // the current culture's date separator.
            ActivationDate =
                entitySource.ActivationDate.HasValue ? entitySource.ActivationDate.Value.ToString("dd/MM/yyyy") : string.Empty;
            NbrItems = entitySource.NbrItems;
            ServerId = entitySource.ServerId;
            Id = entitySource.Id;
            IsLoaded = entitySource.IsLoaded;
            IsSynchronized = entitySource.IsSynchronized;
            IsValid = entitySource.IsValid;
            // Unlike CopyFromEntity, the constructor also sets BackgroundColor to white; IconName
            // is set by neither.
            BackgroundColor = Color.White;
            IsVisible = true;
        }
        #endregion

        /// <summary>
        /// Refreshes this existing instance from an entity so that views bound to it update through
        /// PropertyChanged; fields whose value did not change raise no event. BackgroundColor and
        /// IconName keep their values, and IsVisible is forced back to true even if the row was
        /// hidden.
        /// </summary>
        public void CopyFromEntity(InventoryEntity ieInventoryToCopied)
        {
            Code = ieInventoryToCopied.Code.ToString();
            InventoryType = ieInventoryToCopied.CurrentInventoryType;
            ShopName = ieInventoryToCopied.ShopName;
            CodeMag = ieInventoryToCopied.CodeMag;
            ActivationDate = ieInventoryToCopied.ActivationDate.HasValue ? ieInventoryToCopied.ActivationDate.Value.ToString("dd/MM/yyyy") : string.Empty;
            NbrItems = ieInventoryToCopied.NbrItems;
            ServerId = ieInventoryToCopied.ServerId;
            Id = ieInventoryToCopied.Id;
            IsLoaded = ieInventoryToCopied.IsLoaded;
            IsSynchronized = ieInventoryToCopied.IsSynchronized;
            IsValid = ieInventoryToCopied.IsValid;
            IsVisible = true;
        }

        #region Attributes
        int id;
        string code;
        InventoryType inventoryType;
        string codeMag;
        string shopName;
        string activationDate;
        string serverId;
        int nbrItems;
        bool isLoaded;
        bool isVisible;
        bool isSynchronized;
        bool isValid;
        string iconName;
        Color backgroundColor;

        #endregion

        #region Properties

        [DataMember]
        public int Id
        {
            get { return id; }
            set { if (id != value) { id = value; OnPropertyChanged("Id"); } }
        }

        [DataMember]
        public string Code
        {
            get { return code; }
            set { if (code != value) { code = value; OnPropertyChanged("Code"); } }
        }

        [DataMember]
        public InventoryType InventoryType
        {
            get { return inventoryType; }
            // Only InventoryType is announced here. IsInvRent, IsInvSale, IsHeader and
            // IsActionVisible are derived from it and raise no events of their own, so bound views
            // see them change only when they re-read the values.
            set { if (inventoryType != value) { inventoryType = value; OnPropertyChanged("InventoryType"); } }
        }

        [DataMember]
        public string CodeMag
        {
            get { return codeMag; }
            set { if (codeMag != value) { codeMag = value; OnPropertyChanged("CodeMag"); } }
        }

        [DataMember]
        public string ShopName
        {
            get { return shopName; }
            set { if (shopName != value) { shopName = value; OnPropertyChanged("ShopName"); } }
        }

        [DataMember]
        public string ActivationDate
        {
            get { return activationDate; }
            set { if (activationDate != value) { activationDate = value; OnPropertyChanged("ActivationDate"); } }
        }

        [DataMember]
        public string ServerId
        {
            get { return serverId; }
            set { if (serverId != value) { serverId = value; OnPropertyChanged("ServerId"); } }
        }

        [DataMember]
        public int NbrItems
        {
            get { return nbrItems; }
            set { if (nbrItems != value) { nbrItems = value; OnPropertyChanged("NbrItems"); } }
        }

        [DataMember]
        public bool IsLoaded
        {
            get { return isLoaded; }
            set { if (isLoaded != value) { isLoaded = value; OnPropertyChanged("IsLoaded"); } }
        }

        [DataMember]
        public bool IsVisible
        {
            get { return isVisible; }
            set { if (isVisible != value) { isVisible = value; OnPropertyChanged("IsVisible"); } }
        }

        [DataMember]
        public bool IsSynchronized
        {
            get { return isSynchronized; }
            set { if (isSynchronized != value) { isSynchronized = value; OnPropertyChanged("IsSynchronized"); } }
        }

        [DataMember]
        public bool IsValid
        {
            get { return isValid; }
            set { if (isValid != value) { isValid = value; OnPropertyChanged("IsValid"); } }
        }

        [DataMember]
        public string IconName
        {
            get { return iconName; }
            set { if (iconName != value) { iconName = value; OnPropertyChanged("IconName"); } }
        }

        [DataMember]
        public bool IsInvRent
        {
            get { return InventoryType == Enum.InventoryType.Rent; }
        }

        [DataMember]
        public bool IsInvSale
        {
            get { return InventoryType == Enum.InventoryType.Sale; }
        }

        [DataMember]
        public bool IsHeader
        {
            // A header row is recognized solely by its type, not by a stored flag.
            get { return InventoryType == Enum.InventoryType.Header; }
        }

        public bool IsActionVisible
        {
            // Header rows hide their actions; every other type shows them.
            get { return !IsHeader; }
        }

        [DataMember]
        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; OnPropertyChanged("BackgroundColor"); } }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Maps the flags to a rank from 1 to 5. A header gets 1; visible, valid and loaded gets 2;
        /// visible, valid and not loaded gets 3; visible but invalid gets 4; hidden gets 5. Header
        /// outranks every flag, and hidden outranks validity and loading.
        /// </summary>
        public int EvaluatePrioriyInList()
        {
            // Every branch below assigns result, so 0 is never returned.
            int result = 0;

            if (!IsHeader)
            {
                if (IsVisible)
                {
                    if (IsValid)
                    {
                        if (IsLoaded)
                        {
                            result = 2;
                        }
                        else
                        {
                            // Example: a visible, valid sale inventory not yet loaded reaches this
                            // branch and gets 3; loading it later changes its rank to 2.
                            result = 3;
                        }
                    }
                    else
                    {
                        result = 4;
                    }
                }
                else
                {
                    result = 5;
                }
            }
            else
            {
                result = 1;
            }

            return result;
        }

        #endregion



    }
}
