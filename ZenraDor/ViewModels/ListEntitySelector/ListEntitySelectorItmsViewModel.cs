/*
 * Item/product variant of the list entity selector: both constructors pass their services to the
 * base and set the same icon key, and ResetData rebuilds the base state before setting the page
 * title and dropping any selected model.
 */
using ZenraDor.Controllers;
using ZenraDor.Entities.Common;
using ZenraDor.Entities.ListeEntitySelector.Model;
using ZenraDor.Platform.Common.Connection;
using Xamarin.Forms;

namespace ZenraDor.ViewModels.ListEntitySelector
{
    public class ListEntitySelectorItmsViewModel : ListeEntitySelectorBaseViewModel
    {
        public ListEntitySelectorItmsViewModel(INavigationMediator navigationManager) : base(navigationManager)
        {
            iconModel = "clipboardlist";
        }

        public ListEntitySelectorItmsViewModel(INavigationMediator navigationManager, IConnectionService connHelper) : base(navigationManager, connHelper)
        {
            iconModel = "clipboardlist";
        }

        public override void ResetData()
        {
            base.ResetData();
            Title = "Liste article/produit";
            // Cleared after base.ResetData, so no earlier choice survives a reset.
            SelectedModel = null;
        }
    }
}
