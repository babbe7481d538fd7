/*
 * Lets the user pick one entity from a list supplied by a client object and hands the choice back
 * to that client. SetClient stores the client and builds the displayed collection from its
 * entities, each wrapped with an icon. Choosing a row sends its entity to the client, empties the
 * list and navigates back, while going back sends null instead. The abstract base holds this flow,
 * and most derived view models differ only by the icon set in their constructors and the title set
 * in ResetData; the return-control variant also names each rental sheet and picks its icon.
 */
using ZenraDor.Controllers;
using ZenraDor.Platform.Common.Connection;
using ZenraDor.Entities.Common;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZenraDor.ViewModels.ListEntitySelectorInterfaces;
using ZenraDor.Entities.ListeEntitySelector.Model;
using ZenraDor.Helpers;
using ZenraDor.Services;
using ZenraDor.Pages.PopupPages;
using ZenraDor.Entities.ReturnControl;

namespace ZenraDor.ViewModels
{
    #region ListeEntitySelectorBaseViewModel


    /// <summary>
    /// Base for the selector screens. clientSelector must be set through SetClient before
    /// SetCollectionEntity or the commands run, since they call into it.
    /// </summary>
    public abstract class ListeEntitySelectorBaseViewModel : BaseViewModel, IListEntitySelectorProvider
    {
        #region Attributes
        /// <summary>
        /// Displayed rows. SetCollectionEntity clears and refills this collection in place and
        /// creates it only while it is null, so the view keeps one collection instance.
        /// </summary>
        protected ObservableCollection<ListeEntitySelectorModel> collectionEntity;
        protected ListeEntitySelectorModel selectedModel;
        protected IListEntitySelectorClient clientSelector;
        #endregion

        #region Constructor

        public ListeEntitySelectorBaseViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
        }
        public ListeEntitySelectorBaseViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
        }
        #endregion

        #region Public Properties 
        [DataMember]
        public ObservableCollection<ListeEntitySelectorModel> CollectionEntity
        {
            get { return collectionEntity; }
            set
            {
                if (collectionEntity != value)
                {
                    collectionEntity = value;
                    OnPropertyChanged();
                }
            }
        }
        [DataMember]
        public ListeEntitySelectorModel SelectedModel
        {
            get { return selectedModel; }
            set
            {
                if (selectedModel != value)
                {
                    selectedModel = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        /// <summary>
        /// Icon given to every row built by the base SetCollectionEntity. Changing it through
        /// setIcon affects only the next rebuild; rows already built keep their icon.
        /// </summary>
        protected string iconModel { get; set; }

        public void setIcon(string sIcon)
        {
            this.iconModel = sIcon;
        }

        #region Commands

        public ICommand EntitySelectedCmd { get; set; }

        #endregion

        #region Public methods

        protected override void BindCommands()
        {
            base.BindCommands();

            // A row is accepted only when the selected model and its entity are non-null;
            // otherwise nothing happens. The client receives the entity and is awaited before the
            // list is emptied and navigation goes back, so it holds the choice before the screen
            // is left.
            EntitySelectedCmd = new Command(async () => {

                //contrôle d'éligibilité
                if ((SelectedModel != null) && (SelectedModel.Entity != null))
                {
                    await this.clientSelector.SetSelectedEntity(this.SelectedModel.Entity);

                    //avant toute chos on vide la collection
                    if (CollectionEntity != null)
                    {
                        CollectionEntity.Clear();
                    }

                    await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
                }
            }); 

            // Back reports null to the client as the selection, then empties the list and leaves
            // in the same way as a selection.
            NavigateBackwardCmd = new Command(async () => {
                await this.clientSelector.SetSelectedEntity(null);
                //avant toute chos on vide la collection
                if (CollectionEntity != null)
                {
                    CollectionEntity.Clear();
                }

                await Navigator.NotifyNavigation(NavigationCommand.GoBack, this);
            });

        }

        /// <summary>
        /// Sets the base title and clears the selection. Derived classes replace the title after
        /// calling this.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            this.Title = "Veuillez choisir parmi cette liste";
            SelectedModel = null;
        }




        /// <summary>
        /// A null client is refused with an error toaster, which leaves the previous client and
        /// list unchanged.
        /// </summary>
        public virtual void SetClient(IListEntitySelectorClient client)
        {
            if (client != null)
            {
                clientSelector = client;

                SetCollectionEntity();
            }
            else
            {
                DisplayErrorToaster("Attention le client ListEntitySelector est null");

            }
        }

        /// <summary>
        /// Pulls the client's entities and rebuilds the rows in their order, skipping null entries.
        /// Example: three entities, one of them null, give two rows, each with the current
        /// iconModel.
        /// </summary>
        public virtual void SetCollectionEntity()
        {
            List<BaseEntity> collectionEntityBase = clientSelector.GetCollectionEntity();

            //avant toute chos on vide la collection
            if (CollectionEntity != null)
            {
                CollectionEntity.Clear();
            }
            else
            {
                this.CollectionEntity = new ObservableCollection<ListeEntitySelectorModel>();
            }

            //on ajoute dans la collection formattée d'affichage les éléments
            foreach (BaseEntity itm in collectionEntityBase)
            {
                if (itm != null)
                {
                    this.CollectionEntity.Add(new ListeEntitySelectorModel() { Icon = iconModel, Entity = itm });
                }
            }
        }
        #endregion
    }
    #endregion

    #region ListeEntitySelectorReturnControlViewModel

    /// <summary>
    /// Variant for rental sheets, where the icon is chosen for each row instead of taken from
    /// iconModel.
    /// </summary>
    public class ListeEntitySelectorReturnControlViewModel : ListeEntitySelectorBaseViewModel
    {
        #region Constructor

        public ListeEntitySelectorReturnControlViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
        }
        public ListeEntitySelectorReturnControlViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Every entity from the client must be a RentSheetEntity, because the foreach casts each
        /// one and an entity of another type throws InvalidCastException. Null entries pass the
        /// cast and are skipped.
        /// </summary>
        public override void SetCollectionEntity()
        {
            ListeEntitySelectorModel lesModel = null;
            List<BaseEntity> collectionEntityBase = clientSelector.GetCollectionEntity();

            //avant toute chos on vide la collection
            if (CollectionEntity != null)
            {
                CollectionEntity.Clear();
            }
            else
            {
                this.CollectionEntity = new ObservableCollection<ListeEntitySelectorModel>();
            }

            //on ajoute dans la collection formattée d'affichage les éléments
            foreach (RentSheetEntity itm in collectionEntityBase)
            {
                if (itm != null)
                {
                    // NameEntity is overwritten with the surname, one space, then the name; for
                    // example, surname X and name Y give "X Y".
                    itm.NameEntity = itm.CustomerSurname + " " + itm.CustomerName;

                    lesModel = new ListeEntitySelectorModel();
                    lesModel.Entity = itm;

                    // Rows flagged IsSameThanPrevItm get the orange sheet icon, and the others get
                    // the plain one.
                    if (itm.IsSameThanPrevItm)
                    {
                        lesModel.Icon = "sheetsorange";
                    }
                    else
                    {
                        lesModel.Icon = "sheets";
                    }

                    

                    if (lesModel != null)
                    {
                        this.CollectionEntity.Add(lesModel);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same title as ListEntitySelectorSheetsViewModel.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            this.Title = "Liste de feuille de location";
            SelectedModel = null;
        }
        #endregion
    }
    #endregion


    #region ListeEntitySelectorShopsViewModel

    /// <summary>
    /// Selector whose rows all use the store icon; only its icon and title differ from the base.
    /// </summary>
    public class ListeEntitySelectorShopsViewModel : ListeEntitySelectorBaseViewModel
    {
        #region Constructor

        public ListeEntitySelectorShopsViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
            iconModel = "store";
        }
        public ListeEntitySelectorShopsViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
            iconModel = "store";
        }
        #endregion

        #region Public methods

        public override void ResetData()
        {
            base.ResetData();
            this.Title = "Liste de magasin de travail";
            SelectedModel = null;
        }
        #endregion
    }
    #endregion





    #region ListEntitySelectorPostesViewModel

    /// <summary>
    /// Selector whose rows all use the smartphone icon; only its icon and title differ from the
    /// base.
    /// </summary>
    public class ListEntitySelectorPostesViewModel : ListeEntitySelectorBaseViewModel
    {
        #region Constructor

        public ListEntitySelectorPostesViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
            iconModel = "smartphone";
        }
        public ListEntitySelectorPostesViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
            iconModel = "smartphone";
        }
        #endregion

  

        #region Public methods

        public override void ResetData()
        {
            base.ResetData();
            this.Title = "Liste de poste de travail";
            SelectedModel = null;
        }

       
        #endregion
    }
    #endregion










    #region ListEntitySelectorViewModel

    /// <summary>
    /// Keeps the base title because it does not override ResetData; only the row icon is set here.
    /// </summary>
    public class ListEntitySelectorViewModel : ListeEntitySelectorBaseViewModel
    {
        #region Constructor

        public ListEntitySelectorViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
            iconModel = "clipboardcheckgrey40";
        }
        public ListEntitySelectorViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
            iconModel = "clipboardcheckgrey40";
        }
        #endregion
    }
    #endregion


    #region ListEntitySelectorSheetsViewModel

    /// <summary>
    /// Same title as the return-control variant, but every row gets the fixed sheets icon instead
    /// of a per-row choice.
    /// </summary>
    public class ListEntitySelectorSheetsViewModel : ListeEntitySelectorBaseViewModel
    {
        #region Constructor

        public ListEntitySelectorSheetsViewModel(INavigationMediator navigationManager)
           : base(navigationManager)
        {
            iconModel = "sheets";
        }
        public ListEntitySelectorSheetsViewModel(INavigationMediator navigationManager, IConnectionService connHelper)
            : base(navigationManager, connHelper)
        {
            iconModel = "sheets";
        }
        #endregion

 
        #region Public methods

        public override void ResetData()
        {
            base.ResetData();
            this.Title = "Liste de feuille de location";
            SelectedModel = null;
        }

        #endregion
    }
    #endregion 
}
