/*
 * Keeps a bindable list of models for list popups and gives subclasses guarded helpers to insert
 * at the top, at a position or at the bottom, and to remove items. Each helper shows a short error
 * toaster instead of changing the list when the item or the collection is null. Both constructors
 * create the collection, so helpers called from subclass constructors find it in place.
 */
using Acr.UserDialogs;
using ZenraDor.Entities.Common;
using ZenraDor.Pages.Controls;
using ZenraDor.Pages.PopupPages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.PopupViewModel
{
    public class BasePopupListItemVM : BasePopupVM
    {
        protected ObservableCollection<BaseModel> itemModelCollection;

        public BasePopupListItemVM()
        {
            ItemModelCollection = new ObservableCollection<BaseModel>();
        }

        /// <summary>
        /// Copies the given references in their order; a null or empty list leaves the collection
        /// empty.
        /// </summary>
        public BasePopupListItemVM(List<BaseModel> lstModel)
        {
            ItemModelCollection = new ObservableCollection<BaseModel>();
            if(lstModel != null && lstModel.Count > 0)
            {
                foreach(BaseModel baseMod in lstModel)
                {
                    ItemModelCollection.Add(baseMod);
                }
            }
        }

        #region Properties

        [DataMember]
        public ObservableCollection<BaseModel> ItemModelCollection
        {
            get
            {
                return itemModelCollection;
            }
            set
            {
                // Only assigning a different collection instance raises PropertyChanged; adding or
                // removing items is reported by the collection's own change events.
                if (itemModelCollection != value)
                {
                    itemModelCollection = value;
                    OnPropertyChanged("ItemModelCollection");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Puts the item at index 0, so the newest item shows first.
        /// </summary>
        protected virtual void AddItemInList(BaseModel itemToAdd)
        {
            AddItemInListAt(itemToAdd, 0);
        }

        protected virtual void AddItemInListAt(BaseModel itemToAdd, int iPos)
        {
            if(itemToAdd != null && ItemModelCollection != null)
            {
                // iPos must lie between 0 and Count; Insert throws ArgumentOutOfRangeException
                // otherwise.
                ItemModelCollection.Insert(iPos, itemToAdd);
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible d'ajouter l'élément à la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        protected virtual void AddItemBottom(BaseModel itemToAdd)
        {
            if(itemToAdd != null && ItemModelCollection != null)
            {
                ItemModelCollection.Add(itemToAdd);
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible d'ajouter l'élément à la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        /// <summary>
        /// Has no body here; because it overloads the BaseModel version, the compile-time type of
        /// the argument decides which one runs.
        /// </summary>
        protected virtual void AddItemInList(BaseEntity itemToAdd)
        {
        }

        protected virtual void RemoveItemFromList(BaseModel itemToRemove)
        {
            if(ItemModelCollection != null && itemToRemove != null)
            {
                // Removing an item that is not in the collection leaves it unchanged and shows no
                // toaster.
                ItemModelCollection.Remove(itemToRemove);
            }
            else
            {
                BaseViewModel.DisplayErrorToaster("Impossible d'enlever l'élément de la liste", ErrorToaster.LENGTH_SHORT);
            }
        }

        #endregion
    }
}
